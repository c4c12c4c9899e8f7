/*
 * Base view for one shop entry. Setup stores the item, picks the title material and sprite by item
 * subtype, sizes the image and fills the quantity texts. It then subscribes to language changes,
 * so the localized title, description and discount banner are rewritten on each switch; OnDestroy
 * removes that subscription. Subclasses such as ShopItemHUD call Setup before reading ShopItem.
 */
using System;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShopItemView : MVCElement
{
	public TextMeshProUGUI m_titleText;
	public TextMeshProUGUI m_descriptionText;
	public TextMeshProUGUI m_quantityText;
	public TextMeshProUGUI m_bannerText;
	public TextMeshProUGUI m_quantityNoBonusText;
        
	public Image m_itemImage;

    public GameObject m_bannerObject;

    /// <summary>
    /// Assigned only in Setup, so ShopItem is null until Setup has run.
    /// </summary>
    private ShopData m_shopItem;

    public ShopData ShopItem { get { return m_shopItem; } }

	private InventoryManager m_inventoryManager { get { return InventoryManager.instance; } }

	public virtual void Setup(ShopData shopItem)
	{
        MVCApplication application = MVCApplication.instance;
        m_shopItem = shopItem;

		//setear iconos
		if (ShopItem is ShopData.ShopItem)
        {
            // ShopItem and SubscriptionShopItem look up different result types for their value
            // resource; any other subtype keeps the sprite and material already on the view.
            ResourceImgColor texture = application.inGameObjectReferences.GetImageColor((ShopItem as ShopData.ShopItem).ValueResource);

			m_titleText.fontMaterial = texture.titleMaterial;

            // A bundle image registered under the item's ID overrides the resource sprite.
            if (application.inGameObjectReferences.bundleImages.Exists(bi => bi.bundleId.Equals(ShopItem.ID)))
            {
                m_itemImage.sprite = application.inGameObjectReferences.bundleImages.Find(bi => bi.bundleId.Equals(ShopItem.ID)).image;
            }
            else
            {
                m_itemImage.sprite = texture.sprite;
            }
        }
        else if (ShopItem is ShopData.SubscriptionShopItem)
        {
            SubscriptionImgColor texture = application.inGameObjectReferences.GetImageColor((ShopItem as ShopData.SubscriptionShopItem).ValueResource);

            m_titleText.fontMaterial = texture.titleMaterial;

            if (application.inGameObjectReferences.bundleImages.Exists(bi => bi.bundleId.Equals(ShopItem.ID)))
            {
                m_itemImage.sprite = application.inGameObjectReferences.bundleImages.Find(bi => bi.bundleId.Equals(ShopItem.ID)).image;
            }
            else
            {
                m_itemImage.sprite = texture.sprite;
            }
        }

        Vector2 imgSize = m_itemImage.sprite.rect.size;
        Vector2 imgPivot = m_itemImage.sprite.pivot;

        // The sprite pivot is in pixels and the RectTransform pivot is normalized 0–1. For
        // example, a pivot of (50, 20) in a 100×80 sprite gives (0.5, 0.25), so the resized image
        // keeps the sprite's anchor point.
        m_itemImage.SetNativeSize();
        m_itemImage.rectTransform.pivot = new Vector2(imgPivot.x / imgSize.x, imgPivot.y / imgSize.y);

        // The "x" prefix uses a TextMeshPro size tag that draws it 8 points smaller than the
        // number.
        m_quantityText.text = string.Format("<size=-8>x</size>{0}", NumberFormatter.ToFormattedString(ShopItem.Value));

        // With a bonus the pre-bonus amount is shown too; for example, Value 120 and BonusValue 20
        // also shows x100.
        if(ShopItem.BonusValue > 0)
        {
            m_quantityNoBonusText.gameObject.Activate();
            m_quantityNoBonusText.text = string.Format("<size=-8>x</size>{0}", NumberFormatter.ToFormattedString(ShopItem.Value - ShopItem.BonusValue));
        }
        else
        {
            m_quantityNoBonusText.gameObject.Deactivate();
        }

        // Removing before adding leaves a single subscription even when Setup runs several times
        // on the same view.
        Localization.Instance.OnLanguageSwitchEvent -= OnLanguageSwitch;
        Localization.Instance.OnLanguageSwitchEvent += OnLanguageSwitch;
        OnLanguageSwitch();
    }

    public void OnLanguageSwitch()
    {
        m_titleText.text = Localization.Instance.GetText(ShopItem.ID);
        if (m_descriptionText)
        {
            // The description key is the item ID plus "_d"; views without a description text skip
            // it.
            m_descriptionText.text = Localization.Instance.GetText(string.Format("{0}_d", ShopItem.ID));
        }

        if (!string.IsNullOrEmpty(ShopItem.BannerText))
        {
            m_bannerObject.Activate();
            m_bannerText.gameObject.Activate();
            // The localized banner text is a format string that receives the bonus share as a
            // whole percent. For example, Value 120 and BonusValue 20 give 100 − 100/120·100 =
            // 16.67, which rounds to 17.
            m_bannerText.text = string.Format(Localization.Instance.GetText(ShopItem.BannerText), Mathf.RoundToInt(100 - (float)(ShopItem.Value - ShopItem.BonusValue) / (float)ShopItem.Value * 100));
        }
        else
        {
            m_bannerText.gameObject.Deactivate();
            m_bannerObject.Deactivate();
        }
    }

    private void OnDestroy()
    {
        Localization.Instance.OnLanguageSwitchEvent -= OnLanguageSwitch;
    }
}
