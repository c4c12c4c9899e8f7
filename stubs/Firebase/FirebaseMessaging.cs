// Stand-in for the Firebase SDK's Firebase.Messaging (FirebaseMessaging, TokenReceivedEventArgs):
// there is no push service here, so no registration token is ever received.
using System;
using UnityEngine;

namespace Firebase.Messaging
{
	public class TokenReceivedEventArgs : EventArgs
	{
		public string Token { get; private set; }

		public TokenReceivedEventArgs(string token)
		{
			Token = token;
		}
	}

	public static class FirebaseMessaging
	{
		static EventHandler<TokenReceivedEventArgs> s_tokenReceived;

		// Listeners are kept, but nothing raises the event.
		public static event EventHandler<TokenReceivedEventArgs> TokenReceived
		{
			add
			{
				Debug.Log("Firebase Messaging: token listener added (no push service here, so no token comes)");
				s_tokenReceived += value;
			}
			remove { s_tokenReceived -= value; }
		}
	}
}
