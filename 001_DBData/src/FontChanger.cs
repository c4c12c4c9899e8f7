/*
 * Applies the font that Localization gives for fontKey to this object's Text, and the size too
 * unless ignoreSize is set. This happens at Start and on every language switch while the component
 * is enabled.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FontChanger : MonoBehaviour
{
    public FontFamily.fontKey fontKey;
    public bool ignoreSize;
    Text m_text;


    void OnEnable()
    {
        Localization.Instance.OnLanguageSwitchEvent += ChangeFont;
    }

    void OnDisable()
    {
        Localization.Instance.OnLanguageSwitchEvent -= ChangeFont;
    }

    void Start()
    {
        ChangeFont();
    }

    void ChangeFont()
    {
        if (!m_text)
        {
            // Fetched on first use, because a language switch can fire between OnEnable and Start.
            m_text = GetComponent<Text>();
        }
        var fontFamily = Localization.Instance.GetFont(fontKey);
        
        m_text.font = fontFamily.font;
        if (!ignoreSize)
        {
            m_text.fontSize = fontFamily.fontSize;
        }
    }
}
