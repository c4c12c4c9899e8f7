// Stand-in for the GameSparks SDK's responses (GameSparks.Api.Responses): typed views over the reply JSON
// that the game-server stand-in sends back.
using System.Collections.Generic;
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
	public class LogEventResponse : GSTypedResponse
	{
		public LogEventResponse(GSData response) : base(response)
		{
		}
	}

	public class AuthenticationResponse : GSTypedResponse
	{
		public AuthenticationResponse(GSData response) : base(response)
		{
		}

		public string AuthToken
		{
			get { return response.GetString("authToken"); }
		}

		public string DisplayName
		{
			get { return response.GetString("displayName"); }
		}

		public bool? NewPlayer
		{
			get { return response.GetBoolean("newPlayer"); }
		}

		public string UserId
		{
			get { return response.GetString("userId"); }
		}

		/// <summary>
		/// The other player that a social sign-in belongs to, when the server refused to switch to it.
		/// </summary>
		public _Player SwitchSummary
		{
			get
			{
				GSData summary = response.GetGSData("switchSummary");
				return summary == null ? null : new _Player(summary);
			}
		}

		public class _Player
		{
			private readonly GSData m_data;

			public _Player(GSData data)
			{
				m_data = data;
			}

			public string Id
			{
				get { return m_data.GetString("id"); }
			}
		}
	}

	public class PushRegistrationResponse : GSTypedResponse
	{
		public PushRegistrationResponse(GSData response) : base(response)
		{
		}
	}

	public class LeaderboardDataResponse : GSTypedResponse
	{
		public LeaderboardDataResponse(GSData response) : base(response)
		{
		}

		public GSEnumerable<_LeaderboardData> Data
		{
			get
			{
				List<_LeaderboardData> entries = new List<_LeaderboardData>();
				List<GSData> list = response.GetGSDataList("data");
				if (list != null)
				{
					foreach (GSData entry in list)
					{
						entries.Add(new _LeaderboardData(entry));
					}
				}
				return new GSEnumerable<_LeaderboardData>(entries);
			}
		}

		/// <summary>
		/// One leaderboard row: the player, the rank (from 1) and the ranked values by name.
		/// </summary>
		public class _LeaderboardData
		{
			private readonly GSData m_data;

			public _LeaderboardData(GSData data)
			{
				m_data = data;
			}

			public string UserId
			{
				get { return m_data.GetString("userId"); }
			}

			public long? Rank
			{
				get { return m_data.GetLong("rank"); }
			}

			public long? GetNumberValue(string name)
			{
				return m_data.GetLong(name);
			}
		}
	}
}
