/*
 * Buys the offer named by OfferID at once, with no confirmation step. On success it plays the
 * purchase effect, refreshes the HUD and records the purchase in the user database.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPPopup : IPopup {

  public string OfferID;

  public IAPPopup() { }

  public override void ExecuteEvent(Action executedCB = null)
  {
    ShopData shopItem = ShopData.LoadItem(OfferID);
    MVCApplication.instance
      .controller.shopController
      .BuyProduct(shopItem.Type, shopItem.ID, (bool success) => {
        if (success)
        {
          if (shopItem.Type == ShopData.ItemKind.CHEST) {
            MVCApplication.instance.hudManager.storeConfirmationHUDHandler.SetupToShowFX(shopItem);
          } else {
            MVCApplication.instance.hudManager.storeConfirmationHUDHandler.ShowFX(ShopData.ItemKind.IAP);
          }

          MVCApplication.instance.hudManager.upperHUDHandler.UpdateMainTexts();
          MVCApplication.instance.controller.shopController.CountUpGemsCoins();
          // The purchase is saved only after a successful buy. executedCB below does not wait for
          // this callback, which replaces the model's PurchasesInfo.
          UserDB.SetItemPurchased(shopItem.ID
                                  , DBData.ItemPurchased.FromShopData(shopItem)
                                  , (DBData.PurchasesInfo purchaseInfo) => {
            MVCApplication.instance.model.UserModel.PurchasesInfo = purchaseInfo;
          });
        }

        if (executedCB != null) { executedCB(); }
      });
  }
}
