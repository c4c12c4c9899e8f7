// Stand-in for Google Play Games for Unity's GooglePlayGames.BasicApi.PlayGamesClientConfiguration
// and its Builder: records what the game asks for at sign-in.
namespace GooglePlayGames.BasicApi
{
	public struct PlayGamesClientConfiguration
	{
		public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();

		public bool IsRequestingEmail { get; private set; }

		public bool IsRequestingAuthCode { get; private set; }

		public bool IsForcingRefresh { get; private set; }

		public bool IsRequestingIdToken { get; private set; }

		public override string ToString()
		{
			return "email " + IsRequestingEmail + ", server auth code " + IsRequestingAuthCode + " (force refresh " + IsForcingRefresh + "), id token " + IsRequestingIdToken;
		}

		public class Builder
		{
			PlayGamesClientConfiguration m_configuration;

			public Builder RequestEmail()
			{
				m_configuration.IsRequestingEmail = true;
				return this;
			}

			public Builder RequestServerAuthCode(bool forceRefresh)
			{
				m_configuration.IsRequestingAuthCode = true;
				m_configuration.IsForcingRefresh = forceRefresh;
				return this;
			}

			public Builder RequestIdToken()
			{
				m_configuration.IsRequestingIdToken = true;
				return this;
			}

			public PlayGamesClientConfiguration Build()
			{
				return m_configuration;
			}
		}
	}
}
