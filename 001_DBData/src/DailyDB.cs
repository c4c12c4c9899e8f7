/*
 * Sends a daily reward claim, made of the reward id plus the earned resources and subscriptions,
 * as the GameSparks "ClaimDailyReward" event, and converts the response script data into typed
 * values for claimCB.
 */
using GameSparks.Core;
using System;
using System.Collections.Generic;
using GameSparks.Api.Responses;
using DBData;
using UnityEngine;

public class DailyDB
{
    public static void ClaimDaily(string claimingReward, UserResources resources, Dictionary<SubscriptionTypes, int> subscriptions, Action<string, DateTime, PurchasesInfo, UserResources> claimCB, Action<string> error = null)
    {
	    var data = new GSRequestData();
	    var buildings = new GSRequestData();
	    var subs = new GSRequestData();

	    data.AddString("claimingReward", claimingReward);

	    // Empty resources or subscriptions are omitted from the request entirely; keys are sent as
	    // the enum names from ToString.
	    if (resources.Count > 0)
	    {
		    foreach (var key in resources.Keys)
		    {
			    buildings.AddNumber(key.ToString(), resources[key]);
		    }

		    data.AddObject("userResources", buildings);
	    }

        if (subscriptions.Count > 0)
	    {
		    foreach (var key in subscriptions.Keys)
		    {
			    subs.AddNumber(key.ToString(), subscriptions[key]);
		    }
            data.AddObject("subscriptions", subs);
        }
	    GamesparksPlugin.Instance.SendJsonTODB("ClaimDailyReward", data, (res) =>
	    {
            string rewardId;
	        var claimDate = new DateTime();
	        // claimCB runs only when the response carries "rewardId"; otherwise neither claimCB
	        // nor error is called from here.
	        if (res.ScriptData != null && res.ScriptData.ContainsKey("rewardId"))
	        {
		        rewardId = res.ScriptData.GetString("rewardId");

		        if (res.ScriptData.ContainsKey("claimDate"))
		        {
			        if (res.ScriptData.GetDouble("claimDate") != null)
			        {
                        // "claimDate" is a millisecond timestamp converted by
                        // DateTimeFromMilliseconds. When it is absent, claimDate stays
                        // default(DateTime), the year 1 value.
                        claimDate = res.ScriptData.GetDouble("claimDate").Value.DateTimeFromMilliseconds();
			        }
		        }

		        GSData userResourcesGs = null;
		        var userResources = new UserResources();
		        if (res.ScriptData.ContainsKey("userResources"))
		        {
			        userResourcesGs = res.ScriptData.GetGSData("userResources");
			        userResources = DBUtils.UserResourcesFromGSData(userResourcesGs);
		        }

		        // A missing "purchasesInfo" or "userResources" gives empty objects rather than
		        // null.
		        PurchasesInfo purchasesInfo = new PurchasesInfo();
		        if (res.ScriptData.ContainsKey("purchasesInfo"))
		        {
			        purchasesInfo = PurchasesInfo.FromJson(res.ScriptData.GetGSData("purchasesInfo").JSON);
		        }

		        claimCB(rewardId, claimDate, purchasesInfo, userResources);
	        }
	    }, error);
    }
}
