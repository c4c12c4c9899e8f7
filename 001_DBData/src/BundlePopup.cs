/*
 * A bundle popup filled from a promotion or JSON, whose event buys the bundle named by OfferID.
 * Gem-priced (IAI) bundles first check the gem balance and ask for confirmation; other bundles are
 * bought at once. A successful purchase shows effects, refreshes the HUD, runs the caller's
 * callback two seconds later and records the purchase.
 */
using UnityEngine;

public class BundlePopup : IPopup {
	public DBData.Promotion popupPromotion;
	public string OfferID;
	
	/// <summary>
	/// Stored so BuyProduct, which may run later from the confirmation popup, can still reach the
	/// caller's callback.
	/// </summary>
	private System.Action _executedCB;
	public void LoadFromPromotion(DBData.Promotion promotion) {
		popupPromotion = promotion;
		Title = popupPromotion.Title;
		Description = popupPromotion.Description;
		OfferID = popupPromotion.OfferID;
		Image = popupPromotion.Image;
		StartTime = popupPromotion.StartDate;
		EndTime = popupPromotion.EndDate;
		ShowTimer = popupPromotion.ShowTimer;
		PopupType = PopupTypes.Bundle;
	}

    public override void ExecuteEvent(System.Action executedCB = null)
    {
		// The shop item is looked up by OfferID, so OfferID must be set by LoadFromPromotion or
		// FromJson first.
		ShopData.BundleItem item = ShopData.BundleItem.Load(OfferID);
		_executedCB = executedCB;
		if (item.Kind == ShopData.ItemKind.IAI)
		{
			// The confirmation popup receives BuyProduct as its callback, so the purchase only
			// starts after the player confirms. Without enough gems, the out-of-gems popup opens.
			InventoryManager.instance.CanBuy(DBData.UserResourcesKey.Gems, item.Price, MVCApplication.instance.addAction<bool>((bool canBuy) => {
				if(canBuy) {
					// Notifies when item is correctly bought
					MVCApplication.instance.hudManager.popUpsHandler.storePopup.OpenConfirmation(item, BuyProduct);
				} else {
					MVCApplication.instance.hudManager.popUpsHandler.storePopup.OpenOutOfGems(MVCApplication.instance.hudManager.interactionManager.DisableAllTouches);
				}
			}));
		} 
		else 
		{
			BuyProduct();
		}
    }

	/// <summary>
	/// The item is loaded again here because this can run after ExecuteEvent has returned. On
	/// failure nothing happens, and the stored callback never runs.
	/// </summary>
	void BuyProduct() {
		ShopData.BundleItem shopItem = ShopData.BundleItem.Load(OfferID);
		MVCApplication.instance.controller.shopController.BuyProduct(ShopData.ItemKind.BUNDLE, shopItem.Id, (bool success) => {
			if (success)
			{
				if (shopItem.Kind == ShopData.ItemKind.IAI) 
				{
					MVCApplication.instance.hudManager.storeConfirmationHUDHandler.SetupToShowFX(shopItem);
				} else 
				{
					// Notifies when item is correctly bought
					MVCApplication.instance.hudManager.storeConfirmationHUDHandler.ShowFX(ShopData.ItemKind.BUNDLE);
				}

				MVCApplication.instance.hudManager.upperHUDHandler.UpdateMainTexts();
				MVCApplication.instance.controller.shopController.CountUpGemsCoins();
				MVCApplication.instance.ExecuteDelayed(_executedCB, 2.0f);
			    // The purchase info returned by the server replaces the copy held in the user
			    // model.
			    UserDB.SetItemPurchased(shopItem.Id, DBData.ItemPurchased.FromBundle(shopItem), (DBData.PurchasesInfo purchaseInfo) =>
			    {
			        MVCApplication.instance.model.UserModel.PurchasesInfo = purchaseInfo;
			    });
			}
		});
    }
	
}

public static class BundlePopupExtension {
	/// <summary>
	/// Generic popup fields are filled first. OfferID is only overwritten when the JSON has it, so
	/// an earlier value survives otherwise.
	/// </summary>
	public static BundlePopup FromJson(this BundlePopup me, string json)
	{
		me.FromJsonObj<BundlePopup>(me, json);
		JSONObject obj = JSONObject.Create(json);

		if (JMng._JMng.HasField("OfferID", obj)) {
			me.OfferID = JMng._JMng.GetStringField("OfferID", obj);
		}

		return me;
	}
}
