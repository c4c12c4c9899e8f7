/*
 * Parses the list of rooms a player is active in. Leaderboards.FromJson walks the ActiveRooms
 * array and builds an ActiveRoom from each element, in order. Each ActiveRoom keeps defaults for
 * any key it lacks.
 */
using System.Collections.Generic;

namespace DBData
{
	public class Leaderboards
	{
		/// <summary>
		/// Initialised here so it is empty rather than null when the JSON has no ActiveRooms key.
		/// </summary>
		public List<ActiveRoom> ActiveRooms = new List<ActiveRoom>();

		public static Leaderboards FromJson(string json)
		{
			// Unlike the sibling parsers, this builds the JSONObject with its constructor and does
			// not check for a null or empty string first.
			JSONObject jObject = new JSONObject(json);
			Leaderboards leaderboards = new Leaderboards();

			if (JMng._JMng.HasField("ActiveRooms", jObject))
			{
				List<JSONObject> jJoinedRooms = JMng._JMng.GetJObjectList("ActiveRooms", jObject);
				for (int i = 0; i < jJoinedRooms.Count; i++)
				{
					leaderboards.ActiveRooms.Add(ActiveRoom.FromJson(jJoinedRooms[i]));
				}
			}

			return leaderboards;
		}

		/// <summary>
		/// Per-room summary. Id and Name default to empty strings and Division to -1 when their
		/// keys are absent.
		/// </summary>
		public class ActiveRoom
		{
			public string Id = string.Empty;
			public string Name = string.Empty;
			public int Division = -1;
			public double EndSeasonDate;
			/// <summary>
			/// False unless the JSON sets it.
			/// </summary>
			public bool EndRewardReceived;

			public static ActiveRoom FromJson(JSONObject jObc)
			{
				ActiveRoom joinedRoom = new ActiveRoom();

				if (JMng._JMng.HasField("Id", jObc))
				{
					joinedRoom.Id = JMng._JMng.GetStringField("Id", jObc);
				}

				if (JMng._JMng.HasField("Name", jObc))
				{
					joinedRoom.Name = JMng._JMng.GetStringField("Name", jObc);
				}

				if (JMng._JMng.HasField("Division", jObc))
				{
					joinedRoom.Division = JMng._JMng.GetIntField("Division", jObc);
				}

				if (JMng._JMng.HasField("EndSeasonDate", jObc))
				{
					joinedRoom.EndSeasonDate = JMng._JMng.GetDoubleField("EndSeasonDate", jObc);
				}

				if (JMng._JMng.HasField("EndRewardReceived", jObc))
				{
					joinedRoom.EndRewardReceived = JMng._JMng.GetBoolField("EndRewardReceived", jObc);
				}

				return joinedRoom;
			}
		}
	}
}
