// Stand-in for the AppsFlyer SDK for Unity (the global static class AppsFlyer): nothing is sent
// anywhere; the keys, the init call and each event are written to the log as they are given.
// As the SDK does, on the frame after init it sends the callback object named at init (by SendMessage)
// the install's conversion data: organic, or, when the first start was opened from a link, the link's
// parameters; the install's data is kept on the device (PlayerPrefs) and sent again at each later start.
// A later start opened from a link also gets the link's data (onAppOpenAttribution). OpenLink is the link
// that this start was opened with (null: none); the host sets it.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class AppsFlyer
{
	const string InstallKey = "AppsFlyer_Install";

	public static string OpenLink;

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
		bool firstLaunch = !PlayerPrefs.HasKey(InstallKey);
		if (firstLaunch)
			PlayerPrefs.SetString(InstallKey, (string.IsNullOrEmpty(OpenLink) ? new JObject { { "af_status", "Organic" } } : LinkData("Non-organic", OpenLink)).ToString());
		JObject conversion = JObject.Parse(PlayerPrefs.GetString(InstallKey));
		conversion["is_first_launch"] = firstLaunch;
		string link = OpenLink;
		Engine.After(0f, () =>
		{
			GameObject callbacks = GameObject.Find(callbackObject);
			Debug.Log("AppsFlyer: conversion data " + conversion.ToString(Newtonsoft.Json.Formatting.None) + (firstLaunch || string.IsNullOrEmpty(link) ? "" : ", opened from " + link));
			callbacks.SendMessage("didReceiveConversionData", conversion.ToString(), SendMessageOptions.RequireReceiver);
			if (!firstLaunch && !string.IsNullOrEmpty(link))
				callbacks.SendMessage("onAppOpenAttribution", LinkData(null, link).ToString(), SendMessageOptions.RequireReceiver);
		});
	}

	// the link and each parameter of its query
	static JObject LinkData(string status, string link)
	{
		JObject data = new JObject { { "link", link } };
		if (status != null)
			data["af_status"] = status;
		int query = link.IndexOf('?');
		if (query >= 0)
			foreach (string pair in link.Substring(query + 1).Split('&'))
			{
				string[] parts = pair.Split('=');
				data[Uri.UnescapeDataString(parts[0])] = parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : "";
			}
		return data;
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
