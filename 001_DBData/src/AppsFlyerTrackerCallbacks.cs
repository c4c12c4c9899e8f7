using UnityEngine;

/// <summary>
/// The object that AppsFlyerPlugin names at init ("AppsFlyerTrackerCallbacks"): the AppsFlyer SDK
/// sends it the install's conversion data and the data of a link that opened the app, each as a
/// JSON string, and it hands them on to AnalyticsPlugin.
/// </summary>
public class AppsFlyerTrackerCallbacks : MonoBehaviour
{
	// Conversion data of the install: campaign, media source, friend code and cost.
	public void didReceiveConversionData(string conversionData)
	{
		AnalyticsPlugin.SetAttributionParams(conversionData);
	}

	public void didReceiveConversionDataWithError(string error)
	{
		Debug.Log("AppsFlyer conversion data error: " + error);
	}

	// The app was opened by a link; its "link" may carry an invite's friend code.
	public void onAppOpenAttribution(string attributionData)
	{
		AnalyticsPlugin.SetLinkParams(attributionData);
	}

	public void onAppOpenAttributionFailure(string error)
	{
		Debug.Log("AppsFlyer open attribution error: " + error);
	}
}
