/*
 * Runs the popup shown when the player is out of spins. On its first Open it sets up the shop item
 * slots from a server-provided list of item ids. It shows either a Facebook join prompt or friend
 * invites, depending on the login check. Touches stay disabled while it is open, and the optional
 * onClose callback runs once when Close is called.
 */
using UnityEngine;
using System;
using TMPro;
using System.Collections.Generic;

public class OutOfSpinsContextualHUD : MVCElement
{
    public ShopItemHUD[] m_shopItems;
    public GameObject m_facebookJoin;
    public GameObject m_friendInvites;

    /// <summary>
    /// Null until the first Open, so the shop slots are set up once and reused by later Opens.
    /// </summary>
    private List<ShopData.ShopItem> m_itemsData;

    private Action m_onClose;

    public void OnEnable()
    {
        app.hudManager.interactionManager.AddBackButtonPriority(BackButton);
    }

    public void OnDisable()
    {
        app.hudManager.interactionManager.RemoveBackButtonPriority(BackButton);
    }

    public void BackButton()
    {
        if (gameObject.activeInHierarchy)
        {
            Close();
        }
    }

    public void Open(Action onClose = null)
    {
        m_onClose = onClose;
        FlowManager.SetScreen(FlowManager.screen.OutOfSpins);
        app.view.rouletteView.UnpressSpinButton();
        app.view.rouletteView.isSpinButtonLocked = false; // weird state manipulation by serialized buttons
        app.hudManager.interactionManager.DisableAllTouches();
        gameObject.Activate();

        if (m_itemsData == null)
        {
            m_itemsData = new List<ShopData.ShopItem>();
            // Slots beyond the id list are hidden and ids beyond the slot count are ignored; with
            // 3 slots and 2 ids, the third slot is hidden.
            var itemIds = app.serverJsonManager.GetStringList("OutOfSpinsShopItems");

            for (int i = 0; i < m_shopItems.Length; i++)
            {
                if (i < itemIds.Count)
                {
                    var shopItem = ShopData.LoadItem(itemIds[i]) as ShopData.ShopItem;
                    m_shopItems[i].Setup(shopItem, OnCloseStorePopup, OnCloseStorePopup);
                    m_itemsData.Add(shopItem);
                }
                else
                {
                    m_shopItems[i].gameObject.Deactivate();
                }
            }
        }

        SoundManager.instance.PlaySoundEffect("Play_PopUpOpen");

        // Both prompts are hidden first; the login check then shows exactly one of them.
        m_facebookJoin.Deactivate();
        m_friendInvites.Deactivate();

        FacebookPlugin.Instance.CheckLogin(() =>
        {
            m_friendInvites.Activate();
        },
        (code) =>
        {
            m_facebookJoin.Activate();
        });
    }

    public void CopyFriendCode()
    {
        SocialManager.CopyFriendCode();
    }

    /// <summary>
    /// After the store closes, the popup stays open with touches disabled if spins are still zero
    /// or below; otherwise it closes.
    /// </summary>
    private void OnCloseStorePopup()
    {
        app.hudManager.popUpsHandler.storePopup.gameObject.Deactivate();
        InventoryManager.instance.GetResource(DBData.UserResourcesKey.Spins, (spins) =>
        {
            if(spins <= 0)
            {
                MVCApplication.instance.hudManager.interactionManager.DisableAllTouches();
            }
            else
            {
                Close();
            }
        }, true);
    }

    public void FacebookLogin()
    {
        app.hudManager.popUpsHandler.associatePopup.AssociateFB(() =>
        {
            Close();
        }
        );
    }

    public void GoToShopButton()
    {
        // Closing first restores the screen flow and runs onClose before the store opens.
        Close();
        app.hudManager.popUpsHandler.storePopup.Open(StoreHUDHandler.CurrentTab.Items);
    }

    public void Close()
    {
        FlowManager.BackPreviousScreen();

        app.hudManager.interactionManager.EnableAllTouches();

        gameObject.Deactivate();
        SoundManager.instance.PlaySoundEffect("Play_PopUpClose");

        // Cleared after the call so the callback runs only once for each Open.
        if (m_onClose != null)
        {
            m_onClose();
            m_onClose = null;
        }
    }
}
