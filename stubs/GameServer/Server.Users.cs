// Part of the game-server stand-in (in-process, see Server.cs): the player's own record: sign-in data,
// generic get/set/increment of record values, resources, spins, roulette, ads and analytics; and other players'
// public data.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		private static readonly string[] s_userParts =
		{
			"UserResources", "ActiveIsland", "Treasures", "WorkersBank", "CompletedIsland", "PlayerStatus", "RouletteInfo",
			"AdsInfo", "InviteInfo", "Rewards", "Pets", "Stats", "SocialInfo", "UserQuests", "PurchasesInfo", "CreationDate",
			"Analytics", "Leaderboards",
		};

		private static readonly string[] s_islandAnalytics =
		{
			"SpentBuildingsCoinsOnIsland", "SpentBuildingsGemsOnIsland", "EarnedCoinsOnIsland", "EarnedCoinsOnIslandFromTreasure",
			"EarnedCoinsOnIslandFromBank", "CoinsStolenOnIsland", "SpinsUsedOnIsland",
		};

		/// <summary>
		/// The session start: stores what the game reports (social ids, game version, language, install
		/// link), counts the session and the days played, and answers the whole record.
		/// </summary>
		private JObject UpdateUser(Call call)
		{
			JObject player = call.Player;
			JObject json = call.Json;
			JObject socialInfo = json["SocialInfo"] as JObject;
			if (socialInfo != null)
			{
				foreach (JProperty property in socialInfo.Properties())
				{
					if (!string.IsNullOrEmpty(property.Value.ToString()))
					{
						J.Obj(player, "SocialInfo")[property.Name] = property.Value.DeepClone();
					}
				}
			}
			JObject status = J.Obj(player, "PlayerStatus");
			status["GameVersion"] = J.Number(J.Num(json, "GameVersion"));
			status["Language"] = J.Number(J.Num(json, "Language"));

			JObject analytics = J.Obj(player, "Analytics");
			foreach (string link in new[] { "LinkMediaSource", "LinkCampaign", "LinkAdset", "LinkFriendCode" })
			{
				if (!string.IsNullOrEmpty(J.Str(json, link)))
				{
					analytics[link] = J.Str(json, link);
				}
			}
			if (J.Num(json, "UserCost") > 0)
			{
				analytics["UserCost"] = J.Number(J.Num(json, "UserCost"));
			}
			J.Add(analytics, "Session", 1);
			DateTime lastDay = DateTimeOffset.FromUnixTimeMilliseconds((long)J.Num(status, "LastLogin")).UtcDateTime.Date;
			DateTime today = DateTime.UtcNow.Date;
			if (J.Num(analytics, "DaysPlayed") == 0 || lastDay != today)
			{
				J.Add(analytics, "DaysPlayed", 1);
				analytics["DaysPlayedConsecutive"] = J.Number(lastDay == today.AddDays(-1) ? J.Num(analytics, "DaysPlayedConsecutive") + 1 : 1);
			}
			status["LastLogin"] = J.Number(Now);

			JObject reply = Parts(player, s_userParts);
			reply["Friends"] = FriendsView(player);
			reply["FriendsMoneySpent"] = J.Number(FriendsMoneySpent(player));
			reply["CashKing"] = CashKingOf(RichestOtherPlayer(call.PlayerId));
			reply["ServerTime"] = J.Number(Now);
			return reply;
		}

		private JObject UpdateLastLogin(Call call)
		{
			J.Set(call.Player, "PlayerStatus.LastLogin", J.Number(Now));
			JObject reply = Parts(call.Player, "PlayerStatus");
			reply["ServerTime"] = J.Number(Now);
			return reply;
		}

		/// <summary>
		/// One part of the record, named by the "key" attribute.
		/// </summary>
		private JObject GetUserData(Call call)
		{
			return Parts(call.Player, call.Attr("key") ?? string.Empty);
		}

		/// <summary>
		/// The parts of the record (of the player named by "id", which may be another player) listed in "keys".
		/// </summary>
		private JObject GetUserDataArray(Call call)
		{
			List<string> keys = new List<string>();
			JArray list = call.Json["keys"] as JArray;
			if (list != null)
			{
				foreach (JToken key in list)
				{
					keys.Add(key.ToString());
				}
			}
			return Parts(call.Player, keys.ToArray());
		}

		/// <summary>
		/// Stores each {path: value} of the request's json (a path may be dotted, e.g. "CompletedIsland.3").
		/// </summary>
		private JObject SetUserJsonData(Call call)
		{
			foreach (JProperty property in call.Json.Properties())
			{
				J.Set(call.Player, property.Name, property.Value.DeepClone());
			}
			return null;
		}

		private JObject SetUserNumberData(Call call)
		{
			J.Set(call.Player, RequiredKey(call), J.Number(call.Number("value")));
			return Parts(call.Player, "UserResources", "PlayerStatus");
		}

		private JObject SetUserStringData(Call call)
		{
			J.Set(call.Player, RequiredKey(call), call.Attr("value") ?? string.Empty);
			return null;
		}

		private JObject IncrementUserData(Call call)
		{
			Increment(call.Player, RequiredKey(call), call.Number("value"));
			return Parts(call.Player, "UserResources", "PlayerStatus", "RouletteInfo");
		}

		/// <summary>
		/// A wheel win: spends the spins bet (the multiplier) and adds the slice's value times the bet to the
		/// resource, as the game shows it.
		/// </summary>
		private JObject IncrementUserDataWithSpin(Call call)
		{
			JObject json = call.Json;
			Spend(call.Player, "Spins", J.Num(json, "multiplier"));
			Increment(call.Player, J.Str(json, "resource") ?? string.Empty, J.Num(json, "value") * J.Num(json, "multiplier"));
			return Parts(call.Player, "UserResources", "PlayerStatus", "RouletteInfo");
		}

		private JObject IncrementUserJsonData(Call call)
		{
			JObject json = call.Json;
			Increment(call.Player, J.Str(json, "Field") ?? string.Empty, J.Num(json, "Value"));
			return null;
		}

		/// <summary>
		/// Adds the value to the list at "Field" (once).
		/// </summary>
		private JObject SendUserJsonArrayData(Call call)
		{
			JObject json = call.Json;
			string field = J.Str(json, "Field") ?? string.Empty;
			JArray list = J.Get(call.Player, field) as JArray;
			if (list == null)
			{
				list = new JArray();
				J.Set(call.Player, field, list);
			}
			JToken value = json["Value"];
			foreach (JToken item in list)
			{
				if (JToken.DeepEquals(item, value))
				{
					return null;
				}
			}
			list.Add(value == null ? JValue.CreateNull() : value.DeepClone());
			return null;
		}

		/// <summary>
		/// Adds the request's UserResources; a daily offer's id is recorded as bought.
		/// </summary>
		private JObject IncrementUserResources(Call call)
		{
			JObject json = call.Json;
			AddChecked(call.Player, json["UserResources"] as JObject);
			string offerId = J.Str(json, "DailyOfferId");
			if (!string.IsNullOrEmpty(offerId))
			{
				JObject item = J.Obj(J.Obj(J.Obj(call.Player, "PurchasesInfo"), "ItemsPurchased"), offerId);
				item["AmountPurchased"] = J.Number(J.Num(item, "AmountPurchased") + 1);
				item["TimePurchased"] = J.Number(Now);
			}
			JObject reply = Parts(call.Player, "UserResources");
			reply["ServerTime"] = J.Number(Now);
			return reply;
		}

		private JObject AddSpins(Call call)
		{
			JObject json = call.Json;
			Increment(call.Player, "UserResources.Spins", J.Num(json, "Spins"));
			J.Set(call.Player, "PlayerStatus.NextSpinEarned", J.Number(J.Num(json, "NextSpinEarned")));
			return Parts(call.Player, "UserResources");
		}

		private JObject GetSpins(Call call)
		{
			JObject reply = Parts(call.Player, "UserResources", "PlayerStatus", "PurchasesInfo");
			reply["CurrentTime"] = J.Number(Now);
			return reply;
		}

		/// <summary>
		/// Spends all the request's UserResources and sets the game status, or, when one of them is short,
		/// nothing (result false).
		/// </summary>
		private JObject ConsumeResourcesSetStatus(Call call)
		{
			JObject json = call.Json;
			JObject costs = json["UserResources"] as JObject ?? new JObject();
			bool enough = true;
			foreach (JProperty cost in costs.Properties())
			{
				enough &= J.Num(Resources(call.Player), cost.Name) >= J.Num(costs, cost.Name);
			}
			if (enough)
			{
				foreach (JProperty cost in costs.Properties())
				{
					Spend(call.Player, cost.Name, J.Num(costs, cost.Name));
				}
				J.Set(call.Player, "PlayerStatus.GameStatus", J.Number(J.Num(json, "GameStatus")));
			}
			JObject reply = Parts(call.Player, "UserResources");
			reply["result"] = enough;
			return reply;
		}

		/// <summary>
		/// Protects the player from steals for the seconds that the configuration holds under the request's
		/// type of immunity ("StealImmunityOnOpenOldChest", "StealImmunityOnPurchase"; none for another type);
		/// a longer protection already running stays.
		/// </summary>
		private JObject SetImmunity(Call call)
		{
			string type = J.Str(call.Json, "type") ?? string.Empty;
			double seconds = type.StartsWith("StealImmunityOn", StringComparison.Ordinal) ? J.Num(m_config, type) : 0;
			JObject status = J.Obj(call.Player, "PlayerStatus");
			if (seconds > 0)
			{
				status["Immunity"] = J.Number(Math.Max(J.Num(status, "Immunity"), Now + seconds * 1000));
			}
			return Parts(call.Player, "PlayerStatus");
		}

		/// <summary>
		/// Spends one of the named resource (the upgrade item) and raises the wheel's upgrade number.
		/// </summary>
		private JObject UpgradeRoulette(Call call)
		{
			Spend(call.Player, J.Str(call.Json, "Resource") ?? string.Empty, 1);
			Increment(call.Player, "RouletteInfo.RouletteUpgradeNumber", 1);
			return Parts(call.Player, "UserResources", "PlayerStatus", "RouletteInfo");
		}

		/// <summary>
		/// A paying player's wheel: the last roulette type, "FunPlus".
		/// </summary>
		private JObject SwitchToSpecialRoulette(Call call)
		{
			J.Set(call.Player, "RouletteInfo.RouletteType", "FunPlus");
			return Parts(call.Player, "RouletteInfo");
		}

		/// <summary>
		/// A watched video: records the resource's watch count (and today's day of the month when the time may
		/// be updated) and pays the request's amount of that resource.
		/// </summary>
		private JObject WatchAd(Call call)
		{
			JObject json = call.Json;
			string resource = J.Str(json, "adsResource") ?? string.Empty;
			JObject info = J.Obj(J.Obj(call.Player, "AdsInfo"), resource);
			info["Resource"] = resource;
			info["WatchedTimes"] = J.Number(J.Num(json, "watchedTimes"));
			if (J.Bool(json, "canUpdateTime") || info["LastInteractionDate"] == null)
			{
				info["LastInteractionDate"] = DateTime.UtcNow.Day;
			}
			Increment(call.Player, "UserResources." + resource, J.Num(json, "resourceAmount"));
			return Parts(call.Player, "AdsInfo", "UserResources");
		}

		/// <summary>
		/// Sets the SetFields and adds the IncFields to the player's Analytics.
		/// </summary>
		private JObject SetAnalytics(Call call)
		{
			JObject json = call.Json;
			JObject analytics = J.Obj(call.Player, "Analytics");
			JObject setFields = json["SetFields"] as JObject;
			if (setFields != null)
			{
				foreach (JProperty field in setFields.Properties())
				{
					analytics[field.Name] = field.Value.DeepClone();
				}
			}
			JObject incFields = json["IncFields"] as JObject;
			if (incFields != null)
			{
				foreach (JProperty field in incFields.Properties())
				{
					J.Add(analytics, field.Name, J.Num(incFields, field.Name));
				}
			}
			return Parts(call.Player, "Analytics");
		}

		/// <summary>
		/// Other players' public parts: result [{_id: {$oid}, field...}] for the listed ids and fields.
		/// </summary>
		private JObject GetUsersInfo(Call call)
		{
			JObject json = call.Json;
			List<string> fields = StringList(json["fields"]);
			JArray result = new JArray();
			foreach (string id in StringList(json["ids"]))
			{
				if (GetPlayer(id) != null)
				{
					result.Add(PlayerEntry(id, fields));
				}
			}
			return new JObject { { "result", result } };
		}

		/// <summary>
		/// Up to "limit" other players (those with a Facebook id when "facebookOnly"), leaving out "ignoreIds":
		/// result [{_id: {$oid}, field...}].
		/// </summary>
		private JObject GetRandomPlayers(Call call)
		{
			JObject json = call.Json;
			List<string> ignore = StringList(json["ignoreIds"]);
			List<string> fields = StringList(json["fields"]);
			int limit = (int)J.Num(json, "limit", 1);
			JArray result = new JArray();
			foreach (string id in OtherPlayerIds(call.SessionPlayerId))
			{
				bool hasFacebook = !string.IsNullOrEmpty(J.Str(J.Obj(GetPlayer(id), "SocialInfo"), "FacebookId"));
				if (result.Count < limit && !ignore.Contains(id) && (hasFacebook || !J.Bool(json, "facebookOnly")))
				{
					result.Add(PlayerEntry(id, fields));
				}
			}
			return new JObject { { "result", result } };
		}

		// ---- helpers

		private static string RequiredKey(Call call)
		{
			string key = call.Attr("key");
			if (string.IsNullOrEmpty(key))
			{
				throw new ServerError("key", "REQUIRED");
			}
			return key;
		}

		/// <summary>
		/// Adds to the number at a path; a resource (UserResources.X) may not go below zero.
		/// </summary>
		private static void Increment(JObject player, string path, double amount)
		{
			if (path.StartsWith("UserResources.", StringComparison.Ordinal) && amount < 0)
			{
				Spend(player, path.Substring("UserResources.".Length), -amount);
				return;
			}
			J.Add(player, path, amount);
		}

		/// <summary>
		/// Adds {resource: amount} to the resources, refusing the whole request when one would go below zero.
		/// </summary>
		private static void AddChecked(JObject player, JObject amounts)
		{
			if (amounts == null)
			{
				return;
			}
			foreach (JProperty property in amounts.Properties())
			{
				if (J.Num(Resources(player), property.Name) + J.Num(amounts, property.Name) < 0)
				{
					throw new ServerError("UserResources." + property.Name, "NOT_ENOUGH");
				}
			}
			AddResources(player, amounts);
		}

		private static List<string> StringList(JToken token)
		{
			List<string> list = new List<string>();
			JArray array = token as JArray;
			if (array != null)
			{
				foreach (JToken item in array)
				{
					list.Add(item.ToString());
				}
			}
			return list;
		}
	}
}
