/*
 * Drives the pet detail popup: it shows one pet's name, level, chest unlock levels and the token
 * cost of its next level, and runs the level-up and selection flows. Opening stores the pet and
 * hides the pet list. It parks both Spine skeletons offscreen and swaps the pet skeleton. Once the
 * chest asset and user resources arrive, it fills the data and restores the skeleton positions. A
 * level-up request returns updated pets and resources, replays a timed animation sequence,
 * refreshes the data and ends through a queue of unlock popups. m_activePet and isLevelingUp are
 * shared by all of these paths, and the tutorial methods decide when a level-up tutorial prefab is
 * spawned.
 */
using System;
using System.Collections.Generic;
using DBData;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PetHUDHandler : MVCElement {
    [SerializeField] TextMeshProUGUI m_nameText;
    [SerializeField] TextMeshProUGUI m_levelText;
    [SerializeField] GameObject m_chestPanel;
    [SerializeField] GameObject m_chestPanelLocked;
    [SerializeField] GameObject m_levelPanel;
    [SerializeField] GameObject m_tokenPanel;
    [SerializeField] GameObject m_tokenPanelLocked;
    [SerializeField] GameObject m_petRoomTouchBlocker;
    [SerializeField] GameObject m_bronzeTokenContainer;
    [SerializeField] GameObject m_silverTokenContainer;
    [SerializeField] GameObject m_goldenTokenContainer;
    [SerializeField] TextMeshProUGUI m_bronzeTokenText;
    [SerializeField] TextMeshProUGUI m_silverTokenText;
    [SerializeField] TextMeshProUGUI m_goldenTokenText;
    [SerializeField] Image m_bronzeTokenImage;
    [SerializeField] Image m_silverTokenImage;
    [SerializeField] Image m_goldenTokenImage;
    [SerializeField] Color m_tokenCompletedColor;
    [SerializeField] Color m_tokenNormalColor;
    [SerializeField] Spine.Unity.SkeletonAnimation m_chestSpine;
    [SerializeField] PetCardSlot[] m_cardSlotList;
    [SerializeField] Color m_availableChestColor;
    [SerializeField] Color m_lockedChestColor;
    public Button m_levelUpButton;
    public GameObject m_starTarget;
    [SerializeField] GameObject m_pnlTokens;
    [SerializeField] Spine.Unity.SkeletonAnimation m_petSpine;
    [SerializeField] Button m_selectButton;
    [SerializeField] TextMeshProUGUI m_selectedText;
    [SerializeField] GameObject m_starPrefab;
    [SerializeField] GameObject m_topLoading;
    [SerializeField] GameObject m_bottomLoading;
    [SerializeField] GameObject m_offscreenAnchor;
    private DBData.Pet m_activePet;
    /// <summary>
    /// True from the moment a level-up response arrives until FinishLevelUpPet runs. While it is
    /// set, SetPetAnimation queues Idle after one-shot animations, even for a pet that isn't the
    /// selected one.
    /// </summary>
    private bool isLevelingUp;
    /// <summary>
    /// Positions captured in LoadingPanel before the skeletons are moved offscreen, and written
    /// back once FillData finishes.
    /// </summary>
    private Vector3 petOriginalPos;
    private Vector3 chestOriginalPos;
    /// <summary>
    /// Set when the level-up tutorial is due but can't start on the current screen; the next
    /// CheckAndSetupLevelUpTutorial call launches it, and GoToLevelUpTutorial clears the flag.
    /// </summary>
    bool hasTutorial;
    [HideInInspector] public bool isFirstTime;
    private JSONObject _petsJson;

    /// <summary>
    /// Parses the server's Pets JSON on first access and caches it, so later FillData calls reuse
    /// the same object instead of parsing again.
    /// </summary>
    private JSONObject petsJson {
        get {
            if(_petsJson == null){
                _petsJson = JSONObject.Create(app.serverJsonManager.GetJSONString("Pets", null), -2, false, false);
            }
            return _petsJson;
        }
    }

    #region Open / Close
    /// <summary>
    /// BackButton is registered on enable and removed on disable, so back presses reach this popup
    /// only while it is enabled.
    /// </summary>
    public void OnEnable(){
        app.hudManager.interactionManager.AddBackButtonPriority(BackButton);
    }

    public void OnDisable(){
        app.hudManager.interactionManager.RemoveBackButtonPriority(BackButton);
    }

    /// <summary>
    /// Ignores back presses while the popup is inactive in the hierarchy.
    /// </summary>
    public void BackButton(){
        if(gameObject.activeInHierarchy) Close();
    }

    /// <summary>
    /// Entry point from the pet list; the pet passed in becomes m_activePet for every later fill,
    /// selection and level-up call.
    /// </summary>
    public void OpenPanel(DBData.Pet pet){
        m_activePet = pet;
        LoadingPanel();
        SoundManager.instance.PlaySoundEffect("Play_PopUpOpen");
        SoundManager.instance.TransitionAudioSnapshots("Pet Pop Up", SoundManager.instance.shortSnapshotTransitionTime);
    }

    private void LoadingPanel(){
        m_topLoading.Activate();
        m_bottomLoading.Activate();

        app.hudManager.popUpsHandler.petListPopup.gameObject.Deactivate();
        app.hudManager.interactionManager.DisableGestures();

        // The original positions are saved before both skeletons jump to the offscreen anchor, so
        // the pet and chest stay out of view while assets load and return to their layout spots
        // afterwards.
        petOriginalPos = m_petSpine.transform.localPosition;
        chestOriginalPos = m_chestSpine.GetComponent<RectTransform>().anchoredPosition;
        m_chestSpine.transform.position = m_offscreenAnchor.transform.position;
        m_petSpine.transform.position = m_offscreenAnchor.transform.position;

        m_levelUpButton.gameObject.Deactivate();
        m_selectButton.gameObject.Deactivate();
        m_selectButton.interactable = true;
        gameObject.Activate();

        // Selection state is checked only after the pet's skeleton data is swapped, because it
        // starts animations on the new skeleton. The loading bars stay up until FillData's
        // callback runs.
        ExtensionMethods.SwitchDataAssetAndReset(m_activePet.PetType, m_petSpine, "Normal", ()=> {
            CheckSelectionState();
            FillData(()=>{
                CheckPanelsAvailability();
                m_topLoading.Deactivate();
                m_bottomLoading.Deactivate();
                m_petSpine.transform.localPosition = petOriginalPos;
                m_chestSpine.GetComponent<RectTransform>().anchoredPosition = chestOriginalPos;
            });
        });
        // Runs right away, without waiting for the asynchronous loading above.
        app.hudManager.upperHUDHandler.UpdateStars(0);
    }

    /// <summary>
    /// Chest and token panels unlock once the player's island number is above zero. Island 0 shows
    /// the two locked variants; island 1 or higher shows the real panels.
    /// </summary>
    private void CheckPanelsAvailability(){
        bool availability = (app.model.IslandsModel.PlayerIsland.IslandNumber <= 0) ? false : true;
        m_chestPanel.SetActive(availability);
        m_chestPanelLocked.SetActive(!availability);
        m_tokenPanel.SetActive(availability);
        m_tokenPanelLocked.SetActive(!availability);
    }

    /// <summary>
    /// Does nothing while the interaction manager blocks the back button; otherwise it hands
    /// control back to the pet list popup and restores menu audio.
    /// </summary>
    public void Close(){
        if(app.hudManager.interactionManager.BlockBackButton) return;

        app.hudManager.popUpsHandler.petListPopup.gameObject.Activate();
        gameObject.Deactivate();

        SoundManager.instance.PlaySoundEffect("Play_PopUpClose");
        SoundManager.instance.TransitionAudioSnapshots("Menu", SoundManager.instance.shortSnapshotTransitionTime);
        SoundManager.instance.KillSFXs();
    }
    #endregion
    #region Pet
    /// <summary>
    /// Picks one of four cases from selection and level. Selected and unlocked shows Selected;
    /// unselected and unlocked shows Select; unselected and locked shows the locked pose and
    /// requests a level-up. Selected but locked requests a level-up without changing the pose.
    /// Upgradable pets are rechecked afterwards in every case.
    /// </summary>
    private void CheckSelectionState(){
        if(app.model.UserModel.activePet == m_activePet.PetType){ //is selected
            if(m_activePet.Level <= 0){ //but it's locked
                LevelUpPet();
            }
            else{
                SetPetSelected();
            }
        }
        else{
            if(m_activePet.Level > 0){ //not selected and unlocked
                SetPetDeselected();
            }
            else{ //not selected and locked
                SetPetLocked();
                LevelUpPet();
            }
        }
        app.controller.petController.CheckUpgradablePets();
    }

    /// <summary>
    /// Builds the popup contents from the cached price table and the user's resources. fillCB runs
    /// only after the chest asset is assigned and the resources are fetched, so callers must wait
    /// for it before treating the popup as ready.
    /// </summary>
    private void FillData(Action fillCB = null){
        JSONObject petJObject = petsJson.GetField(m_activePet.PetType.ToString());
        m_nameText.text = Localization.Instance.GetText("pet_" + m_activePet.PetType.ToString());
        m_levelText.text = string.Format("{0}", m_activePet.Level.ToString());

        // Chest levels are read from index 1, so slot i shows petChestLevels[i + 1] and the list
        // needs at least one more entry than there are slots. A slot is tinted available once the
        // pet level reaches it: level 5 against a chest level of 5 is available, but against 6 it
        // is locked.
        List<int> petChestLevels = app.controller.petController.GetPetChestLevels(m_activePet.PetType);
        for(int i = 0; i < m_cardSlotList.Length; i++){
            m_cardSlotList[i].cardSlotText.text = "LVL " + petChestLevels[i + 1];
            if(m_activePet.Level >= petChestLevels[i + 1]){
                m_cardSlotList[i].cardSlotImage.color = m_availableChestColor;
            }
            else{
                m_cardSlotList[i].cardSlotImage.color = m_lockedChestColor;
            }
        }

        app.view.petView.ActivatePet();
        AssetsManager.instance.AssignChest(m_activePet.PetType, m_chestSpine, "Normal", ()=> {
            // Clearing the tracks and updating by zero applies the chest's setup pose at once,
            // instead of leaving a previous animation playing.
            m_chestSpine.AnimationState.ClearTracks();
            m_chestSpine.AnimationState.Update(0);
            InventoryManager.instance.GetResources(DActionExtension.addAction<DBData.UserResources>(this, (DBData.UserResources usrResources)=>{
                // Row Level + 1 of the price table holds the bronze, silver and gold token costs
                // of the next level. For a pet at level 2 with a four-row table, row 3 is shown.
                // At level 3 the index 4 is out of range, so the token panel is hidden and only
                // Select appears.
                List<List<int>> priceList = JMng._JMng.GetListOfIntList("Price", petJObject);
                int petLevel = m_activePet.Level + 1;
                if(petLevel < priceList.Count){
                    m_pnlTokens.Activate();

                    m_bronzeTokenImage.sprite = app.inGameObjectReferences.GetImageColor(ExtensionDBData.GetToken(m_activePet.PetType, TokenType.Bronze)).sprite;
                    m_silverTokenImage.sprite = app.inGameObjectReferences.GetImageColor(ExtensionDBData.GetToken(m_activePet.PetType, TokenType.Silver)).sprite;
                    m_goldenTokenImage.sprite = app.inGameObjectReferences.GetImageColor(ExtensionDBData.GetToken(m_activePet.PetType, TokenType.Gold)).sprite;

                    m_bronzeTokenText.text = usrResources[ExtensionDBData.GetToken(m_activePet.PetType, TokenType.Bronze)] + "/" + priceList[petLevel][0];
                    m_silverTokenText.text = usrResources[ExtensionDBData.GetToken(m_activePet.PetType, TokenType.Silver)] + "/" + priceList[petLevel][1];
                    m_goldenTokenText.text = usrResources[ExtensionDBData.GetToken(m_activePet.PetType, TokenType.Gold)] + "/" + priceList[petLevel][2];

                    // A token type that costs zero at this level is hidden entirely.
                    m_bronzeTokenContainer.gameObject.SetActive(priceList[petLevel][0] > 0);
                    m_silverTokenContainer.gameObject.SetActive(priceList[petLevel][1] > 0);
                    m_goldenTokenContainer.gameObject.SetActive(priceList[petLevel][2] > 0);

                    // Forces the layout to recompute in this frame, since the token containers
                    // were just toggled.
                    LayoutRebuilder.ForceRebuildLayoutImmediate(m_pnlTokens.GetComponent<RectTransform>());

                    m_bronzeTokenText.color = usrResources[ExtensionDBData.GetToken(m_activePet.PetType, TokenType.Bronze)] >= priceList[petLevel][0] ? m_tokenCompletedColor : m_tokenNormalColor;
                    m_silverTokenText.color = usrResources[ExtensionDBData.GetToken(m_activePet.PetType, TokenType.Silver)] >= priceList[petLevel][1] ? m_tokenCompletedColor : m_tokenNormalColor;
                    m_goldenTokenText.color = usrResources[ExtensionDBData.GetToken(m_activePet.PetType, TokenType.Gold)] >= priceList[petLevel][2] ? m_tokenCompletedColor : m_tokenNormalColor;

                    // Level Up replaces Select only when every owned amount meets its cost. A zero
                    // cost always counts as met, so owning 5/3 bronze, 2/2 silver and 0/0 gold
                    // shows Level Up.
                    if(usrResources[ExtensionDBData.GetToken(m_activePet.PetType, TokenType.Bronze)] >= priceList[petLevel][0] &&
                       usrResources[ExtensionDBData.GetToken(m_activePet.PetType, TokenType.Silver)] >= priceList[petLevel][1] &&
                       usrResources[ExtensionDBData.GetToken(m_activePet.PetType, TokenType.Gold)] >= priceList[petLevel][2]){
                        m_selectButton.gameObject.Deactivate();
                        m_levelUpButton.gameObject.Activate();
                    }
                    else{
                        m_selectButton.gameObject.Activate();
                        m_levelUpButton.gameObject.Deactivate();
                    }
                }
                else{
                    m_pnlTokens.Deactivate();
                    m_selectButton.gameObject.Activate();
                    m_levelUpButton.gameObject.Deactivate();
                }

                if(fillCB != null) fillCB();
            }), true, true);
        });
    }

    /// <summary>
    /// Same level-up path as LevelUpPet, but levelCB is invoked after the unlock popups close, so
    /// the tutorial can continue from there.
    /// </summary>
    public void TutorialLevelUp(Action levelCB){
        ExecuteLevelUp(levelCB);
    }

    public void LevelUpPet(){
        ExecuteLevelUp(null);
    }

    /// <summary>
    /// The touch blocker goes up before the request and only comes down in FinishLevelUpPet's popup
    /// callback, so the room stays blocked through the whole sequence.
    /// </summary>
    private void ExecuteLevelUp(Action levelCB = null){
        m_petRoomTouchBlocker.Activate();
        // On success, the server's pet list and resources replace the local copies before anything
        // is animated.
        app.controller.petController.LevelUpPet(m_activePet.PetType, (List<DBData.Pet> pets, DBData.UserResources usrResources, DBData.DivisionPromoted divisionPromoted) => {
            isLevelingUp = true;
            m_levelUpButton.interactable = false;
            app.model.UserModel.pets = pets;
            app.hudManager.interactionManager.DisableAllTouches();
            InventoryManager.instance.UpdateAllLocalResources(usrResources);

            // Only the first pet matching the active type drives the animation. The pet list
            // refresh below runs whether or not a match was found.
            for(int i = 0; i < pets.Count; i ++){
                if(pets[i].PetType == m_activePet.PetType){
                    m_activePet = pets[i];

                    CheckSelectionState();
                    SoundManager.instance.PlaySoundEffect("Pet_LevelUp");
                    SetPetAnimation("Level_Up");
                    // Timeline once the Exp resource arrives: a star spawns at 3.75 s, and the
                    // star counter and popup data refresh at 5.5 s. At 6 s the closing animator
                    // trigger fires and the flow ends, passing through the promotion popup first
                    // when the division was promoted.
                    InventoryManager.instance.GetResource(UserResourcesKey.Exp,(double stars)=>{
                        GetComponent<Animator>().SetTrigger("LevelUp_Start");
                        this.ExecuteDelayed(()=>{
                            Instantiate(m_starPrefab, m_petSpine.transform.parent, false);
                        }, 3.75f);
                        this.ExecuteDelayed(()=>{
                            app.hudManager.upperHUDHandler.UpdateStars(0);
                        }, 5.5f);
                        this.ExecuteDelayed(()=>{
                            FillData(null);
                        }, 5.5f);
                        this.ExecuteDelayed(()=>GetComponent<Animator>().SetTrigger("LevelUp_End"), 6);
                        this.ExecuteDelayed(()=>{
                            if(divisionPromoted.Promoted)
                                LeaderboardPromotionHUDHandler.Setup(divisionPromoted, ()=>FinishLevelUpPet(levelCB));
                            else
                                FinishLevelUpPet(levelCB);
                        }, 6);
                    }, true);
                    break;
                }
            }

            // Refreshes the pet list items in the background; no completion callback is passed.
            StartCoroutine(app.hudManager.popUpsHandler.petListPopup.UpdatePets(pets, null));
        });
    }

    /// <summary>
    /// Queues the pet-card unlock popup and, when a chest level was reached, a chest unlock popup,
    /// then shows the queue. Gestures are disabled again, and the blocker, the level-up button and
    /// levelCB are restored only when the queue finishes.
    /// </summary>
    public void FinishLevelUpPet(Action levelCB){
        LeaderboardManager.DumpLeaderboardRoom("Global");

        List<Card> unlockedCards = CardUtils.GetUnlockedPetCard(m_activePet.PetType, m_activePet.Level);
        app.hudManager.popUpsHandler.featureUnlockPopup.SetupToShowPetCards(m_activePet, unlockedCards);

        if(app.controller.petController.UnlockedChestLevel(m_activePet.PetType)){
            int petChestLevel = app.controller.petController.GetPetChestLevel(m_activePet.PetType);
            app.hudManager.popUpsHandler.featureUnlockPopup.SetupPetChestUnlocked(new PetChest(m_activePet.PetType, petChestLevel));
        }
        
        // Cleared before the popups show, so later one-shot animations fall back to the pet's real
        // selection state.
        isLevelingUp = false;
        app.hudManager.popUpsHandler.featureUnlockPopup.ShowQueuePopup(()=>{
            app.hudManager.interactionManager.DisableGestures();
            m_petRoomTouchBlocker.Deactivate();
            m_levelUpButton.interactable = true;
            if(levelCB != null)
                levelCB();
        });
    }

    /// <summary>
    /// The local selection and the Greet animation are applied before the server answers. The
    /// response then overwrites activePet with the server's value and refreshes the data, the list
    /// badges and the pet in play.
    /// </summary>
    public void SelectPet(){
        app.model.UserModel.activePet = m_activePet.PetType;
        SetPetSelected();
        SetPetAnimation("Greet");
        UserDB.SelectPet(m_activePet.PetType, (DBData.PlayerStatus playerStatus) => {
            FillData();
            app.model.UserModel.activePet = playerStatus.ActivePet;
            app.hudManager.popUpsHandler.petListPopup.UpdateBadge();
            app.controller.petController.SwitchPet(app.model.UserModel.activePet);
        });
    }

    public void SetPetSelected(){
        m_selectButton.interactable = false;
        m_selectedText.text = Localization.Instance.GetText("pet_selected");
        SetPetLoopAnimation("Idle");
    }

    public void SetPetDeselected(){
        m_selectButton.interactable = true;
        m_selectedText.text = Localization.Instance.GetText("pet_select");
        SetPetLoopAnimation("Unselected");
    }

    public void SetPetLocked(){
        m_selectButton.interactable = false;
        m_selectedText.text = Localization.Instance.GetText("pet_selected");
        SetPetLoopAnimation("Locked");
    }

    ///Animate while pet is idle
    public void SetPetLoopAnimation(string animationName){
        // Initialize(false) sets up the skeleton without forcing a rebuild, and Update(0) applies
        // the new looping animation in this frame.
        m_petSpine.Initialize(false);
        m_petSpine.AnimationState.SetAnimation(0, animationName, true);
        m_petSpine.AnimationState.Update(0);
    }

    ///Play an animation while pet is idle
    public void SetPetAnimation(string animationName){
        // Plays a one-shot animation on track 0 and then a looping fallback: Idle for the selected
        // pet or during a level-up, Unselected otherwise.
        m_petSpine.Initialize(false);
        m_petSpine.AnimationState.SetAnimation(0, animationName, false);
        if(app.model.UserModel.activePet == m_activePet.PetType || isLevelingUp){
            m_petSpine.AnimationState.AddAnimation(0, "Idle", true, 0);
        }
        else{
            m_petSpine.AnimationState.AddAnimation(0, "Unselected", true, 0);
        }
        m_petSpine.AnimationState.Update(0);
    }
    #endregion

    #region Tutorial
    /// <summary>
    /// Reports through needsCB whether the level-up tutorial should start. It is true only when the
    /// Missions tutorial is recorded, canNotify[5] is set, isFirstTime holds, Pig is upgradable and
    /// the bottom screen is Roulette or Construction; every other path reports false.
    /// </summary>
    public void StartupCheckLevelUpTutorial(Action<bool> needsCB){
        if(app.model.UserModel.PlayerStatus.InGamePlayTutorials.Contains(InGamePlayTutorial.Missions) && app.model.InGameplayModel.canNotify[5] && isFirstTime){
            app.controller.petController.GetUpgradablePets((List<PetType> unlockablePets) => {
                if(unlockablePets.Contains(PetType.Pig)){
                    if(app.hudManager.screenNavigationHandler.currentBottomGameScreen == BottomGameScreens.Roulette || app.hudManager.screenNavigationHandler.currentBottomGameScreen == BottomGameScreens.Construction){
                        needsCB(true);
                    }
                    else{
                        needsCB(false);
                    }
                }
                else{
                    needsCB(false);
                }
            });
        }
        else{
            needsCB(false);
        }
    }

    /// <summary>
    /// While hasTutorial is false, it checks the same conditions as StartupCheckLevelUpTutorial and
    /// switches to the lower screens when the upper section is shown. It starts the tutorial at
    /// once only on a Roulette screen that isn't spinning. Otherwise it sets hasTutorial so that
    /// the next call starts the tutorial directly. tutorialCB is not called on the paths that start
    /// the tutorial.
    /// </summary>
    public void CheckAndSetupLevelUpTutorial(Action tutorialCB = null){
        if(!hasTutorial){
            if(app.model.UserModel.PlayerStatus.InGamePlayTutorials.Contains(InGamePlayTutorial.Missions) && app.model.InGameplayModel.canNotify[5] && isFirstTime){
                // isFirstTime on the pet popup is cleared before the async query and set back only
                // when Pig isn't upgradable.
                app.hudManager.popUpsHandler.petPopup.isFirstTime = false;
                app.controller.petController.GetUpgradablePets((List<PetType> unlockablePets) => {
                    if(unlockablePets.Contains(PetType.Pig)){
                        if(app.hudManager.screenNavigationHandler.currentGameplayScreenSection == GameplayScreenSection.Upper){
                            app.hudManager.screenNavigationHandler.GoToLowerScreensByButton();
                        }
                        if(FlowManager.CurrentOpenedScreen == FlowManager.screen.Roulette.ToString() && !app.model.RouletteModel.rouletteReference.isSpinning){
                            GoToLevelUpTutorial();
                        }
                        else{
                            hasTutorial = true;
                            if(tutorialCB != null) tutorialCB();
                        }
                    }
                    else{
                        app.hudManager.popUpsHandler.petPopup.isFirstTime = true;
                        if(tutorialCB != null) tutorialCB();
                    }
                });
            }
            else{
                if(tutorialCB != null) tutorialCB();
            }
        }
        else{
            GoToLevelUpTutorial();
        }   
    }

    /// <summary>
    /// Loads the tutorial prefab by path, spawns it under the tutorial container, starts it and
    /// clears the pending flag.
    /// </summary>
    private void GoToLevelUpTutorial(){
        PetLevelTutorialManager prefab = Asset.Load<PetLevelTutorialManager>("Tutorial/pnlPetLevelTutorial");
        PetLevelTutorialManager tutorial = Instantiate(prefab, app.hudManager.tutorialContainer.transform, false);
        tutorial.StartPetLevelTutorial();
        hasTutorial = false;
    }
    #endregion
}
