/*
 * Fills a popup for an unlocked pet: the description comes from the given key, the title from
 * pet_<type>, and both card images load from the cardimages bundle.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PetUnlockedContent : FeatureUnlockedPopupContent
{
    public Image m_lockedImage;
    public Image m_image;

    public void Setup(PetType pet, string localizationKey)
    {
        m_text.text = Localization.Instance.GetText(localizationKey);
        string spriteName = "PetCard_" + pet.ToString();
        m_title.text = Localization.Instance.GetText("pet_"+pet.ToString());
        AssetsManager.instance.GetSprites("cardimages", new string[] { spriteName, spriteName + "_Locked" }, (List<Sprite> list) =>
        {
            for (int i = 0; i < list.Count; i++)
            {
                // The callback routes each sprite by its name, so the _Locked sprite goes to the
                // locked image and the other one to the main image.
                if (list[i].name.Contains("Locked"))
                    m_lockedImage.sprite = list[i];
                else
                    m_image.sprite = list[i];
            }
        });
    }
}
