/*
 * Fills one shop bundle card with per-slot item icons and amounts, localized titles, a price with
 * its undiscounted full price, and an optional countdown. Setup stores the bundle and fills the
 * slot objects. It then reads the price, asynchronously from the store catalog for real-money
 * bundles or from the bundle itself for gem bundles, and finally calls OnLanguageSwitch for the
 * texts. OnLanguageSwitch stays subscribed to the language event so titles refresh when the
 * language changes. OnDisable unsubscribes it and stops the countdown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class BundleItemView : MVCElement
{
	public TextMeshProUGUI m_titleText;
	public TextMeshProUGUI m_descriptionText;
	public List<GameObjectArray> m_items;
	public TextMeshProUGUI[] m_title;
	public TextMeshProUGUI[] m_valueItems; 
	public TextMeshProUGUI m_dailyOfferTime;
	public GameObject[] m_backgroundItems;
	public Image[] m_spriteItems;

	public TextMeshProUGUI m_priceText;
	public TextMeshProUGUI m_fullPriceText;

	private ShopData.BundleItem m_bundleItem;
	private TimerRoutine m_timerRoutine;

	public ShopData.BundleItem BundleItem
	{
		get
		{
			return m_bundleItem;
		}
	}

	public void Setup (ShopData.BundleItem bundleItem)
	{
		m_dailyOfferTime.gameObject.Deactivate();
		m_bundleItem = bundleItem;

		// A slot is deactivated when it lies beyond the bundle's item count or when its entry does
		// not load as a ShopItem.
		for (int i = 0; i < m_items.Count; i++)
		{
			if(i < BundleItem.Items.Count)
			{
				for(int j = 0; j < m_items[i].gameObjects.Length; j++)
				{
					m_items[i].gameObjects[j].Activate();
					SetActiveItem(i, true);
				}
				
				DBData.UserResourcesKey resourceType = DBData.UserResourcesKey.Cash;
				double valueItem = 0;
			
				var shopItem = ShopData.LoadItem(BundleItem.Items[i]) as ShopData.ShopItem;
				if(shopItem != null)
				{
					resourceType = shopItem.ValueResource;
					valueItem = shopItem.Value;
	
					ResourceImgColor resourceImgColor = app.inGameObjectReferences.GetImageColor(resourceType);
					// The card shares one title material, so each loaded item overwrites it and
					// the last one wins.
					m_titleText.fontMaterial = resourceImgColor.titleMaterial;

					if(m_valueItems.Length > 0)
					{
						// Written only when value labels exist. The rich-text size tag makes the x
						// smaller than the number.
						m_valueItems[i].text = string.Format("<size=-8>x</size>{0}", NumberFormatter.ToFormattedString(valueItem));
					}
	
					// A bundle-specific image matched by item ID takes precedence over the generic
					// resource sprite.
					if(app.inGameObjectReferences.bundleImages.Exists(bi => bi.bundleId.Equals(shopItem.ID)))
					{
						m_spriteItems[i].sprite = app.inGameObjectReferences.bundleImages.Find(bi => 
						                                                                       bi.bundleId.Equals(shopItem.ID)).image;
					}
					else
					{
						m_spriteItems[i].sprite = resourceImgColor.sprite;
					}
				}
				else
				{
					for(int j = 0; j < m_items[i].gameObjects.Length; j++)
					{
						m_items[i].gameObjects[j].Deactivate();
					}
				}
			}
			else
			{
				for(int j = 0; j < m_items[i].gameObjects.Length; j++)
				{
					m_items[i].gameObjects[j].Deactivate();
				}
			}

			// Any earlier subscription is removed first, so OnLanguageSwitch stays subscribed
			// once and OnDisable removes it.
			Localization.Instance.OnLanguageSwitchEvent -= OnLanguageSwitch;
			Localization.Instance.OnLanguageSwitchEvent += OnLanguageSwitch;
		}

		if(BundleItem.Kind == ShopData.ItemKind.IAP)
		{
			// The real-money price arrives in a callback, so the price texts keep their old values
			// until the product list returns. They stay unchanged if no product id matches.
			InAppPlugin.Instance.GetProducts(
				(products) =>
				{
					decimal priceBundle = 0;
					double fullPriceBundle = 0;
					for (int i = 0; i < products.Length; i++)
					{
						if(products[i].definition.id == BundleItem.Id)
						{
							priceBundle = products[i].metadata.localizedPrice;
							m_priceText.text = products[i].metadata.localizedPriceString;
                            // The full price undoes the discount fraction: 4.99 at a 0.5 discount
                            // gives 9.98, rounded to two places.
                            fullPriceBundle = Math.Round(Decimal.ToDouble(products[i].metadata.localizedPrice) / (1 - BundleItem.Discount),2);
							string symbol = CurrencyCode.GetSymbol(products[i].metadata.isoCurrencyCode);
							m_fullPriceText.text = symbol + fullPriceBundle.ToString();
							break;
						}
					}
				}
			);
		}
		else if(BundleItem.Kind == ShopData.ItemKind.IAI)
		{
			m_priceText.text = NumberFormatter.ToFormattedString(BundleItem.Price);
            // Gem bundles use the same formula: a price of 300 with a 0.25 discount gives 400.
            var priceToCalc = Math.Round(BundleItem.Price / (1 - BundleItem.Discount),2);
            m_fullPriceText.text = NumberFormatter.ToFormattedString(priceToCalc);
		}

		OnLanguageSwitch();
	}

	public void SetupTimer(DateTime endtime)
	{
		m_dailyOfferTime.gameObject.Activate();

		var timeRemaining = endtime - DateTime.UtcNow;

		// For example, 1 day 2 h 3 min 4 s shows as 1 Days, 02 Hours, 03 Minutes, 04 Seconds.
		m_dailyOfferTime.text = string.Format("{0:D1} Days, {1:D2} Hours, {2:D2} Minutes, {3:D2} Seconds", 
									timeRemaining.Days,
		                            timeRemaining.Hours,
		                            timeRemaining.Minutes,
		                            timeRemaining.Seconds);

		float totalElapsed = 0;
		m_timerRoutine = TimerRoutine.CreateTimer(gameObject,1, (elapsed) =>
		{
			totalElapsed += elapsed;
			timeRemaining -= new TimeSpan(0,0,0,0, (int)(elapsed * 1000));

			m_dailyOfferTime.text = string.Format("{0:D1} Days, {1:D2} Hours, {2:D2} Minutes, {3:D2} Seconds", 
									timeRemaining.Days,
			                        timeRemaining.Hours,
			                        timeRemaining.Minutes,
			                        timeRemaining.Seconds);

			//finish counter
			
			if(timeRemaining.TotalSeconds <= 0)
			{			
				gameObject.Deactivate();
			}
		});
	}

	public void OpenConfirmation()
	{
		// As in BundlePopup: a gem-priced bundle reaches the confirmation only when the player can
		// afford it, otherwise the out-of-gems popup opens; a real-money bundle goes straight to
		// the store purchase.
		if(BundleItem.Kind == ShopData.ItemKind.IAI)
		{
			InventoryManager.instance.CanBuy(DBData.UserResourcesKey.Gems, BundleItem.Price, this.addAction<bool>((canBuy) =>
			{
				if(canBuy)
				{
					app.hudManager.popUpsHandler.storePopup.OpenConfirmation(BundleItem, BuyProduct);
				}
				else
				{
					app.hudManager.popUpsHandler.storePopup.OpenOutOfGems();
				}
			}));
		}
		else
		{
			BuyProduct();
		}
	}

	/// <summary>
	/// After a successful purchase, plays the purchase effects and records the bundle as
	/// purchased; the model is replaced only after the server call returns.
	/// </summary>
	public virtual void BuyProduct()
	{
		// Effects, HUD updates and the purchase record all happen only when the shop controller
		// reports success.
		app.controller.shopController.BuyProduct(ShopData.ItemKind.BUNDLE, BundleItem.Id, (result)=>
		{
			if(result)
			{
				if (BundleItem.Kind == ShopData.ItemKind.IAI)
				{
					app.hudManager.storeConfirmationHUDHandler.SetupToShowFX(BundleItem);
				}
				else
				{
					app.hudManager.storeConfirmationHUDHandler.ShowFX(ShopData.ItemKind.BUNDLE);
				}

				// Resource counters refresh immediately, before the purchase record is saved.
				app.hudManager.upperHUDHandler.UpdateMainTexts();
				app.controller.shopController.CountUpGemsCoins();
				UserDB.SetItemPurchased(BundleItem.Id, DBData.ItemPurchased.FromBundle(BundleItem), (DBData.PurchasesInfo purchaseInfo) =>
				{
					app.model.UserModel.PurchasesInfo = purchaseInfo;
				});
			}
		});
	}

	/// <summary>
	/// Each array is optional: an empty one is skipped, but a non-empty one must have an entry at
	/// index.
	/// </summary>
	public void SetActiveItem(int index, bool setActive)
	{
		if(m_backgroundItems.Length > 0)
		{
			m_backgroundItems[index].SetActive(setActive);
		}
		if(m_valueItems.Length > 0)
		{
			m_valueItems[index].gameObject.SetActive(setActive);
		}
		if(m_title.Length > 0)
		{
			m_title[index].gameObject.SetActive(setActive);
		}
	}

	public void OnLanguageSwitch()
	{
		// Title and description keys come from the bundle id, with a _d suffix for the
		// description.
		m_titleText.text = Localization.Instance.GetText(BundleItem.Id);
		m_descriptionText.text = Localization.Instance.GetText(BundleItem.Id + "_d");

		for (int i = 0; i < m_items.Count; i++)
		{
			if(i < BundleItem.Items.Count)
			{
				var shopItem = ShopData.LoadItem(BundleItem.Items[i]) as ShopData.ShopItem;
				// Slot titles are skipped when the card has no title labels.
				if(shopItem != null && m_title.Length > 0)
				{
					// Resource items are titled by their resource's localization key, other items
					// by their own ID.
					if(shopItem.Type == ShopData.ItemKind.RESOURCE)
					{
						m_title[i].text = Localization.Instance.GetText(shopItem.ValueResource.LocalizationKey());
					}
					else
					{
						m_title[i].text = Localization.Instance.GetText(shopItem.ID);
					}
				}
			}
		}
	}

	public void OnDisable()
	{
		Localization.Instance.OnLanguageSwitchEvent -= OnLanguageSwitch;
		if(m_timerRoutine != null)
			m_timerRoutine.StopTimer();
	}
}
