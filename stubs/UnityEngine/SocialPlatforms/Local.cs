// Stand-in for Unity's default social platform (UnityEngine.SocialPlatforms.Local), active until
// another platform takes its place: there is no account on this machine, so nobody is signed in,
// a sign-in fails and no users are found.
using System;

namespace UnityEngine.SocialPlatforms
{
	public class Local : ISocialPlatform
	{
		readonly LocalUser m_localUser = new LocalUser();

		public ILocalUser localUser
		{
			get { return m_localUser; }
		}

		public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
		{
			callback(new IUserProfile[0]);
		}

		class LocalUser : ILocalUser
		{
			public string userName
			{
				get { return ""; }
			}

			public string id
			{
				get { return ""; }
			}

			public UserState state
			{
				get { return UserState.Offline; }
			}

			public Texture2D image
			{
				get { return null; }
			}

			public bool authenticated
			{
				get { return false; }
			}

			public void Authenticate(Action<bool> callback)
			{
				Debug.Log("Social.localUser.Authenticate: no account, not signed in");
				callback(false);
			}
		}
	}
}
