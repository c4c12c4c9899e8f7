// Stand-in for Google Play Games for Unity's GooglePlayGames.PlayGamesLocalUser: the local user of
// PlayGamesPlatform, never signed in here.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesLocalUser : ILocalUser
	{
		readonly PlayGamesPlatform m_platform;

		internal PlayGamesLocalUser(PlayGamesPlatform platform)
		{
			m_platform = platform;
		}

		public void Authenticate(Action<bool> callback)
		{
			m_platform.Authenticate(callback);
		}

		public bool authenticated
		{
			get { return m_platform.IsAuthenticated(); }
		}

		public string userName
		{
			get { return m_platform.GetUserDisplayName(); }
		}

		public string id
		{
			get { return m_platform.GetUserId(); }
		}

		public UserState state
		{
			get { return authenticated ? UserState.Online : UserState.Offline; }
		}

		public Texture2D image
		{
			get { return null; }
		}
	}
}
