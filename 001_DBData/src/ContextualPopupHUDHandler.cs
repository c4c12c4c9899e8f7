/*
 * Shows one IPopup either as an information popup with a single confirm button or as a bundle
 * offer with close and purchase buttons. Setup fills the texts, starts the image download, takes
 * over the screen and gestures and activates the root object. A bundle then sets up its buttons
 * and particles, instantiates the matching offer view and looks up prices, and only the price
 * callback reveals the content. An optional countdown refreshes the subtitle on each tick and,
 * once time runs out, stops ExecutePopupEvent from acting.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class ContextualPopupHUDHandler : MVCElement
{
    [SerializeField] TextMeshProUGUI m_title;
    [SerializeField] TextMeshProUGUI m_title2;
    [SerializeField] TextMeshProUGUI m_subTitle;
    [SerializeField] Image m_mainImage;
    [SerializeField] GameObject m_imageLoading;
    [SerializeField] TextMeshProUGUI m_description;

    [SerializeField] GameObject m_closeButton;
    [SerializeField] TextMeshProUGUI m_closeButtonText;

    [SerializeField] GameObject m_confirmationButton;
    [SerializeField] TextMeshProUGUI m_confirmationButtonText;

    [SerializeField] GameObject m_purchaseButton;
    [SerializeField] TextMeshProUGUI m_purchaseButtonText;
    [SerializeField] TextMeshProUGUI m_originalPriceText;
    [SerializeField] GameObject m_purchaseButtonImage;

    [SerializeField] GameObject m_pnlShopBundle;
    [SerializeField] BundleOfferView m_itemShopBundleIAI;
    [SerializeField] BundleOfferView m_itemShopBundleIAP;
    [SerializeField] GameObject m_normalParticles;
    [SerializeField] GameObject m_urgentParticles;
    [SerializeField] GameObject m_urgentText;

    [SerializeField] GameObject m_content;

    private TimerRoutine m_timer;
    private Action OnClose;
    private IPopup CurrentPopup;
    /// <summary>
    /// Cleared by the countdown at zero and set back to true by each Setup.
    /// </summary>
    private bool CanExecute = true;

    /// <summary>
    /// Runs when Setup activates the object, so the back-button handler and popup audio follow the
    /// popup's visibility.
    /// </summary>
    public void OnEnable()
    {
        // Add popup backbutton event
        app.hudManager.interactionManager.AddBackButtonPriority(this.BackButton);

        // Audio Events
        SoundManager.instance.TransitionAudioSnapshots("Generic Overlay", SoundManager.instance.shortSnapshotTransitionTime);
        SoundManager.instance.PlaySoundEffect("Play_PopUpOpen");
    }

    public void OnDisable()
    {
        app.hudManager.interactionManager.RemoveBackButtonPriority(this.BackButton);

        // Audio Events
        SoundManager.instance.TransitionBackSnapshot(SoundManager.instance.shortSnapshotTransitionTime);
        SoundManager.instance.PlaySoundEffect("Play_PopUpClose");
    }

    public void BackButton()
    {
        // Only an active popup closes; back presses routed here otherwise do nothing.
        if(this.gameObject.activeInHierarchy)
        {
            this.Close();
        }
    }

    /// <summary>
    /// Fills the popup from the chosen entry and opens it; closeCB runs on Close. A bundle builds its
    /// offer view and shows the content only once its price is known, while any other popup shows
    /// at once with its confirm button. Entries that ask for it get the countdown. Gestures stay off
    /// until Close turns them back on.
    /// </summary>
    public void Setup(IPopup popup, Action closeCB)
    {
        CurrentPopup = popup;
        OnClose = closeCB;
        CanExecute = true;

        m_title.text = CurrentPopup.Title;
        m_title2.text = CurrentPopup.Title;
        m_subTitle.text = CurrentPopup.SubTitle;
        m_description.text = CurrentPopup.Description;

        m_imageLoading.Activate();
        // The spinner stays until the download callback hides it, independent of when the content
        // appears.
        AssetsManager.instance.AssignDownloadImage(m_mainImage, CurrentPopup.Image, () =>
        {
            m_imageLoading.Deactivate();
        });

        FlowManager.SetScreen(FlowManager.screen.ContextualPopup);
        app.hudManager.interactionManager.DisableGestures();
        gameObject.Activate();

        // Every popup that is not a BundlePopup is treated as an information popup.
        if (CurrentPopup is BundlePopup)
        {
            SetBundlePopup();
            SetBundleItem();
            SetFullPrice(Open);
        }
        else
        {
            SetInfoPopup();
            Open();
        }

        // Started after the content path is chosen, and it overwrites the subtitle set above.
        if (CurrentPopup.ShowTimer)
        {
            StartTimer();
        }
    }

    private void SetBundleItem()
    {
        m_pnlShopBundle.Activate();

        ShopData.BundleItem item = ShopData.BundleItem.Load((CurrentPopup as BundlePopup).popupPromotion.OfferID);

        // The IAP or IAI template is chosen by item kind; the copy is then reset to unit scale and
        // zero local position, since SetParent keeps the world transform.
        GameObject temp = Instantiate(item.Kind == ShopData.ItemKind.IAP ? m_itemShopBundleIAP.gameObject : m_itemShopBundleIAI.gameObject);
        temp.transform.SetParent(m_pnlShopBundle.transform);

        temp.transform.localScale = Vector3.one;
        temp.transform.localPosition = Vector3.zero;
        temp.GetComponent<BundleOfferView>().Setup(item);
    }

    private void SetFullPrice(System.Action priceCB)
    {
        ShopData.BundleItem bundleItem = ShopData.BundleItem.Load((CurrentPopup as BundlePopup).OfferID);
        // IAP prices arrive asynchronously from the store and IAI prices come from the bundle
        // data; for any other kind priceCB never runs and the content stays hidden.
        if(bundleItem.Kind == ShopData.ItemKind.IAP)
        {
            InAppPlugin.Instance.GetProducts((Product[] products) =>
            {
                decimal price = new decimal(0);
                double priceWithoutDiscount = 0;
                double priceWithDiscount = 0;
                for(int i = 0; i < products.Length; ++i)
                {
                    // Only the product whose id equals the bundle id is used; with no match
                    // priceCB is not called.
                    if(products[i].definition.id == bundleItem.Id)
                    {
                        price = products[i].metadata.localizedPrice;
                        // The original price is rebuilt from the discount: a localized 4.99 with
                        // Discount 0.5 gives 9.98, both rounded to two decimals.
                        priceWithoutDiscount = Math.Round(decimal.ToDouble(products[i].metadata.localizedPrice) / (1 - bundleItem.Discount), 2);
                        priceWithDiscount = Math.Round(decimal.ToDouble(products[i].metadata.localizedPrice), 2);
                        string currencySymbol = CurrencyCode.GetSymbol(products[i].metadata.isoCurrencyCode);

                        m_purchaseButtonText.text = currencySymbol + priceWithDiscount;
                        m_originalPriceText.text = currencySymbol + priceWithoutDiscount;
                        // The currency image is hidden for real-money prices and shown for in-app
                        // item prices.
                        m_purchaseButtonImage.Deactivate();

                        priceCB();
                        break;
                    }
                }
            });
        }
        else if(bundleItem.Kind == ShopData.ItemKind.IAI)
        {
            double priceWithoutDiscount = Math.Round(bundleItem.Price / (1 - bundleItem.Discount), 2);
            double priceWithDiscount = Math.Round(bundleItem.Price, 2);

            m_purchaseButtonText.text = NumberFormatter.ToFormattedString(priceWithDiscount);
            m_originalPriceText.text = NumberFormatter.ToFormattedString(priceWithoutDiscount);
            m_purchaseButtonImage.Activate();

            priceCB();
        }
    }

    public void StartTimer()
    {
        var timeRemaining = CurrentPopup.EndTime - DateTime.UtcNow;
        // Produces text like 1d 02h 03m 04s; only the days part is unpadded.
        string dateText = string.Format("{0:D1}d {1:D2}h {2:D2}m {3:D2}s",
                timeRemaining.Days,
                timeRemaining.Hours,
                timeRemaining.Minutes,
                timeRemaining.Seconds);

        bool isUrgent = app.controller.contextualPopupController.CheckIfUrgent(CurrentPopup);
        // Urgent popups show the countdown in red through a TextMeshPro color tag.
        string subTitleText = isUrgent ? $"<color=#FF0000FF>{dateText}</color>" : dateText;
        string localizedSubtitle = string.Format(Localization.Instance.GetText("store_popup_offer_timer"), subTitleText);
        m_subTitle.text = localizedSubtitle;

        float totalElapsed = 0;
        // Requires a TimerRoutine on this same GameObject.
        m_timer = this.GetComponent<TimerRoutine>();
        m_timer.StartTimer(1, (float elapsed) => {
                totalElapsed += elapsed;
                // Each tick's elapsed seconds are subtracted as whole milliseconds, so 1.0004 s
                // removes 1000 ms.
                timeRemaining -= new TimeSpan(0, 0, 0, 0, (int)(elapsed * 1000));
                dateText = string.Format("{0:D1}d {1:D2}h {2:D2}m {3:D2}s",
                                             timeRemaining.Days,
                                             timeRemaining.Hours,
                                             timeRemaining.Minutes,
                                             timeRemaining.Seconds);
                subTitleText = isUrgent ? $"<color=#FF0000FF>{dateText}</color>" : dateText;
                localizedSubtitle = string.Format(Localization.Instance.GetText("store_popup_offer_timer"), subTitleText);
                m_subTitle.text = localizedSubtitle;

                // At zero or below the popup stays open, but ExecutePopupEvent stops forwarding.
                if (timeRemaining.TotalSeconds <= 0)
                {
                    CanExecute = false;
                }
            });
    }

    private void SetInfoPopup()
    {
        m_urgentText.Deactivate();
        m_closeButton.Deactivate();
        m_purchaseButton.Deactivate();
        m_confirmationButton.Activate();
    }

    private void SetBundlePopup()
    {
        m_closeButton.Activate();
        m_purchaseButton.Activate();
        m_confirmationButton.Deactivate();

        m_closeButtonText.text = Localization.Instance.GetText("store_popup_close");

        bool isUrgent = app.controller.contextualPopupController.CheckIfUrgent(CurrentPopup);
        // Exactly one particle set is active, chosen by urgency, and the urgent text follows the
        // same flag.
        m_normalParticles.SetActive(!isUrgent);
        m_urgentParticles.SetActive(isUrgent);
        m_urgentText.SetActive(isUrgent);
    }

    public void ExecutePopupEvent()
    {
        if (this.CanExecute)
        {
            // Passes Close so the popup's event can close this HUD when it finishes.
            CurrentPopup.ExecuteEvent(Close);
        }
    }

    public void Open()
    {
        m_content.Activate();
    }

    public void Close()
    {
        // Deactivating first triggers OnDisable, which removes the back-button handler and plays
        // the close sound before OnClose runs.
        gameObject.Deactivate();
        m_content.Deactivate();
        app.hudManager.interactionManager.EnableGestures();
        FlowManager.BackPreviousScreen();

        // OnClose is not cleared, so it runs on every later Close until Setup replaces it.
        if(OnClose != null)
        {
            OnClose();
        }
    }
}
