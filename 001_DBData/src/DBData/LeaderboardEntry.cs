/*
 * Parses a player's leaderboard score, last interaction time and global rank from JSON. It orders
 * entries by score alone, so sorting a list of them puts the smallest Value first.
 */
namespace DBData
{
	public class LeaderboardEntry : System.IComparable<LeaderboardEntry>
	{
		public int Value;
		public double LastInteraction;
		public int GlobalRank;

		public static LeaderboardEntry FromJson(string json)
		{
			LeaderboardEntry entry = new LeaderboardEntry();
			if (!string.IsNullOrEmpty(json))
			{
				JSONObject jObject = JSONObject.Create(json);

				if (JMng._JMng.HasField("Value", jObject))
				{
					entry.Value = JMng._JMng.GetIntField("Value", jObject);
				}

				if (JMng._JMng.HasField("LastInteraction", jObject))
				{
					entry.LastInteraction = JMng._JMng.GetDoubleField("LastInteraction", jObject);
				}

				if (JMng._JMng.HasField("GlobalRank", jObject))
				{
					entry.GlobalRank = JMng._JMng.GetIntField("GlobalRank", jObject);
				}
			}

			return entry;
		}

		public int CompareTo(LeaderboardEntry other)
		{
			// Ties in Value compare as equal (0) no matter what LastInteraction or GlobalRank
			// hold. Comparing 5 with 9 gives a negative result.
			return Value.CompareTo(other.Value);
		}
	}
}
