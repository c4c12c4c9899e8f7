/*
 * Subscription tile that keeps two close callbacks and shows the store's localized price.
 * OpenConfirmation checks whether the price can be paid, then either hides the store and shows the
 * purchase confirmation or opens the out-of-gems popup. A successful BuyProduct hides the store,
 * shows the purchase effects with the confirmation callback, stores the updated purchases in the
 * user model and refreshes the currency displays.
 */
using System;
using UnityEngine.Purchasing;

public class SubscriptionItemHUD : SubscriptionItemView
{
	private Action m_oncloseConfirmation;
	private Action m_onCloseOutOfGems;

	public void Setup(ShopData shopItem, Action onCloseConfirmation, Action onCloseOutOfGems)
	{
		m_oncloseConfirmation = onCloseConfirmation;
		m_onCloseOutOfGems = onCloseOutOfGems;

		// Base Setup assigns ShopItem, which the product lookup below reads; the localized price
		// string then replaces whatever price text the base set.
		Setup(shopItem);

		InAppPlugin.Instance.GetProduct(ShopItem.ID, delegate (Product product)
		{
			m_priceText.text = product.metadata.localizedPriceString;
		});
	}

	public void OpenConfirmation()
	{
		InventoryManager.instance.CanBuy(ShopItem.PriceResource, ShopItem.Price, this.addAction(delegate (bool canBuyCB)
		{
			if (canBuyCB)
			{
				app.hudManager.popUpsHandler.storePopup.gameObject.Deactivate();
				app.hudManager.popUpsHandler.storePopup.OpenConfirmation(ShopItem, BuyProduct, m_oncloseConfirmation);
			}
			else
			{
				app.hudManager.popUpsHandler.storePopup.OpenOutOfGems(m_onCloseOutOfGems);
			}
		}));
	}

	public void BuyProduct()
	{
		app.controller.shopController.BuyProduct(ShopItem.Type, ShopItem.ID, delegate (bool success)
		{
			if (success)
			{
				app.hudManager.popUpsHandler.storePopup.gameObject.Deactivate();

				app.hudManager.storeConfirmationHUDHandler.SetupToShowFX(ShopItem, m_oncloseConfirmation);

				UserDB.SetItemPurchased(ShopItem.ID, DBData.ItemPurchased.FromShopData(ShopItem), delegate (DBData.PurchasesInfo purchaseInfo)
				{
					MVCApplication.instance.model.UserModel.PurchasesInfo = purchaseInfo;
				}, null);

				app.hudManager.upperHUDHandler.UpdateMainTexts();
				app.controller.shopController.CountUpGemsCoins();
			}
		});
	}
}
