/*
 * Fills the item slots of a bundle offer with icons, amounts and localized titles, following the
 * slot logic of BundleItemView's Setup. It has no prices, timers or language refresh. Titles are
 * set once here, so they keep the language that was active at Setup time.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BundleOfferView : MVCElement
{
	public List<GameObjectArray> m_items;
	public TextMeshProUGUI[] m_title;
	public TextMeshProUGUI[] m_valueItems; 
	public Image[] m_spriteItems;

	private ShopData.BundleItem m_bundleItem;

	private ShopData.BundleItem BundleItem
	{
		get
		{
			return m_bundleItem;
		}
	}

	public void Setup (ShopData.BundleItem bundleItem)
	{
		m_bundleItem = bundleItem;
		for (int i = 0; i < m_items.Count; i++)
		{
			// A slot is deactivated when it lies past the bundle's item count or when its entry is
			// not a ShopItem.
			if(i < BundleItem.Items.Count)
			{
				for(int j = 0; j < m_items[i].gameObjects.Length; j++)
				{
					m_items[i].gameObjects[j].Activate();
				}
				
				DBData.UserResourcesKey resourceType = DBData.UserResourcesKey.Cash;
				double valueItem = 0;
				
				var shopItem = ShopData.LoadItem(BundleItem.Items[i]) as ShopData.ShopItem;
				if(shopItem != null)
				{
					resourceType = shopItem.ValueResource;
					valueItem = shopItem.Value;
					
					if(shopItem.Type == ShopData.ItemKind.RESOURCE)
					{
						// m_title, m_valueItems and m_spriteItems need an entry for every slot
						// filled here.
						m_title[i].text = Localization.Instance.GetText(shopItem.ValueResource.LocalizationKey());
					}
					else
					{
						m_title[i].text = Localization.Instance.GetText(shopItem.ID);
					}
					ResourceImgColor resourceImgColor = app.inGameObjectReferences.GetImageColor(resourceType);

					m_valueItems[i].text = "x" + NumberFormatter.ToFormattedString(valueItem);
					
					// A bundle image matched by item ID wins over the resource sprite.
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
		}
	}
}
