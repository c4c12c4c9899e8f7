/*
 * Opens the store confirmation for the offer named by OfferID and buys the offer only from the
 * confirmation's callback. On success it plays the purchase effect, handling chests separately,
 * and refreshes the HUD texts and counters.
 */
using System;
using UnityEngine;

public class IAIPopup : IPopup {
  public string OfferID;

  public IAIPopup() { }

  public override void ExecuteEvent(Action executedCB = null)
  {
    ShopData shopItem = ShopData.LoadItem(OfferID);

    MVCApplication.instance.hudManager.popUpsHandler.storePopup.OpenConfirmation(shopItem, () => {
      MVCApplication.instance
        .controller.shopController
        .BuyProduct(shopItem.Type, shopItem.ID, (bool success) => {
          if (success)
          {
            if (shopItem.Type == ShopData.ItemKind.CHEST) {
              MVCApplication.instance.hudManager.storeConfirmationHUDHandler.SetupToShowFX(shopItem);
            } else {
              MVCApplication.instance.hudManager.storeConfirmationHUDHandler.ShowFX(ShopData.ItemKind.IAI);
            }

            MVCApplication.instance.hudManager.upperHUDHandler.UpdateMainTexts();
            MVCApplication.instance.controller.shopController.CountUpGemsCoins();
          }
          // executedCB runs after the purchase result, whether it succeeded or not, but only once
          // the confirmation callback has fired.
          if (executedCB != null) { executedCB(); }
        });
    }, null);
  }
}
