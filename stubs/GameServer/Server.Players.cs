// Part of the game-server stand-in (in-process, see Server.cs): helpers over players' records shared by the
// event areas (resources, other players, VIP, revenges, news).
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		private static JObject Resources(JObject player)
		{
			return J.Obj(player, "UserResources");
		}

		/// <summary>
		/// Adds each amount of {resource: amount} to the player's resources (a negative amount spends).
		/// </summary>
		private static void AddResources(JObject player, JObject amounts)
		{
			if (amounts == null)
			{
				return;
			}
			foreach (JProperty property in amounts.Properties())
			{
				if (J.IsNumber(property.Value))
				{
					J.Add(Resources(player), property.Name, property.Value.Value<double>());
				}
			}
		}

		/// <summary>
		/// Spends a resource; a request for more than the player holds is refused.
		/// </summary>
		private static void Spend(JObject player, string resource, double amount)
		{
			if (amount <= 0)
			{
				return;
			}
			if (J.Num(Resources(player), resource) < amount)
			{
				throw new ServerError("UserResources." + resource, "NOT_ENOUGH");
			}
			J.Add(Resources(player), resource, -amount);
		}

		private static bool IsVip(JObject player)
		{
			JToken vip = J.Get(player, "PurchasesInfo.Subscriptions.VIP");
			return vip != null && J.Num(vip, "ExpirationDate") > Now;
		}

		private static JObject SocialInfoOf(JObject player)
		{
			return (JObject)J.Obj(player, "SocialInfo").DeepClone();
		}

		private static string NameOf(JObject player)
		{
			return J.Str(J.Obj(player, "SocialInfo"), "DisplayName") ?? string.Empty;
		}

		private static bool HasBuildings(JObject player)
		{
			JArray buildings = J.Get(player, "ActiveIsland.Buildings") as JArray;
			if (buildings != null)
			{
				foreach (JToken level in buildings)
				{
					if (level.Value<double>() > -1)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// The ids of the players other than playerId, in id order.
		/// </summary>
		private List<string> OtherPlayerIds(string playerId)
		{
			List<string> ids = PlayerIds;
			ids.Remove(playerId);
			ids.Sort(string.CompareOrdinal);
			return ids;
		}

		/// <summary>
		/// The richest other player (most cash), preferring those whose island number is within
		/// [minIsland, maxIsland] (a cash-king tier of the configuration's "CashKingTiers").
		/// </summary>
		private string RichestOtherPlayer(string playerId, double minIsland = double.MinValue, double maxIsland = double.MaxValue)
		{
			string best = null;
			bool bestInRange = false;
			foreach (string id in OtherPlayerIds(playerId))
			{
				JObject other = GetPlayer(id);
				double cash = J.Num(Resources(other), "Cash");
				double island = J.Num(J.Obj(other, "ActiveIsland"), "Id");
				bool inRange = island >= minIsland && island <= maxIsland;
				double bestCash = best == null ? 0 : J.Num(Resources(GetPlayer(best)), "Cash");
				if (best == null || (inRange && !bestInRange) || (inRange == bestInRange && cash > bestCash))
				{
					best = id;
					bestInRange = inRange;
				}
			}
			return best;
		}

		/// <summary>
		/// The cash king as the game reads it: {Id, Cash, SocialInfo, PurchasesInfo, Island}.
		/// </summary>
		private JObject CashKingOf(string playerId)
		{
			JObject king = GetPlayer(playerId);
			if (king == null)
			{
				return new JObject();
			}
			return new JObject
			{
				{ "Id", playerId },
				{ "Cash", J.Number(J.Num(Resources(king), "Cash")) },
				{ "SocialInfo", SocialInfoOf(king) },
				{ "PurchasesInfo", J.Obj(king, "PurchasesInfo").DeepClone() },
				{ "Island", J.Obj(king, "ActiveIsland").DeepClone() },
			};
		}

		/// <summary>
		/// Another player as a list entry: {_id: {$oid}, and the named parts of the record}.
		/// </summary>
		private JObject PlayerEntry(string playerId, IEnumerable<string> fields)
		{
			JObject entry = new JObject { { "_id", new JObject { { "$oid", playerId } } } };
			JObject player = GetPlayer(playerId);
			foreach (string field in fields)
			{
				JToken value = J.Get(player, field);
				if (value != null)
				{
					entry[field] = value.DeepClone();
				}
			}
			return entry;
		}

		/// <summary>
		/// Records on the victim that the attacker attacked (cash stolen, if any), so that the victim may take
		/// revenge.
		/// </summary>
		private void AddRevenge(JObject victim, string attackerId, double cashStolen)
		{
			JObject attacker = GetPlayer(attackerId);
			JObject revenge = J.Obj(J.Obj(victim, "Revenges"), attackerId);
			revenge["Id"] = attackerId;
			revenge["Attacks"] = J.Number(J.Num(revenge, "Attacks") + 1);
			revenge["CashStolen"] = J.Number(J.Num(revenge, "CashStolen") + cashStolen);
			revenge["MayAttack"] = true;
			revenge["SocialInfo"] = SocialInfoOf(attacker);
			revenge["Exp"] = J.Number(J.Num(Resources(attacker), "Exp"));
			revenge["HasBuildings"] = HasBuildings(attacker);
			revenge["LastInteraction"] = J.Number(Now);
			revenge["IsVIP"] = IsVip(attacker);
		}

		/// <summary>
		/// Adds a news entry {type, UserId, SenderId, SenderSocialInfo, Date, ...} to a player's news.
		/// </summary>
		private void AddNews(string playerId, string type, string senderId, JObject fields)
		{
			JObject news = new JObject
			{
				{ "type", type },
				{ "UserId", playerId },
				{ "SenderId", senderId },
				{ "SenderSocialInfo", SocialInfoOf(GetPlayer(senderId)) },
				{ "Date", J.Number(Now) },
			};
			if (fields != null)
			{
				news.Merge(fields);
			}
			J.Arr(GetPlayer(playerId), "News").Insert(0, news);
		}
	}
}
