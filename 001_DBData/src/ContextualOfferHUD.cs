/*
 * Offers to cover a missing resource with gems and carries out the purchase. OpenCheckGems turns
 * the resource price into a gem price and asks InventoryManager whether the player has enough
 * gems. Depending on enoughGemsOnly it then shows the popup with the price in white or red and
 * stores an action that logs the spend and hands the gem price to the caller. Purchse checks
 * again, removes the gems, closes and runs that action; without enough gems it closes quietly and
 * opens the out-of-gems store. Close raises OnPopupClosedEvent and then clears it.
 */
using System;
using UnityEngine;
using TMPro;

public class ContextualOfferHUD : MVCElement
{
    public delegate void OnPopupClosed();
    /// <summary>
    /// Close raises it and then clears it, so a subscription fires at most once from there; the
    /// out-of-gems path raises it without clearing.
    /// </summary>
    public OnPopupClosed OnPopupClosedEvent;

    public TextMeshProUGUI m_titleText;
    public TextMeshProUGUI m_priceText;

    [SerializeField] private Transform m_confirmButton;
    public Transform ConfirmButton { get { return m_confirmButton; } }

    private System.Action m_purchaseAction;
    private int m_gemsPrice;

    /// <summary>
    /// Cache of gems-per-unit rates keyed by resource, filled on first use by GetConversionRate and
    /// kept for this instance's lifetime.
    /// </summary>
    private DBData.UserResources m_conversionRates = new DBData.UserResources();

    /// <summary>
    /// Blocks repeated purchase taps; only CloseWithoutEvent sets it back.
    /// </summary>
    private bool canTouch = true;

	public void OnEnable()
	{
		this.app.hudManager.interactionManager.AddBackButtonPriority(this.BackButton);
	}

	public void OnDisable()
	{
		this.app.hudManager.interactionManager.RemoveBackButtonPriority(this.BackButton);
	}

	public void BackButton()
	{
        // Back presses can be routed here while hidden, so only an active popup closes.
        if (gameObject.activeInHierarchy)
        {
    		this.Close();
        }
	}

    public void Open(double price, DBData.UserResourcesKey resource, DisposableAction<int> purchaseCB)
    {
        this.OpenCheckGems(price, resource, false, purchaseCB);
    }

    public void OpenCheckGems(double price, DBData.UserResourcesKey resource, bool enoughGemsOnly, DisposableAction<int> purchaseCB)
    {
        FlowManager.SetScreen(FlowManager.screen.ContextualOffer);

        m_titleText.text = string.Format(Localization.Instance.GetText("store_notEnoughResource"), Localization.Instance.GetText(resource.LocalizationKey()));

        SoundManager.instance.PlaySoundEffect("Play_PopUpOpen");

        double conversionRate = this.GetConversionRate(resource);
        // Rounded up: a rate of 0.02 gems per unit and a price of 130 give 2.6, so 3 gems.
        // Resources without a rate use the price itself as gems, truncated by the cast.
        if(conversionRate > 0)
        {
            m_gemsPrice = (int)Math.Ceiling(conversionRate * price);
        }
        else
        {
            m_gemsPrice = (int)price;
        }

        InventoryManager.instance.CanBuy(DBData.UserResourcesKey.Gems, m_gemsPrice, (canBuy) => {
			// With enoughGemsOnly the popup opens only when affordable; otherwise it opens either
			// way and the red price shows the shortfall.
			if(!enoughGemsOnly || (enoughGemsOnly && canBuy))
			{
				// Touches stay off until CloseWithoutEvent enables them again.
				app.hudManager.interactionManager.DisableAllTouches();
				this.gameObject.Activate();

		        m_purchaseAction = () =>
		        {
                    Firebase.Analytics.FirebaseAnalytics.LogEvent(Firebase.Analytics.FirebaseAnalytics.EventSpendVirtualCurrency, new Firebase.Analytics.Parameter[] {
                        new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterVirtualCurrencyName, "Gems"),
                        new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterValue, m_gemsPrice),
                        new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterItemName, resource.ToString())
                    });
                    // The caller receives the gem price fixed when the popup opened.
                    purchaseCB.Run(m_gemsPrice);
		        };

                m_priceText.text = NumberFormatter.ToFormattedString(m_gemsPrice);

                if(canBuy)
                {
                    m_priceText.color = Color.white;
                }
                else
                {
                    m_priceText.color = Color.red;
                }
            }
		});
    }

    public void Purchse()
    {
        if(canTouch)
        {
            canTouch = false;
            // Checks again at tap time because the gem balance may have changed since opening.
            InventoryManager.instance.CanBuy(DBData.UserResourcesKey.Gems, m_gemsPrice, this.addAction<bool>((canBuy) => {
                if(canBuy)
                {
                    InventoryManager.instance.RemoveResource(DBData.UserResourcesKey.Gems, m_gemsPrice, (usrResources)=>{
                        // Close runs first, so OnPopupClosedEvent fires before the caller's
                        // purchase callback.
                        this.Close();
                        m_purchaseAction();
                    });
                }
                else
                {
                    this.CloseWithoutEvent();
                    this.app.hudManager.popUpsHandler.storePopup.OpenOutOfGems(() =>
                    {
                        if(OnPopupClosedEvent != null)
                        {
                            OnPopupClosedEvent();
                        }
                    });
                }
            }));
        }
    }

    private double GetConversionRate(DBData.UserResourcesKey resource)
    {
        switch(resource)
        {
            case DBData.UserResourcesKey.Cash:
                if(!m_conversionRates.ContainsKey(DBData.UserResourcesKey.Cash))
                {
                    JSONObject gold = app.serverJsonManager.GetJSONObject("IAI").GetField("kingboom_g_coins_1");
                    // Rate = price / value of the server's IAI entry for this resource, i.e. gems
                    // paid per unit received; price 10 for value 500 gives 0.02.
                    m_conversionRates[DBData.UserResourcesKey.Cash] = gold.GetField("price").n / gold.GetField("value").n;
                }
                return m_conversionRates[DBData.UserResourcesKey.Cash];
            case DBData.UserResourcesKey.Keys:
                if(!m_conversionRates.ContainsKey(DBData.UserResourcesKey.Keys))
                {
                    JSONObject gold = app.serverJsonManager.GetJSONObject("IAI").GetField("kingboom_g_keys_1");
                    m_conversionRates[DBData.UserResourcesKey.Keys] = gold.GetField("price").n / gold.GetField("value").n;
                }
                return m_conversionRates[DBData.UserResourcesKey.Keys];
            default:
                // Zero means no conversion, which OpenCheckGems treats as a price already in gems.
                return 0;
        }
    }

    private void CloseWithoutEvent()
    {
        FlowManager.BackPreviousScreen();
        app.hudManager.interactionManager.EnableAllTouches();
        this.gameObject.Deactivate();

        SoundManager.instance.PlaySoundEffect("Play_PopUpClose");

        canTouch = true;
    }

    public void Close()
    {
        if(!this.gameObject.activeInHierarchy)
            return;

        this.CloseWithoutEvent();

        if(OnPopupClosedEvent != null)
        {
            OnPopupClosedEvent();
            OnPopupClosedEvent = null;
        }
    }
}
