/*
 * Puts the localized text on this object's Text at Start and on every language switch, and also
 * sets the font and size for fontKey unless ignoreSize is set. An empty m_key takes the Text's
 * initial content as its key.
 */
using UnityEngine;
using UnityEngine.UI;

public class Localize : MonoBehaviour {
	public string m_key;
	public FontFamily.fontKey fontKey;
	public bool ignoreSize;
	private Text m_text;

	void Start ()
	{
		Localization.Instance.OnLanguageSwitchEvent += LocalizeMe;
		LocalizeMe ();
	}

	void LocalizeMe ()
	{
		if (!m_text)
		{
			m_text = GetComponent<Text>();
		}
		if (m_text)
		{
			if (!ignoreSize)
			{
				FontFamily font = Localization.Instance.GetFont(fontKey);
				m_text.font = font.font;
				m_text.fontSize = font.fontSize;
			}
			if (string.IsNullOrEmpty(m_key))
			{
				m_key = m_text.text;
			}
				
			m_text.text = Localization.Instance.GetText (m_key);
			
		}
	}

	public void OnDestroy()
	{
		Localization.Instance.OnLanguageSwitchEvent -= LocalizeMe;
	}
}
