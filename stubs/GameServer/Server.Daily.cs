// Part of the game-server stand-in (in-process, see Server.cs): the daily reward (Rewards.Daily: RewardsIds,
// CurrentStreak, TotalStreak, RedeemDate).
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		/// <summary>
		/// Claims the day's reward "claimingReward": pays the request's userResources and subscriptions (days),
		/// counts the streak (starting again after the last of the configuration's daily rewards, "DailyRewards" or
		/// for a VIP "DailyRewards_Vip") and records the claim.
		/// </summary>
		private JObject ClaimDailyReward(Call call)
		{
			JObject json = call.Json;
			string rewardId = J.Str(json, "claimingReward") ?? string.Empty;
			AddChecked(call.Player, json["userResources"] as JObject);
			AddSubscriptionDays(call.Player, json["subscriptions"] as JObject);
			JObject daily = J.Obj(J.Obj(call.Player, "Rewards"), "Daily");
			int dailies = CountDailies(IsVip(call.Player) ? "DailyRewards_Vip" : "DailyRewards");
			J.Add(daily, "TotalStreak", 1);
			J.Arr(daily, "RewardsIds").Add(rewardId);
			if (J.Add(daily, "CurrentStreak", 1) >= dailies)
			{
				daily["CurrentStreak"] = 0;
				daily["RewardsIds"] = new JArray();
			}
			daily["RedeemDate"] = J.Number(Now);
			return new JObject
			{
				{ "rewardId", rewardId },
				{ "claimDate", J.Number(Now) },
				{ "userResources", Resources(call.Player).DeepClone() },
				{ "purchasesInfo", J.Obj(call.Player, "PurchasesInfo").DeepClone() },
			};
		}

		private int CountDailies(string key)
		{
			int count = 0;
			foreach (JToken day in m_config[key] as JArray ?? new JArray())
			{
				count += day is JArray ? ((JArray)day).Count : 1;
			}
			return count;
		}
	}
}
