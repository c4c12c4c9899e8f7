/*
 * Overrides IslandsController's notification, attack, steal and building-upgrade steps with
 * tutorial versions. Notifications and the end of each attack advance the TutorialManager, found
 * with FindObjectOfType on each use. attackNumber, counted up in AttackStartProcess, tells the
 * first attack apart from the revenge attack. Attack targets come from a fixed island before
 * TUTORIAL_SLICE_STEAL and are generated normally after it, HUD transitions are queued on a
 * MethodSequencer, and building upgrades deduct cash locally before the server's purchase reply
 * refreshes resources, treasures and building protection.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using DBData;

public class TutorialIslandsController : IslandsController
{
    public Island mockupIsland;
    public int attackNumber;

    /// <summary>
    /// Tutorial status changes run first; base handling then runs for every action, matched or not.
    /// </summary>
    public override void OnInGamePlayNotification(string action, UnityEngine.Object target, params object[] data)
    {
        var _tutorialManager = FindObjectOfType<TutorialManager>();
        switch (action)
        {
            case "cash.king.guess":
            case "cash.king.dummy.guess":
                // The cash king request's callback is empty, and the status moves to
                // TUTORIAL_REVENGE without waiting for it.
                SocialManager.instance.GetCashKing((cashKing) => { }, false);

                _tutorialManager.SetGameStatus(GameStatus.TUTORIAL_REVENGE);
                break;
            case "choose.target":
                // Only the first attack (attackNumber is 1 after AttackStartProcess) moves the
                // status to TUTORIAL_SLICE_SHIELD.
                if(attackNumber <= 1)
                    _tutorialManager.SetGameStatus(GameStatus.TUTORIAL_SLICE_SHIELD);
                break;
        }

        base.OnInGamePlayNotification(action, target, data);
    }

    public override void GenerateIslandToAttack(GameStatus gameStatus, Action islandReadyCB = null)
    {
        // Asks for one random social user other than the current one.
        UserDB.GetRandomSocialUsers(new string[] { GamesparksPlugin.Instance.UserID }, 1, (List<SocialUser> socialInfos) =>
        {
            // With no result, a bot entry is added so socialInfos[0] below always exists.
            if(socialInfos.Count <= 0)
                socialInfos.Add(new DBData.SocialUser(string.Empty, DBData.SocialInfo.FromBot()));

            // Relies on GameStatus ordering: every status before TUTORIAL_SLICE_STEAL gets the
            // fixed island.
            if(app.gameStatus < GameStatus.TUTORIAL_SLICE_STEAL)
            {
                // Generate Island
                ActiveIsland island = new ActiveIsland();
                // A fixed island of five buildings, each with value 4 and none damaged, is copied
                // into AttackIsland, so this target is the same every time.
                island.Id = 0;
                island.Buildings = new List<int>() { 4, 4, 4, 4, 4 };
                island.Damaged = new List<bool> { false, false, false, false, false };

                IslandUtils.CopyIsland(app.model.IslandsModel.AttackIsland, string.Empty, 0, island, () =>
                {
                    // Inside the copy callback, the attack hint appears after 7 seconds, the
                    // target's stars show a fixed 25 and its picture is the default profile
                    // picture.
                    this.ExecuteDelayed(PopupMessageAttack, 7f);
                    
                    app.hudManager.popUpsHandler.attackTargetSocialHUD.StartSocialPanel(socialInfos[0].SocialInfo);
                    app.hudManager.popUpsHandler.attackTargetSocialHUD.userStars.text = 25.ToString();
                    app.hudManager.upperHUDHandler.attackSelectionPanel.GetComponent<SocialHUDHandler>().userPicture.userPicture.sprite = app.inGameObjectReferences.defaultProfilePicture;

                    // islandReadyCB runs last in both branches, after the HUD is filled.
                    if (islandReadyCB != null)
                        islandReadyCB();
                });
            }
            else
            {
                IslandUtils.GenerateIslandToAttack(app.model.IslandsModel.AttackIsland, () =>
                {
                    // From TUTORIAL_SLICE_STEAL on, the generated target has its shields zeroed,
                    // shows stars computed from the island, and the revenge hint follows after 6
                    // seconds.
                    app.model.IslandsModel.AttackIsland.Shields = 0;
                    app.hudManager.popUpsHandler.attackTargetSocialHUD.StartSocialPanel(socialInfos[0].SocialInfo);
                    app.hudManager.popUpsHandler.attackTargetSocialHUD.userStars.text = IslandUtils.GetStarsFromIslands(app.model.IslandsModel.AttackIsland).ToString();
                    this.ExecuteDelayed(PopupMessageRevenge, 6f);

                    if (islandReadyCB != null)
                        islandReadyCB();
                });
            }
        });
    }

    public void PopupMessageAttack()
    {
        TutorialManager _tutorialManager = FindObjectOfType<TutorialManager>();

        _tutorialManager.ShowMessagePopup(TutorialManager.character.Hoots, new string[] { "tutorial_attack_hoots_1a", "tutorial_attack_hoots_1b" });
    }

    public void PopupMessageRevenge()
    {
        TutorialManager _tutorialManager = FindObjectOfType<TutorialManager>();

        // The JackJaws line's callback shows the Hoots lines, whose own callback places the
        // tutorial hand on the revenge button.
        _tutorialManager.ShowMessagePopup(TutorialManager.character.JackJaws, new string[] { "tutorial_revenge_jackjaws_1a" }, new List<string>() { "story_handOver", "story_handOver_Idle" }, () =>
        {
            _tutorialManager.ShowMessagePopup(TutorialManager.character.Hoots, new string[] { "tutorial_revenge_hoots_2a", "tutorial_revenge_hoots_2b" }, SetTutorialHandToRevengePosition);
        });
    }

    public override void AttackStartProcess()
    {
        // Counted before anything else, so the first attack reads 1 in choose.target and
        // BackFromAttackProcess, and the revenge attack reads 2.
        attackNumber++;

        MethodSequencer methodSequencer = new MethodSequencer();

        // Before TUTORIAL_REVENGE the social list is prepared for the tutorial; from then on its normal
        // information is restored.
        if (app.gameStatus < GameStatus.TUTORIAL_REVENGE)
            methodSequencer.AddToQueue(app.hudManager.popUpsHandler.attackSocialList.PrepareForTutorial, 0);
        else
            methodSequencer.AddToQueue(app.hudManager.popUpsHandler.attackSocialList.ResetPanelInformationAfterTutorial, 0);

        // Steps are added in this order: roulette HUD, deck to attack mode, island out, attack
        // HUD, pan, sky animation, upper attack HUD, touches, then attack buttons.
        methodSequencer.AddToQueue(app.hudManager.screenNavigationHandler.rouletteHUDHandler.MoveObject, 0.25f);
        methodSequencer.AddToQueue(app.view.deckView.SetDeckToAttackMode, 1);
        methodSequencer.AddToQueue(app.hudManager.screenNavigationHandler.constructionHUDManager.MoveIslandOut, 0);
        methodSequencer.AddToQueue(app.hudManager.screenNavigationHandler.GoToAttackHUD, 0.25f);
        methodSequencer.AddToQueue<float>(app.hudManager.screenNavigationHandler.PanToAttack, -60, 0);
        methodSequencer.AddToQueue(app.view.rouletteView.PlaySkyMovementAnimation, 0);
        methodSequencer.AddToQueue(app.hudManager.upperHUDHandler.MoveAttackHUD, 0);
        methodSequencer.AddToQueue(app.hudManager.interactionManager.EnableTouchesOnly, 2);
        // AttackIsland is read here, when the step is queued, not when the step runs.
        methodSequencer.AddToQueue<Island>(EnableAttackButtons, app.model.IslandsModel.AttackIsland, 0);

        methodSequencer.StartSequence(this);
    }

    protected override void StartStealProcess()
    {
        // Queues the steal transition, ending with the cash king HUD's tutorial choose buttons,
        // then starts it on this component.
        MethodSequencer methodSequencer = new MethodSequencer();

        methodSequencer.AddToQueue(app.hudManager.screenNavigationHandler.rouletteHUDHandler.MoveObject, 0);
        methodSequencer.AddToQueue(app.hudManager.screenNavigationHandler.constructionHUDManager.MoveIslandOut, 1);
        methodSequencer.AddToQueue(app.view.rouletteView.PlaySkyMovementAnimation, 0);
        methodSequencer.AddToQueue(app.view.deckView.SetDeckToStealMode, 0.2f);
        methodSequencer.AddToQueue(app.hudManager.popUpsHandler.FadeScreen, 1.3f);
        methodSequencer.AddToQueue(app.hudManager.screenNavigationHandler.GoToCashKingHUD, 0);
        methodSequencer.AddToQueue<bool>(app.view.deckView.EnableDeckRenderer, false, 1);
        methodSequencer.AddToQueue(app.hudManager.interactionManager.EnableAllTouches, 0.25f);
        methodSequencer.AddToQueue(app.hudManager.interactionManager.DisableGestures, 0);
        methodSequencer.AddToQueue<bool>(app.view.deckView.ShowDeck, false, 1);
        methodSequencer.AddToQueue(app.hudManager.screenNavigationHandler.cashKingHUDHandler.ActivateTutorialChooseButtons, 0.75f);

        methodSequencer.StartSequence(this);
    }

    public override void BackFromAttackProcess()
    {
        // The attack HUD and social lists are cleared and the main options panel hidden before the
        // tutorial branch runs.
        app.hudManager.screenNavigationHandler.BackFromAttackHUD();
        app.hudManager.popUpsHandler.attackSocialList.ClearAllLists();

        var _tutorialManager = FindObjectOfType<TutorialManager>();
        app.hudManager.screenNavigationHandler.mainOptionsHUDHandler.panelRect.gameObject.Deactivate();

        // attackNumber 1 means the first attack; any higher count is treated as the revenge.
        if (attackNumber <= 1)
        {
            _tutorialManager.BackFromFirstAttack();
        }
        else
        {
            _tutorialManager.BackFromRevenge();
        }
    }

    public override void GenerateIslandsToSteal(GameStatus gameStatus, Action islandReadyCB = null)
    {
        // gameStatus is not consulted; the tutorial steal islands are always generated.
        IslandUtils.GenerateTutorialIslandsToSteal(() =>
        {
            if (islandReadyCB != null)
                islandReadyCB();
        });
    }

    void SetTutorialHandToRevengePosition()
    {
        var _tutorialManager = FindObjectOfType<TutorialManager>();

        // The hand's fingertip and the overlay mask are both placed at the revenge button's world
        // position, so they share one point on screen.
        var _revengeButtonWorldPosition = app.hudManager.popUpsHandler.attackSocialList.revengeButton.transform.position;
        _tutorialManager.tutorialHandManager.handSpineFingerTip.position = new Vector3(_revengeButtonWorldPosition.x, _revengeButtonWorldPosition.y, _revengeButtonWorldPosition.z);

        _tutorialManager.tutorialHandManager.SetHandSpineAnimation("tap", 0);
        _tutorialManager.tutorialHandManager.SetHandTapGesture();
        _tutorialManager.tutorialHandManager._currentHandAction = () =>
        {
            _tutorialManager.OverrideRevengeButtonAction();
        };
        _tutorialManager.overlayMask.position = _revengeButtonWorldPosition;
        _tutorialManager.overlayWithMask.Activate();
        _tutorialManager.tutorialHandManager.handSpine.gameObject.Activate();

    }

    public override void DisableAttackButtons(Island island)
    {
        TutorialManager _tutorialManager = FindObjectOfType<TutorialManager>();

        _tutorialManager.tutorialHandManager.DisableHand();
        base.DisableAttackButtons(island);
    }

    protected override void UpgradeBuilding(BuildingBase buildingBase, BuildPopUpItem buildPopUpItem = null)
    {
        double _buildingPrice = 0;

        // No active building means the first building is bought, otherwise the next one; for
        // example, active number 2 prices Buildings[3].
        if (buildingBase.CurrentActiveBuilding == null)
        {
            _buildingPrice = buildingBase.Buildings[0].Price;
        }
        else
        {
            _buildingPrice = buildingBase.Buildings[buildingBase.CurrentActiveBuildingNumber + 1].Price;
        }

        InventoryManager.instance.CanBuy(DBData.UserResourcesKey.Cash, _buildingPrice, this.addAction<bool>((bool canBuy) =>
        {
            // Goes ahead only when the cash check passes and the active number is below 4; the
            // same price is passed as the full price, and no gems are charged.
            if (canBuy && buildingBase.CurrentActiveBuildingNumber < 4)
            {
                ExecuteUpgradeBuilding(_buildingPrice, _buildingPrice, 0, buildingBase, buildPopUpItem);
            }
        })
        );
    }

    public override void ExecuteUpgradeBuilding(double price, double fullPrice, int gemsPrice, BuildingBase buildingBase, BuildPopUpItem buildPopUpItem = null)
    {
        Instantiate(app.inGameObjectReferences.builders, buildingBase.transform.position, Quaternion.identity);
        BuildingUpgradeAnimation(buildPopUpItem);

        SoundManager.instance.PlaySoundEffect("Build_Build");

        // An existing building scales down while the next one becomes active and scales up.
        if (buildingBase.IsBuilt)
        {
            buildingBase.CurrentActiveBuilding.gameObject.AddComponent<ScaleDownBuilding>();

            buildingBase.UpdateCurrentActiveBuilding();

            buildingBase.CurrentActiveBuilding.gameObject.AddComponent<ScaleUpBuilding>();
        }
        else if (!buildingBase.IsBuilt)
        {
            buildingBase.IsBuilt = true;

            // The number is updated before Buildings is indexed, so CurrentActiveBuilding is the
            // one at the new number.
            buildingBase.UpdateCurrentActiveBuildingNumber();

            buildingBase.CurrentActiveBuilding = buildingBase.Buildings[buildingBase.CurrentActiveBuildingNumber];

            buildingBase.CurrentActiveBuilding.gameObject.AddComponent<ScaleUpBuilding>();

        }

        buildingBase.UpdateCurrentSprite();

        // Cash is taken locally before the server call; the reply's resources then replace all
        // local values.
        InventoryManager.instance.UpdateLocalResource(UserResourcesKey.Cash, -price, false, true);
        // BuildingType is read after the upgrade above, so the server receives the new building's
        // type.
        UserDB.PurchaseIslandBuilding(buildingBase.Island.IslandNumber, (int)buildingBase.CurrentActiveBuilding.BuildingType, price, fullPrice, (userResources, treasures, activeIsland, divisionPromoted) =>
        {
            app.controller.questController.EventProgress(QuestType.BuildAction, QuestSources.Any, "Any", 1);
            app.controller.questController.EventProgress(QuestType.BuildAction, QuestSources.Any, buildingBase.CurrentActiveBuilding.BuildingType.ToString(), 1);

            for (int i = 0; i < app.model.IslandsModel.PlayerIsland.BuildingBases.Count; i++)
            {
                // Each base takes the server's protected flag at the index of its first building's
                // type; a base whose Buildings[0] type casts to 3 reads BuildingProtected[3].
                app.model.IslandsModel.PlayerIsland.BuildingBases[i].BuildingProtected = activeIsland.BuildingProtected[(int)app.model.IslandsModel.PlayerIsland.BuildingBases[i].Buildings[0].BuildingType];
            }

            InventoryManager.instance.UpdateAllLocalResources(userResources, false);
            app.model.TreasuresModel.LoadModel(treasures, false);

            SpawnStar(buildingBase.CurrentActiveBuilding.transform.position);

            // The spend is reported as (int)price, which drops the fraction: 1500.75 cash counts
            // as 1500.
            app.controller.questController.EventProgress(QuestType.SpendResource, QuestSources.Build, UserResourcesKey.Cash.ToString(), (int)price);

            CheckBuildingProgression(buildingBase);
        });
    }

}
