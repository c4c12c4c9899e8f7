// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB): no network and nobody logged in.
// Init calls back on a later frame; a login is cancelled; Graph calls, app requests and shares fail
// or are cancelled as they would offline; ActivateApp and LogPurchase log what they are given.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod
	{
		GET,
		POST,
		DELETE
	}

	public static class FB
	{
		static bool s_initialized;

		public static bool IsInitialized
		{
			get { return s_initialized; }
		}

		// Nobody is ever logged in: there is no Facebook here.
		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		public static void Init(InitDelegate onInitComplete = null)
		{
			Engine.After(0, delegate ()
			{
				s_initialized = true;
				Debug.Log("FB.Init: initialised");
				if (onInitComplete != null)
				{
					onInitComplete();
				}
			});
		}

		public static void ActivateApp()
		{
			Debug.Log("FB.ActivateApp");
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			Debug.Log("FB.LogInWithReadPermissions " + Join(permissions) + ": cancelled");
			Answer(callback, FacebookResult.Cancel());
		}

		public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			Debug.Log("FB.LogInWithPublishPermissions " + Join(permissions) + ": cancelled");
			Answer(callback, FacebookResult.Cancel());
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
		{
			Debug.Log("FB.API " + method + " " + query + ": offline");
			Answer(callback, FacebookResult.Fail("Network unavailable: no connection to graph.facebook.com"));
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			Debug.Log("FB.AppRequest \"" + message + "\" to " + Join(to) + " data \"" + data + "\": cancelled");
			Answer(callback, FacebookResult.Cancel());
		}

		public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
		{
			Debug.Log("FB.FeedShare " + link + " \"" + linkName + "\": cancelled");
			Answer(callback, FacebookResult.Cancel());
		}

		public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
		{
			string text = "FB.LogPurchase " + logPurchase + " " + currency;
			if (parameters != null)
			{
				foreach (KeyValuePair<string, object> pair in parameters)
				{
					text += " " + pair.Key + "=" + pair.Value;
				}
			}
			Debug.Log(text);
		}

		// The SDK answers from its native side, so the callback comes on a later frame.
		static void Answer<T>(FacebookDelegate<T> callback, T result) where T : IResult
		{
			if (callback != null)
			{
				Engine.After(0, delegate ()
				{
					callback(result);
				});
			}
		}

		static string Join(IEnumerable<string> items)
		{
			return items == null ? "[]" : "[" + string.Join(", ", items) + "]";
		}
	}
}
