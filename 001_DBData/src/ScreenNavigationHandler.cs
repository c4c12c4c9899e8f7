/*
 * Routes the game's HUD navigation. It tracks whether the view shows the upper section or the
 * lower one, which lower screen is current (roulette, construction, attack or steal), and whether
 * the main-options or missions side menu is open. Swipes, the back button and menu buttons read
 * these fields to choose a transition. Each transition moves HUD handlers, fires animator triggers
 * and sounds, and reports the screen to FlowManager. Most transitions disable touches or block the
 * back button first, then restore them with delayed calls timed to the animations. Start
 * subscribes BackButton to the interaction manager's back event once it exists, and OnDestroy
 * removes it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Firebase.Analytics;

public class ScreenNavigationHandler : MVCElement
{
    #region Vars

    public GameObject IslandAndRouletteCanvas;
    public GameObject WorkersAndMapCanvas;
    public GameObject mainOverlay;

    /// <summary>
    /// Objects that SetActivateLowerScreen toggles as a group: shown with the lower section and
    /// hidden once the upper section takes over.
    /// </summary>
    public System.Collections.Generic.List<GameObject> gameObjToDeactivateOnGameplay;

    public RouletteHUDHandler rouletteHUDHandler;
    public ConstructionHUDHandler constructionHUDManager;
    public AttackHUDHandler attackHUDHandler;
    public CashKingHUDHandler cashKingHUDHandler;
    public WorkersHUDHandler workersHUDHandler;
    public MainOptionsHUDHandler mainOptionsHUDHandler;
    public QuestHUDManager questHUDManager;

    public Animator pnlMain;
    public Animator pnlMainWorkers;
    public Animator transitionAnimator;

    /// <summary>
    /// Current lower screen; the GoTo methods compare against it to skip a transition that is
    /// already done, and set it when they move.
    /// </summary>
    public BottomGameScreens currentBottomGameScreen;
    /// <summary>
    /// Upper or Lower; GoToUpperScreens and GoToLowerScreens only act when it differs, so repeated
    /// calls do not replay the transition or its sounds.
    /// </summary>
    public GameplayScreenSection currentGameplayScreenSection;
    public UpperGameScreens currentUpperGameScreen = UpperGameScreens.Workers;

    /// <summary>
    /// True while the main options menu is open; MoveMainMenu and ResetLateralMenus write it, and
    /// swipes and the back button read it so input goes to the open menu first.
    /// </summary>
    private bool isMainActive = false;
    /// <summary>
    /// True while the missions menu is open; written by MoveMissionMenu and ResetLateralMenus.
    /// </summary>
    private bool isMissionActive = false;

    /// <summary>
    /// Bottom content and island panel that PanToAttack shifts vertically by the same amount.
    /// </summary>
    public RectTransform m_variableContentBottom;
    public RectTransform m_pnlisland_Roulette;

    /// <summary>
    /// Button on mainOverlay, cached in Awake. Its single click listener is swapped so a tap on the
    /// overlay closes whichever side menu opened it.
    /// </summary>
    Button _button = null;

    #endregion

    #region Calls

    // Use this for initialization
    private IEnumerator Start()
    {
        // Waits one frame at a time until the app, its HUD manager and its interaction manager all
        // exist; subscribing earlier would hit a null reference.
        while (app == null || app.hudManager == null || app.hudManager.interactionManager == null)
        {
            yield return null;
        }

        app.hudManager.interactionManager.OnBackButtonEvent += BackButton;
    }

    //Unsubscribe delegate when game is off
    public void OnDestroy()
    {
        app.hudManager.interactionManager.OnBackButtonEvent -= BackButton;
    }
    /// <summary>
    /// Back priority: an open main menu is handled first, where the social panel moves if it is
    /// enabled and otherwise the menu closes. Next, the upper section returns to the lower one, and
    /// construction returns to roulette. On the roulette screen the app is sent to the background
    /// instead of closing. An open missions menu has no branch here.
    /// </summary>
    public void BackButton()
    {
        if (isMainActive)
        {
            if (mainOptionsHUDHandler.isSocialEnabled)
            {
                MoveSocialMenuHUD();
            }
            else
            {
                MoveMainOptionsMenuByButton();
            } 
        }
        else
        {
            if (currentGameplayScreenSection == GameplayScreenSection.Upper)
            {
                GoToLowerScreens();
            }
            else if (currentGameplayScreenSection == GameplayScreenSection.Lower)
            {
                if (currentBottomGameScreen == BottomGameScreens.Construction)
                {
                    GoToRouletteHUD();
                }
                else if (currentBottomGameScreen == BottomGameScreens.Roulette)
                {
                    // Uses Unity's UnityPlayer.currentActivity to call Android's
                    // Activity.moveTaskToBack(true), which keeps the game running behind the home
                    // screen.
                    AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                    AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
                    currentActivity.Call<bool>("moveTaskToBack", true);
                }
            }
        }
    }

    void Awake()
    {
        _button = mainOverlay.GetComponent<Button>();
    }

    /// <summary>
    /// Only logs two Firebase events around setting the analytics current screen; HUD state is
    /// untouched, as in ChangeScreenTwo.
    /// </summary>
    public void ChangeScreenOne()
    {
        FirebaseAnalytics.LogEvent("screenChange11");
        FirebaseAnalytics.SetCurrentScreen("screen_test_name1", "screen_test_class1");
        FirebaseAnalytics.LogEvent("screenChange12");
    }

    public void ChangeScreenTwo()
    {
        FirebaseAnalytics.LogEvent("screenChange21");
        FirebaseAnalytics.SetCurrentScreen("screen_test_name2", "screen_test_class2");
        FirebaseAnalytics.LogEvent("screenChange22");
    }

    #endregion

    #region Navigation Functions
    /// <summary>
    /// With the main menu open, pnlMain is reactivated and the menu closes. Otherwise swipes only
    /// act when the status is after TUTORIAL_REVENGE and up to GAMEPLAY_DEFAULT and no side menu is
    /// open. On construction, the missions menu opens if the pet-quests panel button is shown and
    /// interactable. Any other lower screen goes to construction. The upper section pages workers
    /// forward.
    /// </summary>
    public void LeftSwipe()
    {
        if (isMainActive)
        {
            MVCApplication.instance.hudManager.screenNavigationHandler.pnlMain.gameObject.Activate();
            MoveMainOptionsMenuByButton();
        }
        else if (app.gameStatus > GameStatus.TUTORIAL_REVENGE && app.gameStatus <= GameStatus.GAMEPLAY_DEFAULT && !isMainActive && !isMissionActive)
        {
            if (currentGameplayScreenSection == GameplayScreenSection.Lower)
            {
                if (currentBottomGameScreen == BottomGameScreens.Construction && app.hudManager.popUpsHandler.petQuestsPopup.m_panelButton.activeInHierarchy
                    && app.hudManager.popUpsHandler.petQuestsPopup.m_panelButton.GetComponent<Button>().interactable)
                {
                    MoveMissionsMenuByButton();
                }
                else
                {
                    GoToConstructHUD();
                }

            }
            else if (currentGameplayScreenSection == GameplayScreenSection.Upper)
            {
                if (workersHUDHandler.isEnabled)
                {
                    workersHUDHandler.MoveNext();
                }
            }
        }
    }

    /// <summary>
    /// Mirror of LeftSwipe. An open missions menu closes only while the main button is active,
    /// enabled and interactable. On the lower section, roulette opens the main options menu and any
    /// other lower screen goes to roulette. The upper section pages workers back.
    /// </summary>
    public void RightSwipe()
    {
        if (isMissionActive && mainOptionsHUDHandler.mainButton.isActiveAndEnabled && mainOptionsHUDHandler.mainButton.GetComponent<Button>().interactable)
        {
            MoveMissionsMenuByButton();
        }
        else if (app.gameStatus > GameStatus.TUTORIAL_REVENGE && app.gameStatus <= GameStatus.GAMEPLAY_DEFAULT && !isMainActive && !isMissionActive)
        {
            if (currentGameplayScreenSection == GameplayScreenSection.Lower)
            {
                if (currentBottomGameScreen == BottomGameScreens.Roulette)
                {
                    MoveMainOptionsMenuByButton();
                }
                else
                {
                    GoToRouletteHUD();
                }
            }
            else if (currentGameplayScreenSection == GameplayScreenSection.Upper)
            {
                if (workersHUDHandler.isEnabled)
                {
                    workersHUDHandler.MovePrevious();
                }
            }
        }
    }

    public void GoToUpperScreens()
    {
        // Nothing happens before GAMEPLAY_DEFAULT, so tutorial statuses cannot reach the upper
        // section.
        if (app.gameStatus < GameStatus.GAMEPLAY_DEFAULT)
        {
            return;
        }

        if (currentGameplayScreenSection != GameplayScreenSection.Upper)
        {
            app.view.rewardVideoView.HideBunny();

            currentGameplayScreenSection = GameplayScreenSection.Upper;

            transitionAnimator.SetTrigger("GoToIdle");

            SoundManager.instance.PlaySoundEffect("Play_TransitionRouletteToIdle");

            // Touches and the back button are locked before the delayed swaps below, so no input
            // lands while both sections are changing.
            app.hudManager.interactionManager.DisableAllTouches();

            BlockBackButton(true);
            // Lower objects hide at 0.5 s and the upper canvas shows at 0.6 s, after the GoToIdle
            // animation has started. The callback passed to StartIdleScreen later releases the
            // back button.
            this.ExecuteDelayed(SetActivateLowerScreen, false, 0.5f);
            this.ExecuteDelayed(SetActivateUpperScreen, true, true,  0.6f);

            CheckPowerUp();
        }
    }

    public void GoToLowerScreensByButton()
    {
        SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");

        GoToLowerScreens();
    }

    /// <summary>
    /// Unlike GoToUpperScreens, the section swap here happens at once. The back button is released
    /// after 1 s. Touches come back here only for construction with logScreen true; roulette, or
    /// logScreen false, leaves them disabled in this method.
    /// </summary>
    public void GoToLowerScreens(bool logScreen = true)
    {
        if (currentGameplayScreenSection != GameplayScreenSection.Lower)
        {
            currentGameplayScreenSection = GameplayScreenSection.Lower;

            app.hudManager.interactionManager.DisableAllTouches();
            BlockBackButton(true);

            transitionAnimator.SetTrigger("BackFromIdle");

            SoundManager.instance.PlaySoundEffect("Play_TransitionIdleToRoulette");

            SetActivateLowerScreen(true);
            // With canActivate false only the canvas is hidden, and the second argument is not
            // read on that path.
            SetActivateUpperScreen(false, false);

            SoundManager.instance.TransitionBackSnapshot(SoundManager.instance.shortSnapshotTransitionTime);
            this.ExecuteDelayed(()=> { BlockBackButton(false); },  1f);

            // BackToIslandOnComplete passes false, which skips the FlowManager update and the
            // touch re-enable.
            if (logScreen)
            {
                if (currentBottomGameScreen == BottomGameScreens.Roulette)
                {
                    FlowManager.SetScreen(FlowManager.screen.Roulette);
                }
                else if (currentBottomGameScreen == BottomGameScreens.Construction)
                {
                    FlowManager.SetScreen(FlowManager.screen.Building);
                    this.ExecuteDelayed(()=> { app.hudManager.interactionManager.EnableAllTouches(); }, 0.5f);
                }
            }

            CheckPowerUp();
        }
    }

    /// <summary>
    /// Also snaps the sky to its build idle state, but only when construction is the current lower
    /// screen.
    /// </summary>
    public void SetActivateLowerScreen(bool canActivate)
    {
        for (int i = 0; i < gameObjToDeactivateOnGameplay.Count; i++)
        {
            gameObjToDeactivateOnGameplay[i].SetActive(canActivate);
        }

        if (currentBottomGameScreen == BottomGameScreens.Construction)
        {
            // Clearing all three triggers first stops one still pending from an earlier transition
            // from firing after toBuildIdle.
            app.view.rouletteView.skyAnimator.ResetTrigger("toBuildIdle");
            app.view.rouletteView.skyAnimator.ResetTrigger("moveSkyToIdle");
            app.view.rouletteView.skyAnimator.ResetTrigger("moveSkyToBuild");
            app.view.rouletteView.skyAnimator.SetTrigger("toBuildIdle");
        }
    }

    public void SetActivateUpperScreen(bool canActivate, bool resetStartingScreen = true)
    {
        WorkersAndMapCanvas.gameObject.SetActive(canActivate);

        if (canActivate)
        {
            // Runs once StartIdleScreen completes. It clears the back-button block at once, then
            // fires Loaded, then clears it again after 1.5 s.
            workersHUDHandler.StartIdleScreen(()=> {
                app.hudManager.interactionManager.BlockBackButton = false;
                transitionAnimator.SetTrigger("Loaded");
                this.ExecuteDelayed(BlockBackButton, false, 1.5f);
            }, resetStartingScreen);
        }
    }

    /// <summary>
    /// Sets the interaction manager's BlockBackButton flag; the ExecuteDelayed calls in this class
    /// use it to restore the back button after animations.
    /// </summary>
    public void BlockBackButton(bool block)
    {
        app.hudManager.interactionManager.BlockBackButton = block;
    }

    public void GoToWorkersHUD()
    {
        workersHUDHandler.ShowWorkersHUD();
    }

    public void GoToConstructHUD()
    {
        // Refused while the roulette is spinning or when construction is already current.
        if (currentBottomGameScreen != BottomGameScreens.Construction && !app.model.RouletteModel.rouletteReference.isSpinning)
        {
            app.view.rewardVideoView.HideBunny();

            FlowManager.SetScreen(FlowManager.screen.Building);

            // The same MoveObject pair is called by GoToRouletteHUD in the opposite transition.
            rouletteHUDHandler.MoveObject();
            constructionHUDManager.MoveObject();

            currentBottomGameScreen = BottomGameScreens.Construction;
            app.hudManager.interactionManager.DisableAllTouches();
            // Touches return and roulette visibility is recomputed 1 s later, once the slide has
            // played.
            this.ExecuteDelayed(app.hudManager.interactionManager.EnableAllTouches, 1f);
            this.ExecuteDelayed(app.model.RouletteModel.SetRouletteVisibility, 1.0f);

            SoundManager.instance.PlaySoundEffect(AudioNames.Play_TransitionRouletteToBuild.ToString());

            CheckPowerUp();
        }
    }

    public void GoToRouletteHUD()
    {
        if (currentBottomGameScreen != BottomGameScreens.Roulette)
        {
            // currentBottomGameScreen is set before SetRouletteVisibility runs here. Touches are
            // disabled and not re-enabled in this method.
            currentBottomGameScreen = BottomGameScreens.Roulette;

            app.model.RouletteModel.SetRouletteVisibility();

            rouletteHUDHandler.MoveObject();
            constructionHUDManager.MoveObject();

            app.hudManager.interactionManager.DisableAllTouches();

            app.model.IslandsModel.PlayerIsland.DisableActionButtons();

            app.view.rouletteView.skyAnimator.ResetTrigger("toBuildIdle");
            app.view.rouletteView.skyAnimator.ResetTrigger("moveSkyToIdle");
            app.view.rouletteView.skyAnimator.ResetTrigger("moveSkyToBuild");
            app.view.rouletteView.skyAnimator.SetTrigger("moveSkyToIdle");

            SoundManager.instance.PlaySoundEffect(AudioNames.Play_TransitionBuildToRoulette.ToString());
            SoundManager.instance.TransitionAudioSnapshots("Default", SoundManager.instance.longSnapshotTransitionTime, false, null);

            // FlowManager records the roulette screen only after the 1 s transition.
            this.ExecuteDelayed(FlowManager.SetScreen, FlowManager.screen.Roulette, 1f);

            app.InGamePlayNotify("go.to.roulette.hud");

            CheckPowerUp();
        }
    }

    public void GoToAttackHUD()
    {
        // Only starts from a non-construction screen. The options panel is hidden and roulette
        // visibility is recomputed 2 s later; touches are not changed.
        if (currentBottomGameScreen != BottomGameScreens.Construction)
        {
            attackHUDHandler.gameObjectReference.Activate();
            attackHUDHandler.MoveObject();

            SoundManager.instance.PlaySoundEffect(AudioNames.Attack_IslandTransition.ToString());

            mainOptionsHUDHandler.panelRect.gameObject.Deactivate();

            currentBottomGameScreen = BottomGameScreens.Attack;
            this.ExecuteDelayed(app.model.RouletteModel.SetRouletteVisibility, 2.0f);
        }
    }

    /// <summary>
    /// Slides the roulette HUD and its button and the construction HUD out with an ease-in, then
    /// runs startCB after 1 s. BackFromGameStart reverses this with ease-out and also disables
    /// touches before its callback.
    /// </summary>
    public void GoToGameStart(System.Action startCB)
    {
        rouletteHUDHandler.ShowHUDAndButton(false, "EaseInSine");
        constructionHUDManager.MoveOut(true, "EaseInSine");

        this.ExecuteDelayed(startCB, 1f);
    }

    public void BackFromGameStart(System.Action backCB)
    {
        rouletteHUDHandler.ShowHUDAndButton(true, "EaseOutSine");
        constructionHUDManager.MoveOut(false, "EaseOutSine");

        app.hudManager.interactionManager.DisableAllTouches();
        this.ExecuteDelayed(backCB, 1f);
    }

    public void GoToCashKingHUD()
    {
        // Same guard as GoToAttackHUD. Here roulette visibility updates at once, and only gestures
        // are disabled rather than all touches.
        if (currentBottomGameScreen != BottomGameScreens.Construction)
        {
            cashKingHUDHandler.gameObjectReference.Activate();
            cashKingHUDHandler.MoveObject();

            SoundManager.instance.PlaySoundEffect(AudioNames.Steal_IslandTransition.ToString());

            mainOptionsHUDHandler.panelRect.gameObject.Deactivate();

            currentBottomGameScreen = BottomGameScreens.Steal;
            app.model.RouletteModel.SetRouletteVisibility();

            app.hudManager.interactionManager.DisableGestures();
        }
    }

    /// <summary>
    /// Reverse of the attack transition (AttackStartProcess and GoToAttackHUD): the target island
    /// slides out and is reset once hidden, the view pans back, the player's island, the roulette
    /// and the spin deck come back in, and the options panel shows again. The confirm that
    /// ended the attack took the touches away, so they come back once the 2 s slide is over.
    /// </summary>
    public void BackFromAttackHUD()
    {
        attackHUDHandler.MoveObject();
        PanToAttack(60f);
        MoveCurrentIslandOutOfScreen();
        rouletteHUDHandler.MoveObject();
        app.view.deckView.SetDeckBackFromAttack();
        app.view.rouletteView.PlaySkyMovementAnimation();

        mainOptionsHUDHandler.panelRect.gameObject.Activate();

        currentBottomGameScreen = BottomGameScreens.Roulette;
        app.model.RouletteModel.SetRouletteVisibility();

        this.ExecuteDelayed(attackHUDHandler.ResetAttackIsland, 2f);
        this.ExecuteDelayed(FlowManager.SetScreen, FlowManager.screen.Roulette, 2f);
        this.ExecuteDelayed(app.hudManager.interactionManager.EnableAllTouches, 2f);
    }

    /// <summary>
    /// Reverse of the steal transition (StartStealProcess and GoToCashKingHUD): the rivals leave as
    /// between two steal rounds, but with the plain exit. After that 1 s the steal panel is
    /// dismissed and its islands reset for the next steal, the deck and pet come back from steal
    /// mode, the player's island and the roulette come back in with the idle music, and the
    /// options panel shows again. Touches come back once the roulette has slid in.
    /// </summary>
    public void BackFromCashKingHUD()
    {
        cashKingHUDHandler.MoveIslandToCamera(false);
        SoundManager.instance.PlaySoundEffect(AudioNames.Steal_TransitionBack.ToString());

        this.ExecuteDelayed(() =>
        {
            app.view.rouletteView.StopSkyLoopAnimation();
            cashKingHUDHandler.DismissHUD();
            cashKingHUDHandler.ResetCashKing();
            app.controller.deckController.BackFromSteal();
            MoveCurrentIslandOutOfScreen();
            rouletteHUDHandler.MoveObject();
            CrossFadeToIdleMusic();

            mainOptionsHUDHandler.panelRect.gameObject.Activate();

            currentBottomGameScreen = BottomGameScreens.Roulette;
            app.model.RouletteModel.SetRouletteVisibility();
            FlowManager.SetScreen(FlowManager.screen.Roulette);
        }, 1f);

        this.ExecuteDelayed(app.hudManager.interactionManager.EnableAllTouches, 2f);
    }
    #endregion

    #region HUD Animations

    /// <summary>
    /// Used when leaving the steal screen: crossfades to the idle music and returns the audio
    /// snapshot to Default over the long transition time.
    /// </summary>
    private void CrossFadeToIdleMusic()
    {
        SoundManager.instance.CrossFadeMusics("Music_Idle", true);
        SoundManager.instance.TransitionAudioSnapshots("Default", SoundManager.instance.longSnapshotTransitionTime, false, null);
    }

    private void MoveCurrentIslandOutOfScreen()
    {
        constructionHUDManager.MoveIslandOut();
    }

    /// <summary>
    /// Called 1 s after each side-menu move, so taps on the overlay during the slide are ignored.
    /// </summary>
    private void EnableBlockerButton()
    {
        _button.interactable = true;
    }

    /// <summary>
    /// On the lower construction screen, the first damaged building base hides notifications and,
    /// after 0.5 s, force-shows the repair-all power-up. Its second argument is true only in
    /// GAMEPLAY_DEFAULT, and break keeps this to one call. Anywhere else, or with nothing damaged,
    /// the power-up HUD is dismissed and notifications return after 0.5 s. For example, on the
    /// roulette screen the loop is skipped, so the dismiss path always runs.
    /// </summary>
    public void CheckPowerUp()
    {
        bool has_issues = false;
        if (currentGameplayScreenSection == GameplayScreenSection.Lower && currentBottomGameScreen == BottomGameScreens.Construction)
        {
            for (int i = 0; i < app.model.IslandsModel.PlayerIsland.BuildingBases.Count; i++)
            {
                if (app.model.IslandsModel.PlayerIsland.BuildingBases[i].IsDamaged)
                {
                    has_issues = true;

                    mainOptionsHUDHandler.ShowNotifications(false);

                    this.ExecuteDelayed(() =>
                    {
                        app.hudManager.powerUpHud.ForceShow(DBData.UserResourcesKey.CRepairAllBuildings, app.gameStatus == GameStatus.GAMEPLAY_DEFAULT , true);
                    }, 0.5f);
                    break;
                }
            }
        }

        if(!has_issues)
        {
            app.hudManager.powerUpHud.Dismiss();
            this.ExecuteDelayed(() =>
            {
                mainOptionsHUDHandler.ShowNotifications(true);
            }, 0.5f);
        }
    }

    public void MoveSocialMenuHUD()
    {
        mainOptionsHUDHandler.MoveSocialMenuHUD();
    }

    /// <summary>
    /// Closes the main menu, then goes to roulette when rouletteHUDHandler.isEnabled is false.
    /// Otherwise FlowManager steps back from the Menu screen that MoveMainOptionsMenuByButton
    /// pushed.
    /// </summary>
    public void MenuToGameplay()
    {
        SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");

        MoveMainMenu(0, false);
        if (!rouletteHUDHandler.isEnabled)
        {
            GoToRouletteHUD();
        }
        else
        {
            FlowManager.BackPreviousScreen();
        }
    }

    /// <summary>
    /// Same pattern as MenuToGameplay, with the construction screen.
    /// </summary>
    public void MenuToConstruct()
    {
        SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");

        MoveMainMenu(0, false);
        if (!constructionHUDManager.isEnabled)
        {
            GoToConstructHUD();
        }
        else
        {
            FlowManager.BackPreviousScreen();
        }
    }

    /// <summary>
    /// Closes the main menu and goes to the upper section; GoToUpperScreens still ignores this
    /// before GAMEPLAY_DEFAULT.
    /// </summary>
    public void MenuToMap()
    {
        SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");

        MoveMainMenu(0, false);
        GoToUpperScreens();
        GoToWorkersHUD();
    }

    public void GoToMapScreenOnComplete()
    {
        // The flag is set before ShowWorkersHUD runs.
        workersHUDHandler.fromIslandComplete = true;
        workersHUDHandler.ShowWorkersHUD();
        workersHUDHandler.HideHUDSOnComplete();

        GoToUpperScreens();
    }

    public void BackToIslandOnComplete()
    {
        // False skips the screen logging and the touch re-enable in GoToLowerScreens.
        GoToLowerScreens(false);

        app.view.deckView.ShowDeck(false);

        constructionHUDManager.MoveIslandBackOnComplete(2f);
    }
    #endregion

    #region Lateral Menus

    /// <summary>
    /// Signal -1, 0 or 1 puts both main panels at x -360, 0 or 360. Instant mode writes both
    /// positions directly. The tween starts from pnlMain's current position only, and
    /// MoveMainGuiElement copies each value to both panels so they stay aligned.
    /// </summary>
    private void SlideMainCanvas(int signal, bool instant)
    {
        RectTransform rt = pnlMain.GetComponent<RectTransform>();
        RectTransform rt2 = pnlMainWorkers.GetComponent<RectTransform>();

        float from = 360 * signal;

        if (instant)
        {
            rt.anchoredPosition = new Vector2(from, 0);
            rt2.anchoredPosition = new Vector2(from, 0);
        }
        else
        {
            iTween.ValueTo(rt.gameObject, iTween.Hash("from", rt.anchoredPosition, "to", new Vector2(from, 0), "time", 0.5f, "easeType", "EaseInSine", "onupdatetarget", this.gameObject, "onupdate", "MoveMainGuiElement"));
        }
    }

    /// <summary>
    /// iTween calls this by the name given in SlideMainCanvas, so a rename must change that string
    /// too.
    /// </summary>
    public void MoveMainGuiElement(Vector2 position)
    {
        RectTransform rt = pnlMain.GetComponent<RectTransform>();
        RectTransform rt2 = pnlMainWorkers.GetComponent<RectTransform>();

        rt.anchoredPosition = position;
        rt2.anchoredPosition = position;
    }

    /// <summary>
    /// Tweens two values over 1 s, each from its current position up by pan. For example,
    /// offsetMin.y of 0 with pan 60 ends at 60. BackFromAttackHUD passes 60.
    /// </summary>
    public void PanToAttack(float pan)
    {

        iTween.ValueTo(pnlMain.gameObject, iTween.Hash("from", m_variableContentBottom.offsetMin.y, "to", m_variableContentBottom.offsetMin.y + pan, "time", 1.0f, "easeType", "EaseInSine", "onupdatetarget", this.gameObject, "onupdate", "PanToAttackVariable"));
        iTween.ValueTo(pnlMain.gameObject, iTween.Hash("from", m_pnlisland_Roulette.anchoredPosition.y, "to", m_pnlisland_Roulette.anchoredPosition.y + pan, "time", 1.0f, "easeType", "EaseInSine", "onupdatetarget", this.gameObject, "onupdate", "PanToAttackIsland"));
    }

    /// <summary>
    /// Each update zeroes offsetMax, then sets offsetMin to (0, value), so only the bottom edge
    /// moves.
    /// </summary>
    private void PanToAttackVariable(float value)
    {
        m_variableContentBottom.offsetMax = Vector2.zero;
        m_variableContentBottom.offsetMin = new Vector2(m_variableContentBottom.offsetMax.x, value);
    }

    private void PanToAttackIsland(float value)
    {
        m_pnlisland_Roulette.anchoredPosition = new Vector2(m_pnlisland_Roulette.anchoredPosition.x, value);
    }

    /// <summary>
    /// Maps signal to the panel flags: -1 sets the bottom flag, 1 sets the top flag, and 0 or any
    /// other value leaves both false.
    /// </summary>
    private void SlideMainMenu(int signal, bool instant)
    {
        bool topMenuX = false;
        bool bottomMenuX = false;

        switch (signal)
        {
            case -1:
                topMenuX = false;
                bottomMenuX = true;
                break;
            case 0:
                topMenuX = false;
                bottomMenuX = false;
                break;
            case 1:
                topMenuX = true;
                bottomMenuX = false;
                break;
        }

        mainOptionsHUDHandler.MovePanel(topMenuX, bottomMenuX, instant);
    }

    /// <summary>
    /// Same mapping as SlideMainMenu, but signal 1 also opens the quest HUD before the panel moves.
    /// </summary>
    private void SlideMissionMenu(int signal, bool instant)
    {
        bool topMenuX = false;
        bool bottomMenuX = false;

        switch (signal)
        {
            case -1:
                topMenuX = false;
                bottomMenuX = true;
                break;
            case 0:
                topMenuX = false;
                bottomMenuX = false;
                break;
            case 1:
                questHUDManager.Open();

                topMenuX = true;
                bottomMenuX = false;
                break;
        }

        questHUDManager.MovePanel(topMenuX, bottomMenuX, instant);
    }

    private void OnTapOverlayMenu()
    {
        MoveMainOptionsMenuByButton();
    }
    private void OnTapOverlayMissions()
    {
        MoveMissionsMenuByButton();
    }

    public void MoveMainOptionsMenuByButton()
    {
        // Ignored before GAMEPLAY_DEFAULT. After the toggle, isMainActive holds the new state.
        // Opening pushes the Menu screen; closing returns FlowManager to the previous screen.
        if (app.gameStatus < GameStatus.GAMEPLAY_DEFAULT)
        {
            return;
        }

        ToggleMainMenu();

        if (isMainActive)
        {
            FlowManager.SetScreen(FlowManager.screen.Menu);
            SoundManager.instance.TransitionAudioSnapshots("Menu", SoundManager.instance.shortSnapshotTransitionTime, true, null);
            SoundManager.instance.PlaySoundEffect("Play_PopUpOpen");
        }
        else
        {
            FlowManager.BackPreviousScreen();
            SoundManager.instance.TransitionBackSnapshot(SoundManager.instance.shortSnapshotTransitionTime);
            SoundManager.instance.PlaySoundEffect("Play_PopUpClose");
        }

    }

    /// <summary>
    /// Unlike the main menu, this makes no FlowManager call; only the audio snapshot and the open
    /// or close sound change.
    /// </summary>
    public void MoveMissionsMenuByButton()
    {
        if (app.gameStatus < GameStatus.GAMEPLAY_DEFAULT)
        {
            return;
        }

        ToggleMissionMenu();

        if (isMissionActive)
        {
            SoundManager.instance.TransitionAudioSnapshots("Menu", SoundManager.instance.shortSnapshotTransitionTime, true, null);
            SoundManager.instance.PlaySoundEffect("Play_PopUpOpen");
        }
        else
        {
            SoundManager.instance.TransitionBackSnapshot(SoundManager.instance.shortSnapshotTransitionTime);
            SoundManager.instance.PlaySoundEffect("Play_PopUpClose");
        }
    }

    private void ToggleMainMenu()
    {
        if (isMainActive)
        {
            MoveMainMenu(0, false);
        }
        else
        {

            MoveMainMenu(1, false);
        }
    }

    private void ToggleMissionMenu()
    {
        if (isMissionActive)
        {
            MoveMissionMenu(0, false);
        }
        else
        {
            MoveMissionMenu(1, false);
        }
    }

    /// <summary>
    /// A positive signal opens the menu and 0 or less closes it. The main menu and main canvas move
    /// by signal, and the missions menu by -signal. For example, 1 sets the main menu's top flag,
    /// puts the canvas at x 360, and sets the missions menu's bottom flag. On close, gestures come
    /// back only in GAMEPLAY_DEFAULT.
    /// </summary>
    public void MoveMainMenu(int signal, bool instant)
    {
        if (signal > 0)
        {
            mainOptionsHUDHandler.FillDataOptionsMenu();
            mainOverlay.Activate();
            app.hudManager.interactionManager.EnableOnlyHorizontalGesture();
            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(OnTapOverlayMenu);
            isMainActive = true;
        }
        else
        {
            mainOverlay.Deactivate();

            if (app.gameStatus == GameStatus.GAMEPLAY_DEFAULT)
            {
                app.hudManager.interactionManager.EnableGestures();
            }
            _button.onClick.RemoveAllListeners();
            isMainActive = false;
        }

        SlideMainMenu(signal, instant);
        SlideMainCanvas(signal, instant);
        SlideMissionMenu(-signal, instant);

        // The overlay button is disabled for 1 s so a tap during the slide cannot toggle the menu
        // back.
        _button.interactable = false;
        this.ExecuteDelayed(EnableBlockerButton, 1f);
    }

    /// <summary>
    /// Mirror of MoveMainMenu: signal 1 opens missions at the top flag, puts the canvas at x -360,
    /// and sets the main menu's bottom flag.
    /// </summary>
    public void MoveMissionMenu(int signal, bool instant)
    {
        if (signal > 0)
        {
            mainOverlay.Activate();
            app.hudManager.interactionManager.EnableOnlyHorizontalGesture();
            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(OnTapOverlayMissions);
            isMissionActive = true;
        }
        else
        {
            mainOverlay.Deactivate();

            if (app.gameStatus == GameStatus.GAMEPLAY_DEFAULT)
            {
                app.hudManager.interactionManager.EnableGestures();
            }

            _button.onClick.RemoveAllListeners();


            isMissionActive = false;
        }

        _button.interactable = false;
        this.ExecuteDelayed(EnableBlockerButton, 1f);

        SlideMissionMenu(signal, instant);
        SlideMainCanvas(-signal, instant);
        SlideMainMenu(-signal, instant);
    }

    /// <summary>
    /// Closes both side menus together. The Menu and PetMissions screens are removed from
    /// FlowManager only for a menu that was open, which is why the flags are read before they are
    /// cleared. All three panels then slide to 0; the overlay button's interactable state is left
    /// as it is.
    /// </summary>
    public void ResetLateralMenus(bool instant = false)
    {

        mainOverlay.Deactivate();

        if (app.gameStatus == GameStatus.GAMEPLAY_DEFAULT)
        {
            app.hudManager.interactionManager.EnableGestures();
        }

        _button.onClick.RemoveAllListeners();

        if (isMainActive)
        {
            FlowManager.RemoveScreen(FlowManager.screen.Menu);
        }
        if (isMissionActive)
        {
            FlowManager.RemoveScreen(FlowManager.screen.PetMissions);
        }

        isMissionActive = false;
        isMainActive = false;

        SlideMainMenu(0, instant);
        SlideMainCanvas(0, instant);
        SlideMissionMenu(0, instant);
    }

    #endregion
}
