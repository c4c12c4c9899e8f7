/*
 * Bundle tile for a tiered offer. At purchase time it asks again for the current tier's bundle id,
 * buys that bundle, shows the effects, advances the tier index and stores the returned purchase
 * record under the tiered item id.
 */
using UnityEngine;
using System;

public class TieredBundleItemView : BundleItemView
{
	private ShopData.TieredItem m_tieredItem;

	public void Setup(ShopData.TieredItem tieredItem, ShopData.BundleItem bundleItem)
	{
		m_tieredItem = tieredItem;
		Setup(bundleItem);
	}

	public override void BuyProduct()
	{
		app.controller.shopController.GetCurrentTierItem(m_tieredItem.Id, (string bundleId) =>
		{
			app.controller.shopController.BuyProduct(m_tieredItem.Type, bundleId, (bool success) =>
			{
				if (success)
				{
					app.hudManager.storeConfirmationHUDHandler.SetupToShowFX(BundleItem);
					app.controller.shopController.MoveIndex(m_tieredItem.Id, (DBData.ItemPurchased purchased) =>
					{
						UserDB.SetItemPurchased(m_tieredItem.Id, purchased, (DBData.PurchasesInfo purchaseInfo) => { app.model.UserModel.PurchasesInfo = purchaseInfo; }, null);
					});
				}
			});
		});
	}
}
