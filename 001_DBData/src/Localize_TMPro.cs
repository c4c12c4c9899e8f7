/*
 * Localizes this object's TextMeshProUGUI at Start and on every language switch, optionally
 * replaying a typewriter reveal. An empty m_key takes the initial text as key, so later switches
 * still look up that key.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Localize_TMPro : MonoBehaviour {

	public string m_key;
	public bool m_typeWritter;
	TextMeshProUGUI m_text;

	void Start ()
	{
		Localization.Instance.OnLanguageSwitchEvent += LocalizeMe;
		LocalizeMe ();
	}

	void LocalizeMe ()
	{
		if (!m_text) {
			m_text = GetComponent<TextMeshProUGUI> ();
		}

		if (string.IsNullOrEmpty (m_key)) {
			m_key = m_text.text;
		}

		m_text.text = Localization.Instance.GetText (m_key);
		if (m_typeWritter) {
			m_text.ShowAsTyperWritter (0.01f, 0.5f);	
		}
	}

	public void OnDestroy ()
	{
		Localization.Instance.OnLanguageSwitchEvent -= LocalizeMe;
	}
}
