/*
 * Tracks which game screen is showing, reports every screen change to analytics and adjusts HUD
 * state for the new screen. A single persistent instance holds two lists. m_openedScreens is a
 * stack of open screens with the newest at index 0, and m_screens is a history of at most three
 * recent screens used for analytics. SetScreen and BackPreviousScreen both feed UpdateScreen,
 * which records the history, logs a Screen event and then calls CheckScreenUpdate. The static
 * members go through s_instance, so the component must be enabled before they are used.
 */
using System.Collections.Generic;
using UnityEngine;

public class FlowManager : MVCElement
{
    //SINGLETON
    static FlowManager s_instance;

    /// <summary>
    /// Newest first and capped at three by UpdateScreen; values set in the inspector seed the
    /// history.
    /// </summary>
    [SerializeField]
    List<screen> m_screens = new List<screen>();
    /// <summary>
    /// Newest first. Only SetScreen adds to it, so going back never adds entries.
    /// </summary>
    List<screen> m_openedScreens = new List<screen>();

    /// <summary>
    /// Both properties read index 0, so the list they use must not be empty.
    /// </summary>
    public static string CurrentScreen
    {
        get
        {
            return s_instance.m_screens[0].ToString();
        }
    }

    public static string CurrentOpenedScreen
    {
        get
        {
            return s_instance.m_openedScreens[0].ToString();
        }
    }

    //============================================================================
    [System.Serializable]
    public enum screen
    {
        /// <summary>
        /// Member names are sent to analytics through ToString, so renaming a member changes the
        /// logged values.
        /// </summary>
        Loading, //0
        AccountLogin, //1
        Roulette, //2
        AttackIsland, //3
        StealIsland, //4
        Building, //5
        BuildingPopup, //6
        Idle, //7
        Treasure, //8
        ChestPopup, //9
        StoreGems, //10
        StoreItems, //11
        StoreDaily, //12
        Menu, //13
        ContextualOffer, //14
        StoreConfirmation, //15
        OutOfGems, //16
        Settings, //17
        Newsfeed, //18
        FriendsList, //19
        RewardsList, //20
        Leaderboards, //21
        GoogleAssociate, //22
        FacebookAssociate, //23
        GoogleAlreadyAssociate, //24
        FacebookAlreadyAssociate, //25
        FacebookRewards, //26
        GoogleRewards, //27
        PetList, //28
        PetRoom, //29
        PetMissions, //30
        FeatureUnlock, //31
        RateUs, //32
        Workers, //33
        /// <summary>
        /// Members from here on carry no index comment; continuing the count, IslandComplete is 34.
        /// </summary>
        IslandComplete,
        NewChestSystemPopup,
        ContextualPopup,
        OutOfSpins,
        Stats,
        LeaderboardsPromotion,
        LeaderboardsResults,
    }

    /// <summary>
    /// Pushes the screen onto the open stack even if it is already there, then records it in the
    /// history.
    /// </summary>
    public static void SetScreen(screen screenName)
    {
        s_instance.m_openedScreens.Insert(0, screenName);
        UpdateScreen(screenName);
    }

    /// <summary>
    /// Example: with history [Roulette, Building, Idle], showing Menu removes Idle, which gives
    /// [Menu, Roulette, Building]. This is logged as Screen=Menu, Last1=Roulette, Last2=Building.
    /// </summary>
    static void UpdateScreen(screen screenName)
    {
        if (s_instance.m_screens.Count >= 3)
        {
            s_instance.m_screens.RemoveAt(s_instance.m_screens.Count - 1);
        }

        s_instance.m_screens.Insert(0, screenName);

        Dictionary<string, string> paramList = new Dictionary<string, string>
        {
            { "Screen", s_instance.m_screens[0].ToString() }
        };

        if (s_instance.m_screens.Count > 1)
        {
            paramList.Add("Last1", s_instance.m_screens[1].ToString());
        }

        if (s_instance.m_screens.Count > 2)
        {
            paramList.Add("Last2", s_instance.m_screens[2].ToString());
        }

        // The purchase total is added only after the application reports that its start has
        // completed.
        if (MVCApplication.instance && MVCApplication.instance.StartCompleted)
        {
            paramList.Add("Purchases_Total", MVCApplication.instance.model.UserModel.Analytics.PurchasesTotal.ToString());
        }

        AnalyticsPlugin.LogEvent("Screen", paramList);

        CheckScreenUpdate(screenName);
    }

    /// <summary>
    /// Shows the shop buttons on Roulette, Building and Idle once gameStatus reaches
    /// GAMEPLAY_DEFAULT, a comparison that depends on the enum's order. On every other screen the
    /// buttons are hidden.
    /// </summary>
    public static void CheckScreenUpdate(screen toScreen)
    {
        MVCApplication app = MVCApplication.instance;

        switch (toScreen)
        {
            case screen.Roulette:
                {
                    // The Roulette HUD refresh and the startup tutorials run only while the island
                    // is not complete and the application has nothing queued.
                    if (app.gameStatus != GameStatus.ISLAND_COMPLETE && !app.HasQueue)
                    {
                        // The upgradability check runs in the callback, after the slice button
                        // value has been updated, and it is passed EnableAllTouches as its own
                        // callback.
                        app.view.rouletteView.UpdateSliceUpgradeButtonValue(delegate () {
                            MVCApplication.instance.view.rouletteView.CheckIfUpgradable(false, false, MVCApplication.instance.hudManager.interactionManager.EnableAllTouches);
                        });

                        // Actualiza el valor de cantidad de tiradas
                        app.view.rouletteView.UpdateSpinsValueHUD(false);

                        // Checkea los tutoriales de Inicio
                        app.hudManager.CheckStartupTutorials(false, null);
                    }

                    if (app.gameStatus >= GameStatus.GAMEPLAY_DEFAULT)
                    {
                        app.hudManager.upperHUDHandler.SetShopButtonsActive(true);

                        if (!string.IsNullOrEmpty(AnalyticsPlugin.LinkFriendCode))
                        {
                            SocialManager.instance.AnswerInviteRequest(AnalyticsPlugin.LinkFriendCode, true, true, false, null);
                            // Cleared after answering, so the same pending code is not answered
                            // again on a later visit.
                            AnalyticsPlugin.LinkFriendCode = string.Empty;
                        }
                    }
                    app.view.deckView.vipPassHUDItem.SetVipPass();
                    break;
                }
            case screen.Building:
                {
                    if (app.gameStatus >= GameStatus.GAMEPLAY_DEFAULT)
                    {
                        app.hudManager.upperHUDHandler.SetShopButtonsActive(true);
                    }
                    break;
                }
            case screen.Idle:
                {
                    if (app.gameStatus >= GameStatus.GAMEPLAY_DEFAULT)
                    {
                        app.hudManager.upperHUDHandler.SetShopButtonsActive(true);
                    }
                    break;
                }
            default:
                {
                    // The null checks along the curScene chain let the default case run when no
                    // scene HUD is present.
                    if (app && app.curScene && app.curScene.hudManager && app.curScene.hudManager.upperHUDHandler)
                    {
                        app.hudManager.upperHUDHandler.SetShopButtonsActive(false);
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Acts only when curScreen is on top of the open stack. It pops that screen and re-reports the
    /// screen now on top without pushing it again. Another screen must be open beneath curScreen,
    /// because index 0 is read right after the removal.
    /// </summary>
    public static void BackPreviousScreen(screen curScreen)
    {
        if (s_instance.m_openedScreens[0] == curScreen)
        {
            RemoveScreen(s_instance.m_openedScreens[0]);

            UpdateScreen(s_instance.m_openedScreens[0]);
        }
    }

    /// <summary>
    /// Goes back from whichever screen is currently on top.
    /// </summary>
    public static void BackPreviousScreen()
    {
        BackPreviousScreen(s_instance.m_openedScreens[0]);
    }

    /// <summary>
    /// Removes any screen passed as param 
    /// </summary>
    /// <param name="screenName"></param>
    public static void RemoveScreen(screen screenName)
    {
        // Removes the first occurrence wherever it sits in the stack, and updates neither the
        // history nor analytics.
        if (s_instance.m_openedScreens.Contains(screenName))
        {
            s_instance.m_openedScreens.Remove(screenName);
        }
    }

    /// <summary>
    /// The first enabled instance becomes the singleton, forwards threaded log messages to
    /// AnalyticsPlugin.LogError and survives scene loads. Any later instance destroys only this
    /// component, not its GameObject.
    /// </summary>
    public void OnEnable()
    {
        if (s_instance == null)
        {
            s_instance = this;
            Application.logMessageReceivedThreaded += AnalyticsPlugin.LogError;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(this);
        }
    }

    /// <summary>
    /// Only the singleton unsubscribes the log handler, matching the single subscription made in
    /// OnEnable.
    /// </summary>
    public void OnDestroy()
    {
        if (s_instance == this)
        {
            s_instance = null;
            Application.logMessageReceivedThreaded -= AnalyticsPlugin.LogError;
        }
    }
}
