/*
 * Persistent singleton wrapping one PlayerPrefs string stored under
 * PreferencesConstants.playerPrefName.
 */
using UnityEngine;

public class PlayerPrefsManager : MVCElement
{
    public static PlayerPrefsManager instance;

    void Awake()
    {
        // Each Awake overwrites instance, so the most recently awakened copy is the one used.
        instance = this;
        DontDestroyOnLoad(gameObject);
        CreateAllPlayerPreferences();
    }

    void CreateAllPlayerPreferences()
    {
    }

    public void SetPlayerPrefValue(string desiredString)
    {
        // Replaces any previously stored value under the same key.
        PlayerPrefs.SetString(PreferencesConstants.playerPrefName, desiredString);
    }

    /// <summary>
    /// Reads the stored string back.
    /// </summary>
    public string GetPlayerPrefValue()
    {
        return PlayerPrefs.GetString(PreferencesConstants.playerPrefName);
    }
}
