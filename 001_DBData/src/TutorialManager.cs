/*
 * Runs the scripted first-play tutorial. It rigs the roulette so chosen slices win, moves a hand
 * pointer and message popups through the build, spin, attack, shield, steal and revenge steps,
 * writes fixed resource totals for each step, and at the end grants rewards and restores the
 * regular controllers. Progress is kept in app.gameStatus and saved through SetGameStatus, so
 * CheckTutorialStep can resume a restarted session: it drops the finished steps and restores that
 * step's resources. Two queues drive the flow. tutorialActions are handed one at a time to the
 * hand manager as its next action, and tutorialRouletteActions run from the roulette stop event,
 * indexed by tutorialRouletteSteps. StartTutorial must fill both queues before any step consumes
 * them.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class TutorialManager : MVCElement
{
    /// <summary>
    /// Positioned over the element being highlighted (a build item or the revenge button) each time
    /// overlayWithMask is activated.
    /// </summary>
    public RectTransform overlayMask;
    public Action currentTutorialAction;
    /// <summary>
    /// Index into tutorialRouletteActions of the action the next roulette stop runs.
    /// SetSliceFromAttackToShield, SetSliceToSteal and SetSliceFromStealToRevenge each raise it by
    /// one, and once it reaches the list count, stops do nothing.
    /// </summary>
    public int tutorialRouletteSteps;
    public GameObject overlayWithMask;
    /// <summary>
    /// One popup per character; ShowMessagePopup opens the first entry whose Character matches the
    /// requested one.
    /// </summary>
    public List<TutorialMessagePopup> tutorialMessageHUD;
    public TutorialHandManager tutorialHandManager;

    [HideInInspector] public int tutorialSteps = 3;

    /// <summary>
    /// Hand actions in tutorial order, filled by FillTutorialActionList. GetNextHandAction and
    /// RemoveActionsTaken both take from the front, so index 0 is always the next step not yet
    /// reached.
    /// </summary>
    List<Action> tutorialActions;
    /// <summary>
    /// Actions for roulette stops, in wheel-result order: Attack to Shield, after Shield, then
    /// Steal to Revenge.
    /// </summary>
    List<Action> tutorialRouletteActions;

    /// <summary>
    /// Unbought items among the first four category-one build items, rebuilt by every
    /// FillBuildingBuySequence call.
    /// </summary>
    public List<BuildPopUpItem> buildingBuySequence;

    /// <summary>
    /// Shown as the opponent's picture on the attack target panel when the revenge island is
    /// simulated.
    /// </summary>
    public Sprite m_jackJawsSprite;

    /// <summary>
    /// Latest sequencer started by TA_OpenToBuyBuilding, AfterBuildingGems or
    /// AllBuildingsPurchased; each of those replaces it with its own.
    /// </summary>
    public MethodSequencer _currentSequencer;

    /// <summary>
    /// Filled by TutorialOver with the localized spin and gem reward counts.
    /// </summary>
    public TextMeshProUGUI m_tutorialRewardSpinsText;
    public TextMeshProUGUI m_tutorialRewardGemsText;

    bool isFirstPlay = true;

    [Serializable]
    public enum character
    {
        Hoots,
        JackJaws
    }

    [Serializable]
    public class TutorialMessagePopup
    {
        public character Character;
        public TutorialMessageHUD tutorialMessageHUD;
    }

    /// <summary>
    /// Spins granted after the tutorial, read from the server JSON on every access. TutorialOver's
    /// text and EarnRewardsAfterTutorial's grant each use the value the data holds at that moment.
    /// </summary>
    int initialSpins
    {
        get { return app.serverJsonManager.GetIntField("Wheel_SpinsToEarnPostTutorial"); }
    }

    int initialGems
    {
        get { return app.serverJsonManager.GetIntField("GemsToEarnPostTutorial"); }
    }

    /// <summary>
    /// Runs MVCStart at once if the app has finished starting, otherwise subscribes so it runs when
    /// start completes; OnDisable removes that subscription.
    /// </summary>
    void OnEnable()
    {
        if (app.StartCompleted)
            MVCStart();
        else app.mvcStart += MVCStart;
    }

    /// <summary>
    /// Unhooks app start and two roulette events; the deceleration handler added by
    /// SubstribeRouletteDelegates is removed in OnDestroy instead.
    /// </summary>
    void OnDisable()
    {
        app.mvcStart -= MVCStart;
        Roulette.OnRouletteWaitForServer -= OnRouletteStart;
        Roulette.OnRouletteStop -= OnRouletteHasStopped;
    }

    void MVCStart()
    {
        // Only statuses strictly between NOT_STARTED and GAMEPLAY_DEFAULT count as mid-tutorial and
        // resume the flow.
        if (app.gameStatus > GameStatus.NOT_STARTED && app.gameStatus < GameStatus.GAMEPLAY_DEFAULT)
            RedirectTutorialFlow();
    }

    /// <summary>
    /// Runs the roulette action at index tutorialRouletteSteps, or nothing once the index passes
    /// the list. Trace: the Attack stop runs SetSliceFromAttackToShield, which moves the index to
    /// 1, so the Shield stop runs PostRouletteStopOnShield; SetSliceToSteal moves it to 2, so the
    /// Steal stop runs SetSliceFromStealToRevenge, which leaves it at 3 and ends the roulette
    /// actions.
    /// </summary>
    void OnRouletteHasStopped()
    {
        if (tutorialRouletteSteps < tutorialRouletteActions.Count)
            tutorialRouletteActions[tutorialRouletteSteps]();
    }

    /// <summary>
    /// Hooked to the start of the wheel's deceleration, so the hand pointer hides while the wheel
    /// slows down.
    /// </summary>
    void OnRouletteStart()
    {
        tutorialHandManager.DisableHand();
    }

    void Awake()
    {
    }

    /// <summary>
    /// Must run before the flow consumes either queue. Besides filling them, it destroys the
    /// regular interaction manager and puts the TutorialInteractionManager under this object in its
    /// place, so every later app.hudManager.interactionManager call reaches the tutorial version.
    /// </summary>
    public void StartTutorial()
    {
        FillTutorialActionList();            
        FillRouletteActionList();

        Destroy(app.hudManager.interactionManager.gameObject);
        app.hudManager.interactionManager = GetComponentInChildren<TutorialInteractionManager>();
        // The roulette object button stays non-interactable until the Shield, Steal or Revenge
        // step turns it back on.
        app.hudManager.screenNavigationHandler.rouletteHUDHandler.objectButton.GetComponent<Button>().interactable = false;
    }

    /// <summary>
    /// Locks the HUD before any step is set up: shop buttons and island touch are off, all touches
    /// are disabled and the main texts are refreshed.
    /// </summary>
    void RedirectTutorialFlow()
    {
        app.hudManager.upperHUDHandler.SetShopButtonsActive(false);
        app.hudManager.screenNavigationHandler.rouletteHUDHandler.islandTouchButton.interactable = false;
        app.hudManager.interactionManager.DisableAllTouches();
        app.hudManager.upperHUDHandler.UpdateMainTexts();
        FinishRedirectTutorialFlow();
    }

    /// <summary>
    /// Sets up controllers and the current step. If a friend link code is pending, it answers that
    /// invite and clears the code, so a later call does not answer it again.
    /// </summary>
    public void FinishRedirectTutorialFlow()
    {
        SetupScreenAndScriptsForTutorial();
        CheckTutorialStep();

        if (!string.IsNullOrEmpty(AnalyticsPlugin.LinkFriendCode))
        {
            SocialManager.instance.AnswerInviteRequest(AnalyticsPlugin.LinkFriendCode, true, true, true, () =>
            {
                SocialManager.CheckReferee();
            });

            AnalyticsPlugin.LinkFriendCode = string.Empty;
        }
    }

    /// <summary>
    /// Prepares the hand manager's actions before Hoots's opening lines start.
    /// </summary>
    void StartFirstPlay()
    {
        tutorialHandManager.InitiateActions();
        TA_Start();
    }

    /// <summary>
    /// Swaps in the tutorial island controller and hides the pet and the main options panel.
    /// DisposeAllTutorialRelated shows the panel again and UnlockFirstPet shows the pet.
    /// </summary>
    void SetupScreenAndScriptsForTutorial()
    {
        OverrideIslandController();

        app.view.petView.DeactivatePet();
        app.hudManager.screenNavigationHandler.mainOptionsHUDHandler.panelRect.gameObject.Deactivate();
    }

    /// <summary>
    /// Resumes at the step stored in app.gameStatus. Each case drops the hand actions (and later
    /// the roulette actions) already done, points the hand where needed and writes that step's
    /// resource totals, with cash reduced by what the island's buildings cost. A status that
    /// matches none of the cases only gets the attackNumber change.
    /// </summary>
    void CheckTutorialStep()
    {
        // For every status after TUTORIAL_START, the scene's TutorialIslandsController gets
        // attackNumber 2; FindObjectOfType must find one.
        if (app.gameStatus > GameStatus.TUTORIAL_START)
            FindObjectOfType<TutorialIslandsController>().attackNumber = 2;

        switch (app.gameStatus)
        {
            // Fresh start: runs the after-intro setup, logs the tutorial-begin event, starts
            // Hoots's opening and writes the starting resources.
            case GameStatus.TUTORIAL_START:
               
                (app.curScene as MVCMainScene).SetupAfterIntro();
                Firebase.Analytics.FirebaseAnalytics.LogEvent(Firebase.Analytics.FirebaseAnalytics.EventTutorialBegin);
                StartFirstPlay();
                app.view.rouletteView.PlaySkyMovementAnimation();

                //RESOURCES
                var resourcesStart = new DBData.UserResources();
                // Spins go down as the steps advance: 7 at start and at 50K, then 6, 5, 4, 3, and
                // 2, 2, 1 for build sequence, steal and revenge.
                resourcesStart.Add(DBData.UserResourcesKey.Spins, 7);
                // Cash is the step's base minus MoneySpentOnIsland; for example, with 12000
                // already spent, 50000 - 12000 gives 38000.
                resourcesStart.Add(DBData.UserResourcesKey.Cash, (50000d - MoneySpentOnIsland()));
                resourcesStart.Add(DBData.UserResourcesKey.Shields, 0);
                resourcesStart.Add(DBData.UserResourcesKey.Gems, 30);
                SetResources(resourcesStart);

                break;

            case GameStatus.TUTORIAL_SLICE_50K:
            {
                SetRouletteDummyData();
                // Drops TA_00 to TA_02, so GetNextHandAction below gives the spin-button tap
                // TA_FirstSpinWheel.
                RemoveActionsTaken(3);

                tutorialHandManager.SetHandTapGesture();
                tutorialHandManager.SetHandPosition(app.hudManager.screenNavigationHandler.rouletteHUDHandler.buttonRect.position);
                tutorialHandManager.SetHandSpineAnimation("tap", 1);
                GetNextHandAction();

                //RESOURCES
                var resources50K = new DBData.UserResources();
                resources50K.Add(DBData.UserResourcesKey.Spins, 7);
                resources50K.Add(DBData.UserResourcesKey.Cash, (50000d - MoneySpentOnIsland()));
                resources50K.Add(DBData.UserResourcesKey.Shields, 0);
                resources50K.Add(DBData.UserResourcesKey.Gems, 30);
                SetResources(resources50K);

                app.hudManager.upperHUDHandler.DisableShieldImages();
                break;
            }
            case GameStatus.TUTORIAL_SLICE_2K:
            {
                SetRouletteDummyData();
                // Four actions dropped, so the next hand action is TA_SpinWheel2k.
                RemoveActionsTaken(4);

                tutorialHandManager.SetHandTapGesture();
                tutorialHandManager.SetHandPosition(app.hudManager.screenNavigationHandler.rouletteHUDHandler.buttonRect.position);
                tutorialHandManager.SetHandSpineAnimation("tap", 1);
                GetNextHandAction();

                //RESOURCES
                var resources2K = new DBData.UserResources();
                resources2K.Add(DBData.UserResourcesKey.Spins, 6);
                resources2K.Add(DBData.UserResourcesKey.Cash, (100000d - MoneySpentOnIsland()));
                resources2K.Add(DBData.UserResourcesKey.Shields, 0);
                resources2K.Add(DBData.UserResourcesKey.Gems, 30);
                SetResources(resources2K);
                
                app.hudManager.upperHUDHandler.DisableShieldImages();
                break;
            }
            case GameStatus.TUTORIAL_SLICE_100K:
            {
                SetRouletteDummyData();
                // Five actions dropped, so the next hand action is TA_SpinWheel100k.
                RemoveActionsTaken(5);

                tutorialHandManager.SetHandTapGesture();
                tutorialHandManager.SetHandPosition(app.hudManager.screenNavigationHandler.rouletteHUDHandler.buttonRect.position);
                tutorialHandManager.SetHandSpineAnimation("tap", 1);
                GetNextHandAction();

                //RESOURCES
                var resources100K = new DBData.UserResources();
                resources100K.Add(DBData.UserResourcesKey.Spins, 5);
                resources100K.Add(DBData.UserResourcesKey.Cash, (102000d - MoneySpentOnIsland()));
                resources100K.Add(DBData.UserResourcesKey.Shields, 0);
                resources100K.Add(DBData.UserResourcesKey.Gems, 30);
                SetResources(resources100K);
                
                app.hudManager.upperHUDHandler.DisableShieldImages();
                break;
            }
            case GameStatus.TUTORIAL_SLICE_FIRST_ATTACK:
            {
                SetRouletteDummyData();
                tutorialHandManager.SetHandTapGesture();
                tutorialHandManager.SetHandPosition(app.hudManager.screenNavigationHandler.constructionHUDManager.buttonRect.position);
                tutorialHandManager.SetHandSpineAnimation("tap", 1);
                // Six actions dropped, so GetNextHandAction gives the hand TA_SpinWheelToAttack.
                RemoveActionsTaken(6);
                GetNextHandAction();

                //RESOURCES
                var resourcesFA = new DBData.UserResources();
                resourcesFA.Add(DBData.UserResourcesKey.Spins, 4);
                resourcesFA.Add(DBData.UserResourcesKey.Cash, (202000d - MoneySpentOnIsland()));
                resourcesFA.Add(DBData.UserResourcesKey.Shields, 0);
                resourcesFA.Add(DBData.UserResourcesKey.Gems, 30);
                SetResources(resourcesFA);

                app.hudManager.upperHUDHandler.DisableShieldImages();
                break;
            }
            case GameStatus.TUTORIAL_SLICE_SHIELD:
            {
                // Hooks the roulette stop and deceleration, so OnRouletteHasStopped drives the
                // remaining roulette steps.
                SubstribeRouletteDelegates();
                SetRouletteDummyData();

                tutorialHandManager.SetHandPosition(app.hudManager.screenNavigationHandler.constructionHUDManager.buttonRect.position);
                app.hudManager.screenNavigationHandler.rouletteHUDHandler.objectButton.GetComponent<Button>().interactable = true;
                tutorialHandManager.SetHandSpineAnimation("tap", 1);
                tutorialHandManager.DisableHandTapGesture();
                app.hudManager.interactionManager.EnableAllTouches();
                // Seven actions dropped, so the hand gets TA_BackToBuildScreen. The direct
                // OnRouletteHasStopped call that follows runs the roulette action at the current
                // index at once instead of waiting for a new stop.
                RemoveActionsTaken(7);
                GetNextHandAction();
                OnRouletteHasStopped();

                //RESOURCES
                var resourcesShield = new DBData.UserResources();
                resourcesShield.Add(DBData.UserResourcesKey.Spins, 3);
                resourcesShield.Add(DBData.UserResourcesKey.Cash, (502000d - MoneySpentOnIsland()));
                resourcesShield.Add(DBData.UserResourcesKey.Shields, 0);
                resourcesShield.Add(DBData.UserResourcesKey.Gems, 30);
                SetResources(resourcesShield);

                app.hudManager.upperHUDHandler.DisableShieldImages();
                break;
            }
            case GameStatus.TUTORIAL_BUILD_SEQUENCE:
            {
                SetRouletteDummyData();
                SubstribeRouletteDelegates();
                // Same hand-queue position as the Shield step, with the first roulette action
                // (Attack to Shield) also dropped as done.
                RemoveActionsTaken(7);
                RemoveRouletteActionsTaken(1);
                GetNextHandAction();
                OnRouletteHasStopped();

                //RESOURCES
                var resourcesBS = new DBData.UserResources();
                resourcesBS.Add(DBData.UserResourcesKey.Spins, 2);
                resourcesBS.Add(DBData.UserResourcesKey.Cash, (502000d - MoneySpentOnIsland()));
                resourcesBS.Add(DBData.UserResourcesKey.Shields, 0);
                resourcesBS.Add(DBData.UserResourcesKey.Gems, 30);
                SetResources(resourcesBS);
                break;
            }
            case GameStatus.TUTORIAL_SLICE_STEAL:
            {
                SetRouletteDummyData();
                SubstribeRouletteDelegates();

                // All ten hand actions are dropped and GetNextHandAction is not called.
                // SetSliceToSteal below rigs the Steal slice again. Gems are 20 here, not 30.
                RemoveActionsTaken(10);
                RemoveRouletteActionsTaken(1);
                app.hudManager.interactionManager.EnableAllTouches();
                app.hudManager.screenNavigationHandler.rouletteHUDHandler.objectButton.GetComponent<Button>().interactable = true;

                //RESOURCES
                var resourcesSteal = new DBData.UserResources();
                resourcesSteal.Add(DBData.UserResourcesKey.Spins, 2);
                resourcesSteal.Add(DBData.UserResourcesKey.Cash, (502000d - MoneySpentOnIsland()));
                resourcesSteal.Add(DBData.UserResourcesKey.Shields, 0);
                resourcesSteal.Add(DBData.UserResourcesKey.Gems, 20);
                SetResources(resourcesSteal);

                SetSliceToSteal();

                break;
            }
            case GameStatus.TUTORIAL_REVENGE:
            {
                SubstribeRouletteDelegates();
                // Both earlier roulette actions are dropped and the action at the current index
                // runs at once. This case does not set dummy roulette data.
                RemoveActionsTaken(10);
                RemoveRouletteActionsTaken(2);
                OnRouletteHasStopped();
                app.hudManager.interactionManager.EnableAllTouches();
                app.hudManager.screenNavigationHandler.rouletteHUDHandler.objectButton.GetComponent<Button>().interactable = true;

                //RESOURCES
                var resources100 = new DBData.UserResources();
                resources100.Add(DBData.UserResourcesKey.Spins, 1);
                resources100.Add(DBData.UserResourcesKey.Cash, (502000d - MoneySpentOnIsland()));
                resources100.Add(DBData.UserResourcesKey.Shields, 0);
                resources100.Add(DBData.UserResourcesKey.Gems, 20);
                SetResources(resources100);
                break;
            }
        }
    }

    /// <summary>
    /// Sums the price of every building already built on each base of the player island, from index
    /// CurrentActiveBuildingNumber down to 0. A base at -1 adds nothing because the inner loop
    /// starts at -1. Example: one base at 1 with prices 10000 and 20000, plus another at -1, gives
    /// 30000. Each price is cast to int before adding.
    /// </summary>
    int MoneySpentOnIsland()
    {
        int total = 0;

        for (int i = 0; i < app.model.IslandsModel.PlayerIsland.BuildingBases.Count; i++)
        {
            int lastBuilt = -1;

            if (app.model.IslandsModel.PlayerIsland.BuildingBases[i].CurrentActiveBuildingNumber == -1)
                lastBuilt = (int)app.model.IslandsModel.PlayerIsland.BuildingBases[i].Buildings[0].BuildingType;
            else lastBuilt = (int)app.model.IslandsModel.PlayerIsland.BuildingBases[i].CurrentActiveBuilding.BuildingType;

            for (int j = app.model.IslandsModel.PlayerIsland.BuildingBases[i].CurrentActiveBuildingNumber; j >= 0; j--)
                total += (int)app.model.IslandsModel.PlayerIsland.BuildingBases[i].Buildings[j].Price;
        }

        return total;
    }

    /// <summary>
    /// Order matters: CheckTutorialStep removes a fixed count from the front of this list for each
    /// resumed status. Inserting or moving an entry changes which action every later status resumes
    /// with.
    /// </summary>
    void FillTutorialActionList()
    {
        tutorialActions = new List<Action>();

        tutorialActions.Add(TA_OpenToBuyBuilding);          //OPEN POPUP / TA_00
        tutorialActions.Add(TA_BuyFirstBuilding);           //FIRST BUILD - LE MAZE TOWER / TA_01

        tutorialActions.Add(TA_GoToRoulette);               //GO TO ROULETTE / TA_02
        tutorialActions.Add(TA_FirstSpinWheel);             //SPIN (SET NEXT SLICE TO 5K) / TA_03

        tutorialActions.Add(TA_SpinWheel2k);                //(SET NEXT SLICE TO 2K) / TA_04
        tutorialActions.Add(TA_SpinWheel100k);              //(SET NEXT SLICE TO 100K) / TA_05

        tutorialActions.Add(TA_SpinWheelToAttack);          //(SET NEXT SLICE TO ATTACK) / TA_06
        tutorialActions.Add(TA_BackToBuildScreen);          //BACK TO BUILD / (TA_07)

        tutorialActions.Add(TA_BuyMoreBuildings);           //POPUP / BuildPopUp -> BUILD MORE BUILDINGS / TA_08
        tutorialActions.Add(TA_BackToRoulette);             //GO TO ROULETTE / TA_09   
    }

    /// <summary>
    /// OnRouletteHasStopped indexes this list by tutorialRouletteSteps and the resume cases trim
    /// its front, so the order must follow the wheel results Attack, Shield, Steal.
    /// </summary>
    void FillRouletteActionList()
    {
        tutorialRouletteActions = new List<Action>();

        tutorialRouletteActions.Add(SetSliceFromAttackToShield);
        tutorialRouletteActions.Add(PostRouletteStopOnShield);
        tutorialRouletteActions.Add(SetSliceFromStealToRevenge);
    }

    /// <summary>
    /// Checks only the first four category-one items, in index order, and returns how many are
    /// still unbought (0 to 4). TA_BuyMoreBuildings uses that count to choose between the buy
    /// sequence, building with gems, or finishing. The popup must hold at least four such items.
    /// </summary>
    public int FillBuildingBuySequence()
    {
        buildingBuySequence = new List<BuildPopUpItem>();

        if (!app.hudManager.popUpsHandler.buildPopUp.categoryOneItems[0].wasPurchased)
            buildingBuySequence.Add(app.hudManager.popUpsHandler.buildPopUp.categoryOneItems[0]);

        if (!app.hudManager.popUpsHandler.buildPopUp.categoryOneItems[1].wasPurchased)
            buildingBuySequence.Add(app.hudManager.popUpsHandler.buildPopUp.categoryOneItems[1]);

        if (!app.hudManager.popUpsHandler.buildPopUp.categoryOneItems[2].wasPurchased)
            buildingBuySequence.Add(app.hudManager.popUpsHandler.buildPopUp.categoryOneItems[2]);

        if (!app.hudManager.popUpsHandler.buildPopUp.categoryOneItems[3].wasPurchased)
            buildingBuySequence.Add(app.hudManager.popUpsHandler.buildPopUp.categoryOneItems[3]);

        return buildingBuySequence.Count;
    }

    /// <summary>
    /// Points the hand at the construction build button with a tap animation and gesture. It is the
    /// callback after Hoots's first lines and a queued step when returning to the build screen.
    /// </summary>
    void OpenPopUp()
    {
        tutorialHandManager.SetHandPosition(app.hudManager.screenNavigationHandler.constructionHUDManager.buttonRect.position);
        tutorialHandManager.SetHandSpineAnimation("tap", 0);
        tutorialHandManager.handSpine.gameObject.Activate();
        tutorialHandManager.SetHandTapGesture();
    }

    /// <summary>
    /// Passes null animation keys. Every JackJaws call in this class uses the four-argument
    /// overload, because that branch reads animationKeys[0].
    /// </summary>
    public void ShowMessagePopup(character character,
                                string[] localizationKeys = null, Action callBackAction = null)
    {
        ShowMessagePopup(character, localizationKeys, null, callBackAction);
    }

    /// <summary>
    /// Localizes each key in order, plays the character's sound, then opens the first matching
    /// character's popup with the texts, animations and callback. localizationKeys must not be
    /// null, and a character missing from tutorialMessageHUD makes Find return null.
    /// </summary>
    public void ShowMessagePopup(character character, string[] localizationKeys, List<string> animationKeys, Action callBackAction = null)
    {
        List<string> localizedKeys = new List<string>();

        for (int i = 0; i < localizationKeys.Length; i++)
            localizedKeys.Add(Localization.Instance.GetText(localizationKeys[i]));

        if (character == character.Hoots)
            SoundManager.instance.PlaySoundEffect("Play_Owl_Tutorial");
        else if(character == character.JackJaws)
        {
            // The JackJaws sound depends on which of laugh, handOver, panic or Idle the first
            // animation key contains, tested in that order and case-sensitive. For example,
            // "story_handOver" plays JackJaws_Demand, and a key matching none plays nothing.
            if(animationKeys[0].Contains("laugh"))
                SoundManager.instance.PlaySoundEffect("JackJaws_Laugh");
            else if(animationKeys[0].Contains("handOver"))
                SoundManager.instance.PlaySoundEffect("JackJaws_Demand");
            else if(animationKeys[0].Contains("panic"))
                SoundManager.instance.PlaySoundEffect("JackJaws_Panic");
            else if(animationKeys[0].Contains("Idle"))
                SoundManager.instance.PlaySoundEffect("JackJaws_Idle");
        }

        tutorialMessageHUD.Find(pu =>
        {
            return pu.Character.Equals(character);
        }).tutorialMessageHUD.OpenTutorialMessage(localizedKeys, animationKeys, callBackAction);
    }

    //TUTORIAL START
    //Shows the construction view hidden by the intro, Hoots's first lines, then the hand on the
    //build button; its tap runs TA_OpenToBuyBuilding, which the hand already holds
    void TA_Start()
    {
        var constructionHUD = app.hudManager.screenNavigationHandler.constructionHUDManager;

        // FirstShowRoulette (TA_GoToRoulette) leaves from this screen.
        app.hudManager.screenNavigationHandler.currentBottomGameScreen = BottomGameScreens.Construction;
        constructionHUD.gameObjectReference.Activate();
        constructionHUD.ShowHUDAndButton(true, "EaseOutSine");

        ShowMessagePopup(character.Hoots, new string[]{"tutorial_start_hoots_1a",
                                                        "tutorial_start_hoots_1b",
                                                        "tutorial_start_hoots_1c",
                                                        "tutorial_start_hoots_1d"}, OpenPopUp);
    }

    //TUTORIAL ACTION 00
    //T11.0 - Parte 1 - Abre o Build Popup
    void TA_OpenToBuyBuilding()
    {
        // Queued in order: open the build popup, fill the buy sequence, show Hoots's line, pause,
        // then highlight the first building to buy.
        var sequencer = new MethodSequencer();
        _currentSequencer = sequencer;

        sequencer.AddToQueue(app.hudManager.OpenBuildPopUp, 0);
        sequencer.AddToQueue(() => { FillBuildingBuySequence(); }, 0);
        sequencer.AddToQueue<character, string[], Action>(ShowMessagePopup, character.Hoots,
                              new string[]{"tutorial_start_hoots_1e"}, null, 0);
        sequencer.PauseSequence();
        sequencer.AddToQueue(HighlightBuildingToBuy, 0);
        sequencer.StartSequence(this);
    }

    /// <summary>
    /// Puts the hand and the overlay mask on the first category-three build item, the same item
    /// TA_BuyFirstBuilding upgrades, then shows the overlay.
    /// </summary>
    void HighlightBuildingToBuy()
    {
        var le_maze_button_rect = app.hudManager.popUpsHandler.buildPopUp.categoryThreeItems[0].GetComponent<RectTransform>();

        tutorialHandManager.SetHandPosition(le_maze_button_rect.position);
        overlayMask.position = le_maze_button_rect.position;

        overlayWithMask.Activate();
        tutorialHandManager.SetHandSpineAnimation("tap", 0);
    }

    //TUTORIAL ACTION 01
    //Buys Le Maze tower, the building HighlightBuildingToBuy points at. Once the builders are done
    //(2.5 s) the hand asks for a swipe right, which runs TA_GoToRoulette
    void TA_BuyFirstBuilding()
    {
        overlayWithMask.Deactivate();
        app.hudManager.popUpsHandler.buildPopUp.categoryThreeItems[0].TryToUpgrade();

        this.ExecuteDelayed(SetHandToSwipeRight, 2.5f);

        // Saved now, so a restart resumes at the TUTORIAL_SLICE_50K case of CheckTutorialStep.
        SetGameStatus(GameStatus.TUTORIAL_SLICE_50K);
    }

    void PlaySoundEffect(string sfxName)
    {
        SoundManager.instance.PlaySoundEffect(sfxName);
    }

    /// <summary>
    /// Logs a step event for five of the statuses and persists the status with
    /// UserDB.UpdateGameplayStatus. It then sends an Onboard event, adding the friend count when
    /// the Facebook login check succeeds and marking FacebookConnected false on error. It does not
    /// assign app.gameStatus; callers that need the in-memory value, such as SetSliceToSteal, set
    /// it themselves.
    /// </summary>
    public void SetGameStatus(GameStatus gameStatus)
    {
        switch(gameStatus)
        {
            case GameStatus.TUTORIAL_SLICE_50K:
                Firebase.Analytics.FirebaseAnalytics.LogEvent("TutorialStepBuild");
                AppsFlyer.trackRichEvent("TutorialStepBuild", new Dictionary<string, string>());
                break;
            case GameStatus.TUTORIAL_SLICE_FIRST_ATTACK:
                Firebase.Analytics.FirebaseAnalytics.LogEvent("TutorialStepAttack");
                AppsFlyer.trackRichEvent("TutorialStepAttack", new Dictionary<string, string>());
                break;
            case GameStatus.TUTORIAL_SLICE_SHIELD:
                Firebase.Analytics.FirebaseAnalytics.LogEvent("TutorialStepShield");
                AppsFlyer.trackRichEvent("TutorialStepShield", new Dictionary<string, string>());
                break;
            case GameStatus.TUTORIAL_SLICE_STEAL:
                Firebase.Analytics.FirebaseAnalytics.LogEvent("TutorialStepSteal");
                AppsFlyer.trackRichEvent("TutorialStepSteal", new Dictionary<string, string>());
                break;
            case GameStatus.TUTORIAL_REVENGE:
                Firebase.Analytics.FirebaseAnalytics.LogEvent("TutorialStepRevenge");
                AppsFlyer.trackRichEvent("TutorialStepRevenge", new Dictionary<string, string>());
                break;
        }

        UserDB.UpdateGameplayStatus(gameStatus);
        FacebookPlugin.Instance.CheckLogin(() =>
        {
            FacebookPlugin.Instance.GetFriends(friendsList => {
                // Island progress is sent as a percentage, so a completed fraction of 0.4 is
                // logged as 40.
                AnalyticsPlugin.LogEvent("Onboard", new Dictionary<string, string>
                {
                    { "Island_Progression", (IslandUtils.PlayerIslandCompletedPercentage() * 100).ToString() },
                    { "Purchases_Total", "0" },
                    { "FacebookConnected", "true" },
                    { "Friends_Total", friendsList.Count.ToString() },
                    { "GameStatus", gameStatus.ToString() }
                });
            });
        }, (err) => {
            AnalyticsPlugin.LogEvent("Onboard", new Dictionary<string, string>
            {
                { "Island_Progression", (IslandUtils.PlayerIslandCompletedPercentage() * 100).ToString() },
                { "Purchases_Total", "0" },
                { "FacebookConnected", "false" },
                { "GameStatus", gameStatus.ToString() }
            });
        });
    }

    //TUTORIAL ACTION 02
    //T13 - Parte 2 - Vai para roleta e mostra o de mudar de fase
    void TA_GoToRoulette()
    {
        // Shows the main HUD and the roulette with dummy data, then runs timed steps: touches go
        // off after 1.1 s, the cash king appears at 8 s, and Hoots's spin lines follow at 9 s.
        // When those lines close, the tap hand goes onto the spin button.
        app.hudManager.ActivateMainHUDElements();

        app.hudManager.screenNavigationHandler.rouletteHUDHandler.FirstShowRoulette();
        SetRouletteDummyData();

        this.ExecuteDelayed(app.hudManager.interactionManager.DisableAllTouches, 1.1f);
        SoundManager.instance.TransitionAudioSnapshots("Generic Overlay", SoundManager.instance.shortSnapshotTransitionTime, false);
        app.hudManager.screenNavigationHandler.rouletteHUDHandler.ShowRoulette();
        this.ExecuteDelayed(SoundManager.instance.TransitionBackSnapshot, SoundManager.instance.shortSnapshotTransitionTime, 10f);
        this.ExecuteDelayed(app.view.rouletteView.cashKingSocialHUD.ShowCashKing, 8);

        this.ExecuteDelayed(()=> 
        {
            ShowMessagePopup(character.Hoots, new string[]{"tutorial_spin1_hoots_1a", 
                                                            "tutorial_spin1_hoots_1b", 
                                                            "tutorial_spin1_hoots_1c"}, ()=> 
            {
                tutorialHandManager.SetHandPosition(app.hudManager.screenNavigationHandler.rouletteHUDHandler.buttonRect.position);
                tutorialHandManager.SetHandTapGesture();
                tutorialHandManager.SetHandSpineAnimation("tap", 1.5f);
            });
        }, 9);
    }

    //TUTORIAL ACTION 09
    //T13 - Parte 2b - Vai para roleta e mostra o de mudar de fase
    public void TA_BackToRoulette()
    {
        // Returns to the roulette HUD, hides the hand and re-enables the interaction manager,
        // limited to vertical gestures.
        app.hudManager.screenNavigationHandler.GoToRouletteHUD();
        tutorialHandManager.DisableHand();
        app.hudManager.interactionManager.EnableAllTouches();
        app.hudManager.interactionManager.gameObject.Activate();
        app.hudManager.interactionManager.EnableOnlyVerticalGesture();
    }

    //TUTORIAL ACTION 03
    //Slice Vem 5k e faz spin
    void TA_FirstSpinWheel()
    {
        // Rigs Gold5, spins and plays the spin-button push. Saving TUTORIAL_SLICE_2K makes a
        // restart drop four actions and resume with TA_SpinWheel2k.
        SetSliceToComeUp("Gold5");

        app.view.rouletteView.SpinRoulette(false);
        app.view.deckView.SetDeckAnimation(0, "spinButton_push", false);
        tutorialHandManager.SetHandSpineAnimation("tap", 4.5f);

        SetGameStatus(GameStatus.TUTORIAL_SLICE_2K);
    }

    //TUTORIAL ACTION 04
    //Slice Vem 2k e faz spin
    void TA_SpinWheel2k()
    {
        // Same pattern with Gold1; saving TUTORIAL_SLICE_100K makes a restart resume with
        // TA_SpinWheel100k.
        SetSliceToComeUp("Gold1");

        app.view.rouletteView.SpinRoulette(false);
        app.view.deckView.SetDeckAnimation(0, "spinButton_push", false);
        tutorialHandManager.SetHandSpineAnimation("tap", 4.5f);

        SetGameStatus(GameStatus.TUTORIAL_SLICE_100K);
    }

    //TUTORIAL ACTION 05
    //Slice Vem 100k and faz spin
    void TA_SpinWheel100k()
    {
        // Same pattern with Gold6; saving TUTORIAL_SLICE_FIRST_ATTACK makes a restart resume with
        // TA_SpinWheelToAttack.
        SetSliceToComeUp("Gold6");

        app.view.rouletteView.SpinRoulette(false);
        app.view.deckView.SetDeckAnimation(0, "spinButton_push", false);
        tutorialHandManager.SetHandSpineAnimation("tap", 4.5f);
        
        SetGameStatus(GameStatus.TUTORIAL_SLICE_FIRST_ATTACK);
    }

    //TUTORIAL ACTION 06
    //Slice Vem Attack
    void TA_SpinWheelToAttack()
    {
        // Rigs Attack and subscribes to the roulette events here, so this spin's stop runs
        // SetSliceFromAttackToShield. No status is saved by this action.
        SetSliceToDefault("Gold5");
        SetSliceToComeUp("Attack");

        app.view.rouletteView.SpinRoulette(false);
        app.view.deckView.SetDeckAnimation(0, "spinButton_push", false);

        SubstribeRouletteDelegates();
    }

    /// <summary>
    /// Two seconds after the first attack, JackJaws laughs, then demands, then Hoots speaks, each
    /// popup opening from the previous one's callback. The last one shows the idle hand on the spin
    /// button.
    /// </summary>
    public void BackFromFirstAttack()
    {
        this.ExecuteDelayed(() =>
        {
            ShowMessagePopup(character.JackJaws,
                            new string[]{"tutorial_postattack_jackjaws_1a"},
                            new List<string>(){"story_laugh"}, () =>
            {
                ShowMessagePopup(character.JackJaws,
                                new string[]{"tutorial_postattack_jackjaws_2a"},
                                new List<string>(){"story_handOver", "story_handOver_Idle"}, () =>
                {
                    ShowMessagePopup(character.Hoots,
                                    new string[]{"tutorial_postattack_hoots_3a", 
                                                "tutorial_postattack_hoots_3b"}, () =>
                    {
                        ActivateHandOnRouletteIdle();
                    });
                });
            });
        }, 2);
    }

    //TUTORIAL ACTION 07
    void TA_BackToBuildScreen()
    {
        // Queues the switch to the construction HUD and the build-button hand; touches are turned
        // off 1.1 s later on a separate timer. A bottom message box that is still visible is
        // animated, and the status is saved as TUTORIAL_BUILD_SEQUENCE.
        var sequencer = new MethodSequencer();
        sequencer.AddToQueue(app.hudManager.screenNavigationHandler.GoToConstructHUD, 0);
        this.ExecuteDelayed(app.hudManager.interactionManager.DisableAllTouches, 1.1f);
        sequencer.AddToQueue(OpenPopUp, 0);
        sequencer.StartSequence(this);

        if (app.hudManager.popUpsHandler.BottomMessageBox.gameObject.activeInHierarchy)
            app.hudManager.popUpsHandler.BottomMessageBox.uiMovementAnimator.StartUIMovement();

        SetGameStatus(GameStatus.TUTORIAL_BUILD_SEQUENCE);
    }

    //TUTORIAL ACTION 08
    //Parte 3b - Build More buildings e volta para roleta
    void TA_BuyMoreBuildings()
    {
        // Raises the touch blocker's canvas to sort order 605 while the build popup is open;
        // SetSliceToSteal later lowers it to 590.
        app.hudManager.interactionManager.EnableTouchBlocker();
        app.hudManager.OpenBuildPopUp();
        app.hudManager.interactionManager.touchBlocker.GetComponent<Canvas>().sortingOrder = 605;

        // If any of the first four items is unbought, Hoots explains and the hand's buy sequence
        // starts. Otherwise, if item 4 is unbought, building with gems starts. If all five are
        // bought, the popup closes and the flow goes straight to the steal setup.
        if (FillBuildingBuySequence() > 0)
            ShowMessagePopup(character.Hoots,
                            new string[]{"tutorial_build2_hoots_1a",
                                        "tutorial_build2_hoots_1b"}, StartBuySequence);
        else if (!app.hudManager.popUpsHandler.buildPopUp.categoryOneItems[4].wasPurchased)
            ShowMessagePopup(character.Hoots,
                            new string[]{"tutorial_build2_hoots_2a",
                                        "tutorial_build2_hoots_2b"}, StartBuildWithGems);
        else 
		{
			app.hudManager.popUpsHandler.buildPopUp.CloseWindow();
			AllBuildingsPurchased();
		}
    }

    /// <summary>
    /// Entry point once the hand's buy sequence finishes: the hand taps the build button, then
    /// hides, the build popup reopens and Hoots leads into building with gems.
    /// </summary>
    public void BuildSequenceEnded()
    {
        tutorialHandManager.SetTap(app.hudManager.screenNavigationHandler.constructionHUDManager.buttonRect.position,()=>
        {
            tutorialHandManager.handSpine.gameObject.Deactivate();
            app.hudManager.OpenBuildPopUp();
            ShowMessagePopup(character.Hoots, new string[]
            {
                "tutorial_build2_hoots_2a","tutorial_build2_hoots_2b"
            },StartBuildWithGems);
        });
    }

    /// <summary>
    /// Targets the fifth category-one item. The hand's overlay tap on it reads cash, works out the
    /// missing cash and opens the gem offer for that amount. The same tap sets a second overlay tap
    /// on the offer's confirm button, which buys and moves on. An item already bought goes straight
    /// to AfterBuildingGems.
    /// </summary>
    void StartBuildWithGems()
    {
        if (!app.hudManager.popUpsHandler.buildPopUp.categoryOneItems[4].wasPurchased)
            tutorialHandManager.SetTapWithOverlay(app.hudManager.popUpsHandler.buildPopUp.categoryOneItems[4].transform.position,()=>
            {
                InventoryManager.instance.GetResource(DBData.UserResourcesKey.Cash, cash =>
                {
                    var baseRef = app.hudManager.popUpsHandler.buildPopUp.categoryOneItems[4].buildingBaseReference;
                    // Missing cash is the next building's price minus whole cash; for example,
                    // price 30000 and cash 12345.6 give 30000 - 12345 = 17655.
                    double price = baseRef.Buildings[baseRef.CurrentActiveBuildingNumber + 1].Price - Math.Floor(cash);

                    // Touches are turned off again whenever the offer popup closes.
                    app.hudManager.popUpsHandler.contextualOfferPopup.OnPopupClosedEvent += () =>
                    {
                        app.hudManager.interactionManager.DisableAllTouches();
                    };

                    app.hudManager.popUpsHandler.contextualOfferPopup.OpenCheckGems(price, DBData.UserResourcesKey.Cash, true, this.addAction<int>(gemsPrice =>
                    {
                        // Goes through app.controller.IslandController, which during the tutorial
                        // is the TutorialIslandsController set by OverrideIslandController.
                        app.controller.IslandController.ExecuteUpgradeBuilding(cash, price, gemsPrice, baseRef, app.hudManager.popUpsHandler.buildPopUp.categoryOneItems[4]);
                    }));


                }, true);

                tutorialHandManager.SetTapWithOverlay(app.hudManager.popUpsHandler.contextualOfferPopup.ConfirmButton.position,()=>
                {
                    overlayWithMask.Deactivate();
                    app.hudManager.popUpsHandler.contextualOfferPopup.Purchse();
                    AfterBuildingGems();
                });
            });
        else AfterBuildingGems();
    }

    /// <summary>
    /// Turns touches off, then shows Hoots's post-build lines, whose close calls
    /// AllBuildingsPurchased.
    /// </summary>
    void AfterBuildingGems()
    {
        var sequencer = new MethodSequencer();
        _currentSequencer = sequencer;
        sequencer.AddToQueue(app.hudManager.interactionManager.DisableAllTouches, 0);
        sequencer.AddToQueue<character, string[], Action>(ShowMessagePopup, character.Hoots,
                              new string[]
                                  {"tutorial_postbuild2_hoots_1a", 
                                    "tutorial_postbuild2_hoots_1b",
                                    "tutorial_postbuild2_hoots_1c"},
                                    AllBuildingsPurchased, 4);
        sequencer.StartSequence(this);
    }

    /// <summary>
    /// Blocks touches, rigs the Steal slice, makes TA_BackToRoulette the hand's action and shows a
    /// right swipe, so the swipe returns to the roulette for the steal spin.
    /// </summary>
    void AllBuildingsPurchased()
    {
        app.hudManager.interactionManager.EnableTouchBlocker();

        var sequencer = new MethodSequencer();
        _currentSequencer = sequencer;
        sequencer.AddToQueue(SetSliceToSteal, 0);
        sequencer.AddToQueue<Action>(SetHandAction, TA_BackToRoulette, 0);
        sequencer.AddToQueue(SetHandToSwipeRight, 0);
        sequencer.StartSequence(this);
    }

    //ROULETTE TUTORIAL ACTION 06
    //Slice Vem Shield
    void SetSliceFromAttackToShield()
    {
        // Rigs Shield for the next spin and advances the roulette index, so the Shield stop runs
        // PostRouletteStopOnShield.
        SetSliceToDefault("Attack");
        SetSliceToComeUp("Shield");
        tutorialRouletteSteps++;
    }

    //ROULETTE TUTORIAL ACTION 07
    //Slice Vem Gold6
    void SetSliceFromShieldToGold5()
    {
        // Rigs Gold6 and, two seconds later, shows the idle hand if the wheel is not spinning.
        SetSliceToDefault("Shield");
        SetSliceToComeUp("Gold6");

        this.ExecuteDelayed(ActivateHandOnRouletteIdle, 2f);
    }

    /// <summary>
    /// Runs on the Shield stop: touches go off, the shield icons show, and SimulateAttack runs two
    /// seconds later.
    /// </summary>
    void PostRouletteStopOnShield()
    {
        app.hudManager.interactionManager.DisableAllTouches();
        app.hudManager.upperHUDHandler.EnableShieldImages();
        this.ExecuteDelayed(PostShieldAnimation, 2f);
    }

    void PostShieldAnimation()
    {
        app.hudManager.interactionManager.DisableAllTouches();
        SimulateAttack();
    }

    /// <summary>
    /// Gives each steal island's CashKingIsland its tutorial button action. The index i matches
    /// stealIslands because exactly one entry is added per island. It then lowers the touch
    /// blocker, rigs Steal, advances the roulette index so the Steal stop runs
    /// SetSliceFromStealToRevenge, and enables the object button.
    /// </summary>
    public void SetSliceToSteal()
    {
        List<CashKingIsland> stealIslands = new List<CashKingIsland>();

        for (int i = 0; i < app.model.IslandsModel.StealIslands.Count; i++)
        {
            stealIslands.Add(app.model.IslandsModel.StealIslands[i].GetComponentInChildren<CashKingIsland>());
            stealIslands[i].SetButtonActionToTutorial();
        }

        app.hudManager.interactionManager.touchBlocker.GetComponent<Canvas>().sortingOrder = 590;

        SetSliceToDefault("Gold6");
        SetSliceToComeUp("Steal");
        tutorialRouletteSteps++;
        app.hudManager.screenNavigationHandler.rouletteHUDHandler.objectButton.GetComponent<Button>().interactable = true;

        SetGameStatus(GameStatus.TUTORIAL_SLICE_STEAL);
        // Set directly because SetGameStatus does not assign it, and SetSliceFromStealToRevenge
        // checks it.
        app.gameStatus = GameStatus.TUTORIAL_SLICE_STEAL;
    }

    void SetSliceFromStealToRevenge()
    {
        // Hoots's steal lines show five seconds after the stop only while the status is still
        // TUTORIAL_SLICE_STEAL. The Attack rig and the index step happen either way.
        if (app.gameStatus == GameStatus.TUTORIAL_SLICE_STEAL)
            this.ExecuteDelayed(() =>
            {
                ShowMessagePopup(character.Hoots,
                                new string[]{"tutorial_steal_hoots_1a", "tutorial_steal_hoots_1b"});
                }, 5);

        SetSliceToComeUp("Attack");
        tutorialRouletteSteps++;
    }

    /// <summary>
    /// Two seconds after revenge, JackJaws panics, then Hoots gives the closing lines, and their
    /// close calls TutorialOver.
    /// </summary>
    public void BackFromRevenge()
    {
        this.ExecuteDelayed(() =>
        {
            ShowMessagePopup(character.JackJaws,
                            new string[]{"tutorial_revenge_jackjaws_3a"},
                            new List<string>(){"story_panic", "story_desapointed", "story_desapointed_idle"}, () =>
            {
                ShowMessagePopup(character.Hoots,
                                new string[]{"tutorial_revenge_hoots_4a", 
                                            "tutorial_revenge_hoots_4b"}, () =>
                {
                    TutorialOver();
                });
            });
        }, 2);
    }

    void TutorialOver()
    {
        //back to revenge in case the player is going through revenge flow
        RestoreRevengeButton();

        // Shows the key button, stops gestures and opens the rewards popup with spin and gem
        // counts from the server data; EarnRewardsAfterTutorial continues from that popup.
        app.hudManager.screenNavigationHandler.mainOptionsHUDHandler.ShowKeyButton();
        app.hudManager.interactionManager.DisableGestures();
        app.hudManager.popUpsHandler.rewardsPopUp.Activate();
        SoundManager.instance.PlaySoundEffect("Play_AdventureBegins");

        m_tutorialRewardSpinsText.text = string.Format(Localization.Instance.GetText("tutorial_complete_spins"),initialSpins);
        m_tutorialRewardGemsText.text = string.Format(Localization.Instance.GetText("tutorial_complete_gems"),initialGems);
    }

    /// <summary>
    /// Closes the rewards popup, adds initialSpins locally and fills the wheel display, asks the
    /// inventory to add the spins and gems, and disposes the tutorial four seconds later.
    /// </summary>
    public void EarnRewardsAfterTutorial()
    {
        app.hudManager.interactionManager.DisableAllTouches();
        app.hudManager.popUpsHandler.rewardsPopUp.Deactivate();
        int chosenReward = initialSpins;
        InventoryManager.instance.UpdateLocalResource(DBData.UserResourcesKey.Spins, chosenReward, false, false);
        app.view.rouletteView.FillSpins(chosenReward);
        AddInitialResources();

        this.ExecuteDelayed(DisposeAllTutorialRelated, 4);
    }

    /// <summary>
    /// Fetches the resources first, then adds initialSpins and initialGems through AddResources.
    /// </summary>
    void AddInitialResources()
    {
        InventoryManager.instance.GetResources((DBData.UserResources resources) =>
        {
            var rewards = new DBData.UserResources            
            {
                {DBData.UserResourcesKey.Spins, initialSpins},
                {DBData.UserResourcesKey.Gems, initialGems}
            };

            InventoryManager.instance.AddResources(rewards, false, (DBData.UserResources rsrcs) =>
            {
                
            });
        }, true);
    }

        /// <summary>
        /// Reads the current resources. For each given key it writes the given value, or 0 when
        /// that value is zero or negative, then saves the whole set; keys not given keep their
        /// current values. Example: cash of 50000 - 60000 = -10000 is stored as 0.
        /// </summary>
        void SetResources(DBData.UserResources resources)
    {
        InventoryManager.instance.GetResources(this.addAction<DBData.UserResources>(rsc =>
        {
            foreach (DBData.UserResourcesKey key in resources.Keys)
            {
                if (resources[key] > 0)
                    rsc[key] = resources[key];
                else rsc[key] = 0;
            }

            InventoryManager.instance.SetResources(rsc);

        }), true);
    }

    /// <summary>
    /// Undoes the tutorial's changes: original island controller, options panel, touches,
    /// post-tutorial roulette data (also saved to UserDB), the interaction manager reparented to
    /// the HUD, and the social attack list reset. It then saves GAMEPLAY_DEFAULT, logs completion,
    /// refills spins and checks quests.
    /// </summary>
    void DisposeAllTutorialRelated()
    {
        SetOriginalIslandControllerBack();
        app.hudManager.screenNavigationHandler.mainOptionsHUDHandler.panelRect.gameObject.Activate();
        app.hudManager.interactionManager.EnableAllTouches();
        app.model.RouletteModel.FillRouletteData(RouletteType.PostTutorial);
        UserDB.UpdateRouletteType(RouletteType.PostTutorial);
        app.hudManager.interactionManager.EnableOnlyVerticalGesture();
        app.hudManager.interactionManager.gameObject.Activate();
        app.hudManager.interactionManager.gameObject.transform.SetParent(app.hudManager.transform);
        app.hudManager.popUpsHandler.attackSocialList.ResetPanelInformationAfterTutorial();
        app.hudManager.popUpsHandler.attackSocialList.ActivateFriendsButton();

        SetGameStatus(GameStatus.GAMEPLAY_DEFAULT);
        app.hudManager.upperHUDHandler.SetShopButtonsActive(true);
        Firebase.Analytics.FirebaseAnalytics.LogEvent(Firebase.Analytics.FirebaseAnalytics.EventTutorialComplete);
        Firebase.Analytics.FirebaseAnalytics.LogEvent("TutorialComplete");
        AppsFlyer.trackRichEvent("af_tutorial_completion", new Dictionary<string, string>());

        app.InGamePlayNotify("Spins.Fill",null, true);

        app.hudManager.screenNavigationHandler.questHUDManager.CheckMissionsAvailability();

        // Both branches end in EndTutorial: a Facebook login receives the associate reward, and
        // otherwise the associate popup opens.
        SocialManager.instance.CheckSocialConnections((fbLogin, gpLogin) =>
        {
            if(fbLogin)
                Firebase.Analytics.FirebaseAnalytics.LogEvent("Facebook_Join");
            else if(gpLogin)
                Firebase.Analytics.FirebaseAnalytics.LogEvent("Google_Join");

            if (fbLogin)
                app.hudManager.popUpsHandler.associatePopup.GiveReward(EndTutorial);
            else
                app.hudManager.popUpsHandler.associatePopup.OpenAssociate(EndTutorial);  

        });
    }

    /// <summary>
    /// Half a second later, destroys this object and the hand, unlocks the pig pet and turns the
    /// shop buttons on.
    /// </summary>
    void EndTutorial()
    {
        this.ExecuteDelayed(() =>
        {
            Destroy(gameObject);
            Destroy(tutorialHandManager.gameObject);
            UnlockFirstPet();
            app.hudManager.upperHUDHandler.SetShopButtonsActive(true);
        }, 0.5f);
    }

    /// <summary>
    /// Levels up the pig, makes it the active pet and switches to it. After the unlock popup
    /// closes, it plays Steal_Pos and shows the pet that SetupScreenAndScriptsForTutorial had
    /// hidden.
    /// </summary>
    void UnlockFirstPet()
    {
        app.controller.petController.LevelUpPet(PetType.Pig, (List<DBData.Pet> pets, DBData.UserResources resources, DBData.DivisionPromoted division) =>
        {
            app.model.UserModel.activePet = PetType.Pig;
            app.controller.petController.SwitchPet(app.model.UserModel.activePet, () =>
            {
                app.hudManager.popUpsHandler.featureUnlockPopup.ShowPetUnlocked(PetType.Pig, "unlocked_desc_pig", () =>
                {
                    app.view.petView.SetPetAnimation("Steal_Pos",0,string.Empty);
                    app.view.petView.ActivatePet();
                });
            });
        });
    }

    /// <summary>
    /// CHAMEI ESSE MÉTODO QUANDO VOLTA PARA A BUILD, POIS ALI SÓ SALVA A SEQUÊNCIA DE ONDE PARA A ANIMAÇÃO DA TUTORIAL HAND
    /// AÍ QUANDO ACABA DE COMPRAR TUDO DA BUILD, A HAND MAIS PA TRÁS(DEPOIS DE BUTTON PUSH BUTTON) SAIA DE ONDE ESTAVA
    /// </summary>
    void SetHandBackToBuildings()
    {
        // SimulateAttack ends here in both of its branches; the left swipe leads back toward the
        // build screen.
        SetHandToSwipeLeft();
        app.hudManager.interactionManager.DisableAllTouches();
        SetGameStatus(GameStatus.TUTORIAL_BUILD_SEQUENCE);
    }

    /// <summary>
    /// Zeroes every slice's chance, then gives the named slice 9000, so it is the only slice with a
    /// nonzero chance on the next spin.
    /// </summary>
    void SetSliceToComeUp(string sliceName)
    {
        SetAllSlicesToDefault();
        app.model.RouletteModel.rouletteReference.GetSliceByName(sliceName).sliceData.sliceChance = 9000;
    }

    /// <summary>
    /// Zeroes only the named slice and leaves the others as they are.
    /// </summary>
    void SetSliceToDefault(string sliceName)
    {
        app.model.RouletteModel.rouletteReference.GetSliceByName(sliceName).sliceData.sliceChance = 0;
    }

    void SetAllSlicesToDefault()
    {
        var slicesList = app.model.RouletteModel.rouletteReference.rouletteSlicesList;

        foreach (SliceComponent sl in slicesList)
        {
            sl.sliceData.sliceChance = 0;
        }
    }

    /// <summary>
    /// Moves the front of tutorialActions into the hand manager's current action. On an empty list,
    /// the hand keeps its previous action.
    /// </summary>
    public void GetNextHandAction()
    {
        if (tutorialActions.Count > 0)
        {
            tutorialHandManager._currentHandAction = tutorialActions[0];
            tutorialActions.RemoveAt(0);
        }
    }

    /// <summary>
    /// Sets the hand action directly, without touching the queue.
    /// </summary>
    public void SetHandAction(Action handAction)
    {
        tutorialHandManager._currentHandAction = handAction;
    }

    /// <summary>
    /// Right-swipe animation and gesture, with the hand at its local origin.
    /// </summary>
    void SetHandToSwipeRight()
    {
        tutorialHandManager.SetHandSpineAnimation("swipe_right", 0);
        tutorialHandManager.SetHandSwipe(Direction.Right);
        tutorialHandManager.SetHandLocalPosition(Vector3.zero);
    }

    void SetHandToSwipeLeft()
    {
        tutorialHandManager.SetHandSpineAnimation("swipe_left", 0);
        tutorialHandManager.SetHandSwipe(Direction.Left);
        tutorialHandManager.SetHandLocalPosition(Vector3.zero);
    }

    /// <summary>
    /// Shows the hand on the spin button without a tap gesture, and only while the wheel is still.
    /// </summary>
    public void ActivateHandOnRouletteIdle()
    {
        if (!IsRouletteSpinning())
        {
            tutorialHandManager.handSpine.gameObject.Activate();
            tutorialHandManager.DisableHandTapGesture();

            tutorialHandManager.SetHandPosition(app.hudManager.screenNavigationHandler.rouletteHUDHandler.buttonRect.position);
        }
    }

    void SpinRoulette(object sender, EventArgs e)
    {
    }

    bool IsRouletteSpinning()
    {
        return app.model.RouletteModel.rouletteReference.isSpinning;
    }

    void StartBuySequence()
    {
        tutorialHandManager.StartBuySequence();
    }

    /// <summary>
    /// Swaps the IslandsController in sceneControllers for the TutorialIslandsController on this
    /// object. If none is found the index is -1 and RemoveAt throws. Enabled with this object, the
    /// tutorial controller has already registered itself, and is added only once.
    /// </summary>
    public void OverrideIslandController()
    {
        var islandControllerIndex = app.controller.sceneControllers.FindIndex((itemai)=> (itemai as IslandsController != null));
        app.controller.sceneControllers.RemoveAt(islandControllerIndex);

        var islandController = GetComponent<TutorialIslandsController>();
        if (!app.controller.sceneControllers.Contains(islandController))
            app.controller.sceneControllers.Add(islandController);
        // From here on, code that goes through app.controller.IslandController, such as
        // StartBuildWithGems and SimulateRevenge, reaches the tutorial controller.
        app.controller.IslandController = islandController;
    }

    /// <summary>
    /// Reverses OverrideIslandController. It removes the first TutorialIslandsController entry,
    /// appends the IslandsController found on app.controller's object, makes it current and logs
    /// each controller's type. Having no tutorial entry makes the index -1 and RemoveAt throw.
    /// </summary>
    public void SetOriginalIslandControllerBack()
    {
        var tutorialControllerIndex = app.controller.sceneControllers.FindIndex((itemai)=> (itemai as TutorialIslandsController != null));
        app.controller.sceneControllers.RemoveAt(tutorialControllerIndex);

        var islandController = app.controller.GetComponent<IslandsController>();
        app.controller.sceneControllers.Add(islandController);
        app.controller.IslandController = islandController;

        foreach(var controller in app.controller.sceneControllers)
            Debug.Log(controller.GetType());
    }

    /// <summary>
    /// Drops amount entries from the front. Asking for more than the list holds makes RemoveAt
    /// throw, and the list is null until StartTutorial fills it.
    /// </summary>
    void RemoveActionsTaken(int amount)
    {
        for (int i = 0; i < amount; i++)
            tutorialActions.RemoveAt(0);
    }

    void RemoveRouletteActionsTaken(int amount)
    {
        for (int i = 0; i < amount; i++)
            tutorialRouletteActions.RemoveAt(0);
    }

    /// <summary>
    /// Adds the roulette stop and deceleration handlers. C# events keep duplicate subscriptions, so
    /// a handler added twice runs twice per event.
    /// </summary>
    void SubstribeRouletteDelegates()
    {
        Roulette.OnRouletteStop += OnRouletteHasStopped;
        Roulette.OnRouletteStartDeceleration += OnRouletteStart;
    }

    void SetRouletteDummyData()
    {
        // Ten zeros, passed to ChangeAllSliceChances to clear the wheel's chances.
        List<int> initialChances = new List<int>(new int[10]);

        app.model.RouletteModel.rouletteReference.ChangeAllSliceChances(initialChances);

        // Requests one random social user, passing the player's own ID. The first result, or a bot
        // entry when none comes back, becomes the dummy cash king.
        UserDB.GetRandomSocialUsers(new string[] { GamesparksPlugin.Instance.UserID }, 1, socialList =>
        {
            if (socialList.Count <= 0)
                socialList.Add(new DBData.SocialUser(string.Empty, DBData.SocialInfo.FromBot()));

            app.view.rouletteView.GetDummyCashKing(socialList[0]);
        });
    }

    /// <summary>
    /// With at least one shield, removes one and plays the attack story: Hoots, the take.damage
    /// notification, shield loss, a bottom message naming the dummy attacker, JackJaws, Hoots, then
    /// SetHandBackToBuildings. With none, it goes straight to SetHandBackToBuildings.
    /// </summary>
    void SimulateAttack()
    {
        InventoryManager.instance.GetResource(DBData.UserResourcesKey.Shields, (double amount) =>
       {
           if (amount >= 1)
           {
               app.hudManager.interactionManager.DisableAllTouches();

               InventoryManager.instance.RemoveResource(DBData.UserResourcesKey.Shields, 1, this.addAction<DBData.UserResources>(userResource =>
               {
                   ShowMessagePopup(character.Hoots,
                                    new string[]{"tutorial_defense_hoots_1a"}, () =>
                    {
                        app.hudManager.interactionManager.DisableAllTouches();
                        app.InGamePlayNotify("take.damage");

                        string message = string.Format(Localization.Instance.GetText("message_attack_takeDefense"), Localization.Instance.GetText("social_dummyName"));

                        LoseShield();

                        app.hudManager.popUpsHandler.BottomMessageBox.SetToShow(message, () =>
                        {
                            ShowMessagePopup(character.JackJaws,
                                             new string[]{"tutorial_defense_jackjaws_2a"},
                                             new List<string>(){"story_Idle"}, () =>
                                {
                                    ShowMessagePopup(character.Hoots,
                                                     new string[]{"tutorial_defense_hoots_3a", 
                                                                    "tutorial_defense_hoots_3b"}, SetHandBackToBuildings);
                                });
                        });
                    });
               }));
           }
           else SetHandBackToBuildings();
       }, true);
    }

    void LoseShield()
    {
        app.hudManager.upperHUDHandler.UpdateShield(true);
    }

    /// <summary>
    /// Turns off the revenge button's first persistent listener so its regular handler does not
    /// run. It then gives the social list a single revenge entry for JackJaws, with stars from the
    /// fixed JackJaws island. RestoreRevengeButton switches that listener back on.
    /// </summary>
    public void OverrideRevengeButtonAction()
    {
        SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");

        var revengeJackJaws = new DBData.Revenge();
        var socialInfoJackJaws = new DBData.SocialInfo(string.Empty, string.Empty, string.Empty, string.Empty);

        app.hudManager.popUpsHandler.attackSocialList.revengeButton.onClick.SetPersistentListenerState(0, UnityEngine.Events.UnityEventCallState.Off);

        socialInfoJackJaws.DisplayName = "Jack Jaws";
        revengeJackJaws.Attacks = 1;
        revengeJackJaws.Exp = IslandUtils.GetStarsFromActiveIsland(GetJackJawsIsland());
        revengeJackJaws.HasBuildings = true;
        revengeJackJaws.MayAttack = true;
        revengeJackJaws.SocialInfo = socialInfoJackJaws;
        revengeJackJaws.CashStolen = 0;
        revengeJackJaws.Id = "0";

        List<DBData.Revenge> jjRevenge = new List<DBData.Revenge>();
        jjRevenge.Add(revengeJackJaws);

        app.hudManager.popUpsHandler.attackSocialList.OverrideForTutorial(jjRevenge);
    }

    /// <summary>
    /// Queued: disable the attack buttons, move the island to the camera, play the sky animation,
    /// then load the JackJaws island into AttackIsland. Once it is loaded, the island moves to the
    /// centre; 0.75 s later the attack buttons return, Hoots speaks and the hand taps the power-up
    /// image, leading to EnablePowerShot.
    /// </summary>
    public void SimulateRevenge(DBData.SocialInfo socialInfo)
    {
        var sequencer = new MethodSequencer();
        sequencer.AddToQueue(app.controller.IslandController.DisableAttackButtons, app.model.IslandsModel.AttackIsland, 0);
        sequencer.AddToQueue(app.hudManager.screenNavigationHandler.attackHUDHandler.MoveIslandToCamera, 0);
        sequencer.AddToQueue(app.view.rouletteView.PlaySkyMovementAnimation, 0);

        sequencer.AddToQueue(() =>
        {
            GetSimulatedRevengeIsland(socialInfo, () =>
            {
                app.hudManager.interactionManager.EnableTouchBlocker();
                app.hudManager.screenNavigationHandler.attackHUDHandler.MoveIslandFromBGToCenter();

                app.controller.IslandController.CheckPowerShotButton();

                this.ExecuteDelayed(() =>
                {
                    app.controller.IslandController.EnableAttackButtons(app.model.IslandsModel.AttackIsland);
                    ShowMessagePopup(character.Hoots,
                        new string[]{"tutorial_revenge_hoots_2c"}, () =>
                        {
                            tutorialHandManager.SetTapWithOverlay(app.hudManager.powerUpHud.ImagePosition.position, EnablePowerShot);
                        });
                }, 0.75f);
            });
        }, 1);

        sequencer.StartSequence(this);
    }

    public void EnablePowerShot()
    {
        // Price read from the server JSON at IAI, UR_CPowerShot_1, price.
        double powerShotPrice = (double)app.serverJsonManager.GetJSONObject("IAI").GetField("UR_CPowerShot_1").GetField("price").n;

        // Opens the gem offer for the power shot. The hand then taps confirm, and the purchase
        // hides the overlay and plays the power shot visuals.
        app.hudManager.popUpsHandler.contextualOfferPopup.OpenCheckGems(powerShotPrice, DBData.UserResourcesKey.CPowerShot, true, this.addAction<int>(gemsPrice =>
        {
            overlayWithMask.Deactivate();
            app.controller.IslandController.PowerShotVisuals();
        }));

        tutorialHandManager.SetTapWithOverlay(app.hudManager.popUpsHandler.contextualOfferPopup.ConfirmButton.position, () =>
        {
            app.hudManager.popUpsHandler.contextualOfferPopup.Purchse();
        });
    }

    /// <summary>
    /// Builds a new fixed island on each call. OverrideRevengeButtonAction and
    /// GetSimulatedRevengeIsland both compute stars from it, so their star counts agree.
    /// </summary>
    public DBData.ActiveIsland GetJackJawsIsland()
    {
        return new DBData.ActiveIsland
        {
            Id = 9,
            Buildings = new List<int> { 4, 4, 4, 4, 4 },
            Damaged = new List<bool> { false, false, false, false, false }
        };
    }

    /// <summary>
    /// Copies the fixed island into AttackIsland, then fills the target panel with the social info,
    /// the JackJaws sprite and the island's star count before calling back.
    /// </summary>
    void GetSimulatedRevengeIsland(DBData.SocialInfo socialInfo, Action callback)
    {
        DBData.ActiveIsland jj_Island = GetJackJawsIsland();

        IslandUtils.CopyIsland(app.model.IslandsModel.AttackIsland, string.Empty, 0, jj_Island, () =>
        {
            app.hudManager.popUpsHandler.attackTargetSocialHUD.StartSocialPanel(socialInfo);
            app.hudManager.popUpsHandler.attackTargetSocialHUD.userPicture.LoadPictureFromSprite(m_jackJawsSprite);
            app.hudManager.popUpsHandler.attackTargetSocialHUD.userStars.text = IslandUtils.GetStarsFromActiveIsland(jj_Island).ToString();
            callback();
        });
    }

    /// <summary>
    /// Disables gestures and puts both the hand's fingertip and the overlay mask on the given
    /// transform's position, then shows the overlay and the hand.
    /// </summary>
    public void SendHandToRevengeButton(Transform pos)
    {
        app.hudManager.interactionManager.DisableGestures();
        tutorialHandManager.handSpineFingerTip.position = new Vector3(pos.position.x, pos.position.y, pos.position.z);
        tutorialHandManager.SetHandSpineAnimation("tap", 0);
        overlayMask.position = pos.position;
        overlayWithMask.Activate();
        tutorialHandManager.handSpine.gameObject.Activate();
    }

    /// <summary>
    /// Sets the first persistent listener back to RuntimeOnly, undoing OverrideRevengeButtonAction.
    /// </summary>
    void RestoreRevengeButton()
    {
        app.hudManager.popUpsHandler.attackSocialList.revengeButton.onClick.SetPersistentListenerState(0, UnityEngine.Events.UnityEventCallState.RuntimeOnly);
    }

    /// <summary>
    /// Removes the deceleration handler; the stop handler is removed in OnDisable.
    /// </summary>
    void OnDestroy()
    {
        Roulette.OnRouletteStartDeceleration -= OnRouletteStart;
    }

    public abstract class TutorialAction
    {
        public abstract void Do();
    }
}
