/*
 * On Start, sets the AppsFlyer key and app ID, then initialises the SDK with the name of the
 * callback object.
 */
using UnityEngine;



public class AppsFlyerPlugin : MonoBehaviour

{

	// Use this for initialization

	void Start ()

	{

        AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");

        AppsFlyer.setAppID("YOUR_APP_ID");

        AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY", "AppsFlyerTrackerCallbacks");

	}

}
