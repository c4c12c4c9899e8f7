/*
 * Runs the idle-island piggy bank and worker hiring by reacting to in-game notification strings.
 * Collecting goes through a chain of notifications: CollectPiggyBank asks for the server bank,
 * GetValueServer loads it into IslandsIdleModel, UpdateValueFromServer adds offline earnings and
 * caps them at the wallet size, UpdateValueFromServerIsReady spots the collecting tag, and
 * SetValueServer credits the cash and sets the server bank to 0. Hiring runs from TryToBuyWorker,
 * with a gem offer when cash is short, to ExecuteBuyWorker, which changes the model before the
 * server call and logs analytics when the server answers. SetupBankTimer fills the bank on the
 * client between server reads and raises the idle notification once the wallet is full.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DBData;
using TMPro;

public class IslandsIdleController : InGamePlayNotifiable
{
    public int controllerPriorityOrder;
    public List<InGamePlayNotifiable> inGameplayControllers = new List<InGamePlayNotifiable>();

    private TimerRoutine _AddCoinToPiggyBankVar;
    /// <summary>
    /// Adds the TimerRoutine component on first use and then reuses it, so each SetupBankTimer call
    /// works on the same component instead of adding a new one.
    /// </summary>
    TimerRoutine AddCoinToPiggyBankVar
    {
        get
        {
            if (_AddCoinToPiggyBankVar == null)
            {
                _AddCoinToPiggyBankVar = gameObject.AddComponent<TimerRoutine>();
            }
            return _AddCoinToPiggyBankVar;
        }
    }

    #region InGamePlay Actions

    /// <summary>
    /// The static utilities that compute offline and per-second gold read the app from
    /// IslandsIdleUtils.app, so this assignment must happen before any bank calculation runs.
    /// </summary>
    public override void MVCStart()
    {
        IslandsIdleUtils.app = app;
    }

    public override void OnInGamePlayNotification(string action, UnityEngine.Object target, params object[] data)
    {
        switch (action)
        {
            case "start.one":
                // Loads the rate, cost and wallet-size lists from server JSON; every later price,
                // rate and capacity lookup indexes into these lists.
                JSONDataReadyFillModel();
                break;
            case "start.two":
                break;
            case "get.value.server.island.idle":
                // The optional first data item is a tag such as "collectingPiggyBank" that is
                // carried through the whole chain of notifications.
                GetValueServer(data);
                break;
            case "update.value.from.server.island.idle":
                UpdateValueFromServer(data);
                break;
            case "update.value.from.server.island.idle.is.ready":
                UpdateValueFromServerIsReady(data);
                break;
            case "set.value.server.island.idle":
                SetValueServer();
                break;
            case "try.to.buy.worker":
                TryToBuyWorker((int)data[0]);
                break;
            case "worker.bought":
                app.hudManager.screenNavigationHandler.workersHUDHandler.WorkerBought();
                app.hudManager.screenNavigationHandler.workersHUDHandler.SetPiggyDailyTotalValueText();
                break;
            case "collect.piggy.bank":
                CollectPiggyBank();
                break;
            case "create.idle.notification":
                app.hudManager.screenNavigationHandler.mainOptionsHUDHandler.m_idleNotificationIcon.Activate();
                // Slot 0 of canNotify is the flag this controller uses for the idle bank; the
                // generic icon is then refreshed to take it into account.
                app.model.InGameplayModel.canNotify[0] = true;
                app.hudManager.screenNavigationHandler.mainOptionsHUDHandler.TryToShowGenericNotificationIcon();
                break;
            case "end.one":
                break;
            case "end.two":
                break;
        }
    }

    /// <summary>
    /// Last step of the chain that GetValueServer starts; only the "collectingPiggyBank" tag leads
    /// to a payout, and a plain refresh does nothing here.
    /// </summary>
    void UpdateValueFromServerIsReady(params object[] data)
    {
        if (data.Length > 0)
        {
            string call = (string)data[0];
            if (call == "collectingPiggyBank")
            {
                // SetValueServer reads PiggyBankAmount to decide how much cash to credit, so the
                // local amount is reset only after this notification is raised.
                app.InGamePlayNotify("set.value.server.island.idle");
                app.model.IslandsIdleModel.PiggyBankAmount = 0;
            }
        }
    }

    /// <summary>
    /// Starts the collect chain with the tag that UpdateValueFromServerIsReady looks for, and
    /// clears the idle notification slot and icon straight away instead of waiting for the server.
    /// </summary>
    void CollectPiggyBank()
    {
        app.InGamePlayNotify("get.value.server.island.idle", null, "collectingPiggyBank");
        app.model.InGameplayModel.canNotify[0] = false;
        app.hudManager.screenNavigationHandler.mainOptionsHUDHandler.m_idleNotificationIcon.Deactivate();
        app.hudManager.screenNavigationHandler.mainOptionsHUDHandler.TryToShowGenericNotificationIcon();
    }

    /// <summary>
    /// The buy panel is closed first, and the worker count and price are read before any callback
    /// runs, so both branches use the same values.
    /// </summary>
    void TryToBuyWorker(int islandNumber)
    {
        app.hudManager.screenNavigationHandler.workersHUDHandler.idleWorkersHandler.buyWorkersHUDHandler.CloseBuyWorkersPanel();

        int _islandCurrentNumberOfWorkers = app.model.IslandsIdleModel.WorkersPerIslands[islandNumber];
        float _nextWorkerPrice = app.model.IslandsIdleModel.GetWorkerPrice(islandNumber, _islandCurrentNumberOfWorkers);

        ShopController.CheckIfWillWinChests(_nextWorkerPrice);
        InventoryManager.instance.CanBuy(UserResourcesKey.Cash, _nextWorkerPrice, DActionExtension.addAction<bool>(this, (bool canBuy) =>
        {
            if (canBuy)
            {
                // With enough cash the whole price is paid in cash, so price and fullPrice are
                // equal and no gems are spent.
                ExecuteBuyWorker(_islandCurrentNumberOfWorkers, islandNumber, _nextWorkerPrice, _nextWorkerPrice, 0);

                app.controller.questController.EventProgress(QuestType.BuyWorkerAction, QuestSources.Any, "Any");

            }
            else
            {
                InventoryManager.instance.GetResource(UserResourcesKey.Cash, (cash) =>
                {
                    // Shortfall offered as a gem purchase: for a price of 500 and 320 cash, diff
                    // is 180.
                    double diff = _nextWorkerPrice - cash;
                    // The handler is added to the popup's close event each time this branch runs.
                    app.hudManager.popUpsHandler.contextualOfferPopup.OnPopupClosedEvent += () =>
                    {

                        app.hudManager.screenNavigationHandler.workersHUDHandler.idleWorkersHandler.ActivateWorkersFx();

                    };

                    app.hudManager.popUpsHandler.contextualOfferPopup.Open(diff, UserResourcesKey.Cash, DActionExtension.addAction<int>(this, (int gemsPrice) =>
                       {
                           // After the gem purchase, all of the player's cash goes toward the
                           // worker: in the 500/320 example price is 320, fullPrice is 500 and the
                           // gems cover the other 180.
                           ExecuteBuyWorker(_islandCurrentNumberOfWorkers, islandNumber, cash, _nextWorkerPrice, gemsPrice);

                       }));
                }, true);
            }
        }));
    }


    /// <summary>
    /// Updates the local model, HUD and cash before the server call, so the player sees the hire at
    /// once; the server reply then replaces local resources and treasures and logs analytics.
    /// </summary>
    void ExecuteBuyWorker(int islandCurrentNumberOfWorkers, int islandNumber, double price, double fullPrice, int gemsPrice)
    {
        // Raising the worker count changes the gold rate, so the bank timer is set up again right
        // after it with the new rate.
        app.model.IslandsIdleModel.WorkersPerIslands[islandNumber] = islandCurrentNumberOfWorkers + 1;
        app.model.IslandsIdleModel.UpdatedIsland = islandNumber;
        SetupBankTimer();

        SoundManager.instance.PlaySoundEffect("Play_HireWorker");
        // Only price is taken locally, which in the gem case is the cash the player held, not the
        // full worker price.
        InventoryManager.instance.UpdateLocalResource(UserResourcesKey.Cash, -price, false, true);

        app.InGamePlayNotify("worker.bought");

        UserDB.PurchaseWorker(islandNumber, price, fullPrice, (userResources, completedIslands, treasures, analytics, divisionPromoted) =>
        {
            LeaderboardManager.DumpLeaderboardRoom("Global");

            InventoryManager.instance.UpdateAllLocalResources(userResources);
            app.model.TreasuresModel.LoadModel(treasures);
            app.controller.questController.EventProgress(QuestType.SpendResource, QuestSources.Idle, UserResourcesKey.Cash.ToString(), (int)price);
            app.controller.questController.EventProgress(QuestType.SpendResource, QuestSources.Any, "Any", (int)(price));

            // When the stored last interaction is earlier than 1 January 2000, the server bank is
            // written as 0 through SetWorkersServer.
            if (app.model.IslandsIdleModel.LastInteraction < new DateTime(2000, 1, 1, 0, 0, 0))
            {
                SetWorkersServer();
            }
            UpdateCompletedIslandsWorkers();

            // "remove.funds" is raised in both branches; after a division promotion it waits until
            // the promotion HUD's callback runs.
            if (divisionPromoted.Promoted)
            {
                LeaderboardPromotionHUDHandler.Setup(divisionPromoted, () =>
                {
                    app.InGamePlayNotify("remove.funds");
                });

            }
            else
            {
                app.InGamePlayNotify("remove.funds");
            }

            app.model.UserModel.Analytics = analytics;

            // Read after the count was increased, so the key names the new worker: buying the
            // third worker on island 2 gives "BuyWorker_2-3".
            string analyticsWorkerKey = string.Format("BuyWorker_{0}-{1}", islandNumber, app.model.IslandsIdleModel.WorkersPerIslands[islandNumber]);

            if (gemsPrice > 0)
            {
                // Premium-spend analytics list the gem amount and every wallet resource above
                // zero, read fresh from the inventory.
                InventoryManager.instance.GetResources((usrResources) =>
                {
                    // Analytics
                    List<Firebase.Analytics.Parameter> gemsParameters = new List<Firebase.Analytics.Parameter>();
                    gemsParameters.Add(new Firebase.Analytics.Parameter("item", analyticsWorkerKey));
                    gemsParameters.Add(new Firebase.Analytics.Parameter("spend_amount", (long)gemsPrice));
                    foreach (UserResourcesKey userResourcesKey in usrResources.Keys)
                    {
                        if (usrResources[userResourcesKey] > 0)
                            gemsParameters.Add(new Firebase.Analytics.Parameter("wallet_" + userResourcesKey.ToString(), usrResources[userResourcesKey]));
                    }
                    Firebase.Analytics.FirebaseAnalytics.LogEvent("PremiumSpend", gemsParameters.ToArray());
                });
            }

            if (price > 0)
                Firebase.Analytics.FirebaseAnalytics.LogEvent(Firebase.Analytics.FirebaseAnalytics.EventSpendVirtualCurrency, new Firebase.Analytics.Parameter[]
                {
                    new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterVirtualCurrencyName, "Coins"),
                    new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterValue, price),
                    new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterItemName, analyticsWorkerKey)
                });


            var buyWorkerEvent = "Buy_Worker";

            var buyWorkerParams = new Dictionary<string, string>();
            buyWorkerParams.Add("Purchases_Total", analytics.PurchasesTotal.ToString());
            buyWorkerParams.Add("Resource", gemsPrice > 0 ? "Gems" : "Cash");
            buyWorkerParams.Add("Resource_Value", gemsPrice > 0 ? gemsPrice.ToString() : price.ToString());
            buyWorkerParams.Add("Resource_Value_Wallet", gemsPrice > 0 ? userResources[UserResourcesKey.Gems].ToString() : userResources[UserResourcesKey.Cash].ToString());
            buyWorkerParams.Add("Worker_Island", islandNumber.ToString());
            // Unlike analyticsWorkerKey, this is the count before the purchase, so the third
            // worker logs Worker_Number 2.
            buyWorkerParams.Add("Worker_Number", islandCurrentNumberOfWorkers.ToString());
            buyWorkerParams.Add("Worker_Total", TotalWorkersBought().ToString());

            AnalyticsPlugin.LogEvent(buyWorkerEvent, buyWorkerParams);

            if (gemsPrice > 0)
            {
                string spendEvent = "Resource_Spend";
                var spendParams = new Dictionary<string, string>();
                spendParams.Add("Purchases_Total", app.model.UserModel.Analytics.PurchasesTotal.ToString());
                spendParams.Add("Wallet_Shields", userResources[UserResourcesKey.Shields].ToString());
                spendParams.Add("Island_Progression", (100f * IslandUtils.PlayerIslandCompletedPercentage()).ToString());
                spendParams.Add("Resource", UserResourcesKey.Gems.ToString());
                spendParams.Add("Resource_Value", gemsPrice.ToString());
                spendParams.Add("Item", analyticsWorkerKey);
                spendParams.Add("Resource_Purchased", UserResourcesKey.Cash.ToString());
                // The cash bought with gems is the gap between full and paid price, 180 in the
                // 500/320 example.
                spendParams.Add("Resource_Purchased_Value", (fullPrice - price).ToString());

                AnalyticsPlugin.LogEvent(spendEvent, spendParams);
            }
            else if (price > 0)
            {
                string spendEvent = "Resource_Spend";
                var spendParams = new Dictionary<string, string>();
                spendParams.Add("Purchases_Total", app.model.UserModel.Analytics.PurchasesTotal.ToString());
                spendParams.Add("Wallet_Shields", userResources[UserResourcesKey.Shields].ToString());
                spendParams.Add("Island_Progression", (100f * IslandUtils.PlayerIslandCompletedPercentage()).ToString());
                spendParams.Add("Resource", UserResourcesKey.Cash.ToString());
                spendParams.Add("Resource_Value", price.ToString());
                // In a cash-only purchase the worker key goes under Resource_Purchased and Item is
                // the literal text "null".
                spendParams.Add("Item", "null");
                spendParams.Add("Resource_Purchased", analyticsWorkerKey);
                spendParams.Add("Resource_Purchased_Value", price.ToString());

                AnalyticsPlugin.LogEvent(spendEvent, spendParams);
            }
        });
    }

    /// <summary>
    /// Truncates the bank to a whole amount, credits it as cash, records quest progress and
    /// analytics, then sets the server bank to 0; the local reset happens in
    /// UpdateValueFromServerIsReady.
    /// </summary>
    void SetValueServer()
    {
        long value = (long)app.model.IslandsIdleModel.PiggyBankAmount;
        app.controller.questController.EventProgress(QuestType.EarnResource, QuestSources.Idle, UserResourcesKey.Cash.ToString(), (int)value);

        InventoryManager.instance.AddResource(UserResourcesKey.Cash, value, DActionExtension.addAction(this, () =>
        {
            // The main HUD texts are refreshed one second after the credit completes.
            this.ExecuteDelayed(() =>
            {
                app.hudManager.upperHUDHandler.UpdateMainTexts();
            }, 1f);
        }), false);

        // Nothing goes into this dictionary; the analytics update only carries the increment in
        // analyticsPlus.
        Dictionary<string, double> analyticsX = new Dictionary<string, double>();

        Dictionary<string, double> analyticsPlus = new Dictionary<string, double>();

        analyticsPlus.Add("EarnedCoinsOnIslandFromBank", value);

        UserDB.SetAnalytics(analyticsX, analyticsPlus, (analytics) =>
        {
            app.model.UserModel.Analytics = analytics;
        });




        Firebase.Analytics.FirebaseAnalytics.LogEvent(Firebase.Analytics.FirebaseAnalytics.EventEarnVirtualCurrency, new Firebase.Analytics.Parameter[]
        {
            new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterVirtualCurrencyName, "Coins"),
            new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterValue, value),
            new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterItemName, string.Format("Bank"))
        });
        AnalyticsPlugin.LogEvent("Resource_Earn", new Dictionary<string, string>() { { "Resource", UserResourcesKey.Cash.ToString() }, { "Resource_Value", value.ToString() }, { "Source", "Idle" } });

        UserDB.UpdateWorkersBank(0);

    }

    void SetWorkersServer()
    {
        UserDB.UpdateWorkersBank(0);
    }

    void UpdateCompletedIslandsWorkers()
    {
        app.model.IslandsIdleModel.UpdatedIsland = -1;
    }

    /// <summary>
    /// Runs after GetValueServer has loaded the server amount and last-interaction time; the
    /// offline gold computed from that time is added on top of the stored amount.
    /// </summary>
    void UpdateValueFromServer(params object[] data)
    {
        // Calculo de monedas que se acumularon en el tiempo que no jugó
        app.model.IslandsIdleModel.PiggyBankAmount += IslandsIdleUtils.TotalGoldGeneratedSinceLastInteraction(app.model.IslandsIdleModel.LastInteraction);

        if (app.hudManager.screenNavigationHandler.workersHUDHandler.isRescuing)
            app.hudManager.screenNavigationHandler.workersHUDHandler.ResetAfterRescue();

        // Chequeo de si sobrepasa la capacidad de la bolsa del isla
        var walletCapacity = app.model.IslandsIdleModel.WalletSizes[app.model.IslandsModel.PlayerIsland.IslandNumber];
        // Capacity comes from the wallet size of the player's current island: with a capacity of
        // 1000, a bank of 1000 plus 400 offline gold is cut back to 1000.
        if (app.model.IslandsIdleModel.PiggyBankAmount > walletCapacity)
        {
            app.model.IslandsIdleModel.PiggyBankAmount = walletCapacity;
        }


        // Passes the tag on only when one was given, so UpdateValueFromServerIsReady can tell a
        // collect from a plain refresh.
        if (data.Length > 0)
        {
            app.InGamePlayNotify("update.value.from.server.island.idle.is.ready", null, (string)data[0]);
        }
        else if (data.Length == 0)
        {
            app.InGamePlayNotify("update.value.from.server.island.idle.is.ready");
        }
        // The timer starts from the capped amount with the current rate of gold per second.
        SetupBankTimer();
    }

    void GetValueServer(params object[] data)
    {
        if (data.Length > 0)
        {
            // When a tag is present the HUD piggy value is shown as 0 right away, before the
            // server reply arrives.
            app.hudManager.screenNavigationHandler.workersHUDHandler.UpdateIdlePiggyValue(0);
        }

        UserDB.GetWorkersBank((bank, completedIslands, serverTime) =>
        {
            app.model.IslandsIdleModel.PiggyBankAmount = bank.Amount;
            app.model.IslandsIdleModel.LastInteraction = bank.LastInteraction.DateTimeFromMilliseconds();
            // Also updates the app's server time from the same reply.
            app.serverTime = serverTime.DateTimeFromMilliseconds();

            foreach (CompletedIsland completedIsland in completedIslands)
            {
                // Worker counts of completed islands come from the server and replace the local
                // values, indexed by island id.
                app.model.IslandsIdleModel.WorkersPerIslands[completedIsland.Id] = completedIsland.Workers;
            }

            // Hands the same data on, so the tag follows the chain to
            // UpdateValueFromServerIsReady.
            app.InGamePlayNotify("update.value.from.server.island.idle", null, data);
        });
    }


    void JSONDataReadyFillModel()
    {
        app.model.IslandsIdleModel.PiggyBankAmount = 0;
        app.model.IslandsIdleModel.InitialWorkerRates = app.serverJsonManager.GetIntList("Idle_InitialWorkerRate");
        app.model.IslandsIdleModel.IncreaseWorkerRates = app.serverJsonManager.GetIntList("Idle_IncreaseWorkerRate");
        app.model.IslandsIdleModel.RateToCostMultipliers = app.serverJsonManager.GetFloatList("Idle_RateToCostMultiplier");
        app.model.IslandsIdleModel.WalletSizes = app.serverJsonManager.GetIntList("Idle_WalletSize");
    }
    #endregion
    #region Bank Timer

    /// <summary>
    /// Restarts the client-side bank fill; it also clears the idle notification slot and icon,
    /// because the bank has room again after a collect or a hire.
    /// </summary>
    void SetupBankTimer()
    {

        float _ratePerSecond = System.Convert.ToSingle(IslandsIdleUtils.GetTotalGoldGeneratedPerSecond());
        float _intCoin = 0;
        app.model.InGameplayModel.canNotify[0] = false;

        app.hudManager.screenNavigationHandler.mainOptionsHUDHandler.m_idleNotificationIcon.Deactivate();

        // The tick interval is the time one coin takes: at 2.5 gold per second each tick is 0.4
        // seconds.
        AddCoinToPiggyBankVar.StartTimer(1 / _ratePerSecond, (elapsedTime) =>
        {
            if (app.model.IslandsIdleModel.PiggyBankAmount < app.model.IslandsIdleModel.WalletSizes[app.model.IslandsModel.PlayerIsland.IslandNumber])
            {
                // Coins for the elapsed time are rounded down before being added: 2.5 per second
                // over 1.0 second adds 2.
                _intCoin = _ratePerSecond * elapsedTime;
                app.model.IslandsIdleModel.PiggyBankAmountUpdateHUD += Mathf.FloorToInt(_intCoin);

                // Keeps the bank from going over the island's wallet size after the addition.
                if (app.model.IslandsIdleModel.PiggyBankAmount > app.model.IslandsIdleModel.WalletSizes[app.model.IslandsModel.PlayerIsland.IslandNumber])
                {
                    app.model.IslandsIdleModel.PiggyBankAmountUpdateHUD = app.model.IslandsIdleModel.WalletSizes[app.model.IslandsModel.PlayerIsland.IslandNumber];
                }
            }
            else
            {
                // A full wallet stops the timer, and the notification is raised only if the bank
                // holds anything.
                if (app.model.IslandsIdleModel.PiggyBankAmount > 0)
                {
                    app.InGamePlayNotify("create.idle.notification");
                }
                AddCoinToPiggyBankVar.StopTimer();
            }
        });
    }

    /// <summary>
    /// Sum of workers on all islands, sent as Worker_Total in the Buy_Worker event.
    /// </summary>
    int TotalWorkersBought()
    {
        int total = 0;
        for (int i = 0; i < app.model.IslandsIdleModel.WorkersPerIslands.Count; i++)
        {
            total += app.model.IslandsIdleModel.WorkersPerIslands[i];
        }
        return total;
    }
    #endregion



}
