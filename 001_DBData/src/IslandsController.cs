/*
 * Runs the island side of the game loop: building and repairing the player's island, attacking and
 * stealing from other islands, and the sequence that plays when an island is finished. Work
 * arrives as string actions in OnInGamePlayNotification, which hands each one to a private
 * handler, and several handlers answer by sending further actions back through
 * app.InGamePlayNotify, so one cannon hit can lead to "destroy.building". Purchases change the
 * local model and cash first, then call UserDB, and in its callback reload resources, protection
 * times and progression. When the last building is maxed, CheckPlayerIslandProgression sends
 * "island.is.complete", which builds a two-part MethodSequencer held in islandCompleteSequence and
 * started later, after any chest rewards. Attack targets are copied into AttackIsland and then
 * FirstAttackIsland, and the canExecute flag keeps those two copies in order.
 */
using DBData;
using Facebook.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class IslandsController : InGamePlayNotifiable
{
    public int controllerPriorityOrder;
    public InGamePlayModel inGamePlayModel;
    
    /// <summary>
    /// Cleared while a fetched player's island is being copied into AttackIsland.
    /// ExecuteNextAttackIsland polls it each frame, so the copy into FirstAttackIsland starts only
    /// after the first copy's callback sets it back to true. The bot path sets it to true before it
    /// starts the coroutine.
    /// </summary>
    bool canExecute = true;



    /// <summary>
    /// Resumes an island-complete state at startup. The first test sets ISLAND_COMPLETE when every
    /// base is maxed and repaired and the island is not the last one; a status already saved as
    /// ISLAND_COMPLETE also enters the branch. Inside it, CheckPlayerIslandProgression either sends
    /// "island.is.complete", which builds the sequence, or, when the island turns out incomplete,
    /// resets the saved status. Pending chests come first: "remove.funds" is sent and the sequence
    /// waits until StartIslandCompleteSequence is called later.
    /// </summary>
    public override void MVCStart()
    {
        // Example with TotalIslands 12: islands 0 to 10 can be marked complete here but island 11
        // cannot, so the last island stays in normal play even when fully built.
        if (IsIslandComplete(app.model.IslandsModel.PlayerIsland) && app.model.IslandsModel.PlayerIsland.IslandNumber < app.serverJsonManager.GetIntField("TotalIslands") - 1)
            app.gameStatus = GameStatus.ISLAND_COMPLETE;


        if (app.gameStatus == GameStatus.ISLAND_COMPLETE)
        {
            app.hudManager.screenNavigationHandler.GoToConstructHUD();
            // Touches stay off from here; the island-complete sequence or the chest flow turns
            // them back on.
            app.hudManager.interactionManager.DisableAllTouches();
            
            bool _didComplete = CheckPlayerIslandProgression();
            
            if(ShopController.CheckIfWillWinChests(0) > 0)
            {
                app.InGamePlayNotify("remove.funds");
            } 
            else if(_didComplete)
                StartIslandCompleteSequence();
        }

        // Player properties go to Firebase on every start, whichever branch ran above.
        IslandUtils.UpdatePlayerPropertiesFirebase();
    }

    

    /// <summary>
    /// Single entry point for island actions. data carries each action's arguments by position and
    /// is cast without checks, so senders must pass the types each case expects: a BuildingBase
    /// first for "choose.target", "damage.building" and "destroy.building", an Island for
    /// "hit.shield" and "island.is.complete", a CashKingIsland for both cash king guesses, and a
    /// bool for "mystery.over" and "defend.damage".
    /// </summary>
    public override void OnInGamePlayNotification(string action, UnityEngine.Object target, params object[] data)
    {
        switch (action)
        {
            // Config and local JSON are read here, before any building price, chest reward or cash
            // king tier is used. canNotify gets seven false flags; CheckIfHaveEnoughFunds writes
            // index 1.
            case "start.one":
                ConfigJSONReady(app.serverJsonManager);
                LocalJsonDataReady();
                app.model.InGameplayModel.canNotify = new List<bool>() { false, false, false, false, false, false, false };
                break;
            case "start.two":
                // Funds are checked only once the status has reached GAMEPLAY_DEFAULT or a later
                // value in the enum; earlier statuses skip the check.
                if (app.gameStatus >= GameStatus.GAMEPLAY_DEFAULT)
                    CheckIfHaveEnoughFunds();
                break;
            case "try.to.upgrade.building":
                // One datum means the upgrade came from tapping the island; two mean it came from
                // the build popup, whose BuildPopUpItem drives the popup's close animation.
                if (data.Length == 1)
                {
                    TryToUpgradeBuilding((BuildingBase)data[0], null);
                }
                else
                {
                    TryToUpgradeBuilding((BuildingBase)data[0], (BuildPopUpItem)data[1]);
                }
                break;
            case "building.max.level.reached":
                BuildingCompleteAction(data[0], data[1]);
                break;
            // Sent when the cannonball lands. The base to change was stored in BuildingBaseToBeHit
            // by DamageBuilding, which runs first through "damage.building".
            case "cannon.ball.hit.builing":
                CannonBallHitBuilding();
                break;
            case "choose.target":
                // Touches are blocked and the target buttons disabled before the hit is worked
                // out, so a second tap cannot start another shot on the same turn.
                app.hudManager.interactionManager.EnableTouchBlocker();
                DisableAttackButtons(app.model.IslandsModel.AttackIsland);
                TryToDamageTarget((BuildingBase)data[0]);
                break;
            case "hit.shield":
                SubtractIslandShield((Island)data[0]);
                break;
            case "cannon.ball.hit.shield":
                // The shield object is shown only when the ball reaches it; TryToDamageTarget has
                // already called PrepareShield on it.
                app.model.IslandsModel.AttackIsland.ShieldGO.SetActive(true);
                break;
            case "damage.building":
                DamageBuilding((BuildingBase)data[0]);
                break;
            case "destroy.building":
                DestroyBuilding((BuildingBase)data[0]);
                break;
            case "start.attack.process":
                AttackStartProcess();
                break;
            case "check.attack.process":
                CheckIfAttackEnds();
                break;
            case "back.attack":
                BackFromAttackProcess();
                break;
            case "start.steal.process":
                StartStealProcess();
                break;
            case "check.steal.process":
                CheckIfStealEnds();
                break;
            case "end.steal":
                EndStealProcess();
                break;
            case "end.attack.process":
                break;
            // Marks the island completed and builds the island-complete sequence without starting
            // it. The pet quests panel stays locked until the sequence's second half unlocks it.
            case "island.is.complete":
                CompletedIsland((Island)data[0]);
                IslandCompleteSequence();
                app.hudManager.popUpsHandler.petQuestsPopup.LockPanel();
                break;
            case "remove.island.buildings.attack":
                IslandUtils.RemoveIslandBuildings(app.model.IslandsModel.AttackIsland);
                break;
            case "back.steal":
                // Leaves the cash king screen, runs the startup queue after 1 second if one is
                // needed, refreshes the cash king and clears the cash king islands before the
                // steal islands are torn down.
                BackFromSteal();

                if (app.NeedStartup())
                    this.ExecuteDelayed(app.StartStartupQueue, 1f);

                app.view.rouletteView.GetCashKing();
                app.model.IslandsModel.ResetCashKingIslands();
                // Each steal island's buildings are removed after a 2 second delay; each removal
                // is scheduled separately with its own island as the argument.
                for (int i = 0; i < app.model.IslandsModel.StealIslands.Count; i++) {
                    this.ExecuteDelayed(IslandUtils.RemoveIslandBuildings, app.model.IslandsModel.StealIslands[i], 2f);
                }
                break;
            case "cash.king.guess":
                app.hudManager.interactionManager.EnableTouchBlocker();
                app.hudManager.powerUpHud.DeactivateButton();
                app.hudManager.screenNavigationHandler.cashKingHUDHandler.SelectCashKingGuess((CashKingIsland)data[0]);
                var _cashKingGuess = (CashKingIsland)data[0];
                // The guessed island's money is scaled by the steal status: statuses ending in 2,
                // 3 or 5 multiply by that factor, and any other status leaves it as it is.
                // Example: 40000 under GAMEPLAY_STEAL_ONEOFF3 becomes 120000. The product is
                // written back into the CashKingIsland, and the later steps and analytics read
                // that value.
                switch (app.gameStatus)
                {
                    case GameStatus.GAMEPLAY_STEAL2:
                    case GameStatus.GAMEPLAY_STEAL_ONEOFF2:
                    case GameStatus.GAMEPLAY_STEAL_TWOOFF2:
                        _cashKingGuess.money *= 2;
                        break;
                    case GameStatus.GAMEPLAY_STEAL3:
                    case GameStatus.GAMEPLAY_STEAL_ONEOFF3:
                    case GameStatus.GAMEPLAY_STEAL_TWOOFF3:
                        _cashKingGuess.money *= 3;
                        break;
                    case GameStatus.GAMEPLAY_STEAL5:
                    case GameStatus.GAMEPLAY_STEAL_ONEOFF5:
                    case GameStatus.GAMEPLAY_STEAL_TWOOFF5:
                        _cashKingGuess.money *= 5;
                        break;
                }
                var island = _cashKingGuess.GetComponentInParent<Island>();
                // Status goes back to GAMEPLAY_DEFAULT locally, and the same status is sent with
                // the steal, whose callback is empty. Unlike the dummy case, no local AddResource
                // is made on this path.
                var currentGameStatus = GameStatus.GAMEPLAY_DEFAULT;
                app.gameStatus = currentGameStatus;
                UserDB.StealTarget(island.OwnerId, _cashKingGuess.money, _cashKingGuess.isCashKing, currentGameStatus, (cash) => { });

                AnalyticsPlugin.LogEvent("Resource_Earn", new Dictionary<string, string>() {  { "Resource", DBData.UserResourcesKey.Cash.ToString() }, { "Resource_Value", _cashKingGuess.money.ToString() }, { "Source", "Steal" } });

                Firebase.Analytics.FirebaseAnalytics.LogEvent("Steal", new Firebase.Analytics.Parameter[] {
                    new Firebase.Analytics.Parameter("TargetIs", "Player" ),
                    new Firebase.Analytics.Parameter("Value", (long)_cashKingGuess.money )
                });
                Firebase.Analytics.FirebaseAnalytics.LogEvent(Firebase.Analytics.FirebaseAnalytics.EventEarnVirtualCurrency, new Firebase.Analytics.Parameter[] {
                    new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterVirtualCurrencyName, "Coins"),
                    new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterValue, (long)_cashKingGuess.money),
                    new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterItemName, "Stolen")
                });

                // Stealing from the cash king starts a fresh cash king fetch with an empty
                // callback.
                if (_cashKingGuess.isCashKing)
                    SocialManager.instance.GetCashKing((cashKing) => { }, false);
                break;
            // Same multiplier table as the real guess, but the cash is added locally through
            // InventoryManager; no StealTarget call or status reset is made, and the power-up
            // button is left as it is.
            case "cash.king.dummy.guess":
                app.hudManager.interactionManager.EnableTouchBlocker();
                app.hudManager.screenNavigationHandler.cashKingHUDHandler.SelectCashKingGuess((CashKingIsland)data[0]);
                var _cashKingDummy = (CashKingIsland)data[0];
                switch (app.gameStatus)
                {
                    case GameStatus.GAMEPLAY_STEAL2:
                    case GameStatus.GAMEPLAY_STEAL_ONEOFF2:
                    case GameStatus.GAMEPLAY_STEAL_TWOOFF2:
                        _cashKingDummy.money *= 2;
                        break;
                    case GameStatus.GAMEPLAY_STEAL3:
                    case GameStatus.GAMEPLAY_STEAL_ONEOFF3:
                    case GameStatus.GAMEPLAY_STEAL_TWOOFF3:
                        _cashKingDummy.money *= 3;
                        break;
                    case GameStatus.GAMEPLAY_STEAL5:
                    case GameStatus.GAMEPLAY_STEAL_ONEOFF5:
                    case GameStatus.GAMEPLAY_STEAL_TWOOFF5:
                        _cashKingDummy.money *= 5;
                        break;
                }
                InventoryManager.instance.AddResource(DBData.UserResourcesKey.Cash, _cashKingDummy.money);

                AnalyticsPlugin.LogEvent("Resource_Earn", new Dictionary<string, string>() {  { "Resource", DBData.UserResourcesKey.Cash.ToString() }, { "Resource_Value", _cashKingDummy.money.ToString() }, { "Source", "Steal" } });

                Firebase.Analytics.FirebaseAnalytics.LogEvent("Steal", new Firebase.Analytics.Parameter[] {
                    new Firebase.Analytics.Parameter("TargetIs", "Dummy" ),
                    new Firebase.Analytics.Parameter("Value", (long)_cashKingDummy.money )
                });
                Firebase.Analytics.FirebaseAnalytics.LogEvent(Firebase.Analytics.FirebaseAnalytics.EventEarnVirtualCurrency, new Firebase.Analytics.Parameter[] {
                    new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterVirtualCurrencyName, "Coins"),
                    new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterValue, (long)_cashKingDummy.money),
                    new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterItemName, "Stolen")
                });
                break;
            case "enable.mystery":
                EnableMysteryButtons();
                break;
            case "disable.mystery":
                DisableMysteryButtons();
                break;
            case "mystery.over":
                app.hudManager.mysteryGuessHUD.findMystery.gameObject.Deactivate();

                // data[0] tells whether the secret was found. Not found shows the miss panel and
                // opens the chest after 1 second; found shows the found panel and waits 2.5
                // seconds. EnableChestFromIsland gets the same flag and adds one chest level for a
                // found secret.
                if (!(bool)data[0])
                {
                    app.hudManager.mysteryGuessHUD.mysteryNotFound.gameObject.Activate();
                    this.ExecuteDelayed(EnableChestFromIsland, (bool)data[0], 1f);

                }
                else
                {
                    app.hudManager.mysteryGuessHUD.mysteryFound.gameObject.Activate();
                    this.ExecuteDelayed(EnableChestFromIsland, (bool)data[0], 2.5f);
                }
                
                break;
            case "proceed.Map":
                break;
            case "mystery.wrong":
                // Every wrong guess is counted. The third ends the mystery as not found, disables
                // the choice buttons and resets the counter to 0 for the next island.
                app.model.IslandsModel.IslandCompleteGuessTries++;
                app.hudManager.mysteryGuessHUD.WrongGuess();

                if (app.model.IslandsModel.IslandCompleteGuessTries >= 3)
                {
                    app.Notify("mystery.over", null, false);
                    app.Notify("disable.mystery");
                    app.model.IslandsModel.IslandCompleteGuessTries = 0;
                }
                break;
            case "go.next.island":
                GoToNextIsland();
                break;
            case "defend.damage":
                UpdatePlayerIsland();
                // The shield display is updated with true when data[0] is false. The island is
                // reloaded from the server first, so repair buttons and shields follow the
                // defended hit.
                app.hudManager.upperHUDHandler.UpdateShield((bool)data[0] == false);
                app.view.petView.SetPetAnimation("Panic", 0);
                break;
            case "take.damage":
                // Reloads the island the server damaged, then shakes the main panel, plays the
                // attacked effect at the island, the attack sound and the pet's panic animation,
                // and pushes the new properties to Firebase.
                UpdatePlayerIsland();
                app.hudManager.screenNavigationHandler.pnlMain.SetTrigger("Shake");
                app.hudManager.screenNavigationHandler.constructionHUDManager.playerIslandFXManager.PlayFXOnce("Attacked", app.hudManager.screenNavigationHandler.constructionHUDManager.objectRect.position);
                SoundManager.instance.PlaySoundEffect(AudioNames.Attack_PlayerAttacked.ToString());
                app.view.petView.SetPetAnimation("Panic", 0);
                IslandUtils.UpdatePlayerPropertiesFirebase();
                break;
            case "change.win.chest.skin":
                app.hudManager.mysteryGuessHUD.EvolveChestSkin();
                break;
            case "end.one":
                break;
            case "end.two":
                // Destroys only this component; its GameObject stays in the scene.
                UnityEngine.Object.Destroy(this);
                break;
        }
    }

    /// <summary>
    /// The server completes the island by its current number and answers with analytics into
    /// AddSpinsAfterComplete, which grants the island-pass spins.
    /// </summary>
    void GoToNextIsland()
    {
        UserDB.CompleteActiveIsland(app.model.IslandsModel.PlayerIsland.IslandNumber, AddSpinsAfterComplete);
    }

    /// <summary>
    /// Opens the reward chest over the building that holds it. The chest value is the island's
    /// entry in IslandChestReward, one higher after a right guess, cast to Chest. Example: island 4
    /// with a reward of 2 gives (Chest)2, or (Chest)3 when the secret was found. The list is
    /// indexed by island number, so it needs one entry per island.
    /// </summary>
    void EnableChestFromIsland(bool guessedRight)
    {
        app.hudManager.mysteryGuessHUD.mysteryNotFound.gameObject.Deactivate();
        app.hudManager.mysteryGuessHUD.mysteryFound.gameObject.Deactivate();

        RectTransform giftRect = app.model.IslandsModel.PlayerIsland.GetBuildingWithChestRect();

        List<IChest> chests = new List<IChest>();

        int numberOfChests = app.model.IslandsModel.IslandChestReward[app.model.IslandsModel.PlayerIsland.IslandNumber];
        if (guessedRight)
            numberOfChests++;
        RegularChest chest = new RegularChest((Chest)numberOfChests);
        chests.Add(chest);
        app.hudManager.mysteryGuessHUD.gameObject.Deactivate();
        app.hudManager.popUpsHandler.chestPopUp.ActivatePopUpFromIsland(giftRect, chests);
    }

    private void LocalJsonDataReady() {
        // Both values come from the server JSON: prices nested three deep and one chest reward per
        // island.
        app.model.IslandsModel.BuildingsPrices = app.serverJsonManager.GetListOfListOfListOfDouble("Island_BuildCosts");
        app.model.IslandsModel.IslandChestReward = app.serverJsonManager.GetIntList("Island_ChestRewards");
    }

    /// <summary>
    /// Weighted random pick of a cash king tier. The chances are summed, a value is drawn in [0,
    /// total], and the first index whose running sum exceeds it is returned. Example: chances 50,
    /// 30, 20 and a draw of 65 give sums 50 then 80, so tier 1. An empty row, or a draw landing
    /// exactly on the total, falls through and returns 0.
    /// </summary>
    private int GenerateRandomByChance() {
        // The chance row is chosen by NumberOfIslands, so the chance table needs a row for every
        // island count it can hold.
        List<float> tierChances = app.model.IslandsModel.CashKingTiersChance[app.model.IslandsModel.NumberOfIslands];
        int tierCount = tierChances.Count;
        float totalChance = 0;

        for (int i = 0; i < tierCount; i++) {
            totalChance += tierChances[i];
        }

        var _randomValue = UnityEngine.Random.Range(0, totalChance);
        float valueToCompare = 0;

        for (int i = 0; i < tierCount; i++) {
            valueToCompare += tierChances[i];
            if (_randomValue < valueToCompare) {
                totalChance = 0;
                return i;
            }
        }

        return 0;
    }

    /// <summary>
    /// Builds CashKingTiers from the "CashKingTiers" list, one tier per dictionary and in the same
    /// order. TryGetValue writes 0 into value when a key is missing, so a tier without "min" or
    /// "max" gets 0 there. CashKingTierChance is stored as a list of float lists, one row per
    /// island count, as GenerateRandomByChance reads it.
    /// </summary>
    void ConfigJSONReady(JSONManager _jsonObject)
    {
        List<Dictionary<string, int>> cashKingTiers = _jsonObject.GetListWithDictionary("CashKingTiers");
        app.model.IslandsModel.CashKingTiers = new List<IslandsModel.CashKingTier>();
        for (int i = 0, count = cashKingTiers.Count; i < count; i++) {
            var tier = new IslandsModel.CashKingTier();

            int value = 0;
            cashKingTiers[i].TryGetValue("min", out value);
            tier.min = value;

            cashKingTiers[i].TryGetValue("max", out value);
            tier.max = value;

            app.model.IslandsModel.CashKingTiers.Add(tier);
        }

        app.model.IslandsModel.CashKingTiersChance = _jsonObject.GetListOfFloatList("CashKingTierChance");
    }

    #region Island Completed Sequence

    /// <summary>
    /// Island-complete steps waiting to run: null when none are pending, the first half after
    /// IslandCompleteSequence, then the second half, then null again after its last step.
    /// </summary>
    MethodSequencer islandCompleteSequence;

    /// <summary>
    /// Does nothing when no sequence is pending, so MVCStart and CheckBuildingProgression can call
    /// it whether or not the island just completed.
    /// </summary>
    public void StartIslandCompleteSequence()
    {
        if (islandCompleteSequence != null)
            islandCompleteSequence.StartSequence(this);
    }

    /// <summary>
    /// Set here and cleared in CheckNewIsland's callback chain, so the back button stays blocked
    /// through the whole island-complete flow.
    /// </summary>
    public void BlockBackButton()
    {
        app.hudManager.interactionManager.BlockBackButton = true;
    }

    /// <summary>
    /// Last step of the second half; it clears the field so that later chest popups have nothing to
    /// start.
    /// </summary>
    public void NullIslandCompletedMSReference()
    {
        islandCompleteSequence = null;
    }

    /// <summary>
    /// Prepares the island-complete flow when the last building is maxed; StartIslandCompleteSequence
    /// runs it once the building's chests are dealt with. It has two halves. The first shows the
    /// complete ribbon and the advance button, whose press leads to the mystery guess and the
    /// island's chest (IslandCompleteSequenceOnPressButton), and then puts the second half in its
    /// place. "check.island.complete", sent when that chest popup closes, starts the second half:
    /// the map, the move to the next island, the spins slice and the unlocks. Its last step clears
    /// the reference, so later chest popups start nothing.
    /// </summary>
    void IslandCompleteSequence()
    {
        // ISLAND_COMPLETE stays set through both halves. UpdateHUDIslandComplete drops it only
        // around its updates, and CheckNewIsland's last callback sets GAMEPLAY_DEFAULT.
        app.gameStatus = GameStatus.ISLAND_COMPLETE;

        var _screenNavigation = app.hudManager.screenNavigationHandler;

        // The second half is built first so that the first half's swap step can capture it.
        MethodSequencer _nextIslandSequence = new MethodSequencer();
        _nextIslandSequence.AddToQueue(BlockBackButton);
        _nextIslandSequence.AddToQueue(app.hudManager.interactionManager.DisableAllTouches);
        _nextIslandSequence.AddToQueue(_screenNavigation.GoToMapScreenOnComplete);
        // UpgradeIsland must run before ResetIsland, which resets the island by the number
        // UpgradeIsland has just raised by one.
        _nextIslandSequence.AddToQueue(UpgradeIsland, 2f);
        _nextIslandSequence.AddToQueue(_screenNavigation.workersHUDHandler.ActivateNextIsland);
        _nextIslandSequence.AddToQueue(ResetIsland);
        _nextIslandSequence.AddToQueue(PlaySkyMovementWhenActive);
        _nextIslandSequence.AddToQueue(_screenNavigation.workersHUDHandler.RestoreHUDSAfterComplete, 2f);
        _nextIslandSequence.AddToQueue(_screenNavigation.BackToIslandOnComplete);
        _nextIslandSequence.AddToQueue(AddBouceToBuildings, 2f);
        _nextIslandSequence.AddToQueue(ShowTimedShield, 0.5f);
        _nextIslandSequence.AddToQueue(_screenNavigation.GoToRouletteHUD, 1f);
        _nextIslandSequence.AddToQueue(app.view.deckView.ShowDeck, true);
        // The "deck.travel" notification sits between showing the deck and turning the roulette,
        // so its handler runs at that point of the sequence.
        _nextIslandSequence.AddNotificationToQueue("deck.travel");
        _nextIslandSequence.AddToQueue(SetRouletteToSpinSlice, 1f);
        _nextIslandSequence.AddToQueue(UpdateHUDIslandComplete, 1f);
        _nextIslandSequence.AddToQueue(app.hudManager.popUpsHandler.petQuestsPopup.UnlockPanel);
        _nextIslandSequence.AddToQueue(app.hudManager.interactionManager.EnableAllTouches);
        _nextIslandSequence.AddToQueue(CheckNewIsland);
        _nextIslandSequence.AddToQueue(NullIslandCompletedMSReference);

        islandCompleteSequence = new MethodSequencer();
        islandCompleteSequence.AddToQueue(BlockBackButton);
        islandCompleteSequence.AddToQueue(app.hudManager.interactionManager.DisableAllTouches);
        islandCompleteSequence.AddToQueue(_screenNavigation.constructionHUDManager.PlayIslandCompleteAnimation);
        // The island has flown back in from depth (0.5 s) before it is lowered for the fireworks.
        islandCompleteSequence.AddToQueue(_screenNavigation.constructionHUDManager.MoveIslandOnComplete, 0.5f);
        // Swapping the field here means the next StartIslandCompleteSequence call runs the second
        // half instead of repeating the first.
        islandCompleteSequence.AddToQueue(() => { islandCompleteSequence = _nextIslandSequence; }, 0.5f);
        islandCompleteSequence.AddToQueue(app.hudManager.interactionManager.EnableTouchesOnly);
    }

    /// <summary>
    /// Handler for the advance button on the complete ribbon. It plays the press sound, moves audio
    /// to the overlay snapshot and ends the ribbon animation. If the mystery is still open, the
    /// mystery HUD starts after 1 second, then its sound and "enable.mystery"; if it is over, Skip
    /// reports the stored result at once.
    /// </summary>
    public void IslandCompleteSequenceOnPressButton()
    {
        SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");
        SoundManager.instance.TransitionAudioSnapshots("My Islands Overlay", SoundManager.instance.shortSnapshotTransitionTime, false);

        MethodSequencer outsideSequence = new MethodSequencer();
        outsideSequence.AddToQueue(() => {
            app.hudManager.screenNavigationHandler.constructionHUDManager.EndIslandCompleteAnimation();
        });
        if (!app.model.IslandsModel.IslandMysteryOver())
        {
            outsideSequence.AddToQueue(() => {
                app.hudManager.mysteryGuessHUD.StartMysteryHUD();
            }, 1f);
            outsideSequence.AddToQueue(() => {
                SoundManager.instance.PlaySoundEffect("Play_MysteryStart");
            });
            outsideSequence.AddNotificationToQueue("enable.mystery");
        }
        else
        {
            outsideSequence.AddToQueue(Skip);
        }
        outsideSequence.StartSequence(this);
    }
    /// <summary>
    /// Sends "mystery.over" with true when the secret has already been found and false otherwise;
    /// that flag picks the found or missed panel and the chest size.
    /// </summary>
    void Skip()
    {
        
        if (app.model.IslandsModel.HasFoundSecret())
        {
            app.Notify("mystery.over", null, true);
        }
        else
        {
            app.Notify("mystery.over", null, false);
        }
    }

    /// <summary>
    /// Callback of UserDB.CompleteActiveIsland. It stores the returned analytics, reads the wallet,
    /// and adds 20 spins; in the add callback it records tmpSpins, saves GAMEPLAY_DEFAULT to the
    /// server and logs the island pass to Firebase and AnalyticsPlugin with the wallet and the
    /// analytics counters.
    /// </summary>
    public void AddSpinsAfterComplete(Analytics analytics) {
        int spinsAmount = 20;
        app.model.UserModel.Analytics = analytics;

        InventoryManager.instance.GetResources((usrResources) => {
            InventoryManager.instance.AddResource(DBData.UserResourcesKey.Spins, spinsAmount, () => {
                app.model.RouletteModel.tmpSpins = spinsAmount;
                UserDB.UpdateGameplayStatus(GameStatus.GAMEPLAY_DEFAULT, null, false);

                Firebase.Analytics.FirebaseAnalytics.LogEvent("Pass_Island", new Firebase.Analytics.Parameter[] {
                    new Firebase.Analytics.Parameter(DBData.UserResourcesKey.Spins.ToString(), usrResources[DBData.UserResourcesKey.Spins]),
                    new Firebase.Analytics.Parameter(DBData.UserResourcesKey.Cash.ToString(), usrResources[DBData.UserResourcesKey.Cash]),
                    new Firebase.Analytics.Parameter("Keys", app.model.TreasuresModel.KeysAvailable)
                });
                AnalyticsPlugin.LogEvent("Pass_Island", new Dictionary<string, string>() {
                    { "Days_Played", analytics.DaysPlayed.ToString() },
                    { "Days_Played_Consecutive", analytics.DaysPlayedConsecutive.ToString() },
                    { "Sessions_Played", analytics.Session.ToString() },
                    { "Resource_Spent_Buildings_Coins", analytics.SpentBuildingsCoinsOnIsland.ToString() },
                    { "Resource_Spent_Buildings_Gems", analytics.SpentBuildingsGemsOnIsland.ToString() },
                    { "Resource_Earned_Coins", analytics.EarnedCoinsOnIsland.ToString() },
                    { "Resource_Spent_Stolen", analytics.StolenGoldToLog.ToString() }
                });
                AnalyticsPlugin.LogEvent("Resource_Earn", new Dictionary<string, string>() {
                    { "Resource", UserResourcesKey.Spins.ToString() },
                    { "Resource_Value", spinsAmount.ToString() },
                    { "Source", "PassIsland" }
                });
            }, true);
        }, true, false);
    }

    /// <summary>
    /// Sets GAMEPLAY_DEFAULT while the spin count is refreshed and the earned spins are shown, then
    /// puts back ISLAND_COMPLETE, the status the rest of the sequence runs under.
    /// </summary>
    void UpdateHUDIslandComplete()
    {
        app.gameStatus = GameStatus.GAMEPLAY_DEFAULT;
        InventoryManager.instance.UpdateSpinsLeft();
        // 20 matches spinsAmount in AddSpinsAfterComplete; the two must change together.
        app.view.rouletteView.ShowEarnSpinsFromRoulette(20);
        app.view.rouletteView.UpdateSpinsValueHUD(false);
        
        app.gameStatus = GameStatus.ISLAND_COMPLETE;
    }

    /// <summary>
    /// Turns the roulette to the "MoreSpins" slice and, when it arrives, plays the spins icon and
    /// the EarnSpins effect through SpinFillAnimation.
    /// </summary>
    void SetRouletteToSpinSlice()
    {
        var _roulette = app.model.RouletteModel.rouletteReference;
        _roulette.GoToSlice(_roulette.GetSliceByName("MoreSpins"), SpinFillAnimation);
    }

    void SpinFillAnimation()
    {
        var _roulette = app.model.RouletteModel.rouletteReference;
        app.controller.rouletteController.PlayIconAnimation("spins", _roulette.GetSliceByName("MoreSpins"), null);
        app.view.rouletteView.rouletteFX.PlayFX("EarnSpins");
    }

    /// <summary>
    /// Moves the player to the next island number and swaps the roulette art for that world.
    /// </summary>
    void UpgradeIsland()
    {
        app.model.IslandsModel.PlayerIsland.IslandNumber++;
        app.view.rouletteView.SetRouletteSpritePerWorld();
    }

    /// <summary>
    /// Resets the island for the number UpgradeIsland set and clears the build popup's items so
    /// that they are rebuilt for the new island.
    /// </summary>
    void ResetIsland()
    {
        IslandUtils.ResetIsland(app.model.IslandsModel.PlayerIsland.IslandNumber);
        app.hudManager.popUpsHandler.buildPopUp.ResetPopUpItems();
    }

    /// <summary>
    /// Adds a BouncyObject component to every base of the new island.
    /// </summary>
    public void AddBouceToBuildings()
    {
        var _playerIsland = app.model.IslandsModel.PlayerIsland;

        for (int i = 0; i < _playerIsland.BuildingBases.Count; i++)
        {
            _playerIsland.BuildingBases[i].gameObject.AddComponent<BouncyObject>();
        }
    }

    #endregion

    #region Attack Methods

    /// <summary>
    /// Applies the visual result of DamageBuilding when the cannonball lands. A level below 0 means
    /// the base has lost its last level, and "destroy.building" hides it; otherwise the base is
    /// downgraded and smoke moves to the building at its new level. Example: a damaged base at
    /// level 0 hit again reaches -1 and is destroyed. The hit effect plays at the position of
    /// Buildings[0], and the attacked island shakes.
    /// </summary>
    void CannonBallHitBuilding()
    {
        if (app.model.IslandsModel.BuildingBaseToBeHit.CurrentActiveBuildingNumber < 0)
        {
            app.InGamePlayNotify("destroy.building", null, app.model.IslandsModel.BuildingBaseToBeHit);
            IslandUtils.KillSmokeFX(app.model.IslandsModel.BuildingBaseToBeHit.gameObject);
        }
        else
        {
            IslandUtils.DowngradeBuilding(app.model.IslandsModel.BuildingBaseToBeHit);
            IslandUtils.KillSmokeFX(app.model.IslandsModel.BuildingBaseToBeHit.gameObject);
            IslandUtils.GenerateSmokeFX(app.model.IslandsModel.BuildingBaseToBeHit.Buildings[app.model.IslandsModel.BuildingBaseToBeHit.CurrentActiveBuildingNumber]);
        }

        var _worldPos = app.model.IslandsModel.app.model.IslandsModel.BuildingBaseToBeHit.Buildings[0].transform.position;
        app.hudManager.screenNavigationHandler.attackHUDHandler.PlayAttackHitFX(_worldPos);

        AddShakeToIsland(app.model.IslandsModel.AttackIsland);
    }

    /// <summary>
    /// Sets the steal screen, asks UserDB for steal targets and builds them. On any error the
    /// single cash king becomes the only target, marked with true. islandReadyCB is optional and
    /// runs after generation on both paths.
    /// </summary>
    public virtual void GenerateIslandsToSteal(GameStatus gameStatus, Action islandReadyCB = null) {
        FlowManager.SetScreen(FlowManager.screen.StealIsland);

        UserDB.GetStealTargets(gameStatus, (stealIslands) => {
            IslandUtils.GenerateIslandsToSteal(stealIslands, () => {
                if (islandReadyCB != null)
                    islandReadyCB.Invoke();
            });
        }, (error) => {
            SocialManager.instance.GetCashKing((cashKing) => {
                List<StealIsland> stealIslands = new List<StealIsland>();
                stealIslands.Add(new StealIsland(cashKing.Id, true, cashKing.Island, cashKing.SocialInfo, new UserResources() { { UserResourcesKey.Cash, cashKing.Cash } }, cashKing.PurchasesInfo));

                IslandUtils.GenerateIslandsToSteal(stealIslands, () => {
                    if (islandReadyCB != null)
                        islandReadyCB.Invoke();
                });
            }, true);
        });
    }



    /// <summary>
    /// Fetches an attack target for the given status. A real player is copied into AttackIsland
    /// with its social panel and stars, then ExecuteNextAttackIsland copies it into
    /// FirstAttackIsland and calls islandReadyCB. A missing target or an error falls back to
    /// AttackIslandFromBot, which calls the same coroutine.
    /// </summary>
    public virtual void GenerateIslandToAttack(GameStatus gameStatus, Action islandReadyCB) {
        FlowManager.SetScreen(FlowManager.screen.AttackIsland);

        UserDB.GetAttackTarget(gameStatus, (userIsland, serverTime) => {
            canExecute = false;

            // A target with no id or no island is handled like an error and replaced by a bot.
            if (string.IsNullOrEmpty(userIsland.Id) || userIsland.Island == null)
            {
                AttackIslandFromBot(islandReadyCB);
            }
            else
            {
                IslandUtils.CopyIsland(app.model.IslandsModel.AttackIsland, userIsland, () => {
                    var isVip = app.controller.subscriptionController.CheckVIPOnPurchasesInfo(userIsland.PurchasesInfo);
                    app.hudManager.popUpsHandler.attackTargetSocialHUD.StartSocialPanel(userIsland.SocialInfo, isVip);
                    app.hudManager.popUpsHandler.attackTargetSocialHUD.userStars.text = userIsland.UserResources[UserResourcesKey.Exp].ToString();
                    canExecute = true;

                    StartCoroutine(ExecuteNextAttackIsland(userIsland, islandReadyCB));
                });
            }

            // A positive serverTime from the response refreshes app.serverTime, which
            // TryToDamageTarget compares with each building's protection time.
            if (serverTime > 0) {
                app.serverTime = serverTime.DateTimeFromMilliseconds();
            }
        }, (error) => {
            AttackIslandFromBot(islandReadyCB);
        });
    }

    /// <summary>
    /// Generates a bot island, then builds a UserIsland from it: bot social info, the buildings
    /// read back from AttackIsland, and stars counted from that island as its Exp. That UserIsland
    /// feeds ExecuteNextAttackIsland like a fetched player would.
    /// </summary>
    public void AttackIslandFromBot(Action islandReadyCB)
    {
        // Generate island with bot data
        IslandUtils.GenerateIslandToAttack(null, () => {
            var _socialInfo = SocialInfo.FromBot();
            var _activeIsland = ActiveIsland.FromBuildingBase(app.model.IslandsModel.AttackIsland);
            var _userResources = new UserResources() { { UserResourcesKey.Exp, IslandUtils.GetStarsFromIslands(app.model.IslandsModel.AttackIsland) } };
            app.hudManager.popUpsHandler.attackTargetSocialHUD.StartSocialPanel(_socialInfo, false);
            app.hudManager.popUpsHandler.attackTargetSocialHUD.userStars.text = _userResources[UserResourcesKey.Exp].ToString();
            canExecute = true;

            // The empty owner id marks the island as a bot; TryToDamageTarget checks it to skip
            // the server attack call.
            UserIsland _userIsland = new UserIsland(string.Empty, _activeIsland, _socialInfo, _userResources, new PurchasesInfo());
            StartCoroutine(ExecuteNextAttackIsland(_userIsland, islandReadyCB));
        });
    }

    /// <summary>
    /// Waits until canExecute is true, then copies the target into FirstAttackIsland along with its
    /// social info, stars and VIP flag, and calls the callback once that copy finishes.
    /// </summary>
    IEnumerator ExecuteNextAttackIsland(UserIsland userIsland, Action callback = null)
    {
        while (!canExecute) {
            yield return null;
        }

        IslandUtils.CopyIsland(app.model.IslandsModel.FirstAttackIsland.island, userIsland, () => {
            app.model.IslandsModel.FirstAttackIsland.social = userIsland.SocialInfo;
            app.model.IslandsModel.FirstAttackIsland.stars = userIsland.UserResources[UserResourcesKey.Exp];
            app.model.IslandsModel.FirstAttackIsland.isVIP = app.controller.subscriptionController.CheckVIPOnPurchasesInfo(userIsland.PurchasesInfo);

            if (callback != null)
                callback.Invoke();
        });
    }

    public void EnableAttackButtons(Island island)
    {
        for (int i = 0; i < app.model.IslandsModel.PlayerIsland.BuildingBases.Count; i++)
        {
            app.model.IslandsModel.AttackIsland.BuildingBases[i].EnableTargetButton();
        }
    }

    /// <summary>
    /// Offers a mystery choice on every base whose active building type has not already been
    /// picked, using the type cast to int as the key.
    /// </summary>
    public void EnableMysteryButtons()
    {
        for (int i = 0; i < app.model.IslandsModel.PlayerIsland.BuildingBases.Count; i++)
        {
            if (!app.model.IslandsModel.WasBuildingWasSelectecOnMystery((int)app.model.IslandsModel.PlayerIsland.BuildingBases[i].CurrentActiveBuilding.BuildingType))
            {
                app.model.IslandsModel.PlayerIsland.BuildingBases[i].EnableChooseMysteryButton();
            }
        }
    }
    

    public void DisableMysteryButtons()
    {
        for(int i = 0; i < app.model.IslandsModel.PlayerIsland.BuildingBases.Count; i++)
        {
            app.model.IslandsModel.PlayerIsland.DisableActionButtons();
        }
    }

    /// <summary>
    /// Disables every action button on the given island and hides the power-up button.
    /// </summary>
    public virtual void DisableAttackButtons(Island island)
    {
        island.DisableActionButtons();
        app.hudManager.powerUpHud.DeactivateButton();
    }

    /// <summary>
    /// Decides what follows a finished build or repair. A pending chest takes precedence: the
    /// find-chest effect plays after chestDelay and leads to "remove.funds". Otherwise a completed
    /// island starts its sequence after 2.5 seconds. CheckPlayerIslandProgression runs before the
    /// chest test so that "island.is.complete" has built the sequence for later.
    /// </summary>
    protected void CheckBuildingProgression(BuildingBase buildingBase)
    {
        float chestDelay = 2.5f;
        // Reaching the top level plays the building-complete ribbon, and the chest effect is
        // pushed from 2.5 to 4 seconds so that it comes after the ribbon.
        if (buildingBase.CurrentActiveBuildingNumber == BuildingBase.MaxBuildingsPerBase) {
            app.InGamePlayNotify("building.max.level.reached", null, buildingBase.Island, buildingBase);
            chestDelay = 4f;
        }

        var _didComplete = CheckPlayerIslandProgression();

        if (ShopController.CheckIfWillWinChests(0) > 0)
        {
            this.ExecuteDelayed(ShowFindChestFX, new List<BuildingBase>() { buildingBase }, chestDelay);
        }
        else if (_didComplete)
        {
            this.ExecuteDelayed(StartIslandCompleteSequence, 2.5f);
        }
    }

    /// <summary>
    /// Plays the find-chest effect and an X mark over each base in turn, 0.5 seconds apart: for 3
    /// bases at 0, 0.5 and 1 second. The chest popup is anchored to the last base after 0.01
    /// seconds, and "remove.funds" follows at 3 seconds, so the list must hold at least one base.
    /// </summary>
    public void ShowFindChestFX(List<BuildingBase> buildingBases)
    {
        float _delay = 0f;

        foreach(var _buildingBase in buildingBases)
        {
            // Each delayed lambda needs its own copy of the loop variable to get its own base.
            var tmpBuildingBase = _buildingBase;
            this.ExecuteDelayed(() => {
                app.hudManager.screenNavigationHandler.constructionHUDManager.playerIslandFXManager.PlayFXOnce("FindChestFX", tmpBuildingBase.transform.position, 3f, tmpBuildingBase.gameObject.transform);
                GameObject xMark = Instantiate(app.hudManager.screenNavigationHandler.constructionHUDManager.xMarksSpotsPrefab, tmpBuildingBase.Island.transform.parent, false);
            }, _delay);

            _delay += .5f;
        }

        this.ExecuteDelayed(() => {
            var lastBuildingBaseRect = buildingBases[buildingBases.Count - 1].GetComponent<RectTransform>();
            app.hudManager.popUpsHandler.chestPopUp.SetupChestPosition(lastBuildingBaseRect);
        }, 0.01f);

        this.ExecuteDelayed(() => {
            app.InGamePlayNotify("remove.funds");
        }, 3f);
    }

    /// <summary>
    /// Returns true and sends "island.is.complete" when the island is complete and not the last.
    /// Otherwise a leftover ISLAND_COMPLETE status is reset to GAMEPLAY_DEFAULT on the server,
    /// which lets MVCStart recover from a status saved for an island that is no longer complete.
    /// </summary>
    bool CheckPlayerIslandProgression()
    {
        Island _playerIsland = app.model.IslandsModel.PlayerIsland;

        bool _isIslandComplete = IsIslandComplete(_playerIsland);
        if (_isIslandComplete && _playerIsland.IslandNumber < app.serverJsonManager.GetIntField("TotalIslands") - 1)
        {
            app.hudManager.interactionManager.DisableAllTouches();
            app.InGamePlayNotify("island.is.complete", null, _playerIsland);
            return true;
        }
        if (app.gameStatus == GameStatus.ISLAND_COMPLETE) {
            UserDB.UpdateGameplayStatus(GameStatus.GAMEPLAY_DEFAULT, null);
        }
        
        return false;
    }

    /// <summary>
    /// True only when every base is at MaxBuildingsPerBase and undamaged, and the island number is
    /// below TotalIslands minus 1. An island with no bases passes the loop and is decided by the
    /// number check alone. A single damaged top-level base is enough to keep the island incomplete.
    /// </summary>
    public bool IsIslandComplete(Island island) {

        var _baseCount = island.BuildingBases.Count;
        bool _didComplete = true;

        for (int i = 0; i < _baseCount; i++)
        {
            if (island.BuildingBases[i].CurrentActiveBuildingNumber < BuildingBase.MaxBuildingsPerBase || island.BuildingBases[i].IsDamaged)
            {
                _didComplete = false;
            }
        }

        if (_didComplete)
            _didComplete = island.IslandNumber < app.serverJsonManager.GetIntField("TotalIslands") - 1;
        return _didComplete;
    }

    void CompletedIsland(Island island)
    {
        island.IsCompleted = true;
    }

    /// <summary>
    /// Applies one point of damage, or two with a power shot. An undamaged base only becomes
    /// damaged; a damaged base at level 0 or above has its active building set to Buildings at that
    /// level and then loses a level. Example: undamaged level 3 with a power shot becomes damaged,
    /// then its level goes to 2. The base is stored in BuildingBaseToBeHit for
    /// CannonBallHitBuilding.
    /// </summary>
    void DamageBuilding(BuildingBase buildingBase)
    {
        // if the power shot is activated, damage is doubled
        int _damageAmount = 1;
        if (app.model.IslandsModel.isPowerShotEnabled) {
            _damageAmount = 2;
        }

        // Apply the amount of damage caused by the attacked player
        for (int i = 0; i < _damageAmount; i++)
        {
            if (buildingBase.IsDamaged)
            {
                if (buildingBase.CurrentActiveBuildingNumber >= 0)
                {
                    buildingBase.CurrentActiveBuilding = buildingBase.Buildings[buildingBase.CurrentActiveBuildingNumber];
                    buildingBase.CurrentActiveBuildingNumber--;
                }
            }
            else
            {
                buildingBase.IsDamaged = true;
            }
        }
        app.model.IslandsModel.BuildingBaseToBeHit = buildingBase;
    }

    /// <summary>
    /// Scales the active building's own object to zero and clears the damaged flag, so the
    /// destroyed base counts as undamaged.
    /// </summary>
    void DestroyBuilding(BuildingBase buildingBase)
    {
        buildingBase.Buildings[buildingBase.CurrentActiveBuilding.CurrentBuildingNumber].transform.localScale = Vector3.zero;
        buildingBase.IsDamaged = false;
    }

    /// <summary>
    /// Resolves one shot at a chosen base. Cash starts at 300000, or 100000 when the island has
    /// shields or the base is under timed protection; a power shot doubles it and a roulette
    /// multiplier multiplies it. A real player is updated through UserDB with local cash; a bot or
    /// revenge target adds the cash locally. Quest progress, analytics and the bottom message are
    /// scheduled on 3 to 3.5 second delays.
    /// </summary>
    void TryToDamageTarget(BuildingBase buildingBase)
    {
        // Initialize variables
        int _cash = 300000;
        string _flowMessage = string.Empty;
        int _destroyed = -1;
        bool _isShieldHit = false;
        app.hudManager.powerUpHud.Dismiss();

        // Add event progress to Attack quest
        app.controller.questController.EventProgress(QuestType.AttackAction, QuestSources.Any, "Any", 1);

        // Check the source of the attack for the Attack quest
        QuestSources _attackQuestSource = QuestSources.Any;
        // The friend list answers through a callback, and the delayed quest lambdas capture
        // _attackQuestSource itself, so a Friend result that lands before they run is the source
        // they report.
        if (!SocialManager.instance.m_isRevengeActive)
        {
            SocialManager.instance.GetAttackFriendList((List<AttackFriend> list) => {
                int _attackListIndex = list.FindIndex(f => { return f.Id == buildingBase.Island.OwnerId; });
                if (_attackListIndex >= 0)
                    _attackQuestSource = QuestSources.Friend;
            }, true);
        }
        else if (!app.hudManager.popUpsHandler.attackSocialList.isFirstAttackTarget)
        {
            _attackQuestSource = QuestSources.Revenge;
        }

        // Get the amount of times the roulette landed in multiplier
        int _multiplier = app.model.RouletteModel.currentMultiplier;

        // Check if the player is protected
        bool _isTimedShieldActive = DBData.DBUtils.MillisecondsFrom1970(app.serverTime) < buildingBase.BuildingProtected;

        // Check if the island has an active shield or the player has a timed shield
        if (buildingBase.Island.Shields > 0 || _isTimedShieldActive)
        {
            // Handles the shield that is attached to the island and blocks attacks
            app.model.IslandsModel.AttackIsland.ShieldGO.GetComponent<ShieldAnimations>().PrepareShield(_isTimedShieldActive);

            // Example of the shielded payout: 100000, 200000 with a power shot, 600000 with that
            // and a 3x multiplier.
            _cash = 100000;

            // If the power shot is active, the amount of cash is doubled
            if (app.model.IslandsModel.isPowerShotEnabled)
                _cash *= 2;

            // Add event progress to Attack quest if the block was caused by a shield
            this.ExecuteDelayed(() => {
                app.controller.questController.EventProgress(QuestType.AttackAction, _attackQuestSource, "Shield", 1);
            }, 3f);

            // Damages the Island's shield. Note: If the Island doesn't have a shield, nothing happens
            app.InGamePlayNotify("hit.shield", null, buildingBase.Island, buildingBase);

            // Create a floating text to inform the player what happened
            // If the roulette landed in multiplier, we do the treatment separately to avoid double addition of cash
            if (_multiplier > 1)
            {
                SetFlowMessage(Localization.Instance.GetText("message_attack_hitDefense"), app.hudManager.popUpsHandler.attackTargetSocialHUD.userName.text, _cash, _multiplier);
                _cash *= _multiplier;
            }
            else
            {
                // In the single-hit case the gold display is refreshed here; with a multiplier the
                // same call runs later inside SetFlowMessage's sequence.
                app.hudManager.upperHUDHandler.UpdateGold(0);
                _flowMessage = string.Format(Localization.Instance.GetText("message_attack_hitDefense"), app.hudManager.popUpsHandler.attackTargetSocialHUD.userName.text, NumberFormatter.ToFormattedString(_cash));
            }

            // Wait some time before sound starts because the cannonball needs to fly to the island
            this.ExecuteDelayed(PlayCannonShootSFX, 0.5f);

            // Set tracker variable to shield was hit
            _isShieldHit = true;
        }
        // If the island doesn't have a shield
        else if (buildingBase.Island.Shields <= 0)
        {
            // If the roulette landed in power shot, the cash is doubled
            if (app.model.IslandsModel.isPowerShotEnabled)
                _cash *= 2;

            // Call sound fx for cannon shot
            PlayCannonShootSFX();

            // Damages Island's building without shield
            app.InGamePlayNotify("damage.building", null, buildingBase);

            // Changes the Building localization text for the floating text display
            var _buildingKeyName = Localization.Instance.GetText("buildings_" + buildingBase.CurrentActiveBuilding.BuildingType.ToString().ToLower());

            // Create a floating text to inform the player what happened
            // If the roulette landed in multiplier, we do the treatment separately to avoid double addition of cash
            if (_multiplier > 1)
            {
                SetFlowMessage(Localization.Instance.GetText("message_attack_hitDamage"), _buildingKeyName, _cash, _multiplier);
                _cash *= _multiplier;
            }
            else
            {
                app.hudManager.upperHUDHandler.UpdateGold(0);
                _flowMessage = string.Format(Localization.Instance.GetText("message_attack_hitDamage"), _buildingKeyName, NumberFormatter.ToFormattedString(_cash));
            }

            // Check if the building was destroyed
            _destroyed = buildingBase.CurrentActiveBuildingNumber <= -1 ? 1 : 0;

            // Add event progress to Attack quest only if the building was actually destroyed
            this.ExecuteDelayed(() => {
                // Runs 3 seconds later and reads CurrentActiveBuilding at that moment, after the
                // hit has changed the base.
                List<QuestProgress> questProgressList = new List<QuestProgress>();
                questProgressList.Add(new QuestProgress(QuestType.AttackAction, _attackQuestSource, "Building", 1));
                questProgressList.Add(new QuestProgress(QuestType.AttackAction, _attackQuestSource, buildingBase.CurrentActiveBuilding.BuildingType.ToString(), 1));
                app.controller.questController.EventProgress(questProgressList);
            }, 3f);

            // Set tracker variable to shield wasn't hit
            _isShieldHit = false;
        }

        // Update analytics
        var _float = new Dictionary<string, double>();
        var _int = new Dictionary<string, double>();
        // EarnedCoinsOnIsland gets the final cash, after shield, power shot and multiplier.
        _int.Add("EarnedCoinsOnIsland", _cash);
        UserDB.SetAnalytics(_float, _int, (analytics) => {
            app.model.UserModel.Analytics = analytics;
        });

        // If the roulette didn't land in multiplier, display the floating text immediately
        if (_multiplier <= 1)
        {
            // Without a multiplier the bottom message appears after 3.5 seconds, the same delay
            // SetFlowMessage uses.
            this.ExecuteDelayed(app.hudManager.popUpsHandler.BottomMessageBox.SetToAttack, _flowMessage, 3.5f);
        }

        // Any status at or after GAMEPLAY_DEFAULT, such as an attack status, goes back to
        // GAMEPLAY_DEFAULT, while earlier statuses are kept. The result is sent with the attack
        // call.
        GameStatus _newGameStatus = app.gameStatus >= GameStatus.GAMEPLAY_DEFAULT ? GameStatus.GAMEPLAY_DEFAULT : app.gameStatus;
        app.gameStatus = _newGameStatus;

        // Updated player database with attack result only if it's an attack to a real player
        if (!string.IsNullOrEmpty(buildingBase.Island.OwnerId) && string.IsNullOrEmpty(SocialManager.instance.m_revengeId))
        {
            // A real, non-revenge target: the cash goes into the local wallet, and the server
            // records the hit by island number, building type, cash and whether the base was
            // destroyed.
            InventoryManager.instance.UpdateLocalResource(UserResourcesKey.Cash, _cash, false, false);

            if (app.model.IslandsModel.isPowerShotEnabled)
            {
                // The power shot is sent in place of a normal attack, then the flag is cleared and
                // the deck's power-shot mode flag is set.
                UserDB.PowerShot(buildingBase.Island.OwnerId, buildingBase.Island.IslandNumber, (int)buildingBase.CurrentActiveBuilding.BuildingType, _cash, _destroyed, _newGameStatus);
                app.model.IslandsModel.isPowerShotEnabled = false;
                app.view.deckView.isOnPowerShotMode = true;
            }
            else
            {
                UserDB.AttackTarget(buildingBase.Island.OwnerId, buildingBase.Island.IslandNumber, (int)buildingBase.CurrentActiveBuilding.BuildingType, _cash, _destroyed, _newGameStatus);
            }
        }
        // If the attacked island is a bot, there's no need to call the backend service to update her database
        else
        {
            // Bot or revenge target: only the status is saved, and the power shot flag is cleared
            // the same way.
            UserDB.UpdateGameplayStatus(_newGameStatus);

            if (app.model.IslandsModel.isPowerShotEnabled)
            {
                app.model.IslandsModel.isPowerShotEnabled = false;
                app.view.deckView.isOnPowerShotMode = true;
            }

            // Add the revenge information
            if (!string.IsNullOrEmpty(SocialManager.instance.m_revengeId))
            {
                // A revenge records whether the player's own island is not empty.
                UserDB.AttackDummyRevenge(SocialManager.instance.m_revengeId, !app.model.IslandsModel.PlayerIsland.IsIslandEmpty());
            }

            InventoryManager.instance.AddResource(UserResourcesKey.Cash, _cash);
        }

        app.controller.questController.EventProgress(QuestType.EarnResource, QuestSources.Attack, UserResourcesKey.Cash.ToString(), _cash);

        //Notify analytics
        Firebase.Analytics.FirebaseAnalytics.LogEvent("Attack", new Firebase.Analytics.Parameter[] {
            new Firebase.Analytics.Parameter("TargetIs", string.IsNullOrEmpty(buildingBase.Island.OwnerId) ? "Dummy" : "Player" ),
            new Firebase.Analytics.Parameter("Hit", _isShieldHit ? "Shield" : "Building" ),
            new Firebase.Analytics.Parameter("Value", (long)_cash )
        });
        Firebase.Analytics.FirebaseAnalytics.LogEvent(Firebase.Analytics.FirebaseAnalytics.EventEarnVirtualCurrency, new Firebase.Analytics.Parameter[] {
            new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterVirtualCurrencyName, "Coins"),
            new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterValue, (long)_cash),
            new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterItemName, "Attack")
        });
        AnalyticsPlugin.LogEvent("Resource_Earn", new Dictionary<string, string>() { { "Resource", UserResourcesKey.Cash.ToString() }, { "Resource_Value", _cash.ToString() }, { "Source", "Attack" } });

    }

    /// <summary>
    /// Shows the multiplier count-up after 3.5 seconds. The confirm button is locked, the indicator
    /// moves, the box shows the base amount, the indicator is consumed, and after a further 1.3
    /// seconds ResultValueIncreaser counts from cash to cash times multiplier. Example: 100000 with
    /// multiplier 3 counts up to 300000.
    /// </summary>
    void SetFlowMessage(string localizationText, string concatText, int cash, int multiplier)
    {
        // Save the starting text
        string _startingText = string.Format(localizationText, concatText, NumberFormatter.ToFormattedString(cash));
        this.ExecuteDelayed(() => {
            app.hudManager.popUpsHandler.BottomMessageBox.confirmButton.interactable = false;
            MethodSequencer _multiplierInfoSequencer = new MethodSequencer();
            _multiplierInfoSequencer.AddToQueue(() => {
                app.hudManager.multipleActionsIndicator.GetComponent<Animator>().SetTrigger("move");
            });
            _multiplierInfoSequencer.AddToQueue(app.hudManager.popUpsHandler.BottomMessageBox.SetToAttack, _startingText);
            _multiplierInfoSequencer.AddToQueue(() => {
                app.hudManager.multipleActionsIndicator.GetComponent<Animator>().SetTrigger("consume");
            }, 1.3f);
            _multiplierInfoSequencer.AddToQueue(() => {
                StartCoroutine(ResultValueIncreaser(localizationText, concatText, cash, cash * multiplier));
                app.hudManager.upperHUDHandler.UpdateGold(0);
            }, 1.3f);

            _multiplierInfoSequencer.StartSequence(this);
        }, 3.5f);
    }

    /// <summary>
    /// Counts the bottom message from initialValue to endValue, then unlocks the confirm button and
    /// hides the multiplier indicator. An equal start and end stops at once, leaving the button
    /// locked.
    /// </summary>
    IEnumerator ResultValueIncreaser(string localizationText, string concatText, double initialValue, double endValue)
    {
        double _intervalValue = endValue - initialValue;
        if (_intervalValue == 0)
        {
            yield break;
        }
        // deltaTime is read once here, so each frame adds this first frame's length to the timer.
        float deltaTime = Time.deltaTime;
        float _timer = 0;
        // The limit is Lerp(0.5, 2.5, interval times deltaTime), clamped into [0.5, 2.5]. The
        // shown value uses _timer as the Lerp weight, which clamps at 1, so the number reaches
        // endValue after one second of timer and then holds until the limit.
        double _timeLimit = Mathf.Lerp(0.5f, 2.5f, (float)(_intervalValue / (1 / deltaTime)));
        float _increasingValuePerFrame = Mathf.Floor((float)(_intervalValue / (1 / deltaTime)));
        string totalValueString = NumberFormatter.ToFormattedString(initialValue);
        while (_timer < _timeLimit)
        {
            _timer += deltaTime;
            totalValueString = NumberFormatter.ToFormattedString(Mathf.FloorToInt(Mathf.Lerp((float)initialValue, (float)endValue, _timer)));
            app.hudManager.popUpsHandler.BottomMessageBox.UpdateBoxText(string.Format(localizationText, concatText, totalValueString));
            yield return null;
        }

        app.hudManager.popUpsHandler.BottomMessageBox.UpdateBoxText(string.Format(localizationText, concatText, totalValueString));
        app.hudManager.popUpsHandler.BottomMessageBox.confirmButton.interactable = true;
        app.hudManager.multipleActionsIndicator.gameObject.Deactivate();
        
    }

    void PlayCannonShootSFX()
    {
        SoundManager.instance.PlaySoundEffect(AudioNames.Attack_CannonFire.ToString());
    }


    /// <summary>
    /// An attack is one shot, so the check goes straight to "back.attack".
    /// </summary>
    void CheckIfAttackEnds()
    {
        app.InGamePlayNotify("back.attack");
    }

    /// <summary>
    /// A steal ends after one guess, so the check goes straight to "end.steal".
    /// </summary>
    void CheckIfStealEnds()
    {
        app.InGamePlayNotify("end.steal");
    }

    /// <summary>
    /// Reloads the player's island and wallet from the server. The secret is stored, and the island
    /// is copied over while keeping its owner id and shield count. Repair buttons are refreshed
    /// only while a building screen or the building popup is open. error is passed through to the
    /// request.
    /// </summary>
    public void UpdatePlayerIsland(Action<string> error = null)
    {
        UserDB.GetPlayerIsland((userResources, activeIsland) => {
            InventoryManager.instance.UpdateAllLocalResources(userResources, true);
            MVCApplication.instance.model.IslandsModel.Secret = activeIsland.Secret;
            var playerIslandModel = MVCApplication.instance.model.IslandsModel.PlayerIsland;
            IslandUtils.CopyIsland(playerIslandModel, playerIslandModel.OwnerId, playerIslandModel.Shields, activeIsland, () => { });
            if (FlowManager.CurrentOpenedScreen == FlowManager.screen.Building.ToString() || FlowManager.CurrentOpenedScreen == FlowManager.screen.BuildingPopup.ToString())
            {
                app.hudManager.screenNavigationHandler.constructionHUDManager.UpdateRepairButtons();
            }
        }, error);
    }

    /// <summary>
    /// Sets canNotify[1] when any base has something affordable: a repair at half the current
    /// level's price, the next level of an undamaged base, or the first level of an empty base. The
    /// loop stops at the first match, and the main options icon is then refreshed.
    /// </summary>
    public void CheckIfHaveEnoughFunds()
    {
        InventoryManager.instance.GetResource(UserResourcesKey.Cash, this.addAction((double cash) => {
            var _buildings = app.model.IslandsModel.PlayerIsland.BuildingBases;
            app.model.InGameplayModel.canNotify[1] = false;

            for (int i = 0; i < _buildings.Count; i++) {
                var _building = _buildings[i];
                if (_building.CurrentActiveBuilding != null) {
                    if (_building.IsDamaged) {
                        double _buildingPrice = _building.Buildings[_building.CurrentActiveBuildingNumber].Price;
                        // Example: cash 500 and a damaged base whose current level costs 800: half
                        // is 400, which is within 500, so the flag is set.
                        if (_buildingPrice / 2 <= cash) {
                            app.model.InGameplayModel.canNotify[1] = true;
                            break;
                        }
                    }
                    else {
                        // The literal 4 is used as the top level index; a base at 4 has no next
                        // level and is skipped.
                        if (_building.CurrentActiveBuildingNumber < 4) {
                            double _buildingPrice = _building.Buildings[_building.CurrentActiveBuildingNumber + 1].Price;
                            if (_buildingPrice <= cash) {
                                app.model.InGameplayModel.canNotify[1] = true;
                                break;
                            }
                        }
                    }
                }
                else {
                    if (_building.Buildings[0] != null) {
                        if (_building.Buildings[0].Price <= cash) {
                            app.model.InGameplayModel.canNotify[1] = true;
                            break;
                        }
                    }
                }
            }

            app.hudManager.screenNavigationHandler.mainOptionsHUDHandler.TryToShowGenericNotificationIcon();
        }), true);
    }

    #endregion

    #region Purchase Buildings

    /// <summary>
    /// Damaged bases are repaired and undamaged ones upgraded; a damaged base can't be upgraded
    /// until it is repaired.
    /// </summary>
    void TryToUpgradeBuilding(BuildingBase buildingBase, BuildPopUpItem buildPopUpItem = null)
    {
        if (!buildingBase.IsDamaged)
        {
            UpgradeBuilding(buildingBase, buildPopUpItem);
        }
        else if (buildingBase.IsDamaged)
        {
            RepairBuilding(buildingBase, buildPopUpItem);
        }
    }

    /// <summary>
    /// Repair costs half the current level's price, rounded down: 999 gives 499. With enough cash
    /// the repair runs and counts for the repair quest. Otherwise the shortfall is offered for
    /// gems, and the repair goes through with all held cash once they are paid.
    /// </summary>
    void RepairBuilding(BuildingBase buildingBase, BuildPopUpItem buildPopUpItem = null)
    {
        double _buildingPrice = Math.Floor(buildingBase.CurrentActiveBuilding.Price * 0.5);

        InventoryManager.instance.CanBuy(UserResourcesKey.Cash, _buildingPrice, this.addAction((bool canBuy) => {
            if (canBuy) {
                ExecuteRepairBuilding(_buildingPrice, _buildingPrice, 0, buildingBase, buildPopUpItem);
                app.controller.questController.EventProgress(QuestType.RepairAction, QuestSources.Any, "Any", 1);
            }
            else {
                InventoryManager.instance.GetResource(UserResourcesKey.Cash, (cash) => {
                    // Example: repair 499 with cash 300.7 gives 499 minus 300, so 199 is offered.
                    double _priceDifference = _buildingPrice - Math.Floor(cash);
                    // A handler is added each time an offer opens; when the offer closes it turns
                    // gestures off again if the build popup is still showing.
                    app.hudManager.popUpsHandler.contextualOfferPopup.OnPopupClosedEvent += () => {
                        if (app.hudManager.popUpsHandler.buildPopUp.isActiveAndEnabled)
                            app.hudManager.interactionManager.DisableGestures();
                    };
                    app.hudManager.popUpsHandler.contextualOfferPopup.Open(_priceDifference, UserResourcesKey.Cash, this.addAction((int gemsPrice) => {
                        ExecuteRepairBuilding(cash, _buildingPrice, gemsPrice, buildingBase, buildPopUpItem);
                    }));
                }, true);
            }
        }));
    }

    /// <summary>
    /// Completes a repair. price is the cash actually spent and fullPrice the repair cost;
    /// gemsPrice is above 0 when gems covered the gap. The chest check sees fullPrice, the local
    /// wallet drops by price at once, and the server call settles the wallet, treasures, protection
    /// times and any division promotion.
    /// </summary>
    void ExecuteRepairBuilding(double price, double fullPrice, int gemsPrice, BuildingBase buildingBase, BuildPopUpItem buildPopUpItem = null)
    {
        app.hudManager.powerUpHud.DeactivateButton();

        ShopController.CheckIfWillWinChests(fullPrice);

        // Cleared before the sprite update and the server call, so the island shows the repair at
        // once.
        buildingBase.IsDamaged = false; 

        IslandUtils.SetBuildingSpriteAfterRepair(buildingBase);
        IslandUtils.KillSmokeFX(buildingBase.gameObject);

        SoundManager.instance.PlaySoundEffect("Build_Build");

        // From the popup the target button is disabled and the popup plays its buy animation; from
        // the island the builder animation plays at the building.
        if (buildPopUpItem)
        {
            buildingBase.DisableTargetButton();
            BuildingUpgradeAnimation(buildPopUpItem);
        }
        else
        {
            BuildingUpgradeAnimationFromIsland(buildingBase);
        }

        buildingBase.UpdateCurrentSprite();
        // Local cash drops by price before the server answers; UpdateAllLocalResources in the
        // callback then replaces the wallet with the server's values.
        InventoryManager.instance.UpdateLocalResource(UserResourcesKey.Cash, -price, false);

        UserDB.PurchaseIslandBuilding(buildingBase.Island.IslandNumber, (int)buildingBase.CurrentActiveBuilding.BuildingType, price, fullPrice, (userResources, treasures, activeIsland, divisionPromoted) => {
            var _floatAnalytics = new Dictionary<string, double>();
            var _intAnalytics = new Dictionary<string, double>();
            _intAnalytics.Add("SpentBuildingsCoinsOnIsland", price);
            _intAnalytics.Add("SpentBuildingsGemsOnIsland", gemsPrice);
            UserDB.SetAnalytics(_floatAnalytics, _intAnalytics, (analytics) => {
                app.model.UserModel.Analytics = analytics;

                // The analytics key joins the building type number and the current building
                // number, such as RepairBuilding_2-3.
                var analyticsRepairKey = string.Format("RepairBuilding_{0}-{1}", (int)buildingBase.CurrentActiveBuilding.BuildingType, buildingBase.CurrentActiveBuilding.CurrentBuildingNumber);
                if (gemsPrice > 0) {
                    InventoryManager.instance.GetResources((usrResources) => {
                        var _parameterList = new List<Firebase.Analytics.Parameter>();
                        _parameterList.Add(new Firebase.Analytics.Parameter("item", analyticsRepairKey));
                        _parameterList.Add(new Firebase.Analytics.Parameter("spend_amount", gemsPrice));
                        foreach (var key in usrResources.Keys) {
                            if (usrResources[key] > 0) {
                                _parameterList.Add(new Firebase.Analytics.Parameter("wallet_" + key.ToString(), usrResources[key]));
                            }
                        }
                        Firebase.Analytics.FirebaseAnalytics.LogEvent("PremiumSpend", _parameterList.ToArray());
                    }, true, true);
                }
                if (price > 0) {
                    Firebase.Analytics.FirebaseAnalytics.LogEvent(Firebase.Analytics.FirebaseAnalytics.EventSpendVirtualCurrency, new Firebase.Analytics.Parameter[] {
                        new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterVirtualCurrencyName, "Coins"),
                        new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterValue, (int)price),
                        new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterItemName, analyticsRepairKey)
                    });
                }

                AnalyticsPlugin.LogEvent("Build", new Dictionary<string, string>() {
                    { "Purchases_Total", analytics.PurchasesTotal.ToString() },
                    { "Resource", gemsPrice > 0 ? "Gems" : "Cash" },
                    { "Resource_Value", gemsPrice > 0 ? gemsPrice.ToString() : price.ToString() },
                    { "Resource_Value_Wallet", gemsPrice > 0 ? userResources[UserResourcesKey.Gems].ToString() : userResources[UserResourcesKey.Cash].ToString() },
                    { "Type", buildingBase.CurrentActiveBuilding.BuildingType.ToString()},
                    { "Status", buildingBase.CurrentActiveBuilding.CurrentBuildingNumber.ToString()},
                    { "Repair", "true"}
                });

                if (gemsPrice > 0) {
                    AnalyticsPlugin.LogEvent("Resource_Spend", new Dictionary<string, string>() {
                        { "Purchases_Total", app.model.UserModel.Analytics.PurchasesTotal.ToString() },
                        { "Wallet_Shields", userResources[UserResourcesKey.Shields].ToString() },
                        { "Island_Progression", (IslandUtils.PlayerIslandCompletedPercentage() * 100f).ToString() },
                        { "Resource", UserResourcesKey.Gems.ToString() },
                        { "Resource_Value", gemsPrice.ToString() },
                        { "Item", analyticsRepairKey },
                        { "Resource_Purchased", UserResourcesKey.Cash.ToString() },
                        { "Resource_Purchased_Value", (fullPrice - price).ToString() }
                    });
                }
                else if (price > 0) {
                    AnalyticsPlugin.LogEvent("Resource_Spend", new Dictionary<string, string>() {
                        { "Purchases_Total", app.model.UserModel.Analytics.PurchasesTotal.ToString() },
                        { "Wallet_Shields", userResources[UserResourcesKey.Shields].ToString() },
                        { "Island_Progression", (IslandUtils.PlayerIslandCompletedPercentage() * 100f).ToString() },
                        { "Resource", UserResourcesKey.Cash.ToString() },
                        { "Resource_Value", price.ToString() },
                        { "Item", "null" },
                        { "Resource_Purchased", analyticsRepairKey },
                        { "Resource_Purchased_Value", price.ToString() }
                    });
                }
            });

            // Protection times come back indexed by building type, read from each base's first
            // building.
            for (int i = 0; i < app.model.IslandsModel.PlayerIsland.BuildingBases.Count; i++) {
                app.model.IslandsModel.PlayerIsland.BuildingBases[i].BuildingProtected = activeIsland.BuildingProtected[(int)app.model.IslandsModel.PlayerIsland.BuildingBases[i].Buildings[0].BuildingType];
            }

            app.controller.questController.EventProgress(QuestType.SpendResource, QuestSources.Repair, UserResourcesKey.Cash.ToString(), (int)price);
            InventoryManager.instance.UpdateAllLocalResources(userResources, true);
            app.model.TreasuresModel.LoadModel(treasures, false);
            
            IslandUtils.UpdatePlayerPropertiesFirebase();

            // A division promotion shows its popup first, and the progression check runs when it
            // closes; otherwise the check runs at once.
            if (divisionPromoted.Promoted)
            {
                LeaderboardPromotionHUDHandler.Setup(divisionPromoted, () => { CheckBuildingProgression(buildingBase); }); 
            }
            else
            {
                CheckBuildingProgression(buildingBase);
            }
            
            // After the purchase the affordability flag and the power-up button are checked again
            // with the new wallet.
            app.controller.IslandController.CheckIfHaveEnoughFunds();
            app.hudManager.screenNavigationHandler.CheckPowerUp();
        });
    }

    /// <summary>
    /// Repairs every damaged base with one repair-all power-up, or with gems when gemsPrice is
    /// above 0. The repair cost sums half of each current price, rounded down, and feeds the chest
    /// check. After the server answers, a text is shown, and 3.5 seconds later the sprites, smoke
    /// and animations update and chests or touches follow.
    /// </summary>
    public void RepairAllBuildings(int gemsPrice) {
        app.hudManager.powerUpHud.DeactivateButton();

        InventoryManager.instance.GetResource(UserResourcesKey.CRepairAllBuildings, (amount) => {
            app.hudManager.powerUpHud.Use(UserResourcesKey.CRepairAllBuildings, amount > 0 || gemsPrice > 0);

            // We check for zero, because a negative value indicates error in connection
            if (amount > 0 || gemsPrice > 0) {
                app.hudManager.interactionManager.DisableAllTouches();

                var _buildingBases = app.model.IslandsModel.PlayerIsland.BuildingBases;

                SoundManager.instance.PlaySoundEffect("Build_Build");

                double _repairCost = 0;
                var _damagedBuildings = new List<BuildingBase>();

                for (int i = 0; i < _buildingBases.Count; i++) {
                    if (_buildingBases[i].IsDamaged) {
                        _damagedBuildings.Add(_buildingBases[i]);
                        _repairCost += Math.Floor(_buildingBases[i].CurrentActiveBuilding.Price * 0.5); // Repair price is 50% of building price rounded down
                        // Flags are cleared locally before the server call; sprites and smoke
                        // change only 3.5 seconds after the server answers.
                        _buildingBases[i].IsDamaged = false;
                    }
                }

                int willChestsBeEarned = ShopController.CheckIfWillWinChests(_repairCost);

                // With gems the power-up count sent is 0; otherwise -1 consumes one.
                UserDB.RepairBuildings(_repairCost, new UserResources() { { UserResourcesKey.CRepairAllBuildings, gemsPrice > 0 ? 0 : -1 } }, (activeIsland, userResources, treasures) => {
                    app.hudManager.screenNavigationHandler.CheckPowerUp();
                    app.model.TreasuresModel.LoadModel(treasures);
                    InventoryManager.instance.UpdateAllLocalResources(userResources, true);
                    Instantiate(app.inGameObjectReferences.repairAllTextPrefab, app.hudManager.screenNavigationHandler.m_pnlisland_Roulette, false);
                    this.ExecuteDelayed(() => {
                        for (int i = 0; i < _damagedBuildings.Count; i++) {
                            IslandUtils.SetBuildingSpriteAfterRepair(_damagedBuildings[i]);
                            IslandUtils.KillSmokeFX(_damagedBuildings[i].gameObject);
                            BuildingUpgradeAnimationFromIsland(_damagedBuildings[i]);
                            _damagedBuildings[i].UpdateCurrentSprite();
                        }

                        if (willChestsBeEarned > 0) {
                            // Example: 3 damaged bases and 5 chests earned give 3 distinct picks,
                            // while 4 bases and 2 chests give 2. Capping at the damaged count lets
                            // the reroll loop below end.
                            int _chestsCount = Mathf.Min(_damagedBuildings.Count, willChestsBeEarned);

                            List<BuildingBase> _bldgs = new List<BuildingBase>();
                            for (int i = 0; i < _chestsCount; i++) {
                                // Pick one buildingBase from damaged buildings
                                BuildingBase _b = _damagedBuildings[UnityEngine.Random.Range(0, _damagedBuildings.Count)];

                                // If this buildingBase is already selected, pick another
                                if (_bldgs.Contains(_b)) {
                                    do {
                                        _b = _damagedBuildings[UnityEngine.Random.Range(0, _damagedBuildings.Count)];
                                    } while (_bldgs.Contains(_b));
                                }

                                _bldgs.Add(_b);
                            }

                            ShowFindChestFX(_bldgs);
                        }
                        else {
                            // Without chests the touches come back here; on the chest path
                            // ShowFindChestFX and the chest popup take over.
                            app.hudManager.interactionManager.EnableAllTouches();
                        }
                    }, 3.5f);
                });
            }
            else {
                app.hudManager.screenNavigationHandler.CheckPowerUp();
            }
        }, true);
    }

    /// <summary>
    /// The price is the first level's for an empty base, otherwise the next level's. A purchase
    /// runs directly only with enough cash and a level below 4; every other case goes to the gem
    /// offer for the shortfall, and ExecuteUpgradeBuilding then runs with all held cash.
    /// </summary>
    protected virtual void UpgradeBuilding(BuildingBase buildingBase, BuildPopUpItem buildPopUpItem = null)
    {
        double _buildingPrice = 0;
        if (buildingBase.CurrentActiveBuilding == null)
        {
            _buildingPrice = buildingBase.Buildings[0].Price;
        }
        else
        {
            _buildingPrice = buildingBase.Buildings[buildingBase.CurrentActiveBuildingNumber + 1].Price;
        }

        InventoryManager.instance.CanBuy(UserResourcesKey.Cash, _buildingPrice, this.addAction((bool canBuy) => {
            if (canBuy && buildingBase.CurrentActiveBuildingNumber < 4) {
                ExecuteUpgradeBuilding(_buildingPrice, _buildingPrice, 0, buildingBase, buildPopUpItem);
            }
            else {
                InventoryManager.instance.GetResource(UserResourcesKey.Cash, (cash) => {
                    double _priceDifference = _buildingPrice - Math.Floor(cash);
                    app.hudManager.popUpsHandler.contextualOfferPopup.OnPopupClosedEvent += () => {
                        app.hudManager.interactionManager.DisableGestures();
                    };
                    app.hudManager.popUpsHandler.contextualOfferPopup.Open(_priceDifference, UserResourcesKey.Cash, this.addAction((int gemsPrice) => {
                        ExecuteUpgradeBuilding(cash, _buildingPrice, gemsPrice, buildingBase, buildPopUpItem);
                    }));
                }, true);
            }
        }));
    }

    /// <summary>
    /// Completes an upgrade. The chest check sees fullPrice, builders appear, and the building
    /// changes before the server call; local cash drops by price. The server callback resets the
    /// cached global leaderboard, counts build quests, logs analytics, loads protection times,
    /// wallet and treasures, spawns a star, and checks progression, after any promotion popup.
    /// </summary>
    public virtual void ExecuteUpgradeBuilding(double price, double fullPrice, int gemsPrice, BuildingBase buildingBase, BuildPopUpItem buildPopUpItem = null)
    {
        ShopController.CheckIfWillWinChests(fullPrice);

        Instantiate(app.inGameObjectReferences.builders, buildingBase.transform.position, Quaternion.identity);
        BuildingUpgradeAnimation(buildPopUpItem);

        SoundManager.instance.PlaySoundEffect("Build_Build");

        // A built base scales its current building down, moves to the next and scales that one up;
        // a first build marks the base built, sets its level and shows the first building.
        if (buildingBase.IsBuilt)
        {
            buildingBase.CurrentActiveBuilding.gameObject.AddComponent<ScaleDownBuilding>();
            buildingBase.UpdateCurrentActiveBuilding();
            buildingBase.CurrentActiveBuilding.gameObject.AddComponent<ScaleUpBuilding>();
        }
        else if (!buildingBase.IsBuilt)
        {
            buildingBase.IsBuilt = true;
            buildingBase.UpdateCurrentActiveBuildingNumber();
            buildingBase.CurrentActiveBuilding = buildingBase.Buildings[buildingBase.CurrentActiveBuildingNumber];
            buildingBase.CurrentActiveBuilding.gameObject.AddComponent<ScaleUpBuilding>();
        }

        buildingBase.UpdateCurrentSprite();
        InventoryManager.instance.UpdateLocalResource(UserResourcesKey.Cash, -price, false);

        UserDB.PurchaseIslandBuilding(buildingBase.Island.IslandNumber, (int)buildingBase.CurrentActiveBuilding.BuildingType, price, fullPrice, (userResources, treasures, activeIsland, divisionPromoted) => {
            LeaderboardManager.DumpLeaderboardRoom("Global");
            app.controller.questController.EventProgress(QuestType.BuildAction, QuestSources.Any, "Any", 1);
            app.controller.questController.EventProgress(QuestType.BuildAction, QuestSources.Any, buildingBase.CurrentActiveBuilding.BuildingType.ToString(), 1);

            var _floatAnalytics = new Dictionary<string, double>();
            var _intAnalytics = new Dictionary<string, double>();
            _intAnalytics.Add("SpentBuildingsCoinsOnIsland", price);
            _intAnalytics.Add("SpentBuildingsGemsOnIsland", gemsPrice);
            UserDB.SetAnalytics(_floatAnalytics, _intAnalytics, (analytics) => {
                app.model.UserModel.Analytics = analytics;

                // The analytics key joins the building type number and the new building number,
                // such as BuyBuilding_2-1.
                var analyticsUpgradeKey = string.Format("BuyBuilding_{0}-{1}", (int)buildingBase.CurrentActiveBuilding.BuildingType, buildingBase.CurrentActiveBuilding.CurrentBuildingNumber);
                if (gemsPrice > 0) {
                    InventoryManager.instance.GetResources((usrResources) => {
                        var _parameterList = new List<Firebase.Analytics.Parameter>();
                        _parameterList.Add(new Firebase.Analytics.Parameter("item", analyticsUpgradeKey));
                        _parameterList.Add(new Firebase.Analytics.Parameter("spend_amount", gemsPrice));
                        foreach (var key in usrResources.Keys) {
                            if (usrResources[key] > 0) {
                                _parameterList.Add(new Firebase.Analytics.Parameter("wallet_" + key.ToString(), usrResources[key]));
                            }
                        }
                        Firebase.Analytics.FirebaseAnalytics.LogEvent("PremiumSpend", _parameterList.ToArray());
                    }, true, true);
                }
                if (price > 0) {
                    Firebase.Analytics.FirebaseAnalytics.LogEvent(Firebase.Analytics.FirebaseAnalytics.EventSpendVirtualCurrency, new Firebase.Analytics.Parameter[] {
                        new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterVirtualCurrencyName, "Coins"),
                        new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterValue, price),
                        new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterItemName, analyticsUpgradeKey)
                    });
                }

                AnalyticsPlugin.LogEvent("Build", new Dictionary<string, string>() {
                    { "Purchases_Total", analytics.PurchasesTotal.ToString() },
                    { "Resource", gemsPrice > 0 ? "Gems" : "Cash" },
                    { "Resource_Value", gemsPrice > 0 ? gemsPrice.ToString() : price.ToString() },
                    { "Resource_Value_Wallet", gemsPrice > 0 ? userResources[UserResourcesKey.Gems].ToString() : userResources[UserResourcesKey.Cash].ToString() },
                    { "Type", buildingBase.CurrentActiveBuilding.BuildingType.ToString()},
                    { "Status", buildingBase.CurrentActiveBuilding.CurrentBuildingNumber.ToString()},
                    { "Repair", "false"}
                });

                if (gemsPrice > 0) {
                    AnalyticsPlugin.LogEvent("Resource_Spend", new Dictionary<string, string>() {
                        { "Purchases_Total", app.model.UserModel.Analytics.PurchasesTotal.ToString() },
                        { "Wallet_Shields", userResources[UserResourcesKey.Shields].ToString() },
                        { "Island_Progression", (IslandUtils.PlayerIslandCompletedPercentage() * 100f).ToString() },
                        { "Resource", UserResourcesKey.Gems.ToString() },
                        { "Resource_Value", gemsPrice.ToString() },
                        { "Item", analyticsUpgradeKey },
                        { "Resource_Purchased", UserResourcesKey.Cash.ToString() },
                        { "Resource_Purchased_Value", (fullPrice - price).ToString() }
                    });
                }
                else if (price > 0) {
                    AnalyticsPlugin.LogEvent("Resource_Spend", new Dictionary<string, string>() {
                        { "Purchases_Total", app.model.UserModel.Analytics.PurchasesTotal.ToString() },
                        { "Wallet_Shields", userResources[UserResourcesKey.Shields].ToString() },
                        { "Island_Progression", (IslandUtils.PlayerIslandCompletedPercentage() * 100f).ToString() },
                        { "Resource", UserResourcesKey.Cash.ToString() },
                        { "Resource_Value", price.ToString() },
                        { "Item", "null" },
                        { "Resource_Purchased", analyticsUpgradeKey },
                        { "Resource_Purchased_Value", price.ToString() }
                    });
                }
            });

            for (int i = 0; i < app.model.IslandsModel.PlayerIsland.BuildingBases.Count; i++) {
                app.model.IslandsModel.PlayerIsland.BuildingBases[i].BuildingProtected = activeIsland.BuildingProtected[(int)app.model.IslandsModel.PlayerIsland.BuildingBases[i].Buildings[0].BuildingType];
            }

            InventoryManager.instance.UpdateAllLocalResources(userResources, false);
            app.model.TreasuresModel.LoadModel(treasures, false);
            // The star spawns at the new building's position and sends "earned.Star".
            SpawnStar(buildingBase.CurrentActiveBuilding.transform.position);
            app.controller.questController.EventProgress(QuestType.SpendResource, QuestSources.Build, UserResourcesKey.Cash.ToString(), (int)price);


            IslandUtils.UpdatePlayerPropertiesFirebase();

            
            if (divisionPromoted.Promoted)
            {
                LeaderboardPromotionHUDHandler.Setup(divisionPromoted, () => { CheckBuildingProgression(buildingBase); });
            }
            else
                CheckBuildingProgression(buildingBase);



            app.controller.IslandController.CheckIfHaveEnoughFunds();
        });
        
    }

    /// <summary>
    /// Marks the popup item as no longer being bought, plays the builders at the base, hides the
    /// base's button and closes the build popup.
    /// </summary>
    public void BuildingUpgradeAnimation(BuildPopUpItem buildPopUpItem)
    {
        buildPopUpItem.isCurrentBuy = false;
        app.hudManager.screenNavigationHandler.constructionHUDManager.PlayBuilderAnimation(buildPopUpItem.buildingBaseReference.transform.position);
        buildPopUpItem.buildingBaseReference.ButtonPosition.Deactivate();
        app.hudManager.popUpsHandler.buildPopUp.CloseOnBuyWindow();
    }

    /// <summary>
    /// Island-side version: plays the builders at the active building and hides the base's button,
    /// with no popup to close.
    /// </summary>
    public void BuildingUpgradeAnimationFromIsland(BuildingBase buildingBase)
    {
        app.hudManager.screenNavigationHandler.constructionHUDManager.PlayBuilderAnimation(buildingBase.CurrentActiveBuilding.transform.position);
        buildingBase.ButtonPosition.Deactivate();
    }

    /// <summary>
    /// Spawns the experience star, plays its sound and sends "earned.Star".
    /// </summary>
    protected void SpawnStar(Vector3 initialPosition)
    {
        Instantiate(app.inGameObjectReferences.expStar, initialPosition, Quaternion.identity);
        SoundManager.instance.PlaySoundEffect("Build_SpawnStar");
        app.Notify("earned.Star");
    }

    void SubtractIslandShield(Island island)
    {
        // A hit taken by a building's protection time leaves the island's shields as they are.
        if (island.Shields > 0)
            island.Shields--;
    }

    #endregion

    #region Steal Methods

    /// <summary>
    /// Returns from the steal screen by sending "back.steal" through a sequence, 1 second later.
    /// </summary>
    void EndStealProcess()
    {
        MethodSequencer _sequencer = new MethodSequencer();
        _sequencer.AddNotificationToQueue("back.steal", 1f);

        _sequencer.StartSequence(this);
    }

    /// <summary>
    /// Ends a steal: status back to GAMEPLAY_DEFAULT, multiplier icon hidden, and the cash king HUD
    /// left through a sequence.
    /// </summary>
    public virtual void BackFromSteal()
    {
        app.gameStatus = GameStatus.GAMEPLAY_DEFAULT;

        app.hudManager.multipleActionsIndicator.HideIcon();

        MethodSequencer _sequencer = new MethodSequencer();
        _sequencer.AddToQueue(app.hudManager.screenNavigationHandler.BackFromCashKingHUD);
        _sequencer.StartSequence(this);
    }

    /// <summary>
    /// Moves from the roulette to the steal screen in order: hide the bunny, move the roulette,
    /// move the island out, play the sky, switch the deck to steal mode, fade, open the cash king
    /// HUD, hide the deck, and check for easy steal. The multiplier counter shows only above 1, and
    /// touches come back last.
    /// </summary>
    protected virtual void StartStealProcess()
    {
        MethodSequencer _sequencer = new MethodSequencer();
        _sequencer.AddToQueue(app.view.rewardVideoView.HideBunny);
        _sequencer.AddToQueue(app.hudManager.screenNavigationHandler.rouletteHUDHandler.MoveObject);
        _sequencer.AddToQueue(app.hudManager.screenNavigationHandler.constructionHUDManager.MoveIslandOut, 1f);
        _sequencer.AddToQueue(app.view.rouletteView.PlaySkyMovementAnimation);
        _sequencer.AddToQueue(app.view.deckView.SetDeckToStealMode, 0.2f);
        _sequencer.AddToQueue(app.hudManager.popUpsHandler.FadeScreen, 1.3f);
        _sequencer.AddToQueue(app.hudManager.screenNavigationHandler.GoToCashKingHUD);
        _sequencer.AddToQueue(app.view.deckView.EnableDeckRenderer, false, 1f);
        _sequencer.AddToQueue(app.view.deckView.ShowDeck, false, 1f);
        _sequencer.AddToQueue(app.hudManager.screenNavigationHandler.cashKingHUDHandler.CheckForEasyStealUse);
        
        if (app.model.RouletteModel.currentMultiplier > 1) {
            _sequencer.AddToQueue(app.hudManager.multipleActionsIndicator.ShowMultiplierCounter, app.model.RouletteModel.currentMultiplier);
        }
        _sequencer.AddToQueue(app.hudManager.interactionManager.EnableTouchesOnly, 0.25f);

        _sequencer.StartSequence(this);
    }


    #endregion

    #region Attack Methods

    /// <summary>
    /// Moves from the roulette to the attack screen: clears any revenge flag, hides the bunny,
    /// moves the roulette and island, switches the deck to attack mode, opens and pans the attack
    /// HUD and plays the sky. Target buttons are enabled last, after touches and the power-shot
    /// state are set.
    /// </summary>
    public virtual void AttackStartProcess()
    {
        MethodSequencer _sequencer = new MethodSequencer();
        _sequencer.AddToQueue(() => { SocialManager.instance.m_isRevengeActive=false; });
        _sequencer.AddToQueue(app.view.rewardVideoView.HideBunny);
        _sequencer.AddToQueue(app.hudManager.screenNavigationHandler.rouletteHUDHandler.MoveObject, 0.25f);
        _sequencer.AddToQueue(app.view.deckView.SetDeckToAttackMode, 1f);
        _sequencer.AddToQueue(app.hudManager.screenNavigationHandler.constructionHUDManager.MoveIslandOut);
        _sequencer.AddToQueue(app.hudManager.screenNavigationHandler.GoToAttackHUD, 0.25f);
        _sequencer.AddToQueue(app.hudManager.screenNavigationHandler.PanToAttack, -60f, 0f);
        _sequencer.AddToQueue(app.view.rouletteView.PlaySkyMovementAnimation);
        _sequencer.AddToQueue(app.hudManager.upperHUDHandler.MoveAttackHUD);

        if(app.model.RouletteModel.currentMultiplier > 1)
        {
            _sequencer.AddToQueue(app.hudManager.multipleActionsIndicator.ShowMultiplierCounter, app.model.RouletteModel.currentMultiplier);
        }

        // A power-shot status keeps touches off and loads the power shot after 2 seconds;
        // PowerShotVisuals turns touches back on. Any other status enables touches and offers the
        // power-shot button.
        if (app.gameStatus == GameStatus.GAMEPLAY_ATTACK_POWER || app.gameStatus == GameStatus.GAMEPLAY_ATTACK_POWER2 || app.gameStatus == GameStatus.GAMEPLAY_ATTACK_POWER3 || app.gameStatus == GameStatus.GAMEPLAY_ATTACK_POWER5)
        {
            _sequencer.AddToQueue(app.hudManager.interactionManager.DisableAllTouches);
            _sequencer.AddToQueue(PowerShotVisuals, 2f);
        }
        else
        {
            _sequencer.AddToQueue(app.hudManager.interactionManager.EnableTouchesOnly, 2f);
            _sequencer.AddToQueue(CheckPowerShotButton);
        }

        _sequencer.AddToQueue(EnableAttackButtons, app.model.IslandsModel.AttackIsland, 0.5f);

        _sequencer.StartSequence(this);
    }

    /// <summary>
    /// Shows the power-shot button after reading the count; its flag is true only when the status
    /// is not one of the four power-shot statuses.
    /// </summary>
    public void CheckPowerShotButton()
    {
        InventoryManager.instance.GetResource(UserResourcesKey.CPowerShot, (powerShot) => {
            app.hudManager.powerUpHud.Show(UserResourcesKey.CPowerShot, app.gameStatus != GameStatus.GAMEPLAY_ATTACK_POWER && app.gameStatus != GameStatus.GAMEPLAY_ATTACK_POWER2 && app.gameStatus != GameStatus.GAMEPLAY_ATTACK_POWER3 && app.gameStatus != GameStatus.GAMEPLAY_ATTACK_POWER5, false);
        }, true);
    }
    
    /// <summary>
    /// Ends an attack: status back to GAMEPLAY_DEFAULT, multiplier icon hidden, attack HUD left and
    /// the attack friend lists cleared.
    /// </summary>
    public virtual void BackFromAttackProcess()
    {
        app.gameStatus = GameStatus.GAMEPLAY_DEFAULT;

        app.hudManager.multipleActionsIndicator.HideIcon();

        app.hudManager.screenNavigationHandler.BackFromAttackHUD();
        app.hudManager.popUpsHandler.attackSocialList.ClearAllLists();
    }

    #endregion

    #region Extra Visuals

    /// <summary>
    /// Shakes each built base with a Shaker built with 1 and .5, and the island itself with .25 and
    /// .5; empty bases are left still.
    /// </summary>
    void AddShakeToIsland(Island island)
    {
        var _buildings = island.BuildingBases;

        for (int i = 0; i < _buildings.Count; i++)
        {
            if (_buildings[i].IsBuilt)
            {
                Shaker _buildingShake = new Shaker(_buildings[i].gameObject, 1f, .5f);
            }
        }

        Shaker _islandShake = new Shaker(island.gameObject, .25f, .5f);
    }

    /// <summary>
    /// Maps the attack status to its power-shot status: ATTACK2, 3 and 5 to POWER2, 3 and 5, and
    /// any other status to GAMEPLAY_ATTACK_POWER. One power shot is consumed, or none when gems
    /// paid, and the server sets that status. On success the status, visuals and quest follow; on
    /// failure touches come back. The HUD's use flag is true on failure.
    /// </summary>
    public void LoadPowerShot(int gemsPrice) {
        GameStatus _gameStatus = GameStatus.GAMEPLAY_ATTACK_POWER;
        switch (app.gameStatus)
        {
            case GameStatus.GAMEPLAY_ATTACK2:
                _gameStatus = GameStatus.GAMEPLAY_ATTACK_POWER2;
            break;
            case GameStatus.GAMEPLAY_ATTACK3:
                _gameStatus = GameStatus.GAMEPLAY_ATTACK_POWER3;
            break;
            case GameStatus.GAMEPLAY_ATTACK5:
                _gameStatus = GameStatus.GAMEPLAY_ATTACK_POWER5;
            break;
        }

        app.hudManager.interactionManager.DisableAllTouches();
        InventoryManager.instance.ConsumeResourcesSetStatus(new UserResources() { { UserResourcesKey.CPowerShot, gemsPrice > 0 ? 0 : 1 } }, _gameStatus, (success, usrResources) => {
            if (success) {
                AnalyticsPlugin.LogEvent("Resource_Spend", new Dictionary<string, string>() {
                        { "Purchases_Total", app.model.UserModel.Analytics.PurchasesTotal.ToString() },
                        { "Wallet_Shields", usrResources[UserResourcesKey.Shields].ToString() },
                        { "Island_Progression", (IslandUtils.PlayerIslandCompletedPercentage() * 100f).ToString() },
                        { "Resource", UserResourcesKey.CPowerShot.ToString() },
                        { "Resource_Value", "1" },
                        { "Item", "null" },
                        { "Resource_Purchased", "null" },
                        { "Resource_Purchased_Value", "null" }
                    });
                app.gameStatus = _gameStatus;
                Firebase.Analytics.FirebaseAnalytics.LogEvent("Powerup_Used_PowerShot");
                PowerShotVisuals();
                app.controller.questController.EventProgress(QuestType.SpendResource, QuestSources.Any, UserResourcesKey.CPowerShot.ToString(), 1);
            }
            else {
                app.hudManager.interactionManager.EnableTouchesOnly();
            }

            app.hudManager.powerUpHud.Use(UserResourcesKey.CPowerShot, success == false);
            
        });
    }

    /// <summary>
    /// Loads the power shot: from here the next hit does double damage and pays double (see
    /// DamageBuilding and TryToDamageTarget, which clear the flag after the shot). The deck loads
    /// the power-shot cannon, the power-shot text shows, and touches come back, which
    /// AttackStartProcess and LoadPowerShot took away.
    /// </summary>
    public void PowerShotVisuals()
    {
        // The flag set here is what DamageBuilding and TryToDamageTarget read for double damage
        // and double cash.
        app.model.IslandsModel.isPowerShotEnabled = true;

        app.view.deckView.LoadPowerShot();
        Instantiate(app.inGameObjectReferences.powerShotText, app.hudManager.screenNavigationHandler.m_pnlisland_Roulette, false);

        app.hudManager.interactionManager.EnableTouchesOnly();
    }

    /// <summary>
    /// "building.max.level.reached" (island, building base): plays the building-complete ribbon
    /// and effect, which ends by itself after 2 seconds.
    /// </summary>
    void BuildingCompleteAction(object island, object buildingBase)
    {
        app.hudManager.screenNavigationHandler.constructionHUDManager.PlayBuildingCompleteAnimation();
    }

    /// <summary>
    /// Locks the cash king buttons, then removes a wrong island for the given gem price.
    /// </summary>
    public void ConsumeEasySteal(int gemsPrice) {
        app.hudManager.screenNavigationHandler.cashKingHUDHandler.SetInteractiveCashKingButtons(false);
        app.hudManager.screenNavigationHandler.cashKingHUDHandler.EliminateWrongIsland(gemsPrice);
    }


    IEnumerator Co_ChangeBuildingSequence()
    {
        yield return null;
    }

    

    void Co_SpawnStar(Vector3 initialPosition)
    {
        Instantiate(app.inGameObjectReferences.expStar, initialPosition, Quaternion.identity);
        SoundManager.instance.PlaySoundEffect("Build_SpawnStar");
        app.Notify("earned.Star");
    }
    #endregion

    #region Spawn Assets

    /// <summary>
    /// Activates the timed shield animation, re-initializes it and plays "Appear" once. Update(0)
    /// applies the animation's first pose in the same frame before the sound plays.
    /// </summary>
    void ShowTimedShield()
    {

        app.inGameObjectReferences.timedShieldSpine.gameObject.Activate();
        app.inGameObjectReferences.timedShieldSpine.Initialize(false);
        app.inGameObjectReferences.timedShieldSpine.AnimationState.SetAnimation(0, "Appear", false); 
        app.inGameObjectReferences.timedShieldSpine.AnimationState.Update(0);
        SoundManager.instance.PlaySoundEffect("Build_TimedShieldActivation");

    }

    /// <summary>
    /// Plays the sky movement only once the sky animator's object is active.
    /// </summary>
    void PlaySkyMovementWhenActive()
    {
        ExtensionMethods.ExecuteAfterActive(app, app.view.rouletteView.skyAnimator.gameObject, app.view.rouletteView.PlaySkyMovementAnimation);
    }

    /// <summary>
    /// Last real step of the second half, run on the new island number. Feature popups are queued
    /// for numbers that match the unlock constants, then pets and cards for this island, and
    /// Firebase gets the island property. A callback chain then updates the slice upgrade, checks
    /// upgrades, frees the back button, offers the rate popup and shows the queued popups, and
    /// finally sets GAMEPLAY_DEFAULT and runs the startup queue or tutorials.
    /// </summary>
    void CheckNewIsland()
    {
        if (app.model.IslandsModel.PlayerIsland.IslandNumber == Constants.UnlockIslandRequirement.IdleWorkers)
        {
            app.hudManager.popUpsHandler.featureUnlockPopup.SetupGenericImageUnlocked(GenericImageUnlockedContent.type.workers);
        }
        if (app.model.IslandsModel.PlayerIsland.IslandNumber == Constants.UnlockIslandRequirement.Multiplier2)
            app.hudManager.popUpsHandler.featureUnlockPopup.SetupGenericImageUnlocked(GenericImageUnlockedContent.type.spin2);
        if (app.model.IslandsModel.PlayerIsland.IslandNumber == Constants.UnlockIslandRequirement.Missions)
            app.hudManager.popUpsHandler.featureUnlockPopup.SetupGenericImageUnlocked(GenericImageUnlockedContent.type.missions);
        if (app.model.IslandsModel.PlayerIsland.IslandNumber == Constants.UnlockIslandRequirement.AutoSpin)
            app.hudManager.popUpsHandler.featureUnlockPopup.SetupGenericImageUnlocked(GenericImageUnlockedContent.type.autoSpin);

        // Pets and cards are queued on every island; the feature popup decides what to show from
        // the lists it receives.
        app.hudManager.popUpsHandler.featureUnlockPopup.SetupPetUnlocked(app.controller.petController.GetUnlockablesPets(), "unlocked_desc_pet");
        app.hudManager.popUpsHandler.featureUnlockPopup.SetupToShowCards(CardUtils.GetUnlockedCards(app.model.IslandsModel.PlayerIsland.IslandNumber));

        Firebase.Analytics.FirebaseAnalytics.SetUserProperty("Island", app.model.IslandsModel.PlayerIsland.IslandNumber.ToString());
        IslandUtils.UpdatePlayerPropertiesFirebase();

        app.view.rouletteView.UpdateSliceUpgradeButtonValue(() => {
            app.view.rouletteView.CheckIfUpgradable(false, true, () => {
                app.hudManager.interactionManager.BlockBackButton = false;
                app.hudManager.popUpsHandler.rateUsPopup.Open(() => {
                    app.hudManager.popUpsHandler.featureUnlockPopup.ShowQueuePopup(() => {
                        app.gameStatus = GameStatus.GAMEPLAY_DEFAULT;
                        if (app.NeedStartup())
                        {
                            app.StartStartupQueue();
                        }
                        else
                        {
                            app.hudManager.CheckStartupTutorials(false);
                        }
                    });
                });
            });
        });
    }


    #endregion
}
