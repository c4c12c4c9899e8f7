/*
 * Keeps install-attribution values (campaign, media source, adset, friend code, user cost) on one
 * scene instance, exposes them through static properties, and sends analytics events to Flurry and
 * AppsFlyer. Start stores that instance and configures Unity bug reporting. Every static property
 * dereferences the instance, so none of them can be used before Start has run. LogError splits
 * long stack traces into chunks and passes them to LogEvent, which adds the metadata version and
 * island number before sending. SetAttributionParams and SetLinkParams parse JSON payloads into
 * the static properties, and SetLinkParams can also answer a friend invite.
 */
using System.Collections.Generic;

using System;

using UnityEngine;





public class AnalyticsPlugin : MonoBehaviour

{

    private static AnalyticsPlugin instance;



    /// <summary>
    /// The Flurry wrapper is looked up through the cross-scene singleton on every access instead of
    /// being stored in a field.
    /// </summary>
    private static KHD.FlurryAnalytics m_flurry

	{

		get

		{

			return KHD.SingletonCrossSceneAutoCreate<KHD.FlurryAnalytics>.Instance;

		}

    }



	/// <summary>
	/// These defaults stay in place until SetAttributionParams finds the matching JSON field.
	/// </summary>
	private string linkCampaign = "Organic";

	private string linkMediaSource = "Store";

	private string linkAdset = "None";

	private string linkFriendCode = string.Empty;



	/// <summary>
	/// Reads and writes go to the stored instance. Until Start assigns it, the instance is null and
	/// any access throws NullReferenceException.
	/// </summary>
	public static string LinkMediaSource

	{

		get

		{

			return instance.linkMediaSource;

		}

		set

		{

			instance.linkMediaSource = value;

		}

	}

	public static string LinkCampaign

	{

		get

		{

			return instance.linkCampaign;

		}

		set

		{

			instance.linkCampaign = value;

		}

	}

	public static string LinkAdset

	{

		get

		{

			return instance.linkAdset;

		}

		set

		{

			instance.linkAdset = value;

		}

	}

    /// <summary>
    /// Filled from "cost_cents_USD" by SetAttributionParams and stays 0 otherwise.
    /// </summary>
    double userCost;

    public static double UserCost

    {

        get

        {

            return instance.userCost;

        }

        set

        {

            instance.userCost = value;

        }

    }

	public static string LinkFriendCode {

		get {

			return instance.linkFriendCode;

		}

		set {

			instance.linkFriendCode = value;

		}

	}



	// Use this for initialization

	void Start () 
	{

		// Every static accessor in this class uses this reference. If several components call
		// Start, the last one to run is the one used.
		instance = this;

		Unity.Cloud.BugReporting.Plugin.UnityBugReporting.Configure();

		unityBugReportingUpdater = new Unity.Cloud.BugReporting.Plugin.UnityBugReportingUpdater();

	}



	/// <summary>
	/// The parameters match Unity's log callback shape: condition, stack trace and LogType. Only
	/// Error and Exception entries are forwarded, and they are sent as an "Error" event.
	/// </summary>
	static public void LogError(string condition, string stacktrace, LogType type)

	{

		if (type == LogType.Error || type == LogType.Exception)

		{

			// The stack trace is cut into 255-character chunks, with at most 5 kept. For example,
			// 600 characters gives ceil(2.35) = 3 parts. An empty trace gives 0 parts, and
			// anything past 1275 characters is dropped.
			int stactraceParts = Mathf.CeilToInt(stacktrace.Length / 255.0f);

			int stactraceMaxParts = Mathf.Min(stactraceParts, 5);



			Dictionary<string, string> analyticsParams = new Dictionary<string, string>
			{

				{"server", VersionManager.CurrentServerType.ToString()},

				{"id", GamesparksPlugin.Instance.UserID},

				{"condition", condition}

			};



			// Chunks are stored under the keys stacktrace0 to stacktrace4, and the last one takes
			// whatever remains. For 600 characters the chunks are 255, 255 and 90 long.
			for (int i = 0; i < stactraceMaxParts; i++)

				analyticsParams.Add("stacktrace" + i, stacktrace.Substring(i * 255, Mathf.Min(stacktrace.Length - i * 255, 255)));

			LogEvent("Error", analyticsParams);

		}

	}



	private Unity.Cloud.BugReporting.Plugin.UnityBugReportingUpdater unityBugReportingUpdater;

	/// <summary>
	/// Takes a 512x512 screenshot, then builds the report, tags it with the platform and server
	/// type plus the user ID, and sends it. The send callback ignores the result.
	/// </summary>
	static private void SendBugReport(LogType type)

	{

		Unity.Cloud.BugReporting.Plugin.UnityBugReporting.CurrentClient.TakeScreenshot(512, 512, delegate(Unity.Cloud.BugReporting.BugReportScreenshot s)

		{

			Unity.Cloud.BugReporting.Plugin.UnityBugReporting.CurrentClient.CreateBugReport(delegate(Unity.Cloud.BugReporting.BugReport br)

			{

				string platformName = "Unknown";

				string platformVersion = "0.0";

				// Looks up the Platform and Version entries in the device metadata. If neither is
				// found, the dimension becomes "Unknown.0.0".
				foreach (Unity.Cloud.BugReporting.BugReportNamedValue value in br.DeviceMetadata)

				{

					if (value.Name == "Platform")

						platformName = value.Value;

					if (value.Name == "Version")

						platformVersion = value.Value;

				}

				br.Dimensions.Add(new Unity.Cloud.BugReporting.BugReportNamedValue("Platform.Version", string.Format("{0}.{1}", platformName, platformVersion)));

				br.Dimensions.Add(new Unity.Cloud.BugReporting.BugReportNamedValue("Version.Version", VersionManager.CurrentServerType.ToString()));

				br.Summary = type + " " + VersionManager.CurrentServerType.ToString();

				br.Fields.Add(new Unity.Cloud.BugReporting.BugReportNamedValue() { Name = "UserID", Value = GamesparksPlugin.Instance.UserID });

				Unity.Cloud.BugReporting.Plugin.UnityBugReporting.CurrentClient.SendBugReport(br, delegate(bool success, Unity.Cloud.BugReporting.BugReport br2)

				{

					

				});

			});

		});

	}



	/// <summary>
	/// The caller's dictionary is modified in place. Dictionary.Add throws ArgumentException if it
	/// already has "Metadata_Version" or "Island", so the same dictionary can't be passed in twice.
	/// </summary>
	static public void LogEvent(string name, Dictionary<string, string> parameters)
	{
		parameters.Add("Metadata_Version", MetaDB.CurVersion);

		// The island number is added only once the application exists and has finished starting,
		// since the player island model is read through it.
		if (MVCApplication.instance && MVCApplication.instance.StartCompleted)

			parameters.Add("Island", MVCApplication.instance.model.IslandsModel.PlayerIsland.IslandNumber.ToString());

		m_flurry.LogEventWithParameters(name, parameters);
        
        AppsFlyer.trackRichEvent(name, parameters);
	}



	/// <summary>
	/// Adds the same metadata as LogEvent, with the same duplicate-key rule, but sends only to
	/// AppsFlyer.
	/// </summary>
	static public void LogAppsFlyerOnly(string name, Dictionary<string, string> parameters)
	{
		parameters.Add("Metadata_Version", MetaDB.CurVersion);

		if (MVCApplication.instance && MVCApplication.instance.StartCompleted)

            parameters.Add("Island", MVCApplication.instance.model.IslandsModel.PlayerIsland.IslandNumber.ToString());

        AppsFlyer.trackRichEvent(name, parameters);

	}

	/// <summary>
	/// A null or empty payload changes nothing. Each property is overwritten only when its key is
	/// present, so missing keys keep their previous or default values.
	/// </summary>
	static public void SetAttributionParams(string json)
	{
		if (!string.IsNullOrEmpty(json))
		{
			JSONObject jsonObject = JSONObject.Create(json);
			if (JMng._JMng.HasField("campaign", jsonObject))
			{
				LinkCampaign = JMng._JMng.GetStringField("campaign", jsonObject);
			}

			if (JMng._JMng.HasField("media_source", jsonObject))
			{
				LinkMediaSource = JMng._JMng.GetStringField("media_source", jsonObject);
			}

			if (JMng._JMng.HasField("af_app_invites", jsonObject))
			{
				LinkFriendCode = JMng._JMng.GetStringField("af_app_invites", jsonObject);
			}

            if (JMng._JMng.HasField("cost_cents_USD", jsonObject))
            {
                UserCost = JMng._JMng.GetDoubleField("cost_cents_USD", jsonObject);
            }
		}

	}



	static public void SetLinkParams(string json)
	{
		if (!string.IsNullOrEmpty(json))
		{
			JSONObject jsonObject = JSONObject.Create(json);
			if (JMng._JMng.HasField("link", jsonObject))
			{
				string link = JMng._JMng.GetStringField("link", jsonObject);

				Dictionary<string, string> parameters = new Dictionary<string, string>();
				char[] splitMark = { '?', '&' };
				var defaultgameUrlPluginUpherSplit = link.Split(splitMark, StringSplitOptions.RemoveEmptyEntries);
				char[] splitMark2 = { '=' };
				for (var i = 0; i < defaultgameUrlPluginUpherSplit.Length; ++i)
				{
					// Only the text before the second '=' becomes the value, so "a=1=2" is stored
					// as a/1. A key that appears twice makes Add throw ArgumentException.
					var strs = defaultgameUrlPluginUpherSplit[i].Split(splitMark2);
					if (strs.Length >= 2)
					{
						// Both the key and the value are URL-decoded before they are stored.
						parameters.Add(WWW.UnEscapeURL(strs[0]), WWW.UnEscapeURL(strs[1]));
					}
					else if (strs.Length == 1)
					{
						parameters.Add(WWW.UnEscapeURL(strs[0]), string.Empty);
					}
				}

				foreach (var param in parameters)
				{
					Debug.Log(param.Key + "/" + param.Value);
				}

				// If the key is present, LinkFriendCode is overwritten even when the value is
				// empty.
				if (parameters.ContainsKey("af_app_invites"))
				{
					LinkFriendCode = parameters["af_app_invites"];

					// The code is answered only when gameStatus is at least TUTORIAL_START, then cleared so
					// it is not answered again. Otherwise it stays in LinkFriendCode.
					if (!string.IsNullOrEmpty(LinkFriendCode) && (MVCApplication.instance.gameStatus >= GameStatus.TUTORIAL_START))
					{
						SocialManager.instance.AnswerInviteRequest(LinkFriendCode, true, true, false, null);
						LinkFriendCode = string.Empty;
					}
				}

			}
		}

	}
}
