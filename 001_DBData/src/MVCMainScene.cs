/*
 * Loads the player's data after login and brings up the main scene. StartScene updates the user on
 * the server and copies the returned DBData.User into the application models. It then walks a
 * chain of callbacks (news, pets, promotions, Facebook login, requests and friends) while raising
 * the loading percentage, and every branch of the Facebook part ends in DataLoaded. DataLoaded
 * fills application.startupQueue with steps such as CheckNews, CheckChests and CheckPets, each of
 * which calls application.NextStartupStep when it is done. RemoveLoading then either loads the
 * intro scene for players before the tutorial or plays idle music and drops the loading overlay.
 */
using System.Collections.Generic;
using System.Collections;
using Firebase.Analytics;
using DBData;
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class MVCMainScene : MVCScene
{
    /// <summary>
    /// GameObject carrying the TutorialManager component; CheckAndActivateTutorial either activates
    /// it or destroys it.
    /// </summary>
    public GameObject tutorialManager;

    public override void StartScene()
    {
        SocialManager.instance.GetUserSocialInfo(socialInfo =>
        {
            // The scene only starts inside the success callback, so nothing below runs until
            // UpdateUser answers; the failure callback is null.
            UserDB.UpdateUser(socialInfo, VersionManager.CurrentVersion, Localization.Instance.GetCurrentLanguage._id, (user, serverTime) =>
            {
                // base.StartScene activates the scene, makes it current and finds hudManager,
                // which CheckAndActivateTutorial relies on later.
                base.StartScene();

                application.hudManager.interactionManager.DisableAllTouches();
                // The server time stored here drives later checks, such as the day passed to
                // AdsUtils and the leaderboard season ends in DataLoaded.
                application.serverTime = DBUtils.DateTimeFromMilliseconds(serverTime);

                // Only asks for the product list; the result is ignored.
                InAppPlugin.Instance.GetProducts((Product[] products) => { });

                FirebaseAnalytics.SetUserProperty("BuildVersion", Application.version);
                FirebaseAnalytics.SetUserProperty("SessionNumber", user.Analytics.Session.ToString());
                FirebaseAnalytics.SetUserProperty("TotalWheelUpgrades", user.RouletteInfo.RouletteUpgradeNumber.ToString());
                FirebaseAnalytics.SetUserProperty("FriendsMoneySpent", user.FriendsMoneySpent.ToString());

                // The social login event is sent when either a Facebook or a Google id is present.
                if (!string.IsNullOrEmpty(user.SocialInfo.FacebookId) || !string.IsNullOrEmpty(user.SocialInfo.GoogleId))
                    AppsFlyer.trackRichEvent("SocialLogin", new Dictionary<string, string>());

                application.AfterLogin();
                InventoryManager.instance.PreloadInventory(user.UserResources);

                // The rest of setup waits for CopyIsland to call back; the shield count from user
                // resources is cast to int.
                IslandUtils.CopyIsland(application.model.IslandsModel.PlayerIsland, GamesparksPlugin.Instance.UserID, (int)user.UserResources[UserResourcesKey.Shields], user.ActiveIsland, () =>
                {
                    MVCApplication.instance.scenesManager.loadingOverlay.SetLoadingPercentage(90);

                    application.model.IslandsModel.Secret = user.ActiveIsland.Secret;
                    FirebaseAnalytics.SetUserProperty("Island", user.ActiveIsland.Id.ToString());

                    application.model.TreasuresModel.LoadModel(user.Treasures);

                    application.model.IslandsIdleModel.PiggyBankAmount = user.WorkersBank.Amount;
                    application.model.IslandsIdleModel.LastInteraction = DBUtils.DateTimeFromMilliseconds(user.WorkersBank.LastInteraction);

                    // Builds one worker count for each island below the active one. For example,
                    // ActiveIsland.Id 3 with only island 1 completed (5 workers) inserts 0, 5, 0
                    // at indices 0, 1, 2. Insert at index i needs at least i existing entries, so
                    // the list is expected to start empty.
                    for (int i = 0; i < user.ActiveIsland.Id; i++)
                    {
                        if (user.CompletedIsland.Exists(ci => ci.Id.Equals(i)))
                            application.model.IslandsIdleModel.WorkersPerIslands.Insert(i, user.CompletedIsland.Find(ci => ci.Id.Equals(i)).Workers);
                        else
                            application.model.IslandsIdleModel.WorkersPerIslands.Insert(i, 0);
                    }

                    SocialManager.instance.PreloadCashKing(user.CashKing);

                    int currentDay = application.serverTime.Day;
                    // Cached ads info is tied to the server's day of the month.
                    AdsUtils.PopulateCachedAdsInfo(user.AdsInfo, currentDay);

                    application.model.UserModel.PlayerStatus = user.PlayerStatus;
                    MVCApplication.instance.gameStatus = user.PlayerStatus.GameStatus;

                    // Clamps the stored upgrade count to the last index of wheelUpgradeOrder: 7
                    // upgrades with 5 entries gives level 4.
                    application.model.RouletteModel.rouletteUpgradeLevel = Mathf.Min(user.RouletteInfo.RouletteUpgradeNumber, application.model.RouletteModel.wheelUpgradeOrder.Count - 1);

                    // Sets the first-time flags on HUD handlers from the tutorials this player has
                    // already seen.
                    CheckTutorialStatus(user);

                    // Spins used is total spins minus spins still held; 120 total with 20 left
                    // gives 100.
                    InventoryManager.instance.spinsUsed = user.Stats[DBData.Stats.TotalSpins] - user.UserResources[UserResourcesKey.Spins];

                    SocialManager.UpdateFriends(user.Friends);

                    application.model.UserModel.activePet = user.PlayerStatus.ActivePet;
                    application.model.UserModel.pets = user.Pets;
                    application.model.UserModel.RouletteType = user.RouletteInfo.RouletteType;
                    application.model.UserModel.SingleTimeChests = user.PlayerStatus.SingleTimeChests;
                    application.model.UserModel.UserQuests = user.UserQuests;
                    application.model.UserModel.Rewards = user.Rewards;
                    application.model.UserModel.Analytics = user.Analytics;
                    application.model.UserModel.InviteInfo = user.InviteInfo;
                    application.model.UserModel.PurchasesInfo = user.PurchasesInfo;
                    application.model.UserModel.SocialInfo = user.SocialInfo;
                    application.model.UserModel.Leaderboards = user.Leaderboards;

                    // Quests are loaded from the user data before the checks and timers run on
                    // them.
                    application.controller.questController.PreloadQuests(user.UserQuests);
                    application.controller.questController.CheckAllQuests();
                    application.controller.questController.CheckQuestsTimers();

                    application.hudManager.popUpsHandler.storePopup.CheckForNotification();
                    application.controller.dailyController.CheckIfCanShowNotification();
                    application.controller.subscriptionController.CheckSubscriptionStatus();

                    SocialManager.instance.CheckNotification(user.Friends);

                    // Relies on gameStatus having been set from the player status above.
                    CheckAndActivateTutorial();

                    GamesparksPlugin.Instance.SetMsgListener();

                    // Pending invite rewards are claimed on the server. The returned resources are
                    // applied locally, and the ids of friends who accepted are matched to Facebook
                    // friends for the newsfeed.
                    if (user.InviteInfo.PendingRewards > 0)
                    {
                        UserDB.ReceivedInviteReward(user.InviteInfo.PendingRewards, this.addAction<UserResources, InviteInfo>((resources, inviteInfo) =>
                        {
                            if (inviteInfo.FriendsAccepted.Count > 0)
                            {
                                FacebookPlugin.Instance.GetFriends((IList<FacebookPlugin.UserInfo> friends) =>
                                {
                                    List<SocialInfo> acceptedFriends = new List<SocialInfo>();

                                    for (int i = 0; i < inviteInfo.FriendsAccepted.Count; i++)
                                    {
                                        // The inner break stops at the first friend with the
                                        // accepted id, so each id adds at most one entry; ids with
                                        // no matching Facebook friend are dropped.
                                        for (int j = 0; j < friends.Count; j++)
                                        {
                                            if (inviteInfo.FriendsAccepted[i].Equals(friends[j].facebookId))
                                            {
                                                acceptedFriends.Add(new SocialInfo(friends[j].facebookId, friends[j].displayName, string.Empty, string.Empty));
                                                break;
                                            }
                                        }
                                    }

                                    application.hudManager.popUpsHandler.newsfeedPopup.SetupInvites(acceptedFriends);
                                }, null);
                            }

                            InventoryManager.instance.UpdateAllLocalResources(resources, true);
                        }));
                    }

                    // Invites already stored in the model also go to the newsfeed; only the
                    // SocialInfo of each dictionary value is used.
                    if (application.model.UserModel.InviteInfo.FriendInvites.Count > 0)
                    {
                        List<SocialInfo> friendInvites = new List<SocialInfo>();
                        foreach (string key in application.model.UserModel.InviteInfo.FriendInvites.Keys)
                            friendInvites.Add(application.model.UserModel.InviteInfo.FriendInvites[key].SocialInfo);

                        application.hudManager.popUpsHandler.newsfeedPopup.SetupInvites(friendInvites);
                    }

                    application.scenesManager.loadingOverlay.SetLoadingPercentage(94);

                    // Sequential loading chain: each step starts in the previous step's callback
                    // and raises the loading percentage from 94 to 96 to 98.
                    application.hudManager.popUpsHandler.newsfeedPopup.NewsPreload(() =>
                    {
                        application.scenesManager.loadingOverlay.SetLoadingPercentage(96);

                        application.controller.petController.CheckUpgradablePets(true, () =>
                        {
                            application.scenesManager.loadingOverlay.SetLoadingPercentage(98);

                            application.controller.contextualPopupController.PreloadPromotions(() =>
                            {
                                // Each Facebook step has an error callback that calls DataLoaded,
                                // so a failed login or request still finishes loading; only the
                                // full success path accepts invites first.
                                FacebookPlugin.Instance.CheckLogin(() =>
                                {
                                    FacebookPlugin.Instance.GetUserInfo((FacebookPlugin.UserInfo userInfo) =>
                                    {
                                        FacebookPlugin.Instance.GetAppRequests((List<FacebookPlugin.Request> requests) =>
                                        {
                                            SocialManager.instance.GetFriends((List<Friend> friends) =>
                                            {
                                                List<SocialInfo> inviters = new List<SocialInfo>();

                                                foreach (FacebookPlugin.Request request in requests)
                                                {
                                                    // Only requests whose data contains "invitation"
                                                    // count, and each sender is added once even if they
                                                    // sent several requests.
                                                    if (request.data.Contains("invitation") && !inviters.Exists(r => r.FacebookId.Equals(request.from.facebookId)))
                                                        inviters.Add(new SocialInfo(request.from.facebookId, request.from.displayName, string.Empty, string.Empty));

                                                    // Every request is deleted, whether or not it was an
                                                    // invitation.
                                                    FacebookPlugin.Instance.DeleteRequests(request.id, null);
                                                }

                                                // AcceptInvites is called even when inviters is
                                                // empty.
                                                UserSocial.AcceptInvites(userInfo.facebookId, inviters);
                                                DataLoaded();
                                            }, (int code) => { DataLoaded(); }, true);
                                        }, (int code) => { DataLoaded(); });
                                    }, (int code) => { DataLoaded(); });
                                }, (int code) => { DataLoaded(); });
                            });
                        });
                    });
                });
            }, null);
        });
    }

    /// <summary>
    /// Resets the startup queue and runs the second start phase. Once the roulette sprites are set,
    /// it fills the loading bar to 100 and queues startup steps. Steps are queued only for players
    /// whose gameStatus is at or above Constants.GameStatusMinValueToGoThruStartQueue and whose
    /// island is not complete; any other player goes straight to RemoveLoading.
    /// </summary>
    void DataLoaded()
    {
        // Clears earlier steps before new ones are added below.
        application.ClearStartupQueue();
        application.CallStart2();

        LoadRouletteSlices(() => { application.scenesManager.loadingOverlay.SetLoadingPercentage(100);

            // Roulette data is filled only when the roulette object is active in the hierarchy.
            if (application.model.RouletteModel.rouletteReference.gameObject.activeInHierarchy)
                application.model.RouletteModel.FillRouletteData(application.model.UserModel.RouletteType);

            application.view.deckView.ToggleHoldText(true);

            if (application.gameStatus >= Constants.GameStatusMinValueToGoThruStartQueue && !application.controller.IslandController.IsIslandComplete(application.model.IslandsModel.PlayerIsland))
            {
                if (application.hudManager.popUpsHandler.newsfeedPopup.CanOpen() )
                    application.startupQueue.Add(CheckNews);
                if (NeedsToCheckChests())
                    application.startupQueue.Add(CheckChests);
                if (NeedsToCheckPets())
                    application.startupQueue.Add(CheckPets);

                // The coin-buff flag from the pet level-up check and the missions tutorial check
                // decide whether a step that runs the startup tutorials is queued.
                application.hudManager.popUpsHandler.petPopup.StartupCheckLevelUpTutorial((needsCheckCoinBuff) => 
                {
                    if (application.hudManager.popUpsHandler.petQuestsPopup.StartupCheckMissionsTutorial() || needsCheckCoinBuff)
                        application.startupQueue.Add(() => { application.hudManager.CheckStartupTutorials(true, null); });

                    application.controller.contextualPopupController.CanShowPopups(PopupTypes.Bundle, (canShow) => {
                        // The bundle popup is queued when a bundle can show, unless the missions
                        // tutorial and the coin buff are both pending. The queue advances when the
                        // popup closes.
                        if (canShow && (!application.hudManager.popUpsHandler.petQuestsPopup.StartupCheckMissionsTutorial() || !needsCheckCoinBuff))
                        {
                            application.startupQueue.Add(() => { application.controller.contextualPopupController.ShowPopup(PopupTypes.Bundle, () => { application.NextStartupStep(); }); });
                        }

                        // Queues one step for each active room that has an id, whose season end is
                        // before the server time and whose end reward has not been received.
                        for (int i = 0; i < application.model.UserModel.Leaderboards.ActiveRooms.Count; i++)
                        {
                            DBData.Leaderboards.ActiveRoom activeRooms = application.model.UserModel.Leaderboards.ActiveRooms[i];

                            if (!string.IsNullOrEmpty(activeRooms.Id) && application.serverTime.MilisecondsFrom1970() > activeRooms.EndSeasonDate && !activeRooms.EndRewardReceived)
                            {
                                application.startupQueue.Add(() => {
                                    // The room is fetched when the step runs. The results popup
                                    // shows only if the room comes back with an id, and the queue
                                    // advances in either case.
                                    LeaderboardManager.GetLeaderboardRoom(activeRooms.Id,(room) => {
                                        if (!string.IsNullOrEmpty(room.Id))
                                        {
                                            LeaderboardResultsHUDHandler leaderboardResultHUD = Instantiate(application.hudManager.popUpsHandler.leaderboardResultPopupPrefab, application.hudManager.popUpsHandler.transform, false);
                                            leaderboardResultHUD.Setup(room, () => {
                                                application.NextStartupStep();
                                            });
                                        } else
                                            application.NextStartupStep();
                                        
                                    });
                                });
                            }

                               
                        }


                        // For a promoted player the queue starts only after the Global leaderboard
                        // update returns, so the promotion step is queued and the model holds the
                        // new leaderboards first. Default gameplay starts the queue directly, and
                        // other statuses do not start it here.
                        if (application.gameStatus == GameStatus.LEADERBOARD_PROMOTED)
                        {
                            InventoryManager.instance.GetResource(UserResourcesKey.Exp, (amount) => {
                                LeaderboardManager.UpdateLeaderboard("Global", amount, true, (room, config, leaderboards, divisionPromoted) => {
                                    application.startupQueue.Add(() => {
                                        LeaderboardPromotionHUDHandler.Setup(divisionPromoted, () => { application.NextStartupStep(); });
                                    });
                                    application.model.UserModel.Leaderboards = leaderboards;

                                    application.StartStartupQueue();
                                }, true);
                            }, true);
                        } else if (application.gameStatus == GameStatus.GAMEPLAY_DEFAULT)
                            application.StartStartupQueue();

                        // Runs right after the requests above are issued, without waiting for the
                        // leaderboard update or for the queue.
                        RemoveLoading();
                    });
                });
                
            } else
            {
                RemoveLoading();
            }

        });
    } 

    /// <summary>
    /// Ends startup. It runs the MVC start, quest status check and idle value notification, then
    /// chooses between the intro and the idle screen.
    /// </summary>
    void RemoveLoading() {
        application.CallMVCStart();

        application.controller.questController.CheckQuestStatus(false);

        application.hudManager.multipleActionsIndicator.HideIcon();
        application.InGamePlayNotify("update.value.from.server.island.idle");

        // Players below TUTORIAL_START get the intro. It is loaded, this scene is hidden, the
        // intro is started and the overlay is removed, all inside the load callback.
        if (application.gameStatus < GameStatus.TUTORIAL_START)
        {
            application.scenesManager.LoadScene(Scenes.IntroScene, false, () => {
                gameObject.Deactivate();
                application.loadedScenes[Scenes.IntroScene].StartScene();
                SoundManager.instance.CrossFadeMusics("Music_Intro", false);
                application.scenesManager.RemoveLoading();
            }, null);
        }
        else
        {
            SoundManager.instance.CrossFadeMusics("Music_Idle", true);
            application.scenesManager.RemoveLoading();
        }
    }

    void LoadRouletteSlices(Action callback)
    {
        // The callback runs only after the view has set the roulette sprites for the world.
        application.view.rouletteView.SetRouletteSpritePerWorld(() => callback());
    }

    /// <summary>
    /// Startup step: levels up each unlockable pet without waiting for any result, then advances
    /// the queue at once.
    /// </summary>
    private void CheckPets()
    {
        List<PetType> unlockablePets = application.controller.petController.GetUnlockablesPets();

        foreach (PetType pet in unlockablePets)
            application.controller.petController.LevelUpPet(pet, null);

        application.NextStartupStep();
    }

    /// <summary>
    /// True when any pet can be unlocked, which is when CheckPets has work to do.
    /// </summary>
    private bool NeedsToCheckPets()
    {
        List<PetType> unlockablePets = application.controller.petController.GetUnlockablesPets();

        if (unlockablePets.Count > 0)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Startup step with two cases. When the slots hold more chests than the maximum, the chests
    /// from index max onward go to the chest popup. Otherwise old chests from ChestsWallet are
    /// moved into free slots.
    /// </summary>
    private void CheckChests()
    {
        if (application.model.TreasuresModel.ChestSlots.Count > GetChestUtils.GetMaxAmountChest())
        {
            List<IChest> regularChestsTemp = new List<IChest>();
            for (int i = GetChestUtils.GetMaxAmountChest(); i < application.model.TreasuresModel.ChestSlots.Count; i++)
            {
                regularChestsTemp.Add(new RegularChest(application.model.TreasuresModel.ChestSlots[i]));
            }

            application.hudManager.popUpsHandler.chestPopUp.ActivatePopUp(regularChestsTemp, () =>
            {
                application.NextStartupStep();
            });
        }
        else
        {
            List<IChest> oldChests = new List<IChest>();

            // ChestsWallet[i] is a count of old chests of type i; [0, 2, 1] yields two chests of
            // type 1 and one of type 2.
            for (int i = 0; i < application.model.TreasuresModel.ChestsWallet.Count; i++)
            {
                for (int j = 0; j < application.model.TreasuresModel.ChestsWallet[i]; j++)
                    oldChests.Add(new OldChest((Chest)i));
            }

            if (oldChests.Count > 0)
            {
                // This branch is reached only when slots are at most the maximum, so the value is
                // zero or more; max 4 with 1 filled gives 3.
                int chestSlotsToFill = GetChestUtils.GetMaxAmountChest() - application.model.TreasuresModel.ChestSlots.Count;

                // When there are more old chests than free slots, immunity of type
                // StealImmunityOnOpenOldChest is requested and the returned status is stored. The
                // last chestSlotsToFill chests move to slots and the rest are shown; 5 old chests
                // with 3 free slots move indices 2 to 4 and show 0 and 1.
                if (oldChests.Count > chestSlotsToFill)
                {
                    UserDB.SetImmunity(InGamePlayDBNotifType.StealImmunityOnOpenOldChest.ToString(), (playerStatus) =>
                    {
                        application.model.UserModel.PlayerStatus = playerStatus;
                    }, null);

                    // TreasuresModel.LoadModel is the success callback, so the server's treasures
                    // replace the model when the move completes, and MoneySpentCache is refreshed
                    // as well.
                    UserDB.MoveOldChestsToRegularChest(oldChests.GetRange(oldChests.Count - chestSlotsToFill, chestSlotsToFill), application.model.TreasuresModel.LoadModel, null);

                    oldChests.RemoveRange(oldChests.Count - chestSlotsToFill, chestSlotsToFill);

                    application.hudManager.popUpsHandler.chestPopUp.ActivatePopupFromPreviousInventory(oldChests, () =>
                    {
                        application.NextStartupStep();
                    });
                }
                else
                {
                    // All old chests fit, so all of them are moved and the queue advances without
                    // waiting for the server.
                    UserDB.MoveOldChestsToRegularChest(oldChests, application.model.TreasuresModel.LoadModel, null);

                    application.NextStartupStep();
                }
            }
            else
                application.NextStartupStep();
        }
    }

    /// <summary>
    /// Advances the queue when the newsfeed attempt calls back.
    /// </summary>
    void CheckNews()
    {
        application.hudManager.popUpsHandler.newsfeedPopup.TrytoGetNews(() => application.NextStartupStep());
    }

    /// <summary>
    /// Must match the branches of CheckChests: overflowing slots or any old chest queue the step.
    /// </summary>
    private bool NeedsToCheckChests()
    {
        if (application.model.TreasuresModel.ChestSlots.Count > GetChestUtils.GetMaxAmountChest())
            return true;

        List<IChest> oldChests = new List<IChest>();

        for (int i = 0; i < application.model.TreasuresModel.ChestsWallet.Count; i++)
        {
            for (int j = 0; j < application.model.TreasuresModel.ChestsWallet[i]; j++)
                oldChests.Add(new OldChest((Chest)i));
        }

        if (oldChests.Count > 0)
        {
            // CheckChests moves the old chests that fit into the free slots and shows the rest.
            return true;
        }
        else
            return false;
    }

    /// <summary>
    /// Each isFirstTime flag is true when its tutorial is missing from the seen list, while
    /// watchedTutorial is true when IdleScreen is present.
    /// </summary>
    private void CheckTutorialStatus(DBData.User user)
    {

        if (user.PlayerStatus.InGamePlayTutorials.Contains(InGamePlayTutorial.IdleScreen))
            application.hudManager.screenNavigationHandler.workersHUDHandler.watchedTutorial = true;
        else
            application.hudManager.screenNavigationHandler.workersHUDHandler.watchedTutorial = false;

        if (user.PlayerStatus.InGamePlayTutorials.Contains(InGamePlayTutorial.TreasureScreen))
            application.hudManager.treasureHUDHandler.isFirstTime = false;
        else
            application.hudManager.treasureHUDHandler.isFirstTime = true;

        if (user.PlayerStatus.InGamePlayTutorials.Contains(InGamePlayTutorial.Missions))
            application.hudManager.popUpsHandler.petQuestsPopup.isFirstTime = false;
        else
            application.hudManager.popUpsHandler.petQuestsPopup.isFirstTime = true;

        if (user.PlayerStatus.InGamePlayTutorials.Contains(InGamePlayTutorial.PetRoom))
            application.hudManager.popUpsHandler.petPopup.isFirstTime = false;
        else
            application.hudManager.popUpsHandler.petPopup.isFirstTime = true;
    }

    public void CheckAndActivateTutorial()
    {
        // Below GAMEPLAY_DEFAULT the shop buttons, island button and touches are locked and the
        // tutorial starts; otherwise the tutorial object is destroyed.
        if (application.gameStatus < GameStatus.GAMEPLAY_DEFAULT)
        {
            hudManager.upperHUDHandler.SetShopButtonsActive(false);
            hudManager.screenNavigationHandler.rouletteHUDHandler.islandTouchButton.interactable = false;
            hudManager.interactionManager.DisableAllTouches();

            tutorialManager.Activate();
            tutorialManager.GetComponent<TutorialManager>().StartTutorial();
        }
        else
        {
            Destroy(tutorialManager.gameObject);
        }
    }

    /// <summary>
    /// Prepares the HUD for a new player coming from the intro. It shows coins and gems from the
    /// server's NewUserValues, and the dictionary indexer throws if either key is missing.
    /// </summary>
    public void SetupAfterIntro()
    {
        Dictionary<string, int> newuser = application.serverJsonManager.GetDictionaryOfInt("NewUserValues");

        hudManager.DeactivateMainHUDElements();
        hudManager.bgOverlayGameplay.Activate();
        hudManager.upperHUDHandler.SetupFakeValues(newuser["coins"], newuser["Gems"], 0);
        hudManager.upperHUDHandler.SetShopButtonsActive(false);
    }

    /// <summary>
    /// After startup, regaining focus refreshes the last login on the server when the stored last
    /// login is more than 30 minutes before the cached server time. The reply replaces the player
    /// status and the server time.
    /// </summary>
    void OnApplicationFocus(bool focused)
    {
        if(focused && application.StartCompleted)
        {
            if (application.model.UserModel.PlayerStatus.LastLogin.DateTimeFromMilliseconds() + new TimeSpan(0,30,0) < application.serverTime)
            {
                UserDB.UpdateLastLogin((playerStatus, serverTime) => {
                    application.model.UserModel.PlayerStatus = playerStatus;
                    application.serverTime = serverTime.DateTimeFromMilliseconds();
                }, null);            
            }
        }
    }
}
