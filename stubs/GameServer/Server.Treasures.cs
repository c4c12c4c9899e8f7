// Part of the game-server stand-in (in-process, see Server.cs): the treasure room: keys and their timer, the
// chests won (Treasures.ChestSlots, by chest name) and the old chests (Treasures.Chests, a count per chest type).
using System;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		/// <summary>
		/// Stores the keys held (intValue1) and the seconds counted towards the next key (intValue2).
		/// </summary>
		private JObject UpdateKeys(Call call)
		{
			J.Set(call.Player, "UserResources.Keys", J.Number(call.Number("intValue1")));
			JObject treasures = J.Obj(call.Player, "Treasures");
			treasures["KeySeconds"] = J.Number(call.Number("intValue2"));
			treasures["LastInteraction"] = J.Number(Now);
			return null;
		}

		/// <summary>
		/// Adds the chests just won (ChestSlots) after the stored ones, and stores the cash spent towards the next
		/// one and the index in the drop cycle.
		/// </summary>
		private JObject UpdateRegularChests(Call call)
		{
			JObject json = call.Json;
			JObject treasures = J.Obj(call.Player, "Treasures");
			JArray slots = J.Arr(treasures, "ChestSlots");
			foreach (string chest in StringList(json["ChestSlots"]))
			{
				slots.Add(chest);
			}
			treasures["MoneySpent"] = J.Number(J.Num(json, "MoneySpent"));
			treasures["IndexProgress"] = J.Number(J.Num(json, "IndexProgress"));
			return Parts(call.Player, "Treasures");
		}

		/// <summary>
		/// Adds OldChests (a change per chest type) to the old chests and the RegularChests to the chests won.
		/// </summary>
		private JObject MoveOldChestsToRegularChest(Call call)
		{
			JObject json = call.Json;
			JObject treasures = J.Obj(call.Player, "Treasures");
			AddCounts(J.Arr(treasures, "Chests"), json["OldChests"] as JArray);
			JArray slots = J.Arr(treasures, "ChestSlots");
			foreach (string chest in StringList(json["RegularChests"]))
			{
				slots.Add(chest);
			}
			return Parts(call.Player, "Treasures");
		}

		/// <summary>
		/// Exchanges the chest at position NewChest (the one just won, after the slots) with the one in slot
		/// OldChest, which becomes the chest in hand.
		/// </summary>
		private JObject SwapRegularChest(Call call)
		{
			JObject json = call.Json;
			JArray slots = J.Arr(J.Obj(call.Player, "Treasures"), "ChestSlots");
			int slot = (int)J.Num(json, "OldChest");
			int won = (int)J.Num(json, "NewChest");
			if (slot < 0 || slot >= slots.Count || won < 0 || won >= slots.Count)
			{
				throw new ServerError("ChestSlots", "NOT_FOUND");
			}
			JToken kept = slots[slot];
			slots[slot] = slots[won].DeepClone();
			slots[won] = kept.DeepClone();
			return Parts(call.Player, "Treasures");
		}

		/// <summary>
		/// Drops the last won chest of that kind.
		/// </summary>
		private JObject DiscardRegularChest(Call call)
		{
			RemoveChest(call.Player, J.Str(call.Json, "Chest"), true);
			return Parts(call.Player, "Treasures");
		}

		/// <summary>
		/// Opens an old chest: adds its contents (UserResources), spends the Keys and changes the old chests'
		/// counts by Chests.
		/// </summary>
		private JObject OpenChest(Call call)
		{
			JObject json = call.Json;
			AddChecked(call.Player, json["UserResources"] as JObject);
			Spend(call.Player, "Keys", J.Num(json, "Keys"));
			AddCounts(J.Arr(J.Obj(call.Player, "Treasures"), "Chests"), json["Chests"] as JArray);
			return Parts(call.Player, "UserResources");
		}

		/// <summary>
		/// Opens a won chest: adds its contents (UserResources, with the keys spent as a negative Keys) and
		/// drops the first won chest of that kind.
		/// </summary>
		private JObject OpenRegularChest(Call call)
		{
			JObject json = call.Json;
			RemoveChest(call.Player, J.Str(json, "Chest"), false);
			AddChecked(call.Player, json["UserResources"] as JObject);
			return Parts(call.Player, "UserResources", "Treasures");
		}

		/// <summary>
		/// Counts a purchase's price in cash towards the next chest (Treasures.MoneySpent, which the game
		/// measures against Chest_IndexValue).
		/// </summary>
		private static void AddMoneySpent(JObject player, double price)
		{
			J.Add(J.Obj(player, "Treasures"), "MoneySpent", Math.Max(0, price));
		}

		private static void RemoveChest(JObject player, string chest, bool last)
		{
			JArray slots = J.Arr(J.Obj(player, "Treasures"), "ChestSlots");
			for (int n = 0; n < slots.Count; n++)
			{
				int i = last ? slots.Count - 1 - n : n;
				if (slots[i].ToString() == chest)
				{
					slots.RemoveAt(i);
					return;
				}
			}
			throw new ServerError("Chest", "NOT_FOUND");
		}

		private static void AddCounts(JArray counts, JArray changes)
		{
			if (changes == null)
			{
				return;
			}
			for (int i = 0; i < changes.Count; i++)
			{
				while (counts.Count <= i)
				{
					counts.Add(0);
				}
				counts[i] = J.Number(counts[i].Value<double>() + changes[i].Value<double>());
			}
		}
	}
}
