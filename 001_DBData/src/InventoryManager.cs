/*
 * Keeps a local cache of the player's resources and routes changes to them through UserDB. Most
 * server calls work the same way: when the reply comes back, the cache is replaced with the
 * returned resources, the immunity cash notification is rescheduled, the user and roulette models
 * and the HUD are updated as needed, and then the caller's callback runs. Overloads that take a
 * DisposableAction or an Action wrap one another so that each operation has a single
 * implementation. The cache must be filled by PreloadInventory or by a fetch before
 * UpdateSpinsLeft, UpdateLocalResource or a cached read is used. CheckSpinsEvent also counts spins
 * and sends quest and analytics events.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using DBData;
using Firebase.Analytics;

public class InventoryManager : MVCElement
{
    /// <summary>
    /// Points to the first InventoryManager that woke up; other code reaches the inventory through
    /// this field.
    /// </summary>
    public static InventoryManager instance;
    /// <summary>
    /// Counts CheckSpinsEvent calls since this object was created; the analytics tier and the
    /// Onboard events are based on it.
    /// </summary>
    public double spinsUsed = 0;

    /// <summary>
    /// Local copy of the player's resources; the read paths, the HUD refreshes and
    /// SetImmunityCashNotification all read from it.
    /// </summary>
    private DBData.UserResources m_userResources;

    void Awake()
    {
        // Only the first instance becomes the singleton and is kept across scene loads. Later
        // instances stay alive but leave the instance field unchanged.
        if (!instance)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    public void PreloadInventory(UserResources userResources)
    {
        m_userResources = userResources;
    }

    public void AddResource(UserResourcesKey resource, double amount, DisposableAction resourcesCB, bool ignoreSpinsLeft = false)
    {
        AddResource(resource, amount, () =>
        {
            resourcesCB.Run();
        }, ignoreSpinsLeft);
    }

    public void AddResource(UserResourcesKey resource, double amount, Action resourcesCB = null, bool ignoreSpinsLeft = false)
    {
        UserDB.UpdateResources(resource, amount, (UserResources resources, PlayerStatus playerStatus, RouletteInfo rouletteInfo) =>
        {
            app.model.UserModel.PlayerStatus = playerStatus;
            app.model.UserModel.RouletteType = rouletteInfo.RouletteType;

            // Callers set ignoreSpinsLeft when the spin counter shown in the roulette model must
            // not be overwritten by this update.
            if(!ignoreSpinsLeft) {
                app.model.RouletteModel.SpinsLeft = (int)resources[UserResourcesKey.Spins];
            }

            m_userResources = resources;

            SetImmunityCashNotification();

            if (resourcesCB != null)
            {
                resourcesCB();
            }
        });
    }

    public void UpdateSpinsLeft()
    {
        // Leaves SpinsLeft unchanged when the cache has no Spins entry; the cache itself must
        // already be loaded.
        if (m_userResources.ContainsKey(UserResourcesKey.Spins))
        {
            app.model.RouletteModel.SpinsLeft = (int)m_userResources[UserResourcesKey.Spins];
        }
    }

    public void SetResources(UserResources resources, bool updateUI = false)
    {
        // Updates the cache and hands the resources to UserDB without waiting for a reply, so the
        // immunity notification is not rescheduled here.
        m_userResources = resources;
        UserDB.SetResources(resources);
        if (updateUI) MVCApplication.instance.hudManager.upperHUDHandler.UpdateMainTexts();
    }

    public void SetResource(UserResourcesKey resource, double amount, DisposableAction resourcesCB = null)
    {
        UserDB.SetResource(resource, amount, (UserResources resources) =>
        {
            // Unlike AddResource, this path always copies the returned spin count into the
            // roulette model.
            app.model.RouletteModel.SpinsLeft = (int)resources[UserResourcesKey.Spins];
            m_userResources = resources;
            SetImmunityCashNotification();
            if (resourcesCB != null)
            {
                resourcesCB.Run();
            }
        });
    }

    public void RemoveResource(UserResourcesKey resource, double amount, Action<UserResources> resourcesCB = null, Action<string> errorCB = null, bool updateUI = false)
    {
        RemoveResource(resource, amount, this.addAction<UserResources>((rscs) =>
        {
            resourcesCB(rscs);
        }), errorCB, updateUI);
    }

    public void RemoveResource(UserResourcesKey resource, double amount, DisposableAction<UserResources> resourcesCB = null, Action<string> errorCB = null, bool updateUI = false)
    {
        // Removal is an update with the amount negated, so removing 30 sends -30. errorCB is
        // passed on to UserDB for failures.
        UserDB.UpdateResources(resource, -amount, (UserResources resources, PlayerStatus playerStatus, RouletteInfo rouletteInfo) =>
        {
            app.model.UserModel.PlayerStatus = playerStatus;
            app.model.UserModel.RouletteType = rouletteInfo.RouletteType;
            // Slice chances are refilled for the possibly changed roulette type only once the game
            // has reached GAMEPLAY_DEFAULT or later.
            if (app.gameStatus >= GameStatus.GAMEPLAY_DEFAULT)
            {
                app.model.RouletteModel.FillRouletteSliceChances(app.model.UserModel.RouletteType);
            }

            m_userResources = resources;

            SetImmunityCashNotification();

            if (resourcesCB != null)
            {
                resourcesCB.Run(resources);
            }
            if (updateUI) MVCApplication.instance.hudManager.upperHUDHandler.UpdateMainTexts();
            
        }, errorCB);
    }

    public void GetResources(Action<UserResources, Analytics> resourcesCB, bool cashed = false, bool updateUI = true)
    {
        UserDB.GetUserResources((userResources, analytics) =>
        {
            m_userResources = userResources;
            SetImmunityCashNotification();

            resourcesCB(m_userResources, analytics);
            if (updateUI) MVCApplication.instance.hudManager.upperHUDHandler.UpdateMainTexts();
        });
    }

    public void GetResources(Action<UserResources> resourcesCB, bool cashed = false, bool updateUI = true)
    {
        // When a cached read is requested and the cache exists, the callback runs at once with the
        // local copy. Otherwise the resources are fetched from the server, which refreshes the
        // cache.
        if (cashed && m_userResources != null)
        {
            resourcesCB(m_userResources);
        }
        else
        {
            GetResources((usrResources, analytics) =>
            {
                resourcesCB(usrResources);
            }, cashed, updateUI);
        }
    }

    public void GetResources(DisposableAction<UserResources> resourcesCB, bool cashed = false, bool updateUI = true)
    {
        GetResources((usrResources) =>
        {
            resourcesCB.Run(usrResources);
        }, cashed, updateUI);
    }

    public void GetResource(UserResourcesKey resource, Action<double> resourcesCB, bool cashed = false)
    {
        GetResource(resource, this.addAction<double>((rsr) =>
        {
            resourcesCB(rsr);
        }), cashed);
    }

    public void GetResource(UserResourcesKey resource, DisposableAction<double> resourcesCB, bool cashed = false)
    {
        // Reads one key from the cache or, if no cached read is possible, from a fresh fetch. The
        // fetch path always refreshes the HUD.
        if (cashed && m_userResources != null)
        {
            resourcesCB.Run(m_userResources[resource]);
        }
        else
        {
            UserDB.GetUserResources((userResources, analytics) =>
            {
                m_userResources = userResources;
                SetImmunityCashNotification();

                resourcesCB.Run(m_userResources[resource]);
                MVCApplication.instance.hudManager.upperHUDHandler.UpdateMainTexts();
            });
        }
    }

    public void AddSpins(int spins, DateTime nextSpinEarned, Action<int> spinsCB)
    {
        // The server adds the spins and records when the next spin is earned; the callback
        // receives the new spin total from the returned resources.
        UserDB.AddSpins(spins, nextSpinEarned, (userResources) =>
        {
            m_userResources = userResources;
            SetImmunityCashNotification();
            spinsCB((int)m_userResources[UserResourcesKey.Spins]);
        });
    }

    public void UpdateResourceWithSpins(UserResourcesKey resource, double value, int multiplier, DisposableAction<UserResources> successCB)
    {
        UserDB.UpdateResourcesWithSpins(resource, value, multiplier, (userResources, playerStatus, rouletteInfo) =>
        {
            app.model.UserModel.PlayerStatus = playerStatus;
            app.model.UserModel.RouletteType = rouletteInfo.RouletteType;
            // Slice chances are refilled for the possibly changed roulette type only once the game
            // has reached GAMEPLAY_DEFAULT or later, as in RemoveResource.
            if (app.gameStatus >= GameStatus.GAMEPLAY_DEFAULT)
            {
                app.model.RouletteModel.FillRouletteSliceChances(app.model.UserModel.RouletteType);
            }

            m_userResources = userResources;

            SetImmunityCashNotification();

            // Quest progress is reported 2.3 seconds later, after successCB has run, and the value
            // is cast to int; for example, 12.7 gold is reported as 12.
            this.ExecuteDelayed(() =>
            {
                app.controller.questController.EventProgress(QuestType.EarnResource, QuestSources.Roulette, resource.ToString(), (int)value);
            }, 2.3f);

            successCB.Run(m_userResources);
        });
    }

    public void UpdateAllLocalResources(DBData.UserResources userResrouces, bool updateUI = true)
    {
        m_userResources = userResrouces;
        SetImmunityCashNotification();
        if (updateUI) MVCApplication.instance.hudManager.upperHUDHandler.UpdateMainTexts();
    }

    public void UpdateLocalResource(DBData.UserResourcesKey resource, double amount, bool canOverride = true, bool updateUI = true)
    {
        // canOverride replaces the cached amount and otherwise adds to it. With 100 cached and an
        // amount of 50, the result is 50 or 150. Only the local copy changes; nothing is sent to
        // UserDB.
        if (canOverride)
        {
            this.m_userResources[resource] = amount;
        }
        else
        {
            this.m_userResources[resource] += amount;
        }
        SetImmunityCashNotification();
        if (updateUI)
        {
            MVCApplication.instance.hudManager.upperHUDHandler.UpdateGold();
            MVCApplication.instance.hudManager.upperHUDHandler.UpdateShield();
        }
    }

    public void CanBuy(UserResourcesKey resource, double price, DisposableAction<bool> canBuyCB)
    {
        CanBuy(resource, price, (canBuy) =>
        {
            canBuyCB.Run(canBuy);
        });
    }

    public void CanBuy(UserResourcesKey resource, double price, Action<bool> canBuyCB)
    {
        // Checks against the cached amount when the cache exists. An amount equal to the price
        // counts as affordable: with a price of 100, 100 gives true and 99 gives false.
        GetResource(resource, this.addAction<double>((amount) =>
        {
            if (amount < price)
            {
                canBuyCB(false);
            }
            else
            {
                canBuyCB(true);
            }
        }), true);
    }

    public void ConsumeResourcesSetStatus(UserResources resources, GameStatus gameStatus, Action<bool, UserResources> consumedCB)
    {
        UserDB.ConsumeResourcesSetStatus(resources, gameStatus, (success, usrResources) =>
        {
            // The cache takes the returned resources whether or not the server reports success;
            // the success flag is only passed on to the caller.
            m_userResources = usrResources;
            SetImmunityCashNotification();
            consumedCB(success, m_userResources);
        });
    }

    public void BuyDailyOffer(string offerId, UserResources boughtRsr, bool updateUI, Action userResourcesCB)
    {
        UserDB.BuyDailyOffer(offerId, boughtRsr, (usrResources, serverTime) =>
        {
            m_userResources = usrResources;
            SetImmunityCashNotification();
            if (updateUI)
            {
                MVCApplication.instance.hudManager.upperHUDHandler.UpdateGold();
                MVCApplication.instance.hudManager.upperHUDHandler.UpdateMainTexts();
            }
            // The server's reply includes its current time in milliseconds, which becomes the
            // app's server time.
            app.serverTime = DBUtils.DateTimeFromMilliseconds(serverTime);

            userResourcesCB();
        });
    }

    public void AddResources(UserResources userResrouces, bool updateUI, Action<UserResources> userResourcesCB)
    {
        UserDB.IncrementUserResources(userResrouces, (usrResources, serverTime) =>
        {
            // Same reply handling as BuyDailyOffer, with the server time set before the cache is
            // replaced.
            MVCApplication.instance.serverTime = DBUtils.DateTimeFromMilliseconds(serverTime);
            m_userResources = usrResources;
            SetImmunityCashNotification();
            if (updateUI)
            {
                MVCApplication.instance.hudManager.upperHUDHandler.UpdateGold();
                MVCApplication.instance.hudManager.upperHUDHandler.UpdateMainTexts();
            }
            userResourcesCB(usrResources);
        });
    }

    public void CheckSpinsEvent()
    {
        // Every spin adds the current multiplier to SpinAction progress. A multiplier of 2 or more
        // also counts as one x2 spin.
        app.controller.questController.EventProgress(QuestType.SpinAction, QuestSources.PetSelf, "Any", app.model.RouletteModel.currentMultiplier);
        if(app.model.RouletteModel.currentMultiplier >= 2) {
            app.controller.questController.EventProgress(QuestType.SpinAction, QuestSources.x2, "Any", 1);
        }

        spinsUsed = spinsUsed + 1;
        if (spinsUsed > 0)
        {
            // Logs the SpinsUsed tier at 20, 35 and 50 spins and at every multiple of 100.
            if (spinsUsed == 20 || spinsUsed == 35 || spinsUsed == 50 || spinsUsed % 100 == 0)
            {
                FirebaseAnalytics.LogEvent("SpinsUsed", new Parameter("Tier", spinsUsed));
            }
        }

        // Every tenth spin sends an Onboard event. A Facebook or Google login first fetches the
        // friends list so that its size can be included; without either login, the event leaves
        // out Friends_Total.
        if (spinsUsed % 10 == 0)
        {
            SocialManager.instance.CheckSocialConnections((fbLogin, gpLogin) =>
            {
                if (fbLogin || gpLogin)
                {
                    SocialManager.instance.GetFriends(this.addAction<List<DBData.Friend>>((friendsList) =>
                    {
                        AnalyticsPlugin.LogEvent("Onboard", new Dictionary<string, string>() {
                            { "Island_Progression", (IslandUtils.PlayerIslandCompletedPercentage() * 100f).ToString() },
                            { "Purchases_Total", app.model.UserModel.Analytics.PurchasesTotal.ToString() },
                            { "FacebookConnected", fbLogin.ToString() },
                            { "GoogleConnected", gpLogin.ToString() },
                            { "Friends_Total", friendsList.Count.ToString() },
                            { "GameStatus", app.gameStatus.ToString()},
                            {"SpinsMade", spinsUsed.ToString() }
                        });
                    }));
                }
                else
                {
                    AnalyticsPlugin.LogEvent("Onboard", new Dictionary<string, string>() {
                            { "Island_Progression", (IslandUtils.PlayerIslandCompletedPercentage() * 100f).ToString() },
                            { "Purchases_Total", app.model.UserModel.Analytics.PurchasesTotal.ToString() },
                            { "FacebookConnected", fbLogin.ToString() },
                            { "GoogleConnected", gpLogin.ToString() },
                            { "GameStatus", app.gameStatus.ToString()},
                            {"SpinsMade", spinsUsed.ToString() }
                        });
                }
            });
        }
    }

    /// <summary>
    /// Decides from the cached cash and the player's immunity end time whether the immunity cash
    /// notification should exist. It runs after every cache update made through the server paths,
    /// so it needs the cache and PlayerStatus to be set.
    /// </summary>
    void SetImmunityCashNotification()
    {
        string title = Localization.Instance.GetText("ImmunityCashNotificationTitle");
        string text = Localization.Instance.GetText("ImmunityCashNotificationText");
        // When cash is below the configured minimum, any pending notification is cancelled and
        // nothing is scheduled.
        if (m_userResources[UserResourcesKey.Cash] < app.serverJsonManager.GetIntField("StealImmunityNotifyMinCoins"))
        {
            LocalNotificationPlugin.CancelNotification(NotificationTypes.ImmunityCash, text);
            return;
        }

        // Schedules the notification only when immunity ends more than the configured minimum
        // number of seconds from now. For example, with immunity ending in 3600 seconds and a
        // minimum of 1800, it schedules one. Otherwise nothing is scheduled or cancelled.
        if ((DBUtils.DateTimeFromMilliseconds(app.model.UserModel.PlayerStatus.Immunity) - System.DateTime.UtcNow).TotalSeconds > app.serverJsonManager.GetIntField("StealImmunityNotifyMinTime"))
        {
            LocalNotificationPlugin.SetupNotification(NotificationTypes.ImmunityCash, app.serverJsonManager.GetIntField("StealImmunityNotifyTime"), title, text);
            return;
        }
    }
}
