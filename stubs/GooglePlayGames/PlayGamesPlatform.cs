// Stand-in for Google Play Games for Unity (GooglePlayGames.PlayGamesPlatform): activates as the
// active social platform, but there is no Google account here, so nobody is signed in, a sign-in
// fails on a later frame and no server auth code is handed out.
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		static PlayGamesPlatform s_instance;

		readonly PlayGamesLocalUser m_localUser;
		PlayGamesClientConfiguration m_configuration;

		public static bool DebugLogEnabled { get; set; }

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = new PlayGamesPlatform(PlayGamesClientConfiguration.DefaultConfiguration);
				}
				return s_instance;
			}
		}

		PlayGamesPlatform(PlayGamesClientConfiguration configuration)
		{
			m_configuration = configuration;
			m_localUser = new PlayGamesLocalUser(this);
		}

		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			if (s_instance == null)
			{
				s_instance = new PlayGamesPlatform(configuration);
			}
			else
			{
				s_instance.m_configuration = configuration;
			}
		}

		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			Log("activated (" + Instance.m_configuration + ")");
			return Instance;
		}

		public ILocalUser localUser
		{
			get { return m_localUser; }
		}

		public bool IsAuthenticated()
		{
			return false;
		}

		public string GetUserId()
		{
			return "";
		}

		public string GetUserDisplayName()
		{
			return "";
		}

		public void Authenticate(Action<bool> callback)
		{
			Log("sign-in failed: no Google account on this device");
			Engine.After(0, delegate ()
			{
				callback(false);
			});
		}

		// Not signed in, so no code: the callback gets null, on a later frame.
		public void GetAnotherServerAuthCode(bool reAuthenticate, Action<string> callback)
		{
			Log("GetAnotherServerAuthCode: not signed in");
			Engine.After(0, delegate ()
			{
				callback(null);
			});
		}

		public void SignOut()
		{
			Log("signed out");
		}

		public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
		{
			Log("LoadUsers [" + string.Join(", ", userIDs) + "]: not signed in, none loaded");
			Engine.After(0, delegate ()
			{
				callback(new IUserProfile[0]);
			});
		}

		static void Log(string text)
		{
			if (DebugLogEnabled)
			{
				Debug.Log("PlayGamesPlatform: " + text);
			}
		}
	}
}
