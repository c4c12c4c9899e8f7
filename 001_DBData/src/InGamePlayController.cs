/*
 * Reacts to string-keyed gameplay notifications by driving the HUD, audio, island and
 * rewarded-video flows of the in-game screen. OnInGamePlayNotification is the single entry point:
 * each action string is routed to a coroutine or helper, and several of those helpers post further
 * notifications through app.InGamePlayNotify. The rewarded-video path runs as a loop.
 * Co_WaitForCachedVideos waits until an ad and the roulette screen are ready, then shows the
 * offer. WatchAd plays the video and posts 'claim.reward.video.resource', the handler arms the
 * claim button, and ClaimRewardedVideoResource records the reward. adsRoutine is the one shared
 * piece of state; it holds the running wait loop so it can be restarted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DBData;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;


public class InGamePlayController : InGamePlayNotifiable
{
	public int controllerPriorityOrder;
	/// <summary>
	/// Handle of the running Co_WaitForCachedVideos loop. Both places that start the loop stop the
	/// old one first, so only one loop runs at a time.
	/// </summary>
	Coroutine adsRoutine;

	/// <summary>
	/// Logs the start and app-open analytics events, then starts or restarts the rewarded-video
	/// wait loop.
	/// </summary>
	public override void MVCStart()
	{
		Firebase.Analytics.FirebaseAnalytics.LogEvent("starting_game", new Firebase.Analytics.Parameter("teste_login", "logged in"));
		Firebase.Analytics.FirebaseAnalytics.LogEvent(Firebase.Analytics.FirebaseAnalytics.EventAppOpen,
			new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterStartDate, DateTime.Now.ToString()));

		if (adsRoutine != null)
		{
			StopCoroutine(adsRoutine);
		}
		adsRoutine = StartCoroutine(Co_WaitForCachedVideos());
	}

	/// <summary>
	/// Dispatches on the action string; unknown actions and the empty cases do nothing. data
	/// carries per-action arguments, read from index 0: a target id string for
	/// 'change.attack.island' and a bool for 'claim.reward.video.resource'. Callers of those two
	/// actions must pass at least one element, or the read throws.
	/// </summary>
	public override void OnInGamePlayNotification(string action, UnityEngine.Object target, params object[] data)
	{
		switch (action)
		{
			case "start.one":
				break;

			case "start.two":
				SetServerJSONData();
				break;

			case "end.one":
				break;

			case "end.two":
				// Destroy(this) removes only this component, not its GameObject.
				Destroy(this);
				break;

			case "Attack.Result":

				app.hudManager.screenNavigationHandler.currentBottomGameScreen = BottomGameScreens.Attack;
				SoundManager.instance.TransitionAudioSnapshots(AudioNames.Battle.ToString(), SoundManager.instance.longSnapshotTransitionTime);
				SoundManager.instance.CrossFadeMusics(AudioNames.Music_Battle.ToString(), true);
				// The animation name is built from the current multiplier, e.g. a multiplier of 3
				// gives 'idle_x3'.
				app.view.deckView.AddMultiplierAnimation(0, "idle_x" + app.model.RouletteModel.currentMultiplier, false, 0f);
				// Posted last, after the bottom screen has been set to Attack and the audio
				// switched.
				app.InGamePlayNotify("start.attack.process");
				break;

			case "Steal.Result":
				SoundManager.instance.TransitionAudioSnapshots(AudioNames.Steal.ToString(), SoundManager.instance.longSnapshotTransitionTime);
				// The music cross-fade is deferred by 3 seconds, while the snapshot transition
				// starts at once.
				this.ExecuteDelayed(() => SoundManager.instance.CrossFadeMusics(AudioNames.Music_Steal.ToString(), true), 3f);
				app.InGamePlayNotify("start.steal.process");
				break;

			case "change.attack.island":
				// data[0] must be a string; Co_ChangeAttackIsland casts it and throws
				// InvalidCastException for any other type.
				StartCoroutine(Co_ChangeAttackIsland(data[0]));
				SoundManager.instance.PlaySoundEffect(AudioNames.Attack_IslandTransition.ToString());
				break;

			case "next.attack.process":
				StartCoroutine(Co_NextAttackIsland());
				break;

			case "next.steal.process":
				StartCoroutine(Co_NextStealIsland());
				break;

			case "back.first.attack.island":
				StartCoroutine(Co_BackToFirstIslandAttack());
				break;

			case "try.to.watch.rewarded.video":
				WatchAd();
				break;

			case "choose.target":
				app.hudManager.upperHUDHandler.MoveAttackHUD();
				break;

			case "earned.Star":
				EarnStarAction();
				break;

			case "go.to.roulette.hud":
				AssetsManager.instance.BundleUnloader();
				break;

			case "reward.video.available":
				break;

			case "claim.reward.video.resource":
				// Unboxing throws if data[0] is not a bool. A false value leaves the claim button
				// as it is.
				bool claimReward = (bool)data[0];
				if (claimReward)
				{
					app.view.rewardVideoView.btnClaim.interactable = true;
					// Listeners are cleared before adding, so repeated 'true' notifications leave
					// exactly one claim handler.
					app.view.rewardVideoView.btnClaim.onClick.RemoveAllListeners();
					app.view.rewardVideoView.btnClaim.onClick.AddListener(() =>
					{
						// The handler disables the button and drops itself before claiming, so a
						// second tap cannot claim the same reward again.
						app.view.rewardVideoView.btnClaim.interactable = false;
						app.view.rewardVideoView.btnClaim.onClick.RemoveAllListeners();
						ClaimRewardedVideoResource();
					});
				}
				break;

			case "hide.rewarded.video":
				app.view.rewardVideoView.MoveBunnyUp();
				break;

			case "video.hidden":
				// Restarts the wait loop once the offer is hidden, so the next offer gets
				// scheduled.
				if (adsRoutine != null)
				{
					StopCoroutine(adsRoutine);
				}
				adsRoutine = StartCoroutine(Co_WaitForCachedVideos());
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Takes the resource currently offered and records the watched video through
	/// UserDB.SetWatchAds, passing its type, watched count and per-video value. The callback hands
	/// the returned current values to the roulette HUD so it can display the reward.
	/// </summary>
	void ClaimRewardedVideoResource()
	{
		var _rai = AdsUtils.GetCurrentResource();

		UserDB.SetWatchAds(_rai.type, true, _rai.videosPerRefreshWatched, _rai.valuePerVideo, (_adsInfos, _currentValues) =>
			app.hudManager.screenNavigationHandler.rouletteHUDHandler.DisplayRewardedVideo(_rai.type, _rai.valuePerVideo, _currentValues));
	}

	/// <summary>
	/// Plays a rewarded video for the resource currently offered. The offer timer is stopped and
	/// all touches are disabled first. The resource's wallet value is fetched before anything is
	/// logged, so every analytics event can include it. On success or failure it posts
	/// 'claim.reward.video.resource' with true or false, which the handler above uses to arm the
	/// claim button or leave it alone.
	/// </summary>
	void WatchAd()
	{
		app.view.rewardVideoView.StopTimerCoroutine();

		app.hudManager.interactionManager.DisableAllTouches();
		ResourcesAdsInfo _rai = AdsUtils.GetCurrentResource();

		InventoryManager.instance.GetResource(_rai.type, (rscValue) => {
			Firebase.Analytics.FirebaseAnalytics.LogEvent("Ads_VideoClicked", new Firebase.Analytics.Parameter("ResourceOffered", _rai.ToString()), new Firebase.Analytics.Parameter("Placement", "RouletteBunny"), new Firebase.Analytics.Parameter("OfferedNumber", _rai.videosPerRefreshWatched.ToString()), new Firebase.Analytics.Parameter("ResourceValue_" + _rai.type, rscValue));
			InventoryManager.instance.GetResources((usrResources) =>
			{
                // Island progress is logged as a whole percent: a completion of 0.456 becomes
                // (int)45.6 = 45.
                AnalyticsPlugin.LogEvent("Ads", new Dictionary<string, string>{ { "Island_Progress", ((int) (IslandUtils.PlayerIslandCompletedPercentage()*100f)).ToString() }, { "Screen", FlowManager.CurrentScreen }, { "Wallet_Shields", usrResources[UserResourcesKey.Shields].ToString() }, { "Resource", _rai.ToString() }, { "Resource_Value", rscValue.ToString() }, { "Resource_Value_Wallet", usrResources[_rai.type].ToString() }, { "Status", "Clicked" } });
                AnalyticsPlugin.LogEvent("Clicked", new Dictionary<string, string>{ { "Island_Progress", ((int) (IslandUtils.PlayerIslandCompletedPercentage()*100f)).ToString() }, { "Screen", FlowManager.CurrentScreen }, { "Wallet_Shields", usrResources[UserResourcesKey.Shields].ToString() }, { "Resource", _rai.ToString() }, { "Resource_Value", rscValue.ToString() }, { "Resource_Value_Wallet", usrResources[_rai.type].ToString() }});
			}, cashed: false);
			AdsPlugin.Instance.VideoReward(true, () =>
			{
				Firebase.Analytics.FirebaseAnalytics.LogEvent("Ads_Watched" + _rai.type.ToString());
				app.view.rewardVideoView.popUp.SetTrigger("ShowReward");
				app.view.rewardVideoView.rewardImage.sprite = app.inGameObjectReferences.GetImageColor(_rai.type).sprite;
				app.view.rewardVideoView.rewardText.text = "x<size=60>" + _rai.valuePerVideo.ToString() + "</size>";
				Firebase.Analytics.FirebaseAnalytics.LogEvent("Ads_VideoWatched", new Firebase.Analytics.Parameter("ResourceOffered", _rai.ToString()), new Firebase.Analytics.Parameter("Placement", "RouletteBunny"), new Firebase.Analytics.Parameter("OfferedNumber", _rai.videosPerRefreshWatched.ToString()), new Firebase.Analytics.Parameter("ResourceValue_" + _rai.type, rscValue));
				InventoryManager.instance.GetResources((usrResources) =>
				{
					AnalyticsPlugin.LogEvent("Ads", new Dictionary<string, string>{ { "Island_Progress", ((int) (IslandUtils.PlayerIslandCompletedPercentage()*100f)).ToString() }, { "Screen", FlowManager.CurrentScreen }, { "Wallet_Shields", usrResources[UserResourcesKey.Shields].ToString() }, { "Resource", _rai.ToString() }, { "Resource_Value", rscValue.ToString() }, { "Resource_Value_Wallet", usrResources[_rai.type].ToString() }, { "Status", "Completed" } });
					AnalyticsPlugin.LogAppsFlyerOnly("Completed", new Dictionary<string, string>{ { "Island_Progress", ((int) (IslandUtils.PlayerIslandCompletedPercentage()*100f)).ToString() }, { "Screen", FlowManager.CurrentScreen }, { "Wallet_Shields", usrResources[UserResourcesKey.Shields].ToString() }, { "Resource", _rai.ToString() }, { "Resource_Value", rscValue.ToString() }, { "Resource_Value_Wallet", usrResources[_rai.type].ToString() }});
				}, cashed: false);
				// Resets the offer timer and counts one more watched video on the offered resource
				// before the claim is armed.
				AdsUtils.rewardedVideoTimer = 0;
				_rai.videosPerRefreshWatched++;
				app.InGamePlayNotify("claim.reward.video.resource", null, true);
			},
			errorCode =>
			{
				string errorString = string.Empty;
				string status = string.Empty;
				// Error codes 31 and 32 get their own event names and statuses; any other code is
				// logged as a generic error.
				switch (errorCode)
				{
					case 31:
						errorString = "Ads_VideoWatchedNotFinished";
						status = "NotCompleted";
						break;
					case 32:
						errorString = "Ads_VideoNotAvailable";
						status = "NotAvailable";
						break;
					default:
						errorString = "Ads_VideoErrorUnknown";
						status = "Error";
						break;
				}
				InventoryManager.instance.GetResources((usrResources) =>
				{
					AnalyticsPlugin.LogEvent("Ads", new Dictionary<string, string>{ { "Island_Progress", ((int) (IslandUtils.PlayerIslandCompletedPercentage()*100f)).ToString() }, { "Screen", FlowManager.CurrentScreen }, { "Wallet_Shields", usrResources[UserResourcesKey.Shields].ToString() }, { "Resource", _rai.ToString() }, { "Resource_Value", rscValue.ToString() }, { "Resource_Value_Wallet", usrResources[_rai.type].ToString() }, { "Status", status } });
					AnalyticsPlugin.LogAppsFlyerOnly(status, new Dictionary<string, string>{ { "Island_Progress", ((int) (IslandUtils.PlayerIslandCompletedPercentage()*100f)).ToString() }, { "Screen", FlowManager.CurrentScreen }, { "Wallet_Shields", usrResources[UserResourcesKey.Shields].ToString() }, { "Resource", _rai.ToString() }, { "Resource_Value", rscValue.ToString() }, { "Resource_Value_Wallet", usrResources[_rai.type].ToString() }});
				}, cashed: false);
				Firebase.Analytics.FirebaseAnalytics.LogEvent(errorString, new Firebase.Analytics.Parameter("ResourceOffered", _rai.ToString()), new Firebase.Analytics.Parameter("Placement", "RouletteBunny"));
				app.view.rewardVideoView.ShowError(errorCode);
				app.InGamePlayNotify("claim.reward.video.resource", null, false);
			});
		});
	}

	/// <summary>
	/// Rebuilds AdsUtils.resourcesList from the server's 'RewardedVideos' array, one entry per JSON
	/// object in the same order, then lets AdsUtils.PopulateResourceList process it. A field
	/// missing from an object leaves that entry's ResourcesAdsInfo default in place.
	/// </summary>
	void SetServerJSONData()
	{
		List<JSONObject> jObjects = app.serverJsonManager.GetJObjectList("RewardedVideos");

		AdsUtils.resourcesList = new List<ResourcesAdsInfo>();
		for (int i = 0; i < jObjects.Count; i++)
		{
			AdsUtils.resourcesList.Add(new ResourcesAdsInfo());
			if (jObjects[i].HasField("Type"))
			{
				// Enum.Parse throws ArgumentException if the Type string names no UserResourcesKey
				// member.
				AdsUtils.resourcesList[i].type = (DBData.UserResourcesKey)Enum.Parse(typeof(DBData.UserResourcesKey), jObjects[i].GetField("Type").str);
			}
			if (jObjects[i].HasField("VideosPerRefresh"))
			{
				// Numeric fields are read as floats and truncated by the int cast, e.g. 2.9
				// becomes 2.
				AdsUtils.resourcesList[i].videosPerRefresh = (int)jObjects[i].GetField("VideosPerRefresh").n;
			}
			if (jObjects[i].HasField("ValuePerVideo"))
			{
				AdsUtils.resourcesList[i].valuePerVideo = (int)jObjects[i].GetField("ValuePerVideo").n;
			}
			if (jObjects[i].HasField("WalletThreshold"))
			{
				AdsUtils.resourcesList[i].walletThreshold = (int)jObjects[i].GetField("WalletThreshold").n;
			}
			if (jObjects[i].HasField("IslandToStart"))
			{
				AdsUtils.resourcesList[i].islandToStart = (int)jObjects[i].GetField("IslandToStart").n;
			}
		}
		AdsUtils.PopulateResourceList();
	}

	void EarnStarAction()
	{
	}

	/// <summary>
	/// Hides the current island and plays the sky transition, then waits one second for it. After
	/// that it consumes one action from the indicator and generates a new island, finishing in
	/// ChangeIslandSuccessful.
	/// </summary>
	IEnumerator Co_NextAttackIsland() // Changes the attack island by pressing the button
	{
		app.hudManager.upperHUDHandler.MoveAttackHUD();
		app.hudManager.screenNavigationHandler.attackHUDHandler.MoveIslandToCamera();
		app.hudManager.screenNavigationHandler.questHUDManager.CheckMissionsAvailability();

		app.controller.IslandController.DisableAttackButtons(app.model.IslandsModel.AttackIsland);
		app.hudManager.screenNavigationHandler.attackHUDHandler.ActivateIslandEmptyText(false);

		app.view.rouletteView.PlaySkyMovementAnimation();
		SoundManager.instance.PlaySoundEffect(AudioNames.Attack_IslandTransition.ToString());
		yield return new WaitForSeconds(1f);

		app.hudManager.multipleActionsIndicator.ReduceValue();
		app.controller.IslandController.GenerateIslandToAttack(app.gameStatus, () =>
		{
			ChangeIslandSuccessful();
		});
	}

	/// <summary>
	/// Runs the same hide-and-transition as Co_NextAttackIsland but waits only half a second and
	/// does not call ReduceValue. The island is then fetched for the given target id, with
	/// ChangeIslandSuccessful as the callback.
	/// </summary>
	IEnumerator Co_ChangeAttackIsland(object target) // Changes the attack island by pressing the target buttons in the caravan
	{
		String targetId = (string)target;
		app.controller.IslandController.DisableAttackButtons(app.model.IslandsModel.AttackIsland);
		app.hudManager.screenNavigationHandler.attackHUDHandler.ActivateIslandEmptyText(false);
		app.hudManager.screenNavigationHandler.attackHUDHandler.MoveIslandToCamera();
		app.view.rouletteView.PlaySkyMovementAnimation();
		yield return new WaitForSeconds(0.5f);

		SocialManager.instance.GetActiveIsland(targetId, ChangeIslandSuccessful);
		app.hudManager.screenNavigationHandler.questHUDManager.CheckMissionsAvailability();
		// The loading popup is opened after the request is sent; ChangeIslandSuccessful closes it.
		app.hudManager.popUpsHandler.OpenLoadingOnRequest();
	}

	/// <summary>
	/// Waits three seconds, moves the steal island away with its sound, then waits one more second.
	/// It then shows loading and resets the steal HUD before asking SocialManager for a cash-king
	/// target and generating steal islands. Once generation completes, the sequencer closes
	/// loading, consumes one action, stops the sky loop and opens the steal HUD, in queue order.
	/// </summary>
	IEnumerator Co_NextStealIsland()
	{
		yield return new WaitForSeconds(3f);
		app.hudManager.screenNavigationHandler.cashKingHUDHandler.MoveIslandToCamera(true);
		SoundManager.instance.PlaySoundEffect(AudioNames.Steal_IslandTransition.ToString());
		yield return new WaitForSeconds(1f);
		app.hudManager.popUpsHandler.OpenLoadingOnRequest();

		app.hudManager.screenNavigationHandler.cashKingHUDHandler.ResetCashKing();
		SocialManager.instance.GetCashKing(cashKing => app.controller.IslandController.GenerateIslandsToSteal(
			app.gameStatus,
			() =>
			{
				MethodSequencer sequencer = new MethodSequencer();
				sequencer.AddToQueue(app.hudManager.popUpsHandler.CloseLoadingOnRequest, 0f);
				sequencer.AddToQueue(app.hudManager.multipleActionsIndicator.ReduceValue, 0f);
				sequencer.AddToQueue(app.view.rouletteView.StopSkyLoopAnimation, 0f);
				sequencer.AddToQueue(app.hudManager.screenNavigationHandler.GoToCashKingHUD, 0f);
				sequencer.AddToQueue(app.hudManager.screenNavigationHandler.cashKingHUDHandler.CheckForEasyStealUse, 0f);
				sequencer.AddToQueue(app.hudManager.interactionManager.DisableTouchBlocker, 0f);
				sequencer.AddToQueue(app.hudManager.screenNavigationHandler.questHUDManager.CheckMissionsAvailability, 0f);
				sequencer.StartSequence(this);
			}));
	}

	/// <summary>
	/// Shared completion step for attack-island changes. It unblocks touches, closes loading and
	/// slides the new island in, then either shows the empty-island text or enables that island's
	/// attack buttons, and last checks the power-shot button. Steps run in the order added, each
	/// with the delay given as its last argument.
	/// </summary>
	void ChangeIslandSuccessful()
	{
		MethodSequencer sequencer = new MethodSequencer();
		sequencer.AddToQueue(app.hudManager.interactionManager.DisableTouchBlocker, 0f);
		sequencer.AddToQueue(app.hudManager.popUpsHandler.CloseLoadingOnRequest, 0f);
		sequencer.AddToQueue(app.hudManager.screenNavigationHandler.attackHUDHandler.MoveIslandFromBGToCenter, 0.1f);
		// The branch is picked when the sequence is built, from the island's state at that moment.
		if (app.model.IslandsModel.AttackIsland.IsIslandEmpty())
			sequencer.AddToQueue(app.hudManager.screenNavigationHandler.attackHUDHandler.ActivateIslandEmptyText, true, 0.75f);
		else
			sequencer.AddToQueue(app.controller.IslandController.EnableAttackButtons, app.model.IslandsModel.AttackIsland, 0.75f);
		sequencer.AddToQueue(app.controller.IslandController.CheckPowerShotButton, 0f);
		sequencer.StartSequence(this);
	}

	/// <summary>
	/// Returns to the first island shown in this attack. It copies FirstAttackIsland.island into
	/// AttackIsland, then, in the copy callback, restores the social panel, VIP flag and stars
	/// before sliding the island in and re-enabling its buttons.
	/// </summary>
	IEnumerator Co_BackToFirstIslandAttack()
	{
		app.controller.IslandController.DisableAttackButtons(app.model.IslandsModel.AttackIsland);
		app.hudManager.screenNavigationHandler.attackHUDHandler.MoveIslandToCamera();
		yield return new WaitForSeconds(0.75f);

		app.hudManager.screenNavigationHandler.attackHUDHandler.ActivateIslandEmptyText(false);
		IslandUtils.CopyIsland(app.model.IslandsModel.AttackIsland, app.model.IslandsModel.FirstAttackIsland.island, () =>
		{
			app.hudManager.popUpsHandler.attackTargetSocialHUD.StartSocialPanel(
				app.model.IslandsModel.FirstAttackIsland.social,
				app.model.IslandsModel.FirstAttackIsland.isVIP, false);
			app.hudManager.popUpsHandler.attackTargetSocialHUD.userStars.text =
				((int)app.model.IslandsModel.FirstAttackIsland.stars).ToString();

			// The delays of 0.1, 0.75 and 1 seconds keep the slide-in, the button enabling and the
			// power-shot check in that order.
			this.ExecuteDelayed(app.hudManager.screenNavigationHandler.attackHUDHandler.MoveIslandFromBGToCenter, 0.1f); //nao remover this
			this.ExecuteDelayed(app.controller.IslandController.EnableAttackButtons, app.model.IslandsModel.AttackIsland, 0.75f); //nao remover this
			this.ExecuteDelayed(app.controller.IslandController.CheckPowerShotButton, 1f); //nao remover this
		});
	}

	public void UnregisterInGameplayController(InGamePlayNotifiable inGamePlayController)
	{
	}

	/// <summary>
	/// Gates the rewarded-video offer. It polls every three seconds until AdsUtils reports an ad,
	/// calls VideoReward with false and empty callbacks, then waits the server's
	/// 'VideoOfferCooldown' seconds. Next it waits until no touch blocker is active, the lower
	/// roulette screen is current, the offer view is not paused and FlowManager reports the
	/// roulette screen open. Only then does it set the offered resource image and move the bunny
	/// down.
	/// </summary>
	private IEnumerator Co_WaitForCachedVideos()
	{
		AdsUtils.UpdateIndex();
		while (!AdsUtils.IsAdAvailable())
		{
			yield return new WaitForSeconds(3);
			AdsUtils.UpdateIndex();
		}
		AdsPlugin.Instance.VideoReward(false, () => { }, (errorCode) => { });
		yield return new WaitForSeconds(app.serverJsonManager.GetIntField("VideoOfferCooldown"));
		while (app.hudManager.interactionManager.touchBlocker.activeInHierarchy)
		{
			yield return new WaitForSeconds(3);
		}

		if ((app.hudManager.screenNavigationHandler.currentGameplayScreenSection != GameplayScreenSection.Lower) ||
			(app.hudManager.screenNavigationHandler.currentBottomGameScreen != BottomGameScreens.Roulette))
		{
			while ((app.hudManager.screenNavigationHandler.currentGameplayScreenSection != GameplayScreenSection.Lower) ||
			(app.hudManager.screenNavigationHandler.currentBottomGameScreen != BottomGameScreens.Roulette))
			{
				yield return new WaitForSeconds(3);
			}
		}

		while (app.view.rewardVideoView._paused)
		{
			yield return new WaitForSeconds(1);
		}

		// The screen may change during the earlier waits, so it is re-read each second here.
		bool isRoulette = FlowManager.CurrentOpenedScreen == FlowManager.screen.Roulette.ToString();
		while (!isRoulette)
		{
			yield return new WaitForSeconds(1);
			isRoulette = FlowManager.CurrentOpenedScreen == FlowManager.screen.Roulette.ToString();
		}

		app.view.rewardVideoView.SetResourceToWinImage(AdsUtils.GetCurrentResource().type);
		app.view.rewardVideoView.MoveBunnyDown();
	}
}
