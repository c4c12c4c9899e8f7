/*
 * Runs the popup in which the player receives one or more chests, then opens each one, stores it
 * in a slot, swaps it with a slot, or breaks it, and shows the cards it holds one by one. Each
 * Activate entry point sets the screen kind and whether the chest is free, then calls InitPopup.
 * InitPopup moves the first chest of the queue on screen, and then InitiatePopUp shows the
 * decision buttons. Opening leads to ExecuteOpenChest, which starts a chain of ShowCard and
 * Co_DismissCard for each card, ends with an extra card offered for a rewarded video, and goes to
 * ProceedToNextChest. The chests waiting in m_chestsToReceive are taken from the front until none
 * remain, and then the popup closes and runs the OnClose callback.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;
using Spine.Unity;
using Firebase.Analytics;

public partial class ChestPopupHandler : MVCElement
{
    public List<ChestSpriteSlotView> chestSlot;
    /// <summary>
    /// Image i previews the queued chest at index i + 1, so the chest being shown never gets a
    /// preview of its own.
    /// </summary>
    public List<Image> chestsOnQueueImages;
    public Animator panelAnimator;
    public TextMeshProUGUI chestFound;
    public TextMeshProUGUI chestName_bot;
    public TextMeshProUGUI chestName_top;
    public TextMeshProUGUI keysAmount;
    public TextMeshProUGUI cardsAmount;
    public TextMeshProUGUI chestDescription;
    public TextMeshProUGUI chestDiscardText;
    /// <summary>
    /// Every label here shows the same key cost; all of them are hidden when the chest is free.
    /// </summary>
    public TextMeshProUGUI[] keysToOpenChest;
    public RectTransform chestFirstPosition;
    public RectTransform centerOfScreen;
    public RectTransform bottomOfScreen;
    /// <summary>
    /// The spine travels from its start point to chestFirstPosition, then to the centre, and on
    /// opening to just below bottomOfScreen; it is scaled back to 45 and put back at
    /// chestFirstPosition between chests.
    /// </summary>
    public SkeletonAnimation chestSpine;
    public CardView cardView;
    public GameObject cardAux;
    public Button openLaterButton;
    public Button openNowButton;
    public Button swapButton;
    public GameObject discardOption;
    public GameObject chestSlotsPanel;
    public GameObject chestSlotsFocus;
    public GameObject chestSlotsText;
    public GameObject chestQueuePanel;
    public Button backButton;
    public GameObject titleChest;
    public GameObject miniCardsHolder;
    public GameObject miniCardstext;
    public GameObject extraCardObj;
    public GameObject earnImage;
    public GameObject popupFailAds;
    /// <summary>
    /// The queue of chests for this popup; index 0 is always the current chest. This is the
    /// caller's own list, not a copy, so CheckIfChestsOver empties the caller's list as chests are
    /// handled.
    /// </summary>
    private List<IChest> m_chestsToReceive;
    private List<Card> cardsList;
    /// <summary>
    /// The screen kind changes behaviour throughout: only GENERAL offers Open Later and the slots
    /// panel, PET never offers Open Now, TREASURE shows the back button and registers BackButton,
    /// and MYSTERY and OLDINVENTORY never clear BlockBackButton when opening or closing. PET,
    /// MYSTERY and OLDINVENTORY open chests for free.
    /// </summary>
    private enum screen
    {
        TREASURE,
        GENERAL,
        MYSTERY,
        PET,
        OLDINVENTORY
    }
    /// <summary>
    /// Replaced only when an entry point is given a callback, and cleared by Close right after it
    /// runs.
    /// </summary>
    private Action OnClose;
    /// <summary>
    /// Seconds a revealed card stays before it is consumed on its own; a touch sets this to 0, and
    /// after each card it is reset to defaultDismissCardTimer.
    /// </summary>
    private float dismissCardTimer = 6f;
    private float defaultDismissCardTimer = 6f;
    private float timeToClosePopUp = 1f;
    private screen currentScreen;
    /// <summary>
    /// Cards still to be shown for the current chest. ShowCard decrements it, and at 0 it offers
    /// the extra card instead of showing one; ExtraCardCallBack adds 1 back for the granted card.
    /// </summary>
    private int cardCounter;
    /// <summary>
    /// When true, the chest costs 0 keys and the key cost labels are hidden.
    /// </summary>
    private bool freeChest;
    /// <summary>
    /// Set when the extra card is offered, so that the next time the card count reaches 0 the chest
    /// ends instead of offering again.
    /// </summary>
    private bool gotExtraCard;
    /// <summary>
    /// Once the first chest has been handled this is true, and ActivateChestsOnQueue then hides
    /// every queue preview for the chests that follow.
    /// </summary>
    private bool hasAlreadyOpened;
    /// <summary>
    /// The first card of a chest plays the chest's open animation and a longer 1.6 s wait;
    /// ProceedToNextChest sets this back to true for the next chest.
    /// </summary>
    private bool isChestFirstOpen = true;
    /// <summary>
    /// The cards of the current chest grouped by rarity, supplied from outside through
    /// SetCardsToReceive before opening; GetChestUtils.GetNextCard draws each card to show from it.
    /// </summary>
    private Dictionary<CardRarity, List<Card>> cardsToReceive;

    /// <summary>
    /// Only does anything on the treasure screen, the only case in which Open registers it as the
    /// back button handler.
    /// </summary>
    public void BackButton()
    {

        if (currentScreen == screen.TREASURE)
        {
            BackToTreasureScreen();
        }

    }

    public bool isTreasureScreen
    {
        get { return currentScreen == screen.TREASURE; }
    }

    public bool isMysteryScreen
    {
        get { return currentScreen == screen.MYSTERY; }
    }

    public void SetupChestPosition(RectTransform originRect)
    {
        chestSpine.transform.position = originRect.position;
    }

    /// <summary>
    /// Entry point for newly won chests. They cost keys, and the slots panel and queue are shown.
    /// </summary>
    public void ActivatePopUp(List<IChest> chestsToReceive, Action chestsCB = null)
    {
        currentScreen = screen.GENERAL;
        freeChest = false;

        InitPopup(chestsToReceive);

        chestSlotsPanel.gameObject.Activate();

        // The slot views were filled from the model by DeactivateObjectsOnStart; this clears the
        // views for the last chestsToReceive.Count model entries. For example, 4 model slots and 2
        // incoming chests give firstIndex 2, so views 2 onward appear empty.
        int firstIndex = app.model.TreasuresModel.ChestSlots.Count - chestsToReceive.Count;
        for (int i = firstIndex; i < chestSlot.Count; i++)
        {
            chestSlot[i].EmptySlot();
        }
        chestFound.gameObject.Activate();
        backButton.gameObject.Deactivate();
        chestQueuePanel.Activate();

        if (chestsCB != null)
        {
            OnClose = chestsCB;
        }
    }

    /// <summary>
    /// A pet chest is free and shown alone: it is wrapped in a new one-item list, and the slots,
    /// the queue, the back button and the found text are all hidden.
    /// </summary>
    public void ActivatePopupPet(PetChest petChest, Action petCB = null)
    {
        currentScreen = screen.PET;
        freeChest = true;

        IChest[] arrayChest = { petChest };

        InitPopup(new List<IChest>(arrayChest));

        chestSlotsPanel.gameObject.Deactivate();
        chestFound.gameObject.Deactivate();
        backButton.gameObject.Deactivate();
        chestQueuePanel.Deactivate();

        if (petCB != null)
        {
            OnClose = petCB;
        }
    }

    /// <summary>
    /// A free chest from the island. Its spine starts at originRect; this entry point takes no
    /// close callback, so any OnClose left from before stays in place.
    /// </summary>
    public void ActivatePopUpFromIsland(RectTransform originRect, List<IChest> chestsToReceive)
    {
        currentScreen = screen.MYSTERY;
        freeChest = true;

        InitPopup(chestsToReceive);
        SetupChestPosition(originRect);

        chestSlotsPanel.gameObject.Deactivate();
        chestFound.gameObject.Activate();
        backButton.gameObject.Deactivate();
        chestQueuePanel.Deactivate();

    }

    /// <summary>
    /// Free chests carried over from the previous inventory, shown with the found text but without
    /// slots, queue or back button.
    /// </summary>
    public void ActivatePopupFromPreviousInventory(List<IChest> chestsToReceive, Action treasuresCB = null)
    {
        currentScreen = screen.OLDINVENTORY;
        freeChest = true;

        InitPopup(chestsToReceive);

        chestSlotsPanel.gameObject.Deactivate();
        chestFound.gameObject.Activate();
        backButton.gameObject.Deactivate();
        chestQueuePanel.Deactivate();

        if (treasuresCB != null)
        {
            OnClose = treasuresCB;
        }
    }

    /// <summary>
    /// Opens a chest taken from a slot of the treasure screen. It costs keys like a general chest,
    /// and the back button is shown, because on this screen it returns to the treasures.
    /// treasuresCB runs when the popup closes.
    /// </summary>
    public void ActivatePopupOnTreasureScreen(List<IChest> chestsToReceive, Action treasuresCB = null)
    {
        currentScreen = screen.TREASURE;
        freeChest = false;

        InitPopup(chestsToReceive);

        chestSlotsPanel.gameObject.Deactivate();
        chestFound.gameObject.Deactivate();
        backButton.gameObject.Activate();
        chestQueuePanel.Deactivate();

        if (treasuresCB != null)
        {
            OnClose = treasuresCB;
        }
    }

    /// <summary>
    /// Shared start for every entry point. currentScreen must already be set, because Open reads it
    /// to decide whether to register the back button. Touches stay disabled from here until the
    /// popup closes.
    /// </summary>
    private void InitPopup(List<IChest> chestsToReceive)
    {
        app.hudManager.upperHUDHandler.SetShopButtonsActive(false);

        // Open blocks the back button; for TREASURE the delayed call at the end unblocks it again
        // after 1 s.
        Open();

        backButton.interactable = true;
        app.hudManager.interactionManager.BlockBackButton = true;
        FlowManager.SetScreen(FlowManager.screen.ChestPopup);

        for (int i = 0; i < chestsOnQueueImages.Count; i++)
        {
            chestsOnQueueImages[i].gameObject.Deactivate();
        }

        app.hudManager.interactionManager.DisableAllTouches();
        hasAlreadyOpened = false;
        // The popup keeps this reference and removes chests from its front as each is handled.
        m_chestsToReceive = chestsToReceive;

        DeactivateObjectsOnStart();

        // Everything that depends on the chest's look waits for its skin to be applied, so the
        // keys, texts and movement below run inside the callback.
        GetChestUtils.SetChestSkin(GetCurrentChest(), chestSpine, () =>
        {
            // The owned keys text is filled asynchronously; the cards count starts at "0" until
            // SetHUDTextsAndInfos writes the chest's total.
            InventoryManager.instance.GetResource(DBData.UserResourcesKey.Keys, SetKeysAmount, true);
            cardsAmount.text = "0";

            gameObject.SetActive(true);
            panelAnimator.SetTrigger("show");

            miniCardsHolder.Activate();
            miniCardstext.Activate();

            SetHUDTextsAndInfos();
            ActivateRemaingPopUpItems();

            SoundManager.instance.PlaySoundEffect("Treasure_MoveChest");
            SoundManager.instance.PlaySoundEffect("Treasure_WinChest");

            // The arrival handler is passed as a plain string rather than nameof, so renaming
            // OnChestArriveToFirstPosition would silently break the movement chain.
            StartCurrentChestMovement("OnChestArriveToFirstPosition");
            this.ExecuteDelayed(() 
                =>
            {
                if (currentScreen == screen.TREASURE) app.hudManager.interactionManager.BlockBackButton = false;
            }, 1f);
        });

    }

    /// <summary>
    /// Restarts the popup for the chest just taken out of a slot by a swap;
    /// GetChestUtils.MoveChestToInventory calls it by name with the slot position once the old
    /// chest reaches the slot.
    /// </summary>
    private void InitPopupSwap(Vector3 slotPosition)
    {
        chestSpine.gameObject.Deactivate();
        // Scale and position are reset like between chests; the position is then overwritten with
        // the slot position, so the new chest rises out of that slot.
        chestSpine.transform.localScale = Vector3.one * 45;
        chestSpine.transform.position = chestFirstPosition.position;

        for (int i = 0; i < chestsOnQueueImages.Count; i++)
        {
            chestsOnQueueImages[i].gameObject.Deactivate();
        }

        hasAlreadyOpened = false;
        // Queue previews are not reactivated during a swap, because hasAlreadyOpened is false but
        // the images were just hidden and InitiatePopUp decides them again later.
        chestSpine.transform.position = slotPosition;

        cardsAmount.text = "0";

        DeactivateObjectsOnStart();
        miniCardsHolder.Deactivate();
        miniCardstext.Deactivate();

        GetChestUtils.SetChestSkin(GetCurrentChest(), chestSpine, () =>
        {
            SetHUDTextsAndInfos();
            ActivateRemaingPopUpItems();

            StartCurrentChestMovement(nameof(OnChestArriveToFirstPosition));
        });

    }

    /// <summary>
    /// Writes both name labels for the current chest and starts the move to chestFirstPosition;
    /// when it finishes, the method named onComplete is invoked on this gameObject.
    /// </summary>
    private void StartCurrentChestMovement(string onComplete)
    {
        IChest currentChest = GetCurrentChest();
        GetChestUtils.SetChestName(chestName_bot, chestName_top, currentChest);

        GetChestUtils.SetChestNameVisual(chestName_bot, chestName_top, GetCurrentChest());

        // onComplete must name a method of this component, because only the name is passed on.
        GetChestUtils.MoveChestToFirstPosition(chestSpine, chestFirstPosition, gameObject, onComplete);
    }

    /// <summary>
    /// The next step after arrival: the chest drops to the centre while InitiatePopUp brings up the
    /// buttons.
    /// </summary>
    private void OnChestArriveToFirstPosition()
    {
        GetChestUtils.MoveChestToCenter(chestSpine, centerOfScreen);
        InitiatePopUp();
    }

    /// <summary>
    /// Shows what DeactivateObjectsOnStart hid: the title, the cards count and the decision
    /// buttons (each button decides for itself whether it applies to this screen), then previews
    /// the queued chests. The idle loop starts once the 0.2 s fall to the centre is over.
    /// </summary>
    private void InitiatePopUp()
    {
        titleChest.Activate();
        cardsAmount.transform.parent.gameObject.Activate();

        OpenNowButton(true);
        OpenLaterButton(true);
        SwapButton(true);

        ActivateChestsOnQueue();

        this.ExecuteDelayed(SetChestIdleAnimation, 0.2f);
    }

    /// <summary>
    /// Must be called before the chest is opened; ExecuteOpenChest and the card chain read this
    /// dictionary and never fill it themselves.
    /// </summary>
    internal void SetCardsToReceive(Dictionary<CardRarity, List<Card>> cardsToReceive)
    {
        this.cardsToReceive = cardsToReceive;
    }

    /// <summary>
    /// Puts the popup in its pre-arrival state: every decision control, the title, the cards count,
    /// the discard panel and the spine are hidden, and the slot views are refreshed with their
    /// buttons disabled.
    /// </summary>
    private void DeactivateObjectsOnStart()
    {
        OpenLaterButton(false);
        OpenNowButton(false);
        SwapButton(false);
        ChestSlots(false);
        titleChest.Deactivate();
        chestSpine.gameObject.Deactivate();
        discardOption.Deactivate();
        chestSlotsFocus.Deactivate();
        cardsAmount.transform.parent.gameObject.Deactivate();
    }

    /// <summary>
    /// Shows the mini card preview and the chest's description. The localization key is built from
    /// the chest type, for example a Gold chest gives "treasure_GoldChestText".
    /// </summary>
    private void ActivateRemaingPopUpItems()
    {
        miniCardsHolder.Activate();
        miniCardstext.Activate();

        var lang = "treasure_" + GetCurrentChest().chestType + "ChestText";
        chestDescription.text = Localization.Instance.GetText(lang);

        GetChestUtils.SortMiniCards(miniCardsHolder.transform, GetCurrentChest(), cardsAmount);
    }

    /// <summary>
    /// Opens the current chest if the player has enough keys; otherwise it offers the missing keys
    /// for gems through the contextual offer popup. For example, a chest that needs 10 keys while
    /// the player holds 4 offers 6 keys; on purchase, ExecuteOpenChest(4, gemsPrice) spends the 4
    /// keys held plus the gems.
    /// </summary>
    public void OpenChestAction()
    {
        SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");

        // Free chests ask CanBuy for 0 keys, so they always go straight to ExecuteOpenChest.
        int keysToOpen = freeChest ? 0 : app.model.TreasuresModel.GetKeysPerChest(GetCurrentChest());
        InventoryManager.instance.CanBuy(DBData.UserResourcesKey.Keys, keysToOpen,

        this.addAction((bool canbuy) =>
        {
            if (canbuy)
                ExecuteOpenChest(keysToOpen, 0);
            else
            {
                InventoryManager.instance.GetResource(DBData.UserResourcesKey.Keys,
                (double keys) =>
                {

                    // The shortfall the offer popup sells: the required keys minus the held keys,
                    // with the fractions of the keys value cut off.
                    int costKeys = keysToOpen - (int)keys;

                    // A handler is added each time the offer is shown, so gestures are disabled
                    // again whenever that popup closes.
                    app.hudManager.popUpsHandler.contextualOfferPopup.OnPopupClosedEvent += () =>
                    {
                        app.hudManager.interactionManager.DisableGestures();
                    };

                    // If the offer is accepted, the keys the player owns are spent in full and the
                    // gems cover the rest.
                    app.hudManager.popUpsHandler.contextualOfferPopup.Open(costKeys, DBData.UserResourcesKey.Keys, this.addAction(
                        (int gemsPrice) => ExecuteOpenChest((int)keys, gemsPrice)
                    ));
                }, true);
            }
        }));
    }

    /// <summary>
    /// Takes the cost, logs and reports progress, then hides the decision UI, drops the chest off
    /// screen and starts the card chain 0.35 s later. keysPrice is the number of keys actually
    /// spent, and gemsPrice is nonzero only when the offer paid the shortfall.
    /// </summary>
    private void ExecuteOpenChest(int keysPrice, int gemsPrice)
    {
        backButton.interactable = false;

        if (gemsPrice > 0)
        {
            UpdateGemAmount();
        }

        SoundManager.instance.TransitionAudioSnapshots ("Open Chest Overlay", SoundManager.instance.shortSnapshotTransitionTime);

        AdsPlugin.Instance.VideoReward(false, () => { }, (code) => { }, () => { });

        InventoryManager.instance.GetResources((usrResources) =>
        {
            // Shows the key balance after this opening without waiting for the inventory to
            // change: the current balance minus keysPrice.
            SetKeysAmount(usrResources[DBData.UserResourcesKey.Keys] - keysPrice);

            if (gemsPrice > 0)
            {
                List<Parameter> parameters = new List<Parameter>();
                parameters.Add(new Parameter("item", GetCurrentChest().chestType.ToString()));
                parameters.Add(new Parameter("spend_amount", gemsPrice));

                // Every wallet resource with a positive balance is added to the spend event as
                // "wallet_" plus the resource name.
                foreach (DBData.UserResourcesKey walletKey in usrResources.Keys)
                        {
                            if (usrResources[walletKey] > 0)
                            {
                                parameters.Add(new Parameter("wallet_" + walletKey.ToString(), usrResources[walletKey]));
                            }
                }

                FirebaseAnalytics.LogEvent("PremiumSpend", parameters.ToArray());

                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("Purchases_Total", app.model.UserModel.Analytics.PurchasesTotal.ToString());//int
                dic.Add("Wallet_Shields", usrResources[DBData.UserResourcesKey.Shields].ToString());
                dic.Add("Island_Progression", (IslandUtils.PlayerIslandCompletedPercentage() * 100).ToString());
                dic.Add("Resource", DBData.UserResourcesKey.Gems.ToString());
                dic.Add("Resource_Value", gemsPrice.ToString());//int
                dic.Add("Item", "Chest_" + GetCurrentChest().chestType.ToString());
                dic.Add("Resource_Purchased", DBData.UserResourcesKey.Keys.ToString());
                // The keys bought with gems, taken as the chest's full cost minus the keys spent;
                // with the 10 and 4 example this logs 6.
                dic.Add("Resource_Purchased_Value", (app.model.TreasuresModel.GetKeysPerChest(GetCurrentChest()) - keysPrice).ToString());
                AnalyticsPlugin.LogEvent("Resource_Spend", dic);
            }
            else if (keysPrice > 0)
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("Screen", FlowManager.CurrentScreen);
                dic.Add("Wallet_Shields", usrResources[DBData.UserResourcesKey.Shields].ToString());
                dic.Add("Island_Progression", (IslandUtils.PlayerIslandCompletedPercentage() * 100).ToString());
                dic.Add("Resource", DBData.UserResourcesKey.Keys.ToString());
                dic.Add("Resource_Value", keysPrice.ToString());//int
                dic.Add("Item", "null");
                dic.Add("Resource_Purchased", "Chest");
                dic.Add("Resource_Purchased_Value", GetCurrentChest().chestType.ToString());
                AnalyticsPlugin.LogEvent("Resource_Spend", dic);

            }

        }, true, true);

        // Quest progress counts one opening for any chest, one for this chest type, and the keys
        // spent; a free chest reports 0 keys.
        FirebaseAnalytics.LogEvent("Open_Chest_" + GetCurrentChest().chestType);
        app.controller.questController.EventProgress(QuestType.OpenAction, QuestSources.Any, "Any", 1);
        app.controller.questController.EventProgress(QuestType.OpenAction, QuestSources.Any, GetCurrentChest().chestType.ToString() + "Chest", 1);
        app.controller.questController.EventProgress(QuestType.SpendResource, QuestSources.Chest, DBData.UserResourcesKey.Keys.ToString(), keysPrice);

        ChestSlots(false);

        // Mystery and old-inventory chests leave the back button as it is; every other screen
        // blocks it while the cards play.
        if ((currentScreen != screen.MYSTERY) && (currentScreen != screen.OLDINVENTORY))
        {
            app.hudManager.interactionManager.BlockBackButton = true;

            // Outside the pet screen, and while the slots are not over the limit, the view of the
            // last slot that shows this chest type is cleared.
            if ((currentScreen != screen.PET) && (app.model.TreasuresModel.ChestSlots.Count <= GetChestUtils.GetMaxAmountChest()))
            {
                ChestSpriteSlotView chestSlotView = chestSlot.FindLast((ChestSpriteSlotView cv) => cv.ChestType.Equals(GetCurrentChest().chestType));
                chestSlotView.EmptySlot();
            }
        }

        // The chest sinks to 5 units below bottomOfScreen in 0.4 s, and the first card is
        // scheduled 0.35 s after the move starts.
        var offset = new Vector3(bottomOfScreen.position.x, bottomOfScreen.position.y - 5, bottomOfScreen.position.z);
        iTween.MoveTo(chestSpine.gameObject, iTween.Hash("position", offset, "time", 0.4f, "easeType", iTween.EaseType.easeInSine));

        panelAnimator.SetTrigger("openChest");

        OpenLaterButton(false);
        OpenNowButton(false);
        discardOption.Deactivate();
        titleChest.Deactivate();
        miniCardsHolder.Deactivate();
        miniCardstext.Deactivate();

        // Observers receive the chest, the keys price and the gems price in this order.
        app.Notify("open.chest", null, GetCurrentChest(), keysPrice, gemsPrice);

        this.ExecuteDelayed(() =>
        {
            OpenChestPostMovement();
        }, 0.35f);

        SoundManager.instance.PlaySoundEffect("Treasure_openChestIdle");
        SoundManager.instance.PlaySoundEffect("Treasure_openChest");
    }

    /// <summary>
    /// On the pet screen Open Now stays hidden whatever state is asked for.
    /// </summary>
    public void OpenNowButton(bool state)
    {
        if (currentScreen == screen.PET)
        {
            openNowButton.gameObject.SetActive(false);
        }
        else
        {
            openNowButton.gameObject.SetActive(state);
        }
    }

    /// <summary>
    /// Open Later can appear only on the GENERAL screen; elsewhere it is always hidden.
    /// </summary>
    public void OpenLaterButton(bool state)
    {
        if (currentScreen == screen.GENERAL)
        {
            openLaterButton.gameObject.SetActive(state);
        }
        else
        {
            openLaterButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Swap is available only while the model holds more chests than
    /// GetChestUtils.GetMaxAmountChest allows; otherwise it stays hidden whatever state is asked
    /// for.
    /// </summary>
    public void SwapButton(bool state)
    {
        if (app.model.TreasuresModel.ChestSlots.Count <= GetChestUtils.GetMaxAmountChest())
        {
            swapButton.gameObject.SetActive(false);
        }
        else
        {
            swapButton.gameObject.SetActive(state);
        }
    }

    /// <summary>
    /// Refreshes every slot view from the model and sets whether its button can be pressed. Views
    /// past the model's slot count are emptied.
    /// </summary>
    public void ChestSlots(bool enabled)
    {
        for (int i = 0; i < chestSlot.Count; i++)
        {
            chestSlotsText.SetActive(enabled);
            chestSlot[i].EnableButton(enabled);

            if (i < app.model.TreasuresModel.ChestSlots.Count)
            {
                chestSlot[i].FillSlot(app.model.TreasuresModel.ChestSlots[i], i);
            }
            else
            {
                chestSlot[i].EmptySlot();
            }
        }

    }

    /// <summary>
    /// Returns the gain message localization key for the four regular chest types, and an empty
    /// string for any other type.
    /// </summary>
    string GetChestKey(IChest chest)
    {
        switch (chest.chestType)
        {
            case Chest.Wood:
                return "gainChest_woodChest";
            case Chest.Silver:
                return "gainChest_silverChest";
            case Chest.Gold:
                return "gainChest_goldChest";
            case Chest.Royal:
                return "gainChest_royalChest";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Fills the key cost labels and the cards count for the current chest. When not free, each
    /// label shows GetKeysPerChest and turns red if the held keys are fewer than the cost,
    /// otherwise the keys resource's text colour.
    /// </summary>
    void SetKeyAmountRequiredToOpen()
    {
        IChest chest = GetCurrentChest();

        if (!freeChest)
        {
            int _keysAmount = app.model.TreasuresModel.GetKeysPerChest(chest);

            for (int i = 0; i < keysToOpenChest.Length; i++)
            {
                keysToOpenChest[i].gameObject.Activate();
                keysToOpenChest[i].text = _keysAmount.ToString();
            }

            InventoryManager.instance.GetResource(DBData.UserResourcesKey.Keys,
            (double keys) =>
            {
                for (int i = 0; i < keysToOpenChest.Length; i++)
                {
                    if (keys >= _keysAmount)
                    {
                        keysToOpenChest[i].color = app.inGameObjectReferences.GetImageColor(DBData.UserResourcesKey.Keys).textColor;
                    }
                    else
                    {
                        keysToOpenChest[i].color = Color.red;
                    }
                }
            }, true);
        }
        else
        {
            for (int i = 0; i < keysToOpenChest.Length; i++)
            {
                keysToOpenChest[i].gameObject.Deactivate();
            }
        }

        // The total card count comes from the loot table, indexed by chest type, then chest level,
        // then the "TotalCards" entry.
        cardsAmount.text = app.model.TreasuresModel.ChestLoot[chest.chestType][chest.level]["TotalCards"].ToString();
    }

    private void SetHUDTextsAndInfos()
    {
        SetKeyAmountRequiredToOpen();
    }

    /// <summary>
    /// The amount is cut to an int before display, so 12.9 keys shows as 12 after a size 30 "x".
    /// </summary>
    private void SetKeysAmount(double amount)
    {
        keysAmount.text = "<size=30>x</size>" + ((int)amount);
    }

    /// <summary>
    /// The list indexer throws if the queue is empty, so this is only valid while a chest is being
    /// shown.
    /// </summary>
    public IChest GetCurrentChest()
    {
        return m_chestsToReceive[0];
    }

    /// <summary>
    /// Shows previews of the chests waiting after the current one, but only before the first
    /// decision of this popup.
    /// </summary>
    private void ActivateChestsOnQueue()
    {
        int lastIndex = m_chestsToReceive.Count - 1;

        for (int i = 0; i < chestsOnQueueImages.Count; i++)
        {
            // For example, with 3 chests lastIndex is 2: images 0 and 1 show chests 1 and 2, and
            // image 2 and any later images are hidden.
            if (lastIndex > i && !hasAlreadyOpened)
            {
                chestsOnQueueImages[i].sprite = GetChestUtils.GetChestSprite(m_chestsToReceive[i + 1].chestType);
                chestsOnQueueImages[i].gameObject.Activate();
            }
            else
            {
                chestsOnQueueImages[i].gameObject.Deactivate();
            }
        }
    }

    /// <summary>
    /// Draws the first card of the opened chest; each card's dismissal then draws the next one.
    /// </summary>
    private void OpenChestPostMovement()
    {
        Card card = GetChestUtils.GetNextCard(cardsToReceive);
        ShowCard(card, () =>
        {
            StartCoroutine(Co_DismissCard(card));
        });
    }

    /// <summary>
    /// Plays the disappear animation, and after 0.7 s hands over to OnChestDecisionMade. Opening,
    /// storing and breaking a chest all end up here or at OnChestDecisionMade.
    /// </summary>
    private void ProceedToNextChest()
    {
        chestSpine.Initialize(false);
        chestSpine.AnimationState.SetAnimation(0, "desapear", false);

        isChestFirstOpen = true;

        this.ExecuteDelayed(OnChestDecisionMade, 0.7f);


    }

    /// <summary>
    /// Common end of every chest decision; MoveChestToInventory also reaches it by name once the
    /// stored chest lands in its slot.
    /// </summary>
    private void OnChestDecisionMade()
    {
        hasAlreadyOpened = true;
        chestSpine.gameObject.Deactivate();
        // The spine is reset to scale 45 at chestFirstPosition, so the next chest starts its
        // arrival from the same place.
        chestSpine.transform.localScale = Vector3.one * 45;
        chestSpine.transform.position = chestFirstPosition.position;
        SetHUDTextsAndInfos();
        CheckIfChestsOver();
    }

    /// <summary>
    /// Drops the chest just handled. If another chest is waiting, its skin is set, which shows the
    /// spine hidden above, and it then arrives like the first one; otherwise the popup closes.
    /// </summary>
    private void CheckIfChestsOver()
    {
        m_chestsToReceive.RemoveAt(0);

        if (m_chestsToReceive.Count > 0)
        {
            GetChestUtils.SetChestSkin(GetCurrentChest(), chestSpine, ShowNextChest);
        }
        else
        {
            DeactivatePopUp();
        }
    }

    /// <summary>
    /// Final close after the last chest. The HUD texts are refreshed unless the island is complete,
    /// and the pet check runs before gestures are restored and the island completion check is
    /// triggered.
    /// </summary>
    private void DeactivatePopUp()
    {
        if ((currentScreen != screen.MYSTERY) && (currentScreen != screen.OLDINVENTORY))
        {
            app.hudManager.interactionManager.BlockBackButton = false;
        }

        if (app.gameStatus != GameStatus.ISLAND_COMPLETE)
        {
            app.hudManager.upperHUDHandler.UpdateMainTexts();
        }

        // Close below runs right away, while the steps in this callback wait for the upgradable
        // pets check to finish.
        app.controller.petController.CheckUpgradablePets(false, () =>
        {
            DeactivatePopUpEnableGestures();
            cardsAmount.transform.parent.gameObject.Deactivate();

            app.InGamePlayNotify("check.island.complete");
        });


        // OnClose is cleared after its first run, so a second Close within the same closing does
        // not repeat the callback.
        Close();
    }

    /// <summary>
    /// Gestures are disabled again for every screen except GENERAL and PET, and touches are
    /// restored in all cases before returning to the previous flow screen.
    /// </summary>
    public void DeactivatePopUpEnableGestures()
    {
        if (currentScreen != screen.GENERAL && currentScreen != screen.PET)
        {
            app.hudManager.interactionManager.DisableGestures();
        }
        app.hudManager.interactionManager.EnableAllTouches();

        FlowManager.BackPreviousScreen();
        panelAnimator.SetTrigger("hide");

        gameObject.Deactivate();
        Close();
    }

    /// <summary>
    /// Undoes the HUD state for the length of the popup: the pet view is hidden, the upper screen
    /// is left if it was active, and the back button is blocked.
    /// </summary>
    private void Open()
    {
        app.view.petView.gameObject.Deactivate();
        app.model.RouletteModel.SetRouletteVisibility();

        SoundManager.instance.TransitionAudioSnapshots ("Chest Pop Up", SoundManager.instance.shortSnapshotTransitionTime, true);
        SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");

        // Pairs with RemoveBackButtonPriority in Close, which also checks for TREASURE; the screen
        // must not change between the two or the handler stays registered.
        if (currentScreen == screen.TREASURE)
        {
            app.hudManager.interactionManager.AddBackButtonPriority(BackButton);
        }

        app.hudManager.interactionManager.BlockBackButton = true;

        if (app.hudManager.screenNavigationHandler.currentGameplayScreenSection == GameplayScreenSection.Upper)
        {
            app.hudManager.screenNavigationHandler.SetActivateUpperScreen(false, false);
        }
    }

    /// <summary>
    /// Restores what Open changed and then runs the close callback once.
    /// </summary>
    private void Close()
    {
        app.view.petView.gameObject.Activate();
        app.model.RouletteModel.SetRouletteVisibility();

        SoundManager.instance.TransitionBackSnapshot(SoundManager.instance.shortSnapshotTransitionTime);
        SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");

        if (currentScreen == screen.TREASURE)
        {
            app.hudManager.interactionManager.RemoveBackButtonPriority(BackButton);
        }
        else if (currentScreen != screen.MYSTERY && currentScreen != screen.OLDINVENTORY)
        {
            app.hudManager.interactionManager.BlockBackButton = false;
        }

        if (app.hudManager.screenNavigationHandler.currentGameplayScreenSection == GameplayScreenSection.Upper)
        {
            app.hudManager.screenNavigationHandler.workersHUDHandler.gameObject.Activate();
            app.hudManager.screenNavigationHandler.SetActivateUpperScreen(true, false);
        }

        // The callback is cleared after running, so each one fires at most once.
        if (OnClose != null)
        {
            OnClose();
            OnClose = null;
        }
    }

    /// <summary>
    /// Leaves the popup without deciding; observers are told, so the chest stays on the treasure
    /// screen.
    /// </summary>
    public void BackToTreasureScreen()
    {
        cardsAmount.transform.parent.gameObject.Deactivate();
        DeactivatePopUpEnableGestures();
        app.InGamePlayNotify("open.chest.later.treasure.screen");
    }

    /// <summary>
    /// Waits until the card is dismissed, by time or by touch, consumes it with its effects,
    /// credits the HUD, and then shows the next card, which starts another run of this coroutine.
    /// </summary>
    private IEnumerator Co_DismissCard(Card _card)
    {
        earnImage.gameObject.SetActive(false);

        // dismissCardTimer is shared with OnTouchAction: a touch sets it to 0, and the loop ends
        // on the next frame.
        while (dismissCardTimer > 0)
        {
            dismissCardTimer -= Time.deltaTime;
            yield return null;
        }

        TreasuresUtils.TurnOffCardBackgroundFX(_card);
        GameObject _fx = TreasuresUtils.ConsumeCardFX(_card);
        cardAux.transform.position = cardView.transform.position;

        var _fxGO = Instantiate(_fx, cardAux.transform);

        _fxGO.transform.localPosition = Vector3.zero;
        _fxGO.transform.localScale = Vector3.one;

        var _fxGeneric = TreasuresUtils.ConsumeCardGenericFX();

        var _fxGenericGO = Instantiate(_fxGeneric, cardAux.transform);

        _fxGenericGO.transform.localPosition = new Vector3(0, 0, -35f);
        _fxGenericGO.transform.localScale = Vector3.one;

        GetChestUtils.ShowEarnIcon(_card, new Vector3(0, 40f, -300f), earnImage, gameObject);

        SoundManager.instance.PlaySoundEffect("Treasure_ConsumeCard");

        // The 0.7 s wait lets the consume effects and the earn icon play before the HUD updates.
        yield return new WaitForSeconds(0.7f);

        if (_card.GetResource() == DBData.UserResourcesKey.Cash)
        {
            app.controller.questController.EventProgress(QuestType.EarnResource, QuestSources.Chest, DBData.UserResourcesKey.Cash.ToString(), _card.value);
            app.hudManager.upperHUDHandler.UpdateGold(_card.value);
        }
        else if (_card.GetResource() == DBData.UserResourcesKey.Gems)
        {
            UpdateGemAmount(_card.value);
        }
        else if (_card.GetResource() == DBData.UserResourcesKey.Spins)
        {
            app.view.rouletteView.UpdateSpinsValueHUD();
        }
        _card.PlayDismissSound();

        // The timer is reset and the touch handler removed before the next card starts, so a touch
        // on the old card cannot skip the new one.
        dismissCardTimer = defaultDismissCardTimer;
        DisableDismissTouch();

        // When the card count is already 0, ShowCard offers the extra card instead of showing this
        // card.
        Card card = GetChestUtils.GetNextCard(cardsToReceive);
        ShowCard(card, () =>
        {
            StartCoroutine(Co_DismissCard(card));
        });

        // The card view is shrunk to nothing; Co_MoveCardToCenter scales it up again from 0.
        cardView.transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// Called by name when the earn icon's rise ends (GetChestUtils.MoveEarnIcon).
    /// </summary>
    private void DisableSpinEarnIcon()
    {
        earnImage.SetActive(false);
    }

    /// <summary>
    /// Only positive amounts reach the HUD; zero and negative values are ignored.
    /// </summary>
    private void UpdateGemAmount(double valueToAdd = 0)
    {
        if (valueToAdd > 0)
            app.hudManager.upperHUDHandler.UpdateGems(valueToAdd);
    }

    /// <summary>
    /// Reached when the card count hits 0. On the first arrival it logs the offer, sets
    /// gotExtraCard and shows the offer panel; on the second, after the granted extra card, it ends
    /// the chest.
    /// </summary>
    private void OfferExtraCard()
    {
        if (!gotExtraCard)
        {
            FirebaseAnalytics.LogEvent(
                "Ads_VideoOffered",
                new Parameter("ResourceOffered", "ExtraCard"),
                new Parameter("Placement", "PostChest_" + GetCurrentChest().chestType)

            );

            InventoryManager.instance.GetResource(DBData.UserResourcesKey.Shields, (shields) =>
            {
                AnalyticsPlugin.LogEvent(
                            "Ads",
                             new Dictionary<string, string>
                             {
                                    { "Island_Progress", ((int)(IslandUtils.PlayerIslandCompletedPercentage() * 100)).ToString() },
                                    { "Screen", FlowManager.CurrentScreen },
                                    { "Wallet_Shields", shields.ToString() },
                                    { "Resource", "Card" },
                                    { "Resource_Value", CardUtils.GetCardRarityFromchest(GetCurrentChest()).ToString() },
                                    { "Resource_Value_Wallet", GetCurrentChest().chestType.ToString() },
                                    { "Status", "Offered" }
                             }
                 );

                AnalyticsPlugin.LogEvent(
                           "Offered",
                            new Dictionary<string, string>
                            {
                                    { "Island_Progress", ((int)(IslandUtils.PlayerIslandCompletedPercentage() * 100)).ToString() },
                                    { "Screen", FlowManager.CurrentScreen },
                                    { "Wallet_Shields", shields.ToString() },
                                    { "Resource", "Card" },
                                    { "Resource_Value", CardUtils.GetCardRarityFromchest(GetCurrentChest()).ToString() },
                                    { "Resource_Value_Wallet", GetCurrentChest().chestType.ToString() }
                            }
                );

            }, true);

            earnImage.gameObject.SetActive(false);

            // Set before the panel appears, so the count reaching 0 again after the extra card
            // ends the chest instead of offering once more.
            gotExtraCard = true;

            AdsPlugin.Instance.VideoReward(
                false,
                () => { },
                (code) => { },
                null
            );

            extraCardObj.Activate();
        }
        else
        {
            ExtraCardEnded();
        }
    }

    /// <summary>
    /// Runs the rewarded video for the extra card behind a loading overlay. A finished video grants
    /// the card; an unfinished one also grants it, while any other error closes the overlay and
    /// shows the failure popup.
    /// </summary>
    public void GetExtraCard()
    {
        FirebaseAnalytics.LogEvent(
            "Ads_VideoClicked",
            new Parameter("ResourceOffered", "ExtraCard"),
            new Parameter("Placement", "PostChest_" + GetCurrentChest().chestType)
        );

        InventoryManager.instance.GetResource(DBData.UserResourcesKey.Shields, (shields) =>
        {
            AnalyticsPlugin.LogEvent(
                            "Ads",
                             new Dictionary<string, string>
                             {
                                    { "Island_Progress", ((int)(IslandUtils.PlayerIslandCompletedPercentage() * 100)).ToString() },
                                    { "Screen", FlowManager.CurrentScreen },
                                    { "Wallet_Shields", shields.ToString() },
                                    { "Resource", "Card" },
                                    { "Resource_Value", CardUtils.GetCardRarityFromchest(GetCurrentChest()).ToString() },
                                    { "Resource_Value_Wallet", GetCurrentChest().chestType.ToString() },
                                    { "Status", "Clicked" }
                             }
                 );

            AnalyticsPlugin.LogEvent(
                       "Clicked",
                        new Dictionary<string, string>
                        {
                                    { "Island_Progress", ((int)(IslandUtils.PlayerIslandCompletedPercentage() * 100)).ToString() },
                                    { "Screen", FlowManager.CurrentScreen },
                                    { "Wallet_Shields", shields.ToString() },
                                    { "Resource", "Card" },
                                    { "Resource_Value", CardUtils.GetCardRarityFromchest(GetCurrentChest()).ToString() },
                                    { "Resource_Value_Wallet", GetCurrentChest().chestType.ToString() }
                        }
            );

        }, true);

        SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");

        extraCardObj.Deactivate();

        app.scenesManager.loadingOverlay.ShowOverlay();


        AdsPlugin.Instance.VideoReward(
                true,
                () =>
                {
                    // The granted card is also used for the "ResourceAwarded" parameter of the
                    // watched event.
                    var card = ExtraCardCallBack();

                    FirebaseAnalytics.LogEvent(
                        "Ads_VideoWatched",
                        new Parameter("ResourceOffered", "ExtraCard"),
                        new Parameter("Placement", "PostChest_" + GetCurrentChest().chestType),
                        new Parameter("ResourceAwarded", card.title)
                    );

                    InventoryManager.instance.GetResource(DBData.UserResourcesKey.Shields, (shields) =>
                    {
                        AnalyticsPlugin.LogEvent(
                            "Ads",
                             new Dictionary<string, string>
                             {
                                    { "Island_Progress", ((int)(IslandUtils.PlayerIslandCompletedPercentage() * 100)).ToString() },
                                    { "Screen", FlowManager.CurrentScreen },
                                    { "Wallet_Shields", shields.ToString() },
                                    { "Resource", "Card" },
                                    { "Resource_Value", CardUtils.GetCardRarityFromchest(GetCurrentChest()).ToString() },
                                    { "Resource_Value_Wallet", GetCurrentChest().chestType.ToString() },
                                    { "Status", "Completed" }
                             }
                        );

                        AnalyticsPlugin.LogAppsFlyerOnly(
                           "Completed",
                            new Dictionary<string, string>
                            {
                                    { "Island_Progress", ((int)(IslandUtils.PlayerIslandCompletedPercentage() * 100)).ToString() },
                                    { "Screen", FlowManager.CurrentScreen },
                                    { "Wallet_Shields", shields.ToString() },
                                    { "Resource", "Card" },
                                    { "Resource_Value", CardUtils.GetCardRarityFromchest(GetCurrentChest()).ToString() },
                                    { "Resource_Value_Wallet", GetCurrentChest().chestType.ToString() }
                            }
                );

                    }, true);



                },
                (code) =>
                {
                    string anomalyName = string.Empty;
                    string status = string.Empty;

                    // Maps the ad error to an event name and a status; any code other than the two
                    // listed counts as an unknown error.
                    switch (code)
                    {
                        case CAS.AdErrorCode.VIDEO_WATCHED_NOT_FINISHED:
                            anomalyName = "Ads_VideoWatchedNotFinished";
                            status = "NotCompleted";
                            break;
                        case CAS.AdErrorCode.VIDEO_NOT_AVAILABLE:
                            anomalyName = "Ads_VideoNotAvailable";
                            status = "NotAvailable";
                            break;
                        default:
                            anomalyName = "Ads_VideoErrorUnknown";
                            status = "Error";
                            break;
                    }

                    InventoryManager.instance.GetResource(DBData.UserResourcesKey.Shields, (shields) =>
                    {
                        AnalyticsPlugin.LogEvent(
                            "Ads",
                             new Dictionary<string, string>
                             {
                                    { "Island_Progress", ((int)(IslandUtils.PlayerIslandCompletedPercentage() * 100)).ToString() },
                                    { "Screen", FlowManager.CurrentScreen },
                                    { "Wallet_Shields", shields.ToString() },
                                    { "Resource", "Card" },
                                    { "Resource_Value", CardUtils.GetCardRarityFromchest(GetCurrentChest()).ToString() },
                                    { "Resource_Value_Wallet", GetCurrentChest().chestType.ToString() },
                                    { "Status", status }
                             }
                        );

                        AnalyticsPlugin.LogAppsFlyerOnly(
                           status,
                            new Dictionary<string, string>
                            {
                                    { "Island_Progress", ((int)(IslandUtils.PlayerIslandCompletedPercentage() * 100)).ToString() },
                                    { "Screen", FlowManager.CurrentScreen },
                                    { "Wallet_Shields", shields.ToString() },
                                    { "Resource", "Card" },
                                    { "Resource_Value", CardUtils.GetCardRarityFromchest(GetCurrentChest()).ToString() },
                                    { "Resource_Value_Wallet", GetCurrentChest().chestType.ToString() },
                            }
                );

                    }, true);

                    FirebaseAnalytics.LogEvent(
                        anomalyName,
                        new Parameter("ResourceOffered", "ExtraCard"),
                        new Parameter("Placement", "PostChest_" + GetCurrentChest().chestType)
                    );

                    if (code == CAS.AdErrorCode.VIDEO_WATCHED_NOT_FINISHED)
                    {
                        ExtraCardCallBack();
                    }
                    else
                    {
                        app.scenesManager.loadingOverlay.DismissOverlay();
                        popupFailAds.SetActive(true);
                    }
                },
                null
            );

    }

    /// <summary>
    /// Grants one extra card: it draws the card, adds 1 to the card count, makes it the only card
    /// of its rarity, credits the resources and shows it. The card is returned for analytics.
    /// </summary>
    Card ExtraCardCallBack()
    {
        if (isTreasureScreen)
            app.hudManager.treasureHUDHandler.ResetAnimationSound();

        Card card = CardUtils.GetExtraCard(GetCurrentChest());

        cardCounter++;

        // This replaces the list for that rarity, so any cards of the same rarity still held there
        // are dropped.
        cardsToReceive[card.rarity] = new List<Card>() {
              card
        };

        // Resources are worked out from cardsToReceive as it now stands, and each positive amount
        // is added and logged with the source "ExtraCard".
        DBData.UserResources resourcesReceived = app.controller.treasureController.GetResourcesFromCards(cardsToReceive);

        foreach (var rsc in resourcesReceived)
            if (rsc.Value > 0)
                InventoryManager.instance.AddResource(rsc.Key, rsc.Value, this.addAction(() =>
                {
                    AnalyticsPlugin.LogEvent(
                    "Resource_Earn",
                     new Dictionary<string, string>
                     {
                                    { "Resource", rsc.Key.ToString() },
                                    { "Resource_Value", rsc.Value.ToString() }, // int
                                    { "Source", "ExtraCard" }
                     }
                 );
                }), false);

        Card nextCard = GetChestUtils.GetNextCard(cardsToReceive);

        ShowCard(nextCard, () =>
        {
            StartCoroutine(Co_DismissCard(nextCard));
        });

        return card;
    }

    /// <summary>
    /// Ends the extra card stage, whether after the granted card or straight from the panel: it
    /// stops the open chest idle loop and moves on to the next chest.
    /// </summary>
    public void ExtraCardEnded()
    {
        SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");
        extraCardObj.Deactivate();
        gotExtraCard = false;
        SoundManager.instance.StopLoopingFX("Treasure_openChestIdle");
        ProceedToNextChest();
    }

    /// <summary>
    /// When cards remain, it assembles the card and then animates it out of the chest, and showCB
    /// starts the dismiss wait; at 0 it switches to the extra card offer.
    /// </summary>
    private void ShowCard(Card card, Action showCB)
    {
        if (cardCounter > 0)
        {
            app.InGamePlayNotify("win.card", null, card);
            StartCoroutine(cardView.AssembleCard(card, () =>
            {

                // The first card plays the chest's opening and waits 1.6 s before it rises; later
                // cards play give_card, go back to the looping open idle, and wait only 0.3 s.
                if (isChestFirstOpen)
                {
                    SetOpenChestAnimation();
                    isChestFirstOpen = false;

                    StartCoroutine(Co_MoveCardToCenter(1.6f, card));
                }
                else
                {
                    chestSpine.Initialize(false);
                    chestSpine.AnimationState.SetAnimation(0, "give_card", false);
                    chestSpine.AnimationState.AddAnimation(0, "idle_open", true, 0);

                    StartCoroutine(Co_MoveCardToCenter(0.3f, card));
                }

                // The count drops only after the card is assembled, and before the dismiss
                // coroutine can reach the next ShowCard.
                cardCounter--;
                showCB();
            }));
        }
        else
        {
            OfferExtraCard();
        }
    }

    /// <summary>
    /// Moves the card from the chest to 10 units above the screen centre, scaling it from 0 to 1
    /// over about 0.5 s, then turns it face up.
    /// </summary>
    private IEnumerator Co_MoveCardToCenter(float waitToStarTimer, Card card = null)
    {
        yield return new WaitForSeconds(waitToStarTimer);

        if (card != null) SoundManager.instance.PlaySoundEffect("Treasure_ReceiveCard");

        // The visible count falls by one per card but never goes below 0; the text must hold a
        // plain integer, or int.Parse throws.
        cardsAmount.text = Math.Max(int.Parse(cardsAmount.text) - 1, 0).ToString();

        cardView.gameObject.SetActive(true);

        cardView.transform.localEulerAngles = new Vector3(0, -180, 0);

        float _oneSecondTimer = 0;
        Vector3 _currentPosition = new Vector3(chestSpine.transform.position.x, chestSpine.transform.position.y, chestSpine.transform.position.z);
        float _yOffset = 10f;
        // The target is the world point under the middle of the main camera's pixel rectangle;
        // only x and y are used, and the card keeps its own z.
        var _finalPosition = Camera.main.ScreenToWorldPoint(new Vector2(Camera.main.pixelWidth / 2f, Camera.main.pixelHeight / 2f));
        _finalPosition = new Vector3(_finalPosition.x, _finalPosition.y + _yOffset, _finalPosition.z);

        float _xPos = chestSpine.transform.position.x;
        cardView.transform.localScale = Vector3.zero;
        while (_oneSecondTimer < 1f)
        {
            // Advancing at twice the frame time gives about 0.5 s, clamped to 1 so the last frame
            // lands exactly on the target and on full scale.
            _oneSecondTimer += Time.deltaTime * 2f;
            if (_oneSecondTimer > 1f)
            {
                _oneSecondTimer = 1f;
            }

            cardView.transform.localScale = Vector3.one * _oneSecondTimer;

            float _yPos = GetChestUtils.OutCubic(_oneSecondTimer, _currentPosition.y, (_finalPosition.y - _currentPosition.y), 1f);
            _xPos = GetChestUtils.OutCubic(_oneSecondTimer, _currentPosition.x, (_finalPosition.x - _currentPosition.x), 1f);

            cardView.transform.position = new Vector3(_xPos, _yPos, cardView.transform.position.z);

            yield return new WaitForEndOfFrame();
        }

        StartCoroutine(Co_TurnCard(card));
    }

    /// <summary>
    /// Turns the card from -180 to 0 degrees about y over about 0.67 s, plays the rarity's
    /// background effect once past 0.75 of the way, and only then lets a touch dismiss it.
    /// </summary>
    private IEnumerator Co_TurnCard(Card card = null)
    {
        float _oneSecondTimer = 0f;
        float startRotation = -180f;
        float endRotation = 0;

        bool playedFX = false;

        // The reveal sound name ends in the card's rarity, so each rarity needs its own sound
        // entry.
        SoundManager.instance.PlaySoundEffect("Treasure_CardReveal" + card.rarity);

        while (_oneSecondTimer < 1f)
        {
            yield return new WaitForEndOfFrame();

            _oneSecondTimer += (Time.deltaTime * 1.5f);
            if (_oneSecondTimer > 1f)
            {
                _oneSecondTimer = 1;
            }
            else if (_oneSecondTimer > 0.75f && !playedFX)
            {
                TreasuresUtils.PlayCardBackgroundFX(card);
                playedFX = true;
            }

            float _yPos = GetChestUtils.OutBackCubic(_oneSecondTimer, startRotation, (endRotation - startRotation), 1f);

            cardView.transform.localEulerAngles = new Vector3(0, _yPos, 0);
        }

        // The angle is snapped to exactly 0 after the eased turn.
        cardView.transform.localEulerAngles = Vector3.zero;

        // Touch dismissal is enabled only once the card is face up; Co_DismissCard removes it
        // again.
        EnableDismissTouch();
    }

    /// <summary>
    /// Sets how many cards ShowCard will show for the chest about to open; with 0 the extra card is
    /// offered at once.
    /// </summary>
    public void SetTotalCardsToReceive(int totalCards)
    {
        cardCounter = totalCards;
    }

    /// <summary>
    /// Each card adds the handler once here and Co_DismissCard removes it once, keeping at most one
    /// subscription active.
    /// </summary>
    void EnableDismissTouch()
    {
        app.hudManager.interactionManager.OnTouchEvent += OnTouchAction;
    }

    void DisableDismissTouch()
    {
        app.hudManager.interactionManager.OnTouchEvent -= OnTouchAction;
    }

    /// <summary>
    /// Ends the dismiss wait in Co_DismissCard on its next frame.
    /// </summary>
    private void OnTouchAction()
    {
        dismissCardTimer = 0;
    }

    public void SetChestIdleAnimation()
    {
        IChest chest = GetCurrentChest();
        GetChestUtils.SetChestIdleAnimation(chestSpine);
    }

    private void SetOpenChestAnimation()
    {
        IChest chest = GetCurrentChest();
        GetChestUtils.SetOpenChestAnimation(chestSpine);
    }

    /// <summary>
    /// Starts a swap: the slot views become pressable and the current decision buttons are hidden
    /// until a slot is chosen.
    /// </summary>
    public void ShowSlotsToSwap()
    {
        cardsAmount.transform.parent.gameObject.Deactivate();
        chestSlotsFocus.SetActive(true);
        OpenNowButton(false);
        SwapButton(false);
        ChestSlots(true);
        discardOption.Deactivate();

    }

    /// <summary>
    /// Swaps the current chest with the chosen slot. Slot buttons are disabled first so a second
    /// choice cannot start another swap.
    /// </summary>
    public void Swap(ChestSpriteSlotView chosenSlot)
    {
        Array values = Enum.GetValues(typeof(Chest));

        for (int i = 0; i < chestSlot.Count; i++)
        {
            chestSlot[i].EnableButton(false);

        }

        // When the slot already holds a chest of the same type, no server swap is made and only
        // the movement plays; otherwise the model is reloaded from the swap result before the
        // movement.
        if (!app.model.TreasuresModel.ChestSlots[chosenSlot.SlotIndex].Equals(GetCurrentChest().chestType))
        {
            UserDB.SwapRegularChest(chosenSlot.SlotIndex, GetChestUtils.GetMaxAmountChest(), (t) =>
            {
                app.model.TreasuresModel.LoadModel(t);

                SwapMovement(chosenSlot);
            }, null);

        }
        else
        {
            SwapMovement(chosenSlot);
        }
    }

    /// <summary>
    /// Sends the current chest to the chosen slot, then InitPopupSwap is called there by name. The
    /// current chest is replaced by a regular chest of the type the chosen slot view holds.
    /// </summary>
    private void SwapMovement(ChestSpriteSlotView chosenSlot)
    {
        Vector3 nextslot = chestSlot[chosenSlot.SlotIndex].transform.position;
        GetChestUtils.MoveChestToInventory(chestSpine.gameObject, nextslot, this.gameObject, nameof(InitPopupSwap), nextslot);
        m_chestsToReceive[0] = new RegularChest(chosenSlot.ChestType);
    }

    /// <summary>
    /// When the slots are over the limit, it asks whether to break the chest and offers swap
    /// instead of storing; otherwise it stores the chest at once.
    /// </summary>
    public void CheckDiscardChest()
    {

        if (app.model.TreasuresModel.ChestSlots.Count > GetChestUtils.GetMaxAmountChest())
        {
            miniCardsHolder.Deactivate();
            miniCardstext.Deactivate();

            panelAnimator.SetTrigger("breakChestConfirm");
            OpenNowButton(false);
            OpenLaterButton(false);
            SwapButton(true);
            ChestSlots(false);
            discardOption.Activate();

            SoundManager.instance.PlaySoundEffect("Play_DiscardChest");

            // The "chests full" text is formatted with the localized name, whose key is
            // "treasure_chest" plus the chest's type.
            chestDiscardText.text = string.Format(Localization.Instance.GetText("treasure_chestsFull"), Localization.Instance.GetText("treasure_chest" + GetCurrentChest().chestType.ToString()));
        }
        else
        {
            MoveChestToInventory();
        }
    }

    /// <summary>
    /// Leaves the break confirmation and brings back the decision buttons, each still subject to
    /// its own screen and slot rules.
    /// </summary>
    public void BackFromDiscard()
    {
        panelAnimator.SetTrigger("breakChestBack");

        OpenNowButton(true);
        OpenLaterButton(true);
        SwapButton(true);
        discardOption.Deactivate();
    }

    /// <summary>
    /// Plays the destroy animation; EndBreakChest runs when it completes.
    /// </summary>
    public void BreakChest()
    {
        cardsAmount.transform.parent.gameObject.Deactivate();
        panelAnimator.SetTrigger("breakChest");

        SoundManager.instance.PlaySoundEffect("Play_ChestBreak");

        chestSpine.AnimationState.SetAnimation(0, "destroy", false).Complete += EndBreakChest;

        discardOption.Deactivate();
    }

    private void EndBreakChest(Spine.TrackEntry track)
    {
        chestSpine.gameObject.Deactivate();

        app.hudManager.sceneFXManager.PlayFXOnce("BreakChest" + GetCurrentChest().chestType, chestSpine.transform.position, 3);
        // The handler removes itself from the track it was added to, so it runs once per break.
        track.Complete -= EndBreakChest;

        // The discard is applied on the server, and the next chest comes only after the model
        // reload and 2 more seconds.
        UserDB.DiscardRegularChest(GetCurrentChest().chestType, (t) =>
        {
            app.model.TreasuresModel.LoadModel(t);
            this.ExecuteDelayed(ProceedToNextChest, 2f);

        }, null);
    }

    /// <summary>
    /// Stores the current chest in the last slot of the model. Its slot view is emptied first so
    /// the chest appears to arrive in it; OnChestDecisionMade runs when the move ends.
    /// </summary>
    public void MoveChestToInventory()
    {
        // The last model index is the target, so the chest is expected to be in the model's slot
        // list already; with 3 slots it goes to view 2.
        int slotIndex = app.model.TreasuresModel.ChestSlots.Count - 1;

        panelAnimator.SetTrigger("storeChest");
        OpenLaterButton(false);
        OpenNowButton(false);
        ChestSlots(false);

        chestSlot[slotIndex].EmptySlot();
        miniCardstext.Deactivate();
        miniCardsHolder.SetActive(false);
        titleChest.SetActive(false);
        cardsAmount.transform.parent.gameObject.Deactivate();

        // Observers are told the chest is kept for later, with the chest as the argument.
        app.InGamePlayNotify("open.chest.later", null, GetCurrentChest());

        this.ExecuteDelayed(() =>
        {

            GetChestUtils.MoveChestToInventory(chestSpine.gameObject, chestSlot[slotIndex].transform.position, gameObject, nameof(OnChestDecisionMade));
        }, 0.1f);

        // After 0.7 s the slot views are refreshed from the model with their buttons still
        // disabled.
        this.ExecuteDelayed((bool e) => ChestSlots(e), false, 0.7f);
    }

    /// <summary>
    /// Brings in the next queued chest after its skin is set, repeating the HUD setup InitPopup
    /// used but with the nextChest trigger and without sounds or touch changes.
    /// </summary>
    void ShowNextChest()
    {
        cardsAmount.text = "0";

        panelAnimator.SetTrigger("nextChest");

        miniCardsHolder.Activate();
        miniCardstext.Activate();

        SetHUDTextsAndInfos();
        ActivateRemaingPopUpItems();

        StartCurrentChestMovement(nameof(OnChestArriveToFirstPosition));
    }
}
