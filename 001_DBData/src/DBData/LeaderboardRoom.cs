/*
 * Represents one leaderboard room, with its identity, division, players keyed by string,
 * rank-based rewards and season dates, and parses it from JSON. FromJson fills each part only when
 * its key exists. Each player object is turned back into text and parsed by
 * LeaderboardEntry.FromJson. The Rewards array is folded into a dictionary keyed by starting rank.
 */
using System.Collections.Generic;

namespace DBData
{
	public class LeaderboardRoom
	{
		public string Id;
		public string LeaderboardName;
		public int Division;
		public int PlayerCount;
		public Dictionary<string, LeaderboardEntry> Players;
		/// <summary>
		/// Maps an initial rank to its reward string, one entry per distinct rank.
		/// </summary>
		public Dictionary<int, string> Rewards;
		public double StartDate;
		public double EndSeasonDate;

		public LeaderboardRoom()
		{
			Id = string.Empty;
			LeaderboardName = string.Empty;
			Division = 0;
			PlayerCount = 0;
			Players = new Dictionary<string, LeaderboardEntry>();
			Rewards = new Dictionary<int, string>();
			StartDate = 0;
			EndSeasonDate = 0;
		}

		public static LeaderboardRoom FromJson(string json)
		{
			LeaderboardRoom leaderboardRoom = new LeaderboardRoom();
			if (!string.IsNullOrEmpty(json))
			{
				JSONObject jObject = JSONObject.Create(json);

				if (JMng._JMng.HasField("_id", jObject))
				{
					// The id is not a plain string: it is the "$oid" string inside the nested
					// "_id" object.
					leaderboardRoom.Id = JMng._JMng.GetJSONObject("_id", jObject).GetField("$oid").str;
				}

				if (JMng._JMng.HasField("LeaderboardName", jObject))
                {
                    leaderboardRoom.LeaderboardName = JMng._JMng.GetStringField("LeaderboardName", jObject);
                }

				if (JMng._JMng.HasField("Division", jObject))
				{
					leaderboardRoom.Division = JMng._JMng.GetIntField("Division", jObject);
				}

				if (JMng._JMng.HasField("PlayerCount", jObject))
				{
					leaderboardRoom.PlayerCount = JMng._JMng.GetIntField("PlayerCount", jObject);
				}

				if (JMng._JMng.HasField("Players", jObject))
				{
					Dictionary<string, JSONObject> jPlayers = JMng._JMng.GetDicionaryOfJSONObject("Players", jObject);
					foreach (string key in jPlayers.Keys)
					{
						// Assignment through the indexer keeps the JSON keys as the dictionary
						// keys, and each value is its own parsed LeaderboardEntry.
						leaderboardRoom.Players[key] = LeaderboardEntry.FromJson(jPlayers[key].ToString());
					}
				}

				if (JMng._JMng.HasField("Rewards", jObject))
				{
					List<JSONObject> jRewards = JMng._JMng.GetJObjectList("Rewards", jObject);
					foreach (JSONObject jObj in jRewards)
					{
						// Because this assigns through the indexer, a later reward with the same
						// initialRank replaces an earlier one. For example, ranks 1→"a" and then
						// 1→"b" leave Rewards[1] == "b". The rank is truncated to int.
						leaderboardRoom.Rewards[(int)jObj.GetField("initialRank").n] = jObj.GetField("rewards").str;
					}
				}

                if (JMng._JMng.HasField("StartDate", jObject))
                {
                    leaderboardRoom.StartDate = JMng._JMng.GetDoubleField("StartDate", jObject);
                }

                if (JMng._JMng.HasField("EndSeasonDate", jObject))
				{
					leaderboardRoom.EndSeasonDate = JMng._JMng.GetDoubleField("EndSeasonDate", jObject);
				}
            }

			return leaderboardRoom;
		}
	}
}
