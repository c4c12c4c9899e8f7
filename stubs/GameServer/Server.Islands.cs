// Part of the game-server stand-in (in-process, see Server.cs): the player's islands (buildings, repairs,
// workers and their bank, the island secret, completing an island), attacks on other players' islands, revenges,
// the cash king and steals.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		private const int ShieldHit = 1;
		private const int BuildingHit = 0;
		private const int Robbed = 100;

		// the next attack target of each player, in turn through the other players (not saved)
		private readonly Dictionary<string, int> m_attackTurn = new Dictionary<string, int>();

		/// <summary>
		/// Buys a building level or a repair on the active island: spends the request's Price in cash and counts
		/// its FullPrice (the part paid in gems included) towards the next chest; a damaged building is repaired,
		/// any other one raised one level (one star, Exp, per level), which may move the player in their league
		/// room.
		/// </summary>
		private JObject PurchaseIslandBuilding(Call call)
		{
			JObject player = call.Player;
			JObject json = call.Json;
			JObject island = J.Obj(player, "ActiveIsland");
			if ((int)J.Num(json, "IslandId") != (int)J.Num(island, "Id"))
			{
				throw new ServerError("IslandId", "NOT_ACTIVE");
			}
			int slot = Slot(island, (int)J.Num(json, "BuildingId"));
			int previousDivision = CurrentDivision(player, GlobalLeague);
			Spend(player, "Cash", J.Num(json, "Price"));
			AddMoneySpent(player, J.Num(json, "FullPrice"));
			double stars = J.Num(Resources(player), "Exp");
			JArray damaged = (JArray)island["Damaged"];
			if (damaged[slot].Value<bool>())
			{
				damaged[slot] = false;
			}
			else
			{
				JArray buildings = (JArray)island["Buildings"];
				buildings[slot] = buildings[slot].Value<int>() + 1;
				J.Add(Resources(player), "Exp", 1);
				PushRankChanges(call.PlayerId, stars);
			}
			JObject reply = Parts(player, "UserResources", "Treasures", "ActiveIsland");
			reply["DivisionPromoted"] = DivisionPromoted(player, GlobalLeague, previousDivision);
			return reply;
		}

		/// <summary>
		/// Hires a worker on a completed island for the request's Price in cash, counting its FullPrice towards
		/// the next chest.
		/// </summary>
		private JObject PurchaseWorker(Call call)
		{
			JObject player = call.Player;
			JObject json = call.Json;
			int islandId = (int)J.Num(json, "IslandId");
			int previousDivision = CurrentDivision(player, GlobalLeague);
			Spend(player, "Cash", J.Num(json, "Price"));
			AddMoneySpent(player, J.Num(json, "FullPrice"));
			JObject completed = CompletedIslandOf(player, islandId);
			J.Add(completed, "Workers", 1);
			JObject reply = Parts(player, "UserResources", "CompletedIsland", "Treasures", "Analytics");
			reply["DivisionPromoted"] = DivisionPromoted(player, GlobalLeague, previousDivision);
			return reply;
		}

		/// <summary>
		/// Records a guess of the island's secret (the building guessed).
		/// </summary>
		private JObject GuessSecret(Call call)
		{
			JObject island = J.Obj(call.Player, "ActiveIsland");
			J.Arr(island, "Secret").Add((int)J.Num(call.Json, "buildingId"));
			return Parts(call.Player, "ActiveIsland");
		}

		/// <summary>
		/// Completes the active island (intValue): it becomes a completed island without workers and the next
		/// island, empty, becomes active. Answers the island's analytics, which then start again for the new one.
		/// </summary>
		private JObject CompleteActiveIsland(Call call)
		{
			JObject player = call.Player;
			JObject island = J.Obj(player, "ActiveIsland");
			int islandId = (int)call.Number("intValue");
			if (islandId != (int)J.Num(island, "Id"))
			{
				throw new ServerError("intValue", "NOT_ACTIVE");
			}
			CompletedIslandOf(player, islandId);
			int slots = ((JArray)island["Buildings"]).Count;
			JObject next = new JObject
			{
				{ "Id", islandId + 1 },
				{ "Buildings", Filled(slots, -1) },
				{ "Damaged", Filled(slots, false) },
				{ "Secret", new JArray() },
				{ "BuildingProtected", Filled(slots, 0) },
			};
			player["ActiveIsland"] = next;
			JObject reply = Parts(player, "Analytics");
			JObject analytics = J.Obj(player, "Analytics");
			foreach (string field in s_islandAnalytics)
			{
				analytics[field] = 0;
			}
			return reply;
		}

		private JObject GetWorkersBank(Call call)
		{
			JObject reply = Parts(call.Player, "WorkersBank", "CompletedIsland");
			reply["ServerTime"] = J.Number(Now);
			return reply;
		}

		/// <summary>
		/// Stores the bank's amount (key "Amount") and the time of this update.
		/// </summary>
		private JObject UpdateWorkersBank(Call call)
		{
			JObject bank = J.Obj(call.Player, "WorkersBank");
			bank[call.Attr("key") ?? "Amount"] = J.Number(call.Number("value"));
			bank["LastInteraction"] = J.Number(Now);
			return null;
		}

		/// <summary>
		/// Repairs every damaged building, adding the request's UserResources (the repair item spent) and
		/// counting the repairs' price (MoneySpent) towards the next chest.
		/// </summary>
		private JObject RepairBuildings(Call call)
		{
			AddChecked(call.Player, call.Json["UserResources"] as JObject);
			AddMoneySpent(call.Player, J.Num(call.Json, "MoneySpent"));
			JArray damaged = J.Arr(J.Obj(call.Player, "ActiveIsland"), "Damaged");
			for (int i = 0; i < damaged.Count; i++)
			{
				damaged[i] = false;
			}
			return Parts(call.Player, "ActiveIsland", "UserResources", "Treasures");
		}

		// ---- attacks

		/// <summary>
		/// The island to attack: the player named by "target", else the next other player in turn. Sets the
		/// game status to the request's.
		/// </summary>
		private JObject GetAttackTarget(Call call)
		{
			JObject json = call.Json;
			J.Set(call.Player, "PlayerStatus.GameStatus", J.Number(J.Num(json, "gameStatus")));
			string targetId = J.Str(json, "target");
			if (string.IsNullOrEmpty(targetId))
			{
				List<string> others = OtherPlayerIds(call.PlayerId);
				int turn;
				m_attackTurn.TryGetValue(call.PlayerId, out turn);
				m_attackTurn[call.PlayerId] = turn + 1;
				targetId = others.Count > 0 ? others[turn % others.Count] : null;
			}
			JObject reply = new JObject { { "ServerTime", J.Number(Now) } };
			JObject target = GetPlayer(targetId);
			if (target != null)
			{
				reply.Merge(Parts(target, "UserResources", "SocialInfo", "ActiveIsland", "PurchasesInfo"));
				reply["Id"] = targetId;
			}
			return reply;
		}

		/// <summary>
		/// A shot at another player's island (damage 1, or 2 for a power shot): the attacker gets the request's
		/// Cash and game status; on the target, a shield (or a building's protection time) takes the hit, else the
		/// building is damaged (a damaged one loses a level, down to -1, destroyed). The target gets the news, a
		/// revenge and a message.
		/// </summary>
		private JObject AttackTarget(Call call, int damage)
		{
			JObject player = call.Player;
			JObject json = call.Json;
			string targetId = J.Str(json, "Target");
			JObject target = GetPlayer(targetId);
			if (target == null || targetId == call.PlayerId)
			{
				throw new ServerError("Target", "NOT_FOUND");
			}
			J.Add(Resources(player), "Cash", Math.Max(0, J.Num(json, "Cash")));
			J.Set(player, "PlayerStatus.GameStatus", J.Number(J.Num(json, "GameStatus")));
			JObject myRevenge = J.Get(player, "Revenges." + targetId) as JObject;
			if (myRevenge != null)
			{
				myRevenge["MayAttack"] = false;
			}
			DamageIsland(call.PlayerId, targetId, (int)J.Num(json, "BuildingId"), damage);
			return null;
		}

		/// <summary>
		/// The bookkeeping of one attack on the target's island, with its news, revenge and message.
		/// </summary>
		private void DamageIsland(string attackerId, string targetId, int buildingId, int damage)
		{
			JObject target = GetPlayer(targetId);
			JObject island = J.Obj(target, "ActiveIsland");
			int slot = Slot(island, buildingId);
			JArray protectedUntil = J.Arr(island, "BuildingProtected");
			bool isProtected = slot < protectedUntil.Count && J.IsNumber(protectedUntil[slot]) && protectedUntil[slot].Value<double>() > Now;
			bool shield = isProtected || J.Num(Resources(target), "Shields") > 0;
			if (shield)
			{
				if (!isProtected)
				{
					J.Add(Resources(target), "Shields", -1);
				}
			}
			else
			{
				JArray buildings = (JArray)island["Buildings"];
				JArray damaged = (JArray)island["Damaged"];
				for (int i = 0; i < damage; i++)
				{
					if (!damaged[slot].Value<bool>())
					{
						damaged[slot] = true;
					}
					else if (buildings[slot].Value<int>() >= 0)
					{
						buildings[slot] = buildings[slot].Value<int>() - 1;
					}
				}
				if (buildings[slot].Value<int>() < 0)
				{
					damaged[slot] = false;
				}
			}
			AddRevenge(target, attackerId, 0);
			AddNews(targetId, "AttackNews", attackerId, new JObject { { "BuildingId", buildingId }, { "Defense", shield }, { "BuildingProtected", isProtected } });
			JObject message = new JObject { { "code", shield ? ShieldHit : BuildingHit }, { "name", NameOf(GetPlayer(attackerId)) } };
			if (shield)
			{
				message["hasBuildProtection"] = isProtected;
			}
			else
			{
				message["buildingId"] = buildingId;
			}
			Push(targetId, message);
		}

		/// <summary>
		/// The player attacked back one who attacked them (an island drawn for an empty one): the player's
		/// revenge on them is used up and they get a revenge on the player. Answers the player's revenges.
		/// </summary>
		private JObject AttackDummyRevenge(Call call)
		{
			string targetId = J.Str(call.Json, "Target");
			JObject target = GetPlayer(targetId);
			if (target == null)
			{
				throw new ServerError("Target", "NOT_FOUND");
			}
			JObject myRevenge = J.Get(call.Player, "Revenges." + targetId) as JObject;
			if (myRevenge != null)
			{
				myRevenge["MayAttack"] = false;
				myRevenge["LastInteraction"] = J.Number(Now);
			}
			AddRevenge(target, call.PlayerId, 0);
			J.Set(target, "Revenges." + call.PlayerId + ".HasBuildings", J.Bool(call.Json, "HasBuildings"));
			return Parts(call.Player, "Revenges");
		}

		private JObject GetRevenges(Call call)
		{
			return new JObject { { "result", Parts(call.Player, "Revenges") } };
		}

		// ---- cash king and steals

		/// <summary>
		/// The richest other player, preferring one whose island number is within [intValue1, intValue2].
		/// </summary>
		private JObject GetCashKing(Call call)
		{
			string kingId = RichestOtherPlayer(call.PlayerId, call.Number("intValue1"), call.Number("intValue2"));
			return new JObject { { "CashKing", CashKingOf(kingId) } };
		}

		/// <summary>
		/// Three islands to steal from: the cash king (the richest other player) and the next two richest as
		/// Others. Sets the game status to the request's.
		/// </summary>
		private JObject GetStealTargets(Call call)
		{
			J.Set(call.Player, "PlayerStatus.GameStatus", J.Number(J.Num(call.Json, "gameStatus")));
			List<string> others = OtherPlayerIds(call.PlayerId);
			others.Sort((a, b) => J.Num(Resources(GetPlayer(b)), "Cash").CompareTo(J.Num(Resources(GetPlayer(a)), "Cash")));
			JObject reply = new JObject();
			if (others.Count == 0)
			{
				return reply;
			}
			reply["CashKing"] = CashKingOf(others[0]);
			JArray rest = new JArray();
			for (int i = 1; i < others.Count && i < 3; i++)
			{
				rest.Add(PlayerEntry(others[i], new[] { "UserResources", "SocialInfo", "ActiveIsland", "PurchasesInfo" }));
			}
			reply["Others"] = rest;
			return reply;
		}

		/// <summary>
		/// Moves the request's Cash (at most what the target holds) from the target to the player; answers the
		/// amount moved. The target gets the news, a revenge and a message. A steal from a target protected by
		/// its Immunity is refused: it moves nothing and answers 0.
		/// </summary>
		private JObject StealTarget(Call call)
		{
			JObject json = call.Json;
			J.Set(call.Player, "PlayerStatus.GameStatus", J.Number(J.Num(json, "GameStatus")));
			string targetId = J.Str(json, "Target");
			double amount = Rob(call.PlayerId, targetId, J.Num(json, "Cash"));
			return new JObject { { "result", (long)amount } };
		}

		private double Rob(string thiefId, string targetId, double cash)
		{
			JObject target = GetPlayer(targetId);
			if (target == null || targetId == thiefId)
			{
				throw new ServerError("Target", "NOT_FOUND");
			}
			if (J.Num(J.Obj(target, "PlayerStatus"), "Immunity") > Now)
			{
				return 0;
			}
			double amount = Math.Floor(Math.Max(0, Math.Min(cash, J.Num(Resources(target), "Cash"))));
			J.Add(Resources(target), "Cash", -amount);
			J.Add(Resources(GetPlayer(thiefId)), "Cash", amount);
			J.Add(J.Obj(target, "Analytics"), "StolenGoldToLog", amount);
			AddRevenge(target, thiefId, amount);
			AddNews(targetId, "StealNews", thiefId, new JObject { { "Cash", J.Number(amount) } });
			Push(targetId, new JObject { { "code", Robbed }, { "name", NameOf(GetPlayer(thiefId)) }, { "amount", J.Number(amount) } });
			return amount;
		}

		// ---- helpers

		/// <summary>
		/// The island's slot of a building (the game numbers the slots by building type).
		/// </summary>
		private static int Slot(JObject island, int buildingId)
		{
			JArray buildings = J.Arr(island, "Buildings");
			if (buildingId < 0 || buildingId >= buildings.Count)
			{
				throw new ServerError("BuildingId", "NOT_FOUND");
			}
			while (J.Arr(island, "Damaged").Count < buildings.Count)
			{
				J.Arr(island, "Damaged").Add(false);
			}
			return buildingId;
		}

		private static JObject CompletedIslandOf(JObject player, int islandId)
		{
			JObject completed = J.Obj(J.Obj(player, "CompletedIsland"), islandId.ToString());
			if (completed["Id"] == null)
			{
				completed["Id"] = islandId;
				completed["Workers"] = 0;
				completed["FriendsWorkers"] = new JArray();
			}
			return completed;
		}

		private static JArray Filled(int count, JToken value)
		{
			JArray list = new JArray();
			for (int i = 0; i < count; i++)
			{
				list.Add(value.DeepClone());
			}
			return list;
		}
	}
}
