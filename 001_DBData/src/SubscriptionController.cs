/*
 * Keeps the VIP subscription state in the user model in step with the server and the HUD. Buying
 * and cancelling both go through UserDB.SetSubscription. Its callback stores the returned
 * PurchasesInfo and server time before it checks IsVIP, so the check sees the updated state; it
 * then grants or withdraws the VIP perks. CheckSubscriptionStatus walks the stored subscriptions,
 * shows each known one on the HUD and cancels any whose expiration date is earlier than the server
 * time.
 */
using System;
using DBData;
using UnityEngine;

public class SubscriptionController : MVCElement
{
	public bool IsVIP
	{
		get
		{
			// VIP counts as held whenever the VIP key is present, whatever its expiration date.
			return CheckVIPOnPurchasesInfo (app.model.UserModel.PurchasesInfo);
		}
	}

	public void PurchaseSubscription(ShopData.SubscriptionShopItem subItem, Action purchaseCB = null)
	{
		UserDB.SetSubscription (subItem.ValueResource, (int)subItem.Value, delegate(PurchasesInfo PurchasesInfo, double ServerTime) 
		{
			app.model.UserModel.PurchasesInfo = PurchasesInfo;
			app.serverTime = DBUtils.DateTimeFromMilliseconds(ServerTime);

			if (purchaseCB != null) purchaseCB();

			if (IsVIP) SubscriptionPurchased(SubscriptionTypes.VIP);
		});
	}

	public void CancelSubscription(SubscriptionTypes subType)
	{
		UserDB.SetSubscription (subType, 0, delegate(PurchasesInfo PurchasesInfo, double ServerTime) 
		{
			app.model.UserModel.PurchasesInfo = PurchasesInfo;
			app.serverTime = DBUtils.DateTimeFromMilliseconds(ServerTime);

			// Cancelling any type ends in a VIP check, and the perks are withdrawn only when VIP
			// is gone after the server update.
			if (!IsVIP) SubscriptionCancelled(SubscriptionTypes.VIP);
		});
	}

	public void CheckSubscriptionStatus()
	{
		foreach (SubscriptionTypes subType in app.model.UserModel.PurchasesInfo.Subscriptions.Keys)
		{
			if (!Enum.IsDefined(typeof(SubscriptionTypes), subType)) continue;
			SubscriptionPurchased(subType); 
			if (app.serverTime > app.model.UserModel.PurchasesInfo.Subscriptions[subType].ExpirationDate) CancelSubscription(subType);
		}
	}

	public void SubscriptionPurchased(SubscriptionTypes subType)
	{
		switch(subType)
		{
		case SubscriptionTypes.VIP:
			app.hudManager.popUpsHandler.storePopup.vipPassHUDItem.SetVipPass();
			app.view.deckView.vipPassHUDItem.SetVipPass();
			break;
		}
	}

	private void SubscriptionCancelled(SubscriptionTypes subType)
	{
		switch(subType)
		{
		case SubscriptionTypes.VIP:
			InventoryManager.instance.GetResource(UserResourcesKey.Shields, delegate(double shields) 
			{
				// Losing VIP caps shields at 3: a stock of 5 is cut to 3 before the HUD refresh,
				// while 2 is left unchanged.
				if (shields > 3) InventoryManager.instance.SetResource(UserResourcesKey.Shields, 3.0, this.addAction(() => 
				{
					app.hudManager.upperHUDHandler.UpdateShield(false);
				}));
				else
					app.hudManager.upperHUDHandler.UpdateShield(false);
			});
			break;
		}
	}

	public bool CheckVIPOnPurchasesInfo(PurchasesInfo purchasesInfo)
	{
		if (purchasesInfo.Subscriptions.ContainsKey(SubscriptionTypes.VIP)) return true; 
		return false;
	}
}
