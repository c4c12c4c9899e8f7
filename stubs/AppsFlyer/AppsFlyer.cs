// Stand-in for the AppsFlyer SDK for Unity (the global static class AppsFlyer): nothing is sent
// anywhere; the keys, the init call and each event are written to the log as they are given.
// No attribution data comes back, so the callback object named at init gets no message.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AppsFlyer
{
	public static void setAppsFlyerKey(string key)
	{
		Debug.Log("AppsFlyer: dev key " + key);
	}

	public static void setAppID(string appleAppId)
	{
		Debug.Log("AppsFlyer: app id " + appleAppId);
	}

	public static void init(string devKey, string callbackObject)
	{
		Debug.Log("AppsFlyer: init with dev key " + devKey + ", callbacks to " + callbackObject);
	}

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		List<string> values = new List<string>();
		foreach (KeyValuePair<string, string> pair in eventValues)
		{
			values.Add(pair.Key + "=" + pair.Value);
		}
		Debug.Log("AppsFlyer: event " + eventName + " {" + string.Join(", ", values) + "}");
	}
}
