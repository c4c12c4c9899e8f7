/*
 * A singleton holding the language list, the current language's texts and the font table.
 * LoadLanguages parses the fetched JSON, rebuilds the list from its "result" array and sets the
 * current language from its "language" field. SwitchLanguage wraps that with the loading overlay,
 * raises OnLanguageSwitchEvent so Localize components refresh, and saves the id in PlayerPrefs.
 * GetText needs a completed load first.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[System.Serializable]
public class Localization : MonoBehaviour {
	public delegate void OnLanguageSwitch();

	static public Localization Instance;

	private DBData.Language m_currentLanguage;

	public OnLanguageSwitch OnLanguageSwitchEvent;

	private List<DBData.Language> m_languages = new List<DBData.Language>();

	public List<FontFamily> fonts;

	void Awake ()
	{
		//check if there's more than one instance of the localization
		if (Instance != null && Instance != this) {
			// A duplicate removes only this component, not its game object, and the first instance
			// stays as Instance.
			DestroyImmediate (this);
		} else {  
			
			Instance = this;
		}
	}

	public DBData.Language GetCurrentLanguage
	{
		get{ return m_currentLanguage; }
	}

	public List<DBData.Language> GetAvailableLanguages
	{
		get{ return m_languages; }
	}

	public void LoadLanguages (int languageIndex, string playerId, Action preloadead, Action failed = null)
	{
		StartCoroutine (LocalizationDB.GetLocalization (languageIndex, playerId, 
			json => {
				JSONObject o = JSONObject.Create(json);
				List<JSONObject> l = JMng._JMng.GetJObjectList("result", o);
				m_languages.Clear ();

				foreach (JSONObject lo in l) {

					m_languages.Add(DBData.Language.FromJson(lo.ToString()));

				}

				m_currentLanguage = DBData.Language.FromJson(o.GetField("language").ToString());
				preloadead.Invoke();
		}, failed)
			);
	}

	public void SwitchLanguage (int id)
	{
		// Requesting the current id does nothing; this reads m_currentLanguage, so a language must
		// already be loaded.
		if (id == m_currentLanguage._id)
			return;

		MVCApplication.instance.scenesManager.loadingOverlay.ShowOverlay ();

		LoadLanguages (id, GamesparksPlugin.Instance.UserID,
			() => {

				if (OnLanguageSwitchEvent != null)
					OnLanguageSwitchEvent ();

				PlayerPrefs.SetInt (Settings.PP_LanguageKey, id);

				MVCApplication.instance.scenesManager.loadingOverlay.DismissOverlay ();
			},
			() => MVCApplication.instance.scenesManager.loadingOverlay.DismissOverlay ());

	}

	public string GetText (string key)
	{
		
		key = key.TrimEnd (' ');

		if (m_currentLanguage.Texts.ContainsKey (key))
		{
			
			// Literal \n becomes a newline and \" becomes a quote, then any remaining backslash is
			// dropped; removing backslashes first would break the other two sequences.
			var originalString = m_currentLanguage.Texts [key].Replace ("\\n", "\n")
				.Replace ("\\\"", "\"")
				.Replace ("\\", string.Empty);
			
			if (originalString.Contains ("{player}")) {
					originalString = originalString.Replace ("{player}",
					MVCApplication.instance.model.UserModel.SocialInfo.DisplayName).EncodeGS();
			}

			return originalString;

		}

		return "@NF : " + key;
	}

	public FontFamily GetFont(FontFamily.fontKey key)
	{
		// Falls back to the first entry when no key matches; an empty fonts list makes this index
		// throw.
		FontFamily _font = fonts[0];
		foreach (FontFamily f in fonts )
		{
			if (f.key == key)
			{
				_font = f;
				break;
			}
		}
		return _font;
	}
}
