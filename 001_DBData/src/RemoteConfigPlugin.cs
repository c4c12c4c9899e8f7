/*
 * Lazily creates one persistent Unity object that wraps Firebase Remote Config. Fetched values
 * become visible only after the coroutine started by LoadRemoteConfig activates them.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Firebase.RemoteConfig;

using UnityEngine;

public class RemoteConfigPlugin : MonoBehaviour {
    private static RemoteConfigPlugin instance;

    public RemoteConfigPlugin () {

    }

    public static RemoteConfigPlugin Instance {
        get {
            if (instance == null) {
                var go = new GameObject("RemoteConfigPlugin");
                instance = go.AddComponent<RemoteConfigPlugin>();

                DontDestroyOnLoad(go);

				// The version default is the app's own version, so MetaDB.CurVersion returns it
				// until a fetch is activated.
				var defaultValues = new Dictionary<string, object>();
				defaultValues.Add("version", Application.version);
                FirebaseRemoteConfig.SetDefaults(defaultValues);

				Debug.Log(" LoadRemoteConfig " + defaultValues["version"]);
            }
            return instance;
        }
    }

    public void LoadRemoteConfig (Action onComplete) {
        StartCoroutine(FetchAndApply(onComplete));
    }

    IEnumerator FetchAndApply (Action onComplete) {
        var fetchTask = FirebaseRemoteConfig.FetchAsync();
        // Polls once per frame; activation and onComplete follow once the task has finished, in
        // any end state.
        while (!fetchTask.IsCompleted) {
            yield return null;
        }

		Debug.Log(" FirebaseRemoteConfig.ActivateFetched() ");
		FirebaseRemoteConfig.ActivateFetched();
        onComplete();
    }

    public string GetStringValue (string key) {
        // Reads the active value for the key, and each read is also logged.
        var value = FirebaseRemoteConfig.GetValue(key, null).StringValue;
        Debug.Log(" FirebaseRemoteConfig " + key + " :" + value);
        return value;
    }
}
