using UnityEngine;

public class SaveAndLoadPreferences : MVCElement {


	public static SaveAndLoadPreferences instance;

	/// <summary>
	/// The most recent Awake overwrites the static instance. DontDestroyOnLoad keeps this object
	/// alive across scene loads.
	/// </summary>
	void Awake () {
		instance = this;
        DontDestroyOnLoad(gameObject);
		CreateAllPlayerPreferences ();
	}

	void CreateAllPlayerPreferences () {
	}

	// Example of set function for player preferences
	public void SetPlayerPrefValue (string desiredString) {
		PlayerPrefs.SetString (PreferencesConstants.playerPrefName, desiredString);
	}

	// Example of get function for player preferences
	public string GetPlayerPrefValue () {
		return PlayerPrefs.GetString (PreferencesConstants.playerPrefName);
	}
}
