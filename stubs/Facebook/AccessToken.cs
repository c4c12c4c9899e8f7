// Stand-in for the Facebook SDK's Facebook.Unity.AccessToken: the token of the logged-in user.
// Nobody logs in here, so CurrentAccessToken stays null.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; private set; }

		public string UserId { get; private set; }

		public IEnumerable<string> Permissions { get; private set; }
	}
}
