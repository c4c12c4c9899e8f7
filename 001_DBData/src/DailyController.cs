/*
 * Builds the daily reward sequence from server config, decides when a claim is allowed, and
 * carries out a claim. The list of rewards comes from "DailyRewards_Vip" or "DailyRewards",
 * depending on VIP status. A claim is allowed once 20 hours have passed between the redeem date
 * and app.serverTime. SendClaimDaily shows an overlay, converts the reward into resources, and
 * sends it through DailyDB.ClaimDaily. On success it updates purchases, resources and spins, plays
 * the reward FX, logs analytics, advances the streak counters, and then refreshes the daily button
 * and reschedules the local notification.
 */
using System.Collections.Generic;
using GameSparks.Core;
using UnityEngine;
using FullInspector;
using Firebase.Analytics;
using DBData;
using Parameter = Firebase.Analytics.Parameter;

public class DailyController : MVCElement
{
	/// <summary>
	/// Each server entry is itself a list of reward id strings, and these are flattened in order.
	/// Example: [["a","b"],["c"]] gives a, b, c, each loaded as a RewardItem. The result's Count is
	/// the streak length used by SendClaimDaily.
	/// </summary>
	public List<ShopData.RewardItem> GetDailies()
    {
        List<ShopData.RewardItem> dailies = new List<ShopData.RewardItem>();
        List<JSONObject> jsonDailies = new List<JSONObject>();
        if (app.controller.subscriptionController.IsVIP)
        {
            jsonDailies = MVCApplication.instance.serverJsonManager.GetJObjectList("DailyRewards_Vip", null);
        }
        else
        {
            jsonDailies = MVCApplication.instance.serverJsonManager.GetJObjectList("DailyRewards", null);
        }

        List<string> dailyIds = new List<string>();
        for (int i=0; i< jsonDailies.Count; i++)
        {
            List<JSONObject> jsonDailyIds = jsonDailies[i].list;
            for (int j=0; j<jsonDailyIds.Count; j++)
            {
                dailyIds.Add(jsonDailyIds[j].str);
            }
        }
        for (int i=0; i<dailyIds.Count; i++)
        {
            dailies.Add(ShopData.RewardItem.Load(dailyIds[i]));
        }
        return dailies;
    }

    /// <summary>
    /// Example: redeemed at 08:00 with serverTime 03:00 the next day gives 19 h, so false; at 04:00
    /// it is 20 h, so true.
    /// </summary>
    public bool CanClaim()
    {
        if ((app.serverTime - app.model.UserModel.Rewards.DailyRewards.RedeemDate).TotalHours >= 20)
            return true;
        else
            return false;
    }

    public void SendClaimDaily(string dailyId)
    {
        // The overlay is dismissed only inside the ClaimDaily success callback.
        app.scenesManager.loadingOverlay.ShowOverlay();

        var claimedReward = ShopData.RewardItem.Load(dailyId);

        DBUtils.ResourcesFromReward(claimedReward, (earnedResources, earnedSubscriptions) =>
        {
            DailyDB.ClaimDaily(dailyId, earnedResources, earnedSubscriptions, (rewardId, claimDate, purchasesInfo, userResources) =>
            {
                app.scenesManager.loadingOverlay.DismissOverlay();

                app.model.UserModel.PurchasesInfo = purchasesInfo;
                app.controller.subscriptionController.CheckSubscriptionStatus();

	            InventoryManager.instance.UpdateAllLocalResources(userResources, false);
                app.model.RouletteModel.spinsLeft = (int)userResources[DBData.UserResourcesKey.Spins];

	            app.hudManager.storeConfirmationHUDHandler.SetupToShowFX(claimedReward, () =>
	            {
		            app.hudManager.dailyRewardHUDHandler.tomorrowText.Activate();

		            app.hudManager.upperHUDHandler.UpdateMainTexts();

		            app.view.rouletteView.UpdateSpinsValueHUD(false);

		            var firebaseParameters = new List<Parameter>();
					// Logged before the streak counters are incremented below, so both analytics
					// systems report the values as they stood before this claim.
					firebaseParameters.Add(new Parameter("DayClaimed", app.model.UserModel.Rewards.DailyRewards.CurrentStreak));
					firebaseParameters.Add(new Parameter("ConsecutiveDaysClaimed", app.model.UserModel.Rewards.DailyRewards.TotalStreak));
                    firebaseParameters.Add(new Parameter("IsVip", purchasesInfo.Subscriptions.ContainsKey(SubscriptionTypes.VIP).ToString()));
					FirebaseAnalytics.LogEvent("Claim_Daily_Reward", firebaseParameters.ToArray());

		            var eventValues = new Dictionary<string, string>
		            {
			            {"DayClaimed", app.model.UserModel.Rewards.DailyRewards.CurrentStreak.ToString()},
			            {"ConsecutiveDaysClaimed", app.model.UserModel.Rewards.DailyRewards.TotalStreak.ToString()},
                        {"IsVip", purchasesInfo.Subscriptions.ContainsKey(SubscriptionTypes.VIP).ToString()}
                    };
                    AnalyticsPlugin.LogEvent("Claim_Daily_Reward", eventValues);

                    // TotalStreak keeps growing, while CurrentStreak wraps. Example: with 7
                    // dailies, CurrentStreak 6 becomes 7, which is at least 7, so it resets to 0
                    // and the claimed reward list is cleared.
                    app.model.UserModel.Rewards.DailyRewards.TotalStreak++;
		            app.model.UserModel.Rewards.DailyRewards.RedeemDate = claimDate;
		            app.model.UserModel.Rewards.DailyRewards.CurrentStreak++;
		            app.model.UserModel.Rewards.DailyRewards.UserRewardList.Add(rewardId);
		            if (app.model.UserModel.Rewards.DailyRewards.CurrentStreak >= GetDailies().Count)
		            {
			            app.model.UserModel.Rewards.DailyRewards.CurrentStreak = 0;
			            app.model.UserModel.Rewards.DailyRewards.UserRewardList.Clear();
		            }


                    // Runs after RedeemDate is set to claimDate, so CanClaim measures from this
                    // claim.
                    CheckIfCanShowNotification();
                    SetDailyRewardNotification();
                });
        	});
        });
    }

    void SetDailyRewardNotification()
    {
	    var title = Localization.Instance.GetText("DailyTitleNotification");
	    var message = Localization.Instance.GetText("DailyTextNotification");
        // 60 * 60 * 20 = 72000, which is 20 hours if read as seconds, the same gap CanClaim uses.
        LocalNotificationPlugin.SetupNotification(NotificationTypes.DailyReward, 60 * 60 * 20, title, message);
    }

    /// <summary>
    /// Sets both the button and the canNotify flag (indexed by the enum's int value) before
    /// TryToShowGenericNotificationIcon, so the generic icon sees the updated flag.
    /// </summary>
    public void CheckIfCanShowNotification()
    {
        if (CanClaim())
        {
            app.hudManager.screenNavigationHandler.mainOptionsHUDHandler.ShowDailyButton();
            app.model.InGameplayModel.canNotify[(int)NotificationTypes.DailyReward] = true;
        }
        else
        {
            app.hudManager.screenNavigationHandler.mainOptionsHUDHandler.DismissDailyButton();
            app.model.InGameplayModel.canNotify[(int)NotificationTypes.DailyReward] = false;
        }

        app.hudManager.screenNavigationHandler.mainOptionsHUDHandler.TryToShowGenericNotificationIcon();
    }
}
