/*
 * Store confirmation popup that shows one shop item, subscription, bundle or reward, asks the
 * player to confirm a gem price, and plays purchase effects afterwards. The ShowConfirmation
 * overloads fill the matching view and wire the confirm button; pressing it hides the button and
 * the back button and blocks the back action before calling onConfirm. The SetupToShowFX overloads
 * open the popup without the lower part and start the effects half a second later. Close restores
 * the flow screen, the store spine and the back action, then calls the stored onClose. The item
 * fields hold whatever the last Setup call set, and ConsumeFX reads the bundle and reward ones.
 */
using SimpleJSON;
using Sirenix.OdinInspector;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public partial class StoreConfirmationHUDHandler : MVCElement
{
    private string m_id;

    public ShopItemView m_itemView;
    public BundleItemView m_bundleItemView;
    public RewardItemView m_rewardItemView;
    public TextMeshProUGUI m_priceText;
    public Button m_Button;
    public GameObject m_lowerPopup;
    public GameObject m_backButton;
    public Transform m_effectPivot;
    public ResourceEffect m_resourceEffect;

    public GameObject m_fullPriceObject;

    private ShopData.ShopItem m_item;
    private ShopData.BundleItem m_bundleItem;
    private ShopData.RewardItem m_rewardItem;
    private ShopData.SubscriptionShopItem m_subscriptionItem;
    /// <summary>
    /// Replaced by each ShowConfirmation or SetupToShowFX call and called from Close.
    /// </summary>
    private Action m_onClose;

    public void OnEnable()
    {
        // While the popup is enabled, BackButton is registered as a back-button handler; OnDisable
        // unregisters it.
        app.hudManager.interactionManager.AddBackButtonPriority(BackButton);
    }

    public void OnDisable()
    {
        app.hudManager.interactionManager.RemoveBackButtonPriority(BackButton);
    }

    public void BackButton()
    {
        Close();
    }

    /// <summary>
    /// Unlike the ShopData overload, this one shows the full-price object, plays the button sound
    /// instead of the popup-open sound and plays it again on confirm, and it does not refresh the
    /// gem and coin counters.
    /// </summary>
    public void ShowConfirmation(ShopData.BundleItem item, Action onConfirm, Action onClose = null)
    {
        m_onClose = onClose;

        SetupBundle(item);

        m_fullPriceObject.Activate();

        SoundManager.instance.TransitionAudioSnapshots("Shop Screen Overlay", SoundManager.instance.shortSnapshotTransitionTime);
        SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");

        m_lowerPopup.Activate();
        app.hudManager.popUpsHandler.storePopup.EnableSpine(false);
        gameObject.Activate();

        m_Button.gameObject.Activate();
        m_backButton.Activate();
        // The same button is rewired on every open, so without clearing it first a press would
        // also run the confirm actions of earlier items.
        m_Button.onClick.RemoveAllListeners();
        m_Button.onClick.AddListener(() =>
        {
            m_backButton.Deactivate();
            // The back action stays blocked until Close clears it, so the back button cannot close
            // the popup while the purchase runs.
            MVCApplication.instance.hudManager.interactionManager.BlockBackButton = true;
            m_Button.gameObject.Deactivate();
            onConfirm.Invoke();

            SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");
        });
    }

    public void ShowConfirmation(ShopData item, Action onConfirm, Action onClose = null)
    {
        m_onClose = onClose;

        // Item types other than ShopItem and SubscriptionShopItem leave the views as they were
        // last set.
        if (item is ShopData.ShopItem)
        {
            SetupItem(item as ShopData.ShopItem);
        }
        else if (item is ShopData.SubscriptionShopItem)
        {
            SetupSubscriptionItem(item as ShopData.SubscriptionShopItem);
        }

        m_fullPriceObject.Deactivate();
        app.controller.shopController.CountUpGemsCoins();

        SoundManager.instance.TransitionAudioSnapshots("Shop Screen Overlay", SoundManager.instance.shortSnapshotTransitionTime);
        SoundManager.instance.PlaySoundEffect("Play_PopUpOpen");

        m_lowerPopup.Activate();
        app.hudManager.popUpsHandler.storePopup.EnableSpine(false);
        gameObject.Activate();

        m_Button.gameObject.Activate();
        m_backButton.Activate();
        m_Button.onClick.RemoveAllListeners();
        m_Button.onClick.AddListener(() =>
        {
            m_backButton.Deactivate();
            MVCApplication.instance.hudManager.interactionManager.BlockBackButton = true;
            m_Button.gameObject.Deactivate();
            onConfirm.Invoke();
        });
    }

    public void SetupItem(ShopData.ShopItem item)
    {
        // Every Setup* method sets this flow screen, and Close returns from it with
        // BackPreviousScreen.
        FlowManager.SetScreen(FlowManager.screen.StoreConfirmation);
        m_item = item;
        m_id = item.ID;

        m_rewardItemView.gameObject.Deactivate();
        m_bundleItemView.gameObject.Deactivate();
        m_itemView.gameObject.Activate();

        m_itemView.Setup(item);
        SetupPrice(item.Price);
    }

    public void SetupSubscriptionItem(ShopData.SubscriptionShopItem item)
    {
        FlowManager.SetScreen(FlowManager.screen.StoreConfirmation);
        m_subscriptionItem = item;
        m_id = item.ID;

        m_rewardItemView.gameObject.Deactivate();
        m_bundleItemView.gameObject.Deactivate();
        m_itemView.gameObject.Activate();

        m_itemView.Setup(item);
        SetupPrice(item.Price);
    }

    public void SetupBundle(ShopData.BundleItem bundleItem)
    {
        FlowManager.SetScreen(FlowManager.screen.StoreConfirmation);
        m_bundleItem = bundleItem;
        m_id = bundleItem.Id;

        m_bundleItemView.gameObject.Activate();
        m_itemView.gameObject.Deactivate();
        m_rewardItemView.gameObject.Deactivate();

        m_bundleItemView.Setup(bundleItem);
        SetupPrice(bundleItem.Price);
    }

    public void SetupReward(ShopData.RewardItem rewardItem)
    {
        FlowManager.SetScreen(FlowManager.screen.StoreConfirmation);
        m_rewardItem = rewardItem;
        m_id = rewardItem.Id;

        m_rewardItemView.gameObject.Activate();
        m_itemView.gameObject.Deactivate();
        m_bundleItemView.gameObject.Deactivate();

        // Rewards have no price, so the price text keeps its last value.
        m_rewardItemView.Setup(rewardItem);
    }

    private void SetupPrice(double price)
    {
        // The price turns red when the player's gems are below it; for example, 80 gems against a
        // price of 100 gives red, while 100 gems gives white.
        InventoryManager.instance.GetResource(DBData.UserResourcesKey.Gems, amount => {
            if (amount >= price)
            {
                m_priceText.color = Color.white;
            }
            else
            {
                m_priceText.color = Color.red;
            }

          	m_priceText.text = NumberFormatter.ToFormattedString(price);
        }, true);
    }

    public void SetupToShowFX(ShopData item, Action onClose = null)
    {
        m_onClose = onClose;

        m_backButton.Deactivate();
        MVCApplication.instance.hudManager.interactionManager.BlockBackButton = true;
        app.hudManager.popUpsHandler.storePopup.EnableSpine(false);

        gameObject.Activate();
        // In the effects view the lower popup part stays hidden, unlike in ShowConfirmation.
        m_lowerPopup.Deactivate();

        // Only these two types fill the item view here; the item's Type still selects the effect
        // passed to ShowFX.
        if(item is ShopData.ShopItem)
        {
            SetupItem(item as ShopData.ShopItem);
        }
        else if (item is ShopData.SubscriptionShopItem)
        {
            SetupSubscriptionItem(item as ShopData.SubscriptionShopItem);
        }

        //esperar que abra
        this.ExecuteDelayed(ShowFX, item.Type, 0.5f);
    }

    public void SetupToShowFX(ShopData.BundleItem data, Action onClose = null)
    {
        m_onClose = onClose;

        m_backButton.Deactivate();
        MVCApplication.instance.hudManager.interactionManager.BlockBackButton = true;
        app.hudManager.popUpsHandler.storePopup.EnableSpine(false);

        gameObject.Activate();
        m_lowerPopup.Deactivate();

        SetupBundle(data);

        //esperar que abra
        this.ExecuteDelayed(ShowFX, ShopData.ItemKind.BUNDLE, 0.5f);
    }

    public void SetupToShowFX(ShopData.RewardItem data, Action onClose = null)
    {
        m_onClose = onClose;

        m_backButton.Deactivate();
        MVCApplication.instance.hudManager.interactionManager.BlockBackButton = true;
        app.hudManager.popUpsHandler.storePopup.EnableSpine(false);

        gameObject.Activate();
        m_lowerPopup.Deactivate();

        SetupReward(data);

        //esperar que abra
        this.ExecuteDelayed(ShowFX, ShopData.ItemKind.REWARD, 0.5f);
    }

    /// <summary>
    /// Plays the purchase effects for the item kind and shows the back button that confirming hid,
    /// so the player can close the popup. The back-button block stays until Close.
    /// </summary>
    public void ShowFX(ShopData.ItemKind kind)
    {
        ConsumeFX(kind);
        m_backButton.Activate();
    }

    private void ConsumeFX(ShopData.ItemKind kind) {
        int fxAmount;
        if(kind == ShopData.ItemKind.BUNDLE)
        {
            // Bundles and rewards play one effect per contained item and other kinds play one.
            // These counts read the fields set by SetupBundle or SetupReward, so the matching
            // setup must have run first.
            fxAmount = m_bundleItem.Items.Count;
        }
        else if (kind == ShopData.ItemKind.REWARD)
        {
            fxAmount = m_rewardItem.Items.Count;
        }
        else
        {
            fxAmount = 1;
        }

        // Bundle and reward kinds share one effect prefab; every other kind uses the purchase
        // prefab.
        var consumeFX = Asset.Load<GameObject>((kind == ShopData.ItemKind.BUNDLE || kind == ShopData.ItemKind.REWARD) ? "FX/Store/Fx_BundleConsume" : "FX/Store/Fx_PurchaseConsume");

        var executionsTime = 0f;
        for (int i = 0; i < fxAmount; i++)
        {
            // The index is copied so each delayed closure keeps its own value instead of sharing
            // the loop variable.
            var tempIndex = i;
            this.ExecuteDelayed(() =>
            {
                Transform pivot;
                if (kind == ShopData.ItemKind.BUNDLE)
                {
                    // Each effect is placed at the first GameObject of the matching entry in the
                    // view's item list, so that list needs at least fxAmount entries.
                    pivot = m_bundleItemView.m_items[tempIndex].gameObjects[0].transform;
                }
                else if (kind == ShopData.ItemKind.REWARD)
                {
                    pivot = m_rewardItemView.m_items[tempIndex].gameObjects[0].transform;
                }
                else
                {
                    pivot = m_itemView.transform;
                }
                //Instanciar FX
                InstantiateFX(consumeFX, pivot);


                //Play Sounds

                SoundManager.instance.TransitionAudioSnapshots("Shop Screen Overlay", SoundManager.instance.shortSnapshotTransitionTime);
                SoundManager.instance.PlaySoundEffect("Treasure_ConsumeCard"); 
            }, executionsTime);

            // Effects are spaced 0.5 s apart, so three bundle items play at 0, 0.5 and 1.0 s after
            // ConsumeFX starts.
            executionsTime += 0.5f;
        }
    }

    private void InstantiateFX(GameObject fx, Transform pivot)
    {
        GameObject subTmpFX = Instantiate(fx, m_effectPivot);
        // Only x and y follow the pivot, while z is set to a fixed 86.
        subTmpFX.transform.position = new Vector3(pivot.position.x, pivot.position.y, 86);
        subTmpFX.transform.localScale = Vector3.one;
    }

    public void Close()
    {
        // Undoes the open state: returns to the previous flow screen, turns the store popup spine
        // back on and unblocks the back action.
        FlowManager.BackPreviousScreen();
        app.hudManager.popUpsHandler.storePopup.EnableSpine(true);
        MVCApplication.instance.hudManager.interactionManager.BlockBackButton = false;
        SoundManager.instance.TransitionBackSnapshot(SoundManager.instance.shortSnapshotTransitionTime);
        SoundManager.instance.PlaySoundEffect("Play_PopUpClose");
        gameObject.Deactivate();
       
        // The stored callback runs after the popup has been deactivated.
        if(m_onClose != null)
        {
            m_onClose();
        }
    }
}
