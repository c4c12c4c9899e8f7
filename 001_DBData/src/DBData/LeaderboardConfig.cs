/*
 * Describes a leaderboard's name, the player's division rank, its season end times and its ordered
 * list of divisions, and parses all of these from JSON. LeaderboardConfig.FromJson handles the
 * top-level keys and hands each element of the Divisions array to Division.FromJson. Division
 * reads its fields straight from the JSONObject rather than through JMng.
 */
using System.Collections.Generic;

namespace DBData
{
	public class LeaderboardConfig
	{
		public string Name;
		public int DivisionRank;
		public List<Division> Divisions;
		public double EndOffSeasonDate;
		public double EndSeasonDate;

		public LeaderboardConfig()
		{
			Name = string.Empty;
			// -1 stands for a rank that the JSON did not provide, unlike 0, which is a real value.
			DivisionRank = -1;
			// The list is created here so FromJson can append to it and callers never meet a null
			// list.
			Divisions = new List<Division>();
			EndOffSeasonDate = 0;
			EndSeasonDate = 0;
		}

		public static LeaderboardConfig FromJson(string json)
		{
			LeaderboardConfig leaderboardConfig = new LeaderboardConfig();

			if (!string.IsNullOrEmpty(json))
			{
				JSONObject jObject = JSONObject.Create(json);

				if (JMng._JMng.HasField("Name", jObject))
				{
					leaderboardConfig.Name = JMng._JMng.GetStringField("Name", jObject);
				}

				if (JMng._JMng.HasField("DivisionRank", jObject))
				{
					leaderboardConfig.DivisionRank = JMng._JMng.GetIntField("DivisionRank", jObject);
				}

				if (JMng._JMng.HasField("EndOffSeasonDate", jObject))
                {
                    leaderboardConfig.EndOffSeasonDate = JMng._JMng.GetDoubleField("EndOffSeasonDate", jObject);
                }

                if (JMng._JMng.HasField("EndSeasonDate", jObject))
				{
					leaderboardConfig.EndSeasonDate = JMng._JMng.GetDoubleField("EndSeasonDate", jObject);
				}

				if (JMng._JMng.HasField("Divisions", jObject))
				{
					// Each array element is parsed and appended in array order, so Divisions[i]
					// matches the i-th JSON entry.
					List<JSONObject> jObjects = JMng._JMng.GetJObjectList("Divisions", jObject);
					for (int i = 0; i < jObjects.Count; i++)
					{
						leaderboardConfig.Divisions.Add(Division.FromJson(jObjects[i]));
					}
				}
			}

			return leaderboardConfig;
		}

		public class Division
		{
			public int value;
			public int playersPerRoom;
			public string joinedDivisionReward;

			public static Division FromJson(JSONObject jObjc)
			{
				Division division = new Division();

				if (jObjc.HasField("value"))
				{
					// The number is cast to int, which truncates toward zero: 2.9 becomes 2.
					division.value = (int)jObjc.GetField("value").n;
				}

				if (jObjc.HasField("playersPerRoom"))
				{
					division.playersPerRoom = (int)jObjc.GetField("playersPerRoom").n;
				}

				if (jObjc.HasField("joinedDivisionReward"))
				{
					// Stays null when the key is absent.
					division.joinedDivisionReward = jObjc.GetField("joinedDivisionReward").str;
				}

				return division;
			}
		}
	}
}
