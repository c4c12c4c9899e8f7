// Stand-in for the Firebase SDK's Firebase.RemoteConfig (FirebaseRemoteConfig, ConfigValue): there
// is no network, so a fetch fails on a later frame, nothing is activated and every value is the
// default that the game set (or empty when it set none).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.RemoteConfig
{
	public struct ConfigValue
	{
		public string StringValue { get; private set; }

		internal ConfigValue(string value)
		{
			StringValue = value;
		}
	}

	public static class FirebaseRemoteConfig
	{
		static readonly Dictionary<string, object> s_defaults = new Dictionary<string, object>();

		public static void SetDefaults(IDictionary<string, object> defaults)
		{
			s_defaults.Clear();
			foreach (KeyValuePair<string, object> pair in defaults)
			{
				s_defaults[pair.Key] = pair.Value;
			}
		}

		public static Task FetchAsync()
		{
			TaskCompletionSource<object> fetch = new TaskCompletionSource<object>();
			Engine.After(0, delegate ()
			{
				Debug.Log("Firebase Remote Config: fetch failed (no network)");
				fetch.SetException(new Exception("Remote Config fetch failed: no network"));
			});
			return fetch.Task;
		}

		// Nothing was fetched, so nothing is activated.
		public static bool ActivateFetched()
		{
			return false;
		}

		public static ConfigValue GetValue(string key, string configNamespace)
		{
			object value;
			if (s_defaults.TryGetValue(key, out value))
			{
				return new ConfigValue(Convert.ToString(value, CultureInfo.InvariantCulture));
			}
			return new ConfigValue("");
		}
	}
}
