/*
 * Fills a popup for an unlocked feature chosen by the type enum, whose name builds the text keys;
 * spin2, for example, reads unlocked_title_spin2 and unlocked_desc_spin2.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GenericImageUnlockedContent : FeatureUnlockedPopupContent
{

    public List<ImageType> m_imageList;
    public Image m_image;

    public enum type
    {
        workers,
        spin2,
        missions,
        autoSpin,
        leagues
    }

    [Serializable]
    public struct ImageType
    {
        public type type;
        public Sprite sprite;
    }

    public void Setup(type popupType)
    {
        m_title.text = Localization.Instance.GetText("unlocked_title_" + popupType);
        m_text.text = Localization.Instance.GetText("unlocked_desc_" + popupType);
        // List.Find returns a default struct when no entry matches, which leaves the sprite null.
        m_image.sprite = m_imageList.Find(it => it.type == popupType).sprite;
    }
}
