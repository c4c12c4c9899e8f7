/*
 * A shop-list entry that shows an item's price and starts its purchase. Setup stores two close
 * callbacks and fills the base view. OpenConfirmation checks whether the player can afford the
 * item, then opens either the store confirmation or the out-of-gems popup, and that confirmation's
 * confirm action is BuyProduct. Bundles and subscriptions show a store-localized price string from
 * the in-app plugin, while other kinds show the formatted in-game price next to a resource icon.
 */
using System;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class ShopItemHUD : ShopItemView
{
    public TextMeshProUGUI m_priceText;
    public Image m_resourceImage;

    /// <summary>
    /// Handed on to the confirmation and effects popups so the caller learns when they close; only
    /// the three-argument Setup assigns it.
    /// </summary>
    private Action m_oncloseConfirmation;
    private Action m_onCloseOutOfGems;

    public void Setup(ShopData shopItem, Action onCloseConfirmation, Action onCloseOutOfGems)
    {
        m_oncloseConfirmation = onCloseConfirmation;
        m_onCloseOutOfGems = onCloseOutOfGems;

        // Base Setup must run first because it assigns ShopItem, which the branch below reads.
        Setup(shopItem);

        if(ShopItem.Type == ShopData.ItemKind.BUNDLE || ShopItem.Type == ShopData.ItemKind.SUBSCRIPTION)
        {
            // The price text is filled only when the plugin hands back the product, so until then
            // it keeps its previous text.
            InAppPlugin.Instance.GetProduct(ShopItem.ID, product => {
                m_priceText.text = product.metadata.localizedPriceString;
            });
            if (m_resourceImage)
                m_resourceImage.gameObject.Deactivate();
        }
        else
        {
            m_priceText.text = NumberFormatter.ToFormattedString(ShopItem.Price);
            m_resourceImage.gameObject.Activate();
        }
    }

    public void OpenConfirmation()
    {
        InventoryManager.instance.CanBuy(ShopItem.PriceResource, ShopItem.Price, this.addAction<bool>(canBuyCB => {
            if (canBuyCB)
            {
                // The store popup is hidden before the confirmation opens on top of it, while the
                // out-of-gems branch leaves it visible.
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
        // Only a successful purchase changes the UI; on failure this callback does nothing.
        app.controller.shopController.BuyProduct(ShopItem.Type, ShopItem.ID, success => {
            if (success)
            {
                 // Bundles and subscriptions are recorded in the user database, and the returned
                 // purchase info replaces the model's copy; other kinds only play the resource
                 // effect.
                 if(ShopItem.Type == ShopData.ItemKind.BUNDLE || ShopItem.Type == ShopData.ItemKind.SUBSCRIPTION)
                {
                    app.hudManager.popUpsHandler.storePopup.gameObject.Deactivate();
                    app.hudManager.storeConfirmationHUDHandler.SetupToShowFX(ShopItem, m_oncloseConfirmation);
                    UserDB.SetItemPurchased(ShopItem.ID, DBData.ItemPurchased.FromShopData(ShopItem), purchaseInfo => {
                        MVCApplication.instance.model.UserModel.PurchasesInfo = purchaseInfo;
                    });
                }
                else
                {
                    app.hudManager.storeConfirmationHUDHandler.ShowFX(ShopData.ItemKind.RESOURCE);
                }

                // Runs for every successful kind, so the header texts and the gem and coin
                // counters reflect the purchase.
                app.hudManager.upperHUDHandler.UpdateMainTexts();
                app.controller.shopController.CountUpGemsCoins();
            }
        });
    }
}
