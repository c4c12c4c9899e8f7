/*
 * Shows a subscription item's title, description and price and keeps the text in step with the
 * current language. Setup stores the item, applies its title material, fills in the price when the
 * product list arrives and subscribes to language switches; OnDestroy unsubscribes.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using DG.Tweening;

/// <summary>
/// Represents the store's item
/// model: ShopData
/// </summary>
public class SubscriptionItemView : MVCElement
{
	public TextMeshProUGUI m_titleText;
	public TextMeshProUGUI m_descriptionText;
	public TextMeshProUGUI m_priceText;

	private ShopData m_shopItem;

	public ShopData ShopItem
	{
		get { return m_shopItem; }
	}

	private InventoryManager m_inventoryManager
	{
		get
		{
			return InventoryManager.instance;
		}
	}

	/// <summary>
	/// Setups the item
	/// </summary>
	/// <param name="shopItem">Shop item.</param>
	public virtual void Setup(ShopData shopItem)
	{
		MVCApplication _app = MVCApplication.instance;
		m_shopItem = shopItem;
		// shopItem must be a SubscriptionShopItem: for any other type the cast yields null and
		// reading ValueResource throws.
		SubscriptionImgColor hoho = _app.inGameObjectReferences.GetImageColor((m_shopItem as ShopData.SubscriptionShopItem).ValueResource);

		m_titleText.fontMaterial = hoho.titleMaterial;

		InAppPlugin.Instance.GetProducts(delegate (Product[] products)
		{
			// The price text is the currency symbol followed by the price's default double string;
			// if no product id matches ShopItem.ID, the text is left unchanged.
			double unlocalizedPrice = 0.0;
			for (int i = 0; i < products.Length; i++)
			{
				if (products[i].definition.id == ShopItem.ID)
				{
					unlocalizedPrice = decimal.ToDouble(products[i].metadata.localizedPrice);
					string currencySymbol = CurrencyCode.GetSymbol(products[i].metadata.isoCurrencyCode);
					m_priceText.text = currencySymbol + unlocalizedPrice;
					break;
				}
			}
		});

		// Any earlier subscription is removed first, so OnLanguageSwitch stays subscribed once.
		Localization.Instance.OnLanguageSwitchEvent -= OnLanguageSwitch;
		Localization.Instance.OnLanguageSwitchEvent += OnLanguageSwitch;
		OnLanguageSwitch();
	}

	public void OnLanguageSwitch()
	{
		m_titleText.text = Localization.Instance.GetText(ShopItem.ID);
		// The description is optional: it is set from the id plus "_d" only when a description
		// text component is assigned.
		if (m_descriptionText)
		{
			m_descriptionText.text = Localization.Instance.GetText(ShopItem.ID + "_d");
		}
	}

	private void OnDestroy()
	{
		Localization.Instance.OnLanguageSwitchEvent -= OnLanguageSwitch;
	}
}
