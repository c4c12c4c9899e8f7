// Stand-in for Unity's UnityEngine.Social: the front to the active social platform.
// Until a platform (such as Google Play Games) makes itself active, the platform is one where
// nobody is signed in and a sign-in fails.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		static ISocialPlatform s_active;

		public static ISocialPlatform Active
		{
			get
			{
				if (s_active == null)
				{
					s_active = new Local();
				}
				return s_active;
			}
			set { s_active = value; }
		}

		public static ILocalUser localUser
		{
			get { return Active.localUser; }
		}

		public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
		{
			Active.LoadUsers(userIDs, callback);
		}
	}
}
