/*
 * Base for the popup contents, giving each one a title text field and a description text field.
 */
using TMPro;
using UnityEngine;

public abstract class FeatureUnlockedPopupContent : MVCElement
{
    public TextMeshProUGUI m_title;
    public TextMeshProUGUI m_text;
}
