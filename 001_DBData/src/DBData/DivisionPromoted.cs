/*
 * Parses a promotion result: whether the player was promoted, the previous division and a nested
 * leaderboard configuration. Absent keys leave PreviousDivision at -1 and LeaderboardConfig as an
 * empty default configuration.
 */
namespace DBData
{
	public class DivisionPromoted
	{
		public bool Promoted;
		/// <summary>
		/// -1 marks that no previous division was given in the JSON.
		/// </summary>
		public int PreviousDivision = -1;
		public LeaderboardConfig LeaderboardConfig = new LeaderboardConfig();

		public static DivisionPromoted FromJson(string json)
		{
			DivisionPromoted divisionPromoted = new DivisionPromoted();

			if (!string.IsNullOrEmpty(json))
			{
				JSONObject jObject = JSONObject.Create(json);

				if (JMng._JMng.HasField("Promoted", jObject))
				{
					divisionPromoted.Promoted = JMng._JMng.GetBoolField("Promoted", jObject);
				}

				if (JMng._JMng.HasField("PreviousDivision", jObject))
				{
					divisionPromoted.PreviousDivision = JMng._JMng.GetIntField("PreviousDivision", jObject);
				}

				if (JMng._JMng.HasField("LeaderboardConfig", jObject))
				{
					// The nested object is turned back into text and handed to
					// LeaderboardConfig.FromJson, which applies its own defaults for missing keys.
					divisionPromoted.LeaderboardConfig = DBData.LeaderboardConfig.FromJson(JMng._JMng.GetJSONObject("LeaderboardConfig", jObject).ToString());
				}
			}

			return divisionPromoted;
		}
	}
}
