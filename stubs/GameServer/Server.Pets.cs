// Part of the game-server stand-in (in-process, see Server.cs): pets (level-ups paid in the pet's tokens at the
// configuration's "Pets".<pet>.Price[level] = [bronze, silver, gold]), the active pet, pet quests and the ads
// that skip them.
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		private static readonly string[] s_tokens = { "Bronze", "Silver", "Gold" };

		/// <summary>
		/// Raises the pet one level (one star, Exp, which may move the player in their league room) for the next
		/// level's token price.
		/// </summary>
		private JObject LevelUpPet(Call call)
		{
			JObject player = call.Player;
			string petType = J.Str(call.Json, "PetType") ?? string.Empty;
			JObject pet = J.Obj(J.Obj(player, "Pets"), petType);
			pet["PetType"] = petType;
			int nextLevel = (int)J.Num(pet, "Level") + 1;
			JArray prices = J.Get(ConfigObject("Pets"), petType + ".Price") as JArray;
			if (prices == null || nextLevel >= prices.Count)
			{
				throw new ServerError("PetType", "MAX_LEVEL");
			}
			JArray price = prices[nextLevel] as JArray ?? new JArray();
			for (int i = 0; i < price.Count && i < s_tokens.Length; i++)
			{
				if (J.Num(Resources(player), "P" + petType + s_tokens[i]) < price[i].Value<double>())
				{
					throw new ServerError("UserResources.P" + petType + s_tokens[i], "NOT_ENOUGH");
				}
			}
			int previousDivision = CurrentDivision(player, GlobalLeague);
			for (int i = 0; i < price.Count && i < s_tokens.Length; i++)
			{
				Spend(player, "P" + petType + s_tokens[i], price[i].Value<double>());
			}
			pet["Level"] = nextLevel;
			double stars = J.Num(Resources(player), "Exp");
			J.Add(Resources(player), "Exp", 1);
			PushRankChanges(call.PlayerId, stars);
			JObject reply = Parts(player, "Pets", "UserResources");
			reply["DivisionPromoted"] = DivisionPromoted(player, GlobalLeague, previousDivision);
			return reply;
		}

		private JObject SelectPet(Call call)
		{
			J.Set(call.Player, "PlayerStatus.ActivePet", J.Str(call.Json, "PetType") ?? string.Empty);
			return Parts(call.Player, "PlayerStatus");
		}

		/// <summary>
		/// Stores the pet's quest; a quest skipped by an ad counts the ad watched. An empty quest sent with a
		/// ReloadTimer (a claimed mission) starts the configuration's "MissionCooldown" (s): its ReloadTimer
		/// becomes the time (ms) when the cooldown ends.
		/// </summary>
		private JObject SetPetQuest(Call call)
		{
			JObject json = call.Json;
			JObject quests = J.Obj(call.Player, "UserQuests");
			JObject quest = json["PetQuest"] is JObject ? (JObject)json["PetQuest"].DeepClone() : new JObject();
			if (string.IsNullOrEmpty(J.Str(quest, "Id")) && J.Num(quest, "ReloadTimer") > 0)
			{
				quest["ReloadTimer"] = J.Number(Now + J.Num(m_config, "MissionCooldown") * 1000);
			}
			J.Obj(quests, "PetQuestList")[J.Str(json, "PetType") ?? string.Empty] = quest;
			if (J.Bool(json, "AdsSkipped"))
			{
				J.Add(quests, "AdsAmountWatched", 1);
				quests["AdsLastTimeWatched"] = J.Number(Now);
			}
			return Parts(call.Player, "UserQuests");
		}

		/// <summary>
		/// The ads watched count starts again once the configuration's "PetQuestAdsRefreshTime" (ms) has passed
		/// since the last one.
		/// </summary>
		private JObject UpdateUserAds(Call call)
		{
			JObject quests = J.Obj(call.Player, "UserQuests");
			if (Now >= J.Num(quests, "AdsLastTimeWatched") + J.Num(m_config, "PetQuestAdsRefreshTime"))
			{
				quests["AdsAmountWatched"] = 0;
			}
			return Parts(call.Player, "UserQuests");
		}

		/// <summary>
		/// A configuration value that is an object, or JSON text of one.
		/// </summary>
		private JObject ConfigObject(string key)
		{
			JToken value = m_config[key];
			if (value != null && value.Type == JTokenType.String)
			{
				return JObject.Parse(value.Value<string>());
			}
			return value as JObject ?? new JObject();
		}
	}
}
