/*
 * Holds per-player analytics counters and attribution link fields, and builds an instance from
 * JSON text. FromJson starts from a default object and copies in only the keys that are present,
 * so a missing key keeps its default. A null or empty string returns that default object
 * unchanged: all numbers are zero and all link strings are null.
 */
namespace DBData
{
	/// <summary>
	/// Every numeric counter is a double, including the day and session counts that FromJson reads
	/// as integers.
	/// </summary>
	public class Analytics
	{
		/// <summary>
		/// Sets StolenGoldToLog to the same zero a new double field would already hold, so a fresh
		/// instance reports no stolen gold.
		/// </summary>
		public Analytics() 
		{
			StolenGoldToLog = 0;
		}

		/// <summary>
		/// Filled through GetIntField and then widened to double, so any fractional part in the
		/// JSON is lost before the value is stored.
		/// </summary>
		public double DaysPlayed;
		public double DaysPlayedConsecutive;
		public double Session;
		public double PurchasesTotal;
		public double StolenGoldToLog;

		public double SpentBuildingsCoinsOnIsland;
		public double SpentBuildingsGemsOnIsland;
        public double EarnedCoinsOnIsland;
        public double EarnedCoinsOnIslandFromTreasure;
        public double EarnedCoinsOnIslandFromBank;
        public double CoinsStolenOnIsland;
        public double SpinsUsedOnIsland;
        public double UserCost;

        /// <summary>
        /// Stays null unless the JSON has a LinkCampaign key. The same holds for the other Link
        /// fields.
        /// </summary>
        public string LinkCampaign;

        public string LinkMediaSource;
        public string LinkAdset;

        public string LinkFriendCode;          


        public static Analytics FromJson(string json)
		{
			// The object is created before the input check so that empty input still returns a
			// usable instance rather than null.
			Analytics analytics = new Analytics();

			if (!string.IsNullOrEmpty(json))
			{
				JSONObject jObject = JSONObject.Create(json);

				// Each key is checked with HasField before it is read, so a partial payload still
				// parses. For example, {"Session":3} sets only Session to 3.0 and leaves every
				// other field at its default.
				if (JMng._JMng.HasField("DaysPlayed", jObject))
				{
					analytics.DaysPlayed = JMng._JMng.GetIntField("DaysPlayed", jObject);
				}

				if (JMng._JMng.HasField("DaysPlayedConsecutive", jObject))
				{
					analytics.DaysPlayedConsecutive = JMng._JMng.GetIntField("DaysPlayedConsecutive", jObject);
				}

				if (JMng._JMng.HasField("Session", jObject))
				{
					analytics.Session = JMng._JMng.GetIntField("Session", jObject);
				}

				// From StolenGoldToLog onward, numbers are read with GetDoubleField, so fractional
				// values such as 12.5 keep their fraction.
				if (JMng._JMng.HasField("StolenGoldToLog", jObject))
				{
					analytics.StolenGoldToLog = JMng._JMng.GetDoubleField("StolenGoldToLog", jObject);
				}

				if (JMng._JMng.HasField("PurchasesTotal", jObject))
				{
					analytics.PurchasesTotal = JMng._JMng.GetDoubleField("PurchasesTotal", jObject);
				}

				if (JMng._JMng.HasField("SpentBuildingsCoinsOnIsland", jObject))
				{
					analytics.SpentBuildingsCoinsOnIsland = JMng._JMng.GetDoubleField("SpentBuildingsCoinsOnIsland", jObject);
				}

				if (JMng._JMng.HasField("SpentBuildingsGemsOnIsland", jObject))
				{
					analytics.SpentBuildingsGemsOnIsland = JMng._JMng.GetDoubleField("SpentBuildingsGemsOnIsland", jObject);
				}

                if (JMng._JMng.HasField("EarnedCoinsOnIsland", jObject))
                {
                    analytics.EarnedCoinsOnIsland = JMng._JMng.GetDoubleField("EarnedCoinsOnIsland", jObject);
                }

                if (JMng._JMng.HasField("EarnedCoinsOnIslandFromTreasure", jObject))
                {
                    analytics.EarnedCoinsOnIslandFromTreasure = JMng._JMng.GetDoubleField("EarnedCoinsOnIslandFromTreasure", jObject);
                }

                if (JMng._JMng.HasField("EarnedCoinsOnIslandFromBank", jObject))
                {
                    analytics.EarnedCoinsOnIslandFromBank = JMng._JMng.GetDoubleField("EarnedCoinsOnIslandFromBank", jObject);
                }

                if (JMng._JMng.HasField("CoinsStolenOnIsland", jObject))
                {
                    analytics.CoinsStolenOnIsland = JMng._JMng.GetDoubleField("CoinsStolenOnIsland", jObject);
                }

                if (JMng._JMng.HasField("SpinsUsedOnIsland", jObject))
                {
                    analytics.SpinsUsedOnIsland = JMng._JMng.GetDoubleField("SpinsUsedOnIsland", jObject);
                }

                if (JMng._JMng.HasField("UserCost", jObject))
                {
                    analytics.UserCost = JMng._JMng.GetDoubleField("UserCost", jObject);
                } 

                // The four Link values are read as strings and are assigned only when their key
                // exists.
                if (JMng._JMng.HasField("LinkCampaign", jObject))
                {
                    analytics.LinkCampaign = JMng._JMng.GetStringField("LinkCampaign", jObject);
                }

                if (JMng._JMng.HasField("LinkMediaSource", jObject))
                {
                    analytics.LinkMediaSource = JMng._JMng.GetStringField("LinkMediaSource", jObject);
                }

                if (JMng._JMng.HasField("LinkAdset", jObject))
                {
                    analytics.LinkAdset = JMng._JMng.GetStringField("LinkAdset", jObject);
                }

                if (JMng._JMng.HasField("LinkFriendCode", jObject))
                {
                    analytics.LinkFriendCode = JMng._JMng.GetStringField("LinkFriendCode", jObject);
                }
            }

			return analytics;
		}
    }
}
