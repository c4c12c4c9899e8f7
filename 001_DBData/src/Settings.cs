/*
 * Holds the PlayerPrefs keys for settings and applies the saved sound and music mute states once
 * SoundManager exists; Initialize starts that. GetCurrentLanguage returns the saved language, or
 * on first use saves and returns the system language.
 */
using UnityEngine;
using System.Collections;

public class Settings : MonoBehaviour {
	public const string PP_SoundKey = "Settings_Sound";
	public const string PP_MusicKey = "Settings_Music";
	public const string PP_LanguageKey = "Settings_Language";

	public void Initialize()
	{
		StartCoroutine (this.SetupSound ());
	}

	IEnumerator SetupSound(){
		while (!SoundManager.instance) {
			yield return null;
		}

		// A missing key counts as on, so a fresh install starts with sound and music enabled.
		bool soundOn = PlayerPrefs.GetInt (PP_SoundKey, 1) == 1 ? true : false;
		bool musicOn = PlayerPrefs.GetInt (PP_MusicKey, 1) == 1 ? true : false;
		var manager = SoundManager.instance;
		if (soundOn) {
			manager.UnMuteSFX ();
		} else {
			manager.MuteSFX ();
		}

		if (musicOn) {
			manager.UnMuteMusic ();
		} else {
			manager.MuteMusic ();
		}
	}

	public SystemLanguage GetCurrentLanguage()
    {
		SystemLanguage language = Application.systemLanguage;
		if (PlayerPrefs.HasKey (PP_LanguageKey)) {
			language = (SystemLanguage)PlayerPrefs.GetInt (PP_LanguageKey, (int)SystemLanguage.English);
		} else {
			PlayerPrefs.SetInt (PP_LanguageKey, (int)language);
		}
		return language;
	}
}
