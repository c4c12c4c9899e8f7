/// <summary>
/// Holds the single PlayerPrefs key under which PlayerPrefsManager writes and reads its string.
/// </summary>
public class PreferencesConstants
{
    public const string playerPrefName = "PlayerPref_Constant";
}
