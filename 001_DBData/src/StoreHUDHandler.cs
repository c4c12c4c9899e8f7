/*
 * Drives the store screen, which has three tabs (Daily, Items, Gems) and an out-of-gems popup.
 * Open clears the current tab, fills the offer, subscription and item tiles, switches to the
 * requested tab and plays the owl's appear, tab-on and idle Spine animations. Each ChangeTo method
 * swaps the visible scroll group, updates FlowManager's screen and animates between tabs, but
 * skips that work when the tab is already current. Close and OpenAssociate run the callbacks
 * queued by OpenOutOfGems, last queued first, after the store is hidden. Promotion views persist
 * between opens, while tiered offer views are destroyed and rebuilt on each fill.
 */
using System;
using System.Collections.Generic;
using Firebase.Analytics;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Store HUD handler.
/// </summary>
public partial class StoreHUDHandler : MVCElement
{
	/// <summary>
	/// NONE means no tab is shown; Open sets it so that the ChangeTo call that follows does not
	/// return early.
	/// </summary>
	public enum CurrentTab
	{
		NONE,
		Daily,
		Items,
		Gems,
	}

	/// <summary>
	/// Rewards makes the Daily tab scroll to the daily rewards ribbon; only Open() and OpenOnReward
	/// set this value, so OpenItems and OpenGems keep whatever value it last had.
	/// </summary>
	public enum SubItems
	{
		NONE,
		Rewards
	}

	private CurrentTab currentTab;
	private SubItems subItems;

	public SkeletonGraphic m_spine;

	public ScrollRect m_dailyGroup;
	public ScrollRect m_itemsGroup;
	public ScrollRect m_gemsGroup;

	public GameObject m_loading;

	public Button m_dailyToggleButton;
	public Button m_itemsToggleButton;
	public Button m_gemsToggleButton;

	public GameObject m_mainStorePnl;
	public GameObject m_outOfGemsPopup;
	public GameObject m_dailyOfferRibbon;
	public GameObject m_dailyRewardsRibbon;
	public GameObject m_starterPackRibbon;

	public Transform m_bundleParent;
	public Transform m_starterPackParent;

	public TextMeshProUGUI m_expireTimeText;

	public TimerRoutine m_expireTime;

	public GameObject m_joinFacebook;

	[Header("Prefabs")]
	public BundleItemView IAIBundlePrefab;

	public BundleItemView IAPBundlePrefab;

	public TieredBundleItemView IAITieredBundlePrefab;

	public ShopItemHUD IAIPrefab;

	public ShopItemHUD IAPPrefab;

	public SubscriptionItemHUD VIPItemHUD;

	public VipPassHUDItem vipPassHUDItem;

	public ShopItemGroupHUD[] m_itemsSubGroups;

	string PP_LAST_DAILY_NOTIFICATION = "StoreHUDHandler_LastDailyNotification";

	/// <summary>
	/// Promotion views kept across opens; their count and ids stop the same offer from being built
	/// twice.
	/// </summary>
	private List<BundleItemView> m_promotionItems = new List<BundleItemView>();
	private List<TieredBundleItemView> m_tieredItems = new List<TieredBundleItemView>();
	/// <summary>
	/// Callbacks queued by OpenOutOfGems, run in reverse order of queuing when the store closes.
	/// </summary>
	private Stack<Action> m_onClose = new Stack<Action>();

	public InventoryManager m_inventoryManager
	{
		get
		{
			return InventoryManager.instance;
		}
	}

	public void OnEnable()
	{
		app.hudManager.interactionManager.AddBackButtonPriority(BackButton);
		SoundManager.instance.TransitionAudioSnapshots("Shop Screen", SoundManager.instance.shortSnapshotTransitionTime, isSaving: false, null);
		SoundManager.instance.PlaySoundEffect("Play_PopUpOpen");
		// Re-applies the toggle look of the stored tab whenever the object becomes active; during
		// Open this runs while currentTab is still NONE, so all toggles show Normal until Open's
		// final SetToggle.
		SetToggle(currentTab);
	}

	public void OnDisable()
	{
		app.hudManager.interactionManager.RemoveBackButtonPriority(BackButton);
		SoundManager.instance.TransitionBackSnapshot(SoundManager.instance.shortSnapshotTransitionTime);
		SoundManager.instance.PlaySoundEffect("Play_PopUpClose");
	}

	/// <summary>
	/// Hook on back button event.
	/// </summary>
	public void BackButton()
	{
		Close();
	}

	public void Open()
	{
		subItems = SubItems.NONE;
		Open(CurrentTab.Daily);
	}

	public void OpenItems()
	{
		Open(CurrentTab.Items);
	}

	public void OpenGems()
	{
		Open(CurrentTab.Gems);
	}

	public void OpenOnReward()
	{
		subItems = SubItems.Rewards;
		Open(CurrentTab.Daily);
	}

	public void EnableSpine(bool enable)
	{
		m_spine.gameObject.SetActive(enable);
	}

	/// <summary>
	/// Opens the store. Use Open() instead
	/// </summary>
	/// <param name="tabToOpen">Tab to open.</param>
	public void Open(CurrentTab tabToOpen)
	{
		// Clearing the tab makes the ChangeTo call below do its full switch, including FlowManager
		// and group activation, even when the store reopens on the same tab.
		currentTab = CurrentTab.NONE;
		SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");

		this.gameObject.Activate();
		app.hudManager.screenNavigationHandler.ResetLateralMenus(true);
		app.hudManager.screenNavigationHandler.mainOptionsHUDHandler.pnlMain.Deactivate();
		// Touches stay disabled until CloseWithoutAction enables them again.
		app.hudManager.interactionManager.DisableAllTouches();

		DismissLoading();

		// Filling runs before the tab switch; promotion and tiered offers arrive through
		// callbacks, so their views may appear after this method returns.
		FillItems();

		if (tabToOpen == CurrentTab.Items)
		{
			ChangeToItems();
		}
		else if (tabToOpen == CurrentTab.Gems)
		{
			ChangeToGems();
		}
		else
		{
			ChangeToDaily();
		}

		EnableSpine(true);

		// ChangeTo above queued an Off/On pair starting from NONE; clearing the tracks replaces
		// that pair with the appear animation, followed by the tab's On animation and its looping
		// Idle animation.
		m_spine.AnimationState.ClearTracks();
		m_spine.Initialize(false);
		m_spine.AnimationState.SetAnimation(0, "Shop Appear", false);

		SoundManager.instance.PlaySoundEffect("Play_Owl_Happy");
		m_spine.AnimationState.AddAnimation(0, GetAnimationString(tabToOpen) + " On", false, 0);
		m_spine.AnimationState.AddAnimation(0, "Idle " + GetAnimationString(tabToOpen), true, 0);

		// Updates the skeleton with zero elapsed time so that the new animation's starting pose is
		// applied immediately.
		m_spine.Update(0);

		vipPassHUDItem.SetVipPass();

		SetToggle(tabToOpen);
	}

	public void OpenConfirmation(ShopData item, Action onConfirm, Action onClose = null)
	{
		app.hudManager.storeConfirmationHUDHandler.ShowConfirmation(item, onConfirm, onClose);
	}

	public void OpenConfirmation(ShopData.BundleItem item, Action onConfirm, Action onClose = null)
	{
		app.hudManager.storeConfirmationHUDHandler.ShowConfirmation(item, onConfirm, onClose);
	}

	/// <summary>
	/// A null onClose is not queued. The gems tab opens underneath, and then the popup replaces the
	/// main panel.
	/// </summary>
	public void OpenOutOfGems(Action onClose = null)
	{
		if (onClose != null)
		{
			m_onClose.Push(onClose);
		}
		OpenGems();

		m_outOfGemsPopup.Activate();
		m_mainStorePnl.Deactivate();
	}

	public void CloseOutOfGems()
	{
		SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");
		m_outOfGemsPopup.Deactivate();
		m_mainStorePnl.Activate();
		ChangeToGems();
	}

	/// <summary>
	/// Hides the store and restores the main screen and touch input without running any queued
	/// callbacks, then returns FlowManager to its previous screen.
	/// </summary>
	private void CloseWithoutAction()
	{
		this.gameObject.Deactivate();
		app.hudManager.interactionManager.EnableAllTouches();

		app.hudManager.screenNavigationHandler.mainOptionsHUDHandler.pnlMain.Activate();
		app.hudManager.screenNavigationHandler.CheckPowerUp();
		app.hudManager.upperHUDHandler.UpdateMainTexts();

		FlowManager.BackPreviousScreen();
	}

	public void Close()
	{
		// While the out-of-gems popup is open, back does not close the store; the back handler is
		// registered again instead.
		if (m_outOfGemsPopup.activeSelf)
		{
			app.hudManager.interactionManager.AddBackButtonPriority(BackButton);
		}
		else
		{
			CloseWithoutAction();

			// Each queued callback runs once and is removed, so the stack is empty afterwards.
			while (m_onClose.Count > 0)
			{
				m_onClose.Pop()();
			}
		}
	}

	public void ShowLoading()
	{
		m_loading.Activate();
	}

	public void DismissLoading()
	{
		m_loading.Deactivate();
	}

	public void ChangeToDaily()
	{
		app.hudManager.dailyRewardHUDHandler.StartDailyRewards(true);
        // With Rewards set, the scroll waits until the daily group is active so that layout
        // positions exist before it centers on the rewards ribbon; otherwise the scroll content is
        // reset to its start position.
        if (subItems == SubItems.Rewards)
        {
            this.ExecuteAfterActive(m_dailyGroup.gameObject, delegate
            {
                CenterOnItem(m_dailyGroup, m_dailyRewardsRibbon.GetComponent<RectTransform>());
            });
        }
        else
        {
            m_dailyGroup.content.ResetPosition();
        }

        m_outOfGemsPopup.Deactivate();
		m_mainStorePnl.Activate();

		app.hudManager.storeConfirmationHUDHandler.gameObject.Deactivate();

		SetToggle(CurrentTab.Daily);

		// Scroll position, panels and toggle are refreshed on every call; the rest (screen flow,
		// sound and tab animation) runs only when the tab actually changes.
		if (currentTab == CurrentTab.Daily) return;

		FlowManager.RemoveScreen(FlowManager.screen.OutOfGems);
		FlowManager.RemoveScreen(FlowManager.screen.StoreItems);
		FlowManager.RemoveScreen(FlowManager.screen.StoreGems);

		FlowManager.SetScreen(FlowManager.screen.StoreDaily);

		SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");

		// ChangeTo reads the old currentTab to choose the Off animation, so it must run before
		// currentTab is updated.
		ChangeTo(CurrentTab.Daily);

		currentTab = CurrentTab.Daily;
		m_dailyGroup.gameObject.Activate();
		m_itemsGroup.gameObject.Deactivate();
		m_gemsGroup.gameObject.Deactivate();
	}

	public void ChangeToItems()
	{
		m_itemsGroup.content.ResetPosition();

		m_outOfGemsPopup.Deactivate();
		m_mainStorePnl.Activate();

		SetToggle(CurrentTab.Items);

		// Same early return as ChangeToDaily; unlike the Daily and Gems switches, this one leaves
		// the confirmation popup as it is.
		if (currentTab == CurrentTab.Items) return;

		FlowManager.RemoveScreen(FlowManager.screen.OutOfGems);
		FlowManager.RemoveScreen(FlowManager.screen.StoreDaily);
		FlowManager.RemoveScreen(FlowManager.screen.StoreGems);

		FlowManager.SetScreen(FlowManager.screen.StoreItems);
		SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");

		ChangeTo(CurrentTab.Items);

		currentTab = CurrentTab.Items;

		m_dailyGroup.gameObject.Deactivate();
		m_itemsGroup.gameObject.Activate();
		m_gemsGroup.gameObject.Deactivate();
	}

	private void FillItems()
	{
		// Order of filling: promotion offers, then the VIP tile, then every configured item
		// sub-group.
		LoadOffers();
		LoadSubscriptions();

		for (int i = 0; i < m_itemsSubGroups.Length; i++)
		{
			m_itemsSubGroups[i].FillGroup();
		}
	}

	public void ChangeToGems()
	{
		m_gemsGroup.content.ResetPosition();

		m_outOfGemsPopup.Deactivate();
		m_mainStorePnl.Activate();

		app.hudManager.storeConfirmationHUDHandler.gameObject.Deactivate();

		SetToggle(CurrentTab.Gems);

		if (currentTab == CurrentTab.Gems) return;

		FlowManager.RemoveScreen(FlowManager.screen.OutOfGems);
		FlowManager.RemoveScreen(FlowManager.screen.StoreDaily);
		FlowManager.RemoveScreen(FlowManager.screen.StoreItems);

		FlowManager.SetScreen(FlowManager.screen.StoreGems);

		SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");

		ChangeTo(CurrentTab.Gems);

		currentTab = CurrentTab.Gems;

		m_dailyGroup.gameObject.Deactivate();
		m_itemsGroup.gameObject.Deactivate();
		m_gemsGroup.gameObject.Activate();
	}

	/// <summary>
	/// Use at start to set the correct colors
	/// </summary>
	/// <param name="tab">Tab.</param>
	private void SetToggle(CurrentTab tab)
	{
		// All three toggles go back to Normal first, so only the requested one ends up Pressed;
		// NONE leaves all of them Normal.
		m_dailyToggleButton.GetComponent<Animator>().SetTrigger("Normal");
		m_itemsToggleButton.GetComponent<Animator>().SetTrigger("Normal");
		m_gemsToggleButton.GetComponent<Animator>().SetTrigger("Normal");

		switch (tab)
		{
			case CurrentTab.Daily:
				m_dailyToggleButton.GetComponent<Animator>().SetTrigger("Pressed");
				break;
			case CurrentTab.Items:
				m_itemsToggleButton.GetComponent<Animator>().SetTrigger("Pressed");
				break;
			case CurrentTab.Gems:
				m_gemsToggleButton.GetComponent<Animator>().SetTrigger("Pressed");
				break;
		}
	}

	private void LoadOffers()
	{
		// Both server JSON objects are read once here and reused by the callbacks below.
		JSONObject bundlesObject = app.serverJsonManager.GetJSONObject("Bundles", null);
		JSONObject tieredItemsObject = app.serverJsonManager.GetJSONObject("TieredShopItems", null);

		// Purchases are fetched first so that promotions already bought can be skipped.
		app.controller.shopController.GetUserPurchases(delegate (DBData.PurchasesInfo purchasesInfo)
		{
			app.controller.shopController.GetPromotions(delegate (List<DBData.Promotion> promotions)
			{
				// The whole block is skipped when there are no promotions or when the number of
				// promotions equals the number of views already built. For example, 2 promotions
				// with 0 views builds both; on the next open, with 2 promotions and 2 views,
				// nothing is built.
				if (promotions.Count > 0
				&& promotions.Count != m_promotionItems.Count)
				{
					// Each ribbon is hidden when its parent has no child active in the hierarchy,
					// then shown again below for each new offer.
					CheckDeactivateStarterPack();
					CheckDeactivateDailyOffer();

					for (int i = 0; i < promotions.Count; i++)
					{
						// An offer is built only if it has not been purchased and is not already
						// shown.
						if (!purchasesInfo.ItemsPurchased.ContainsKey(promotions[i].OfferID)
						&& !m_promotionItems.Exists(b => b.BundleItem.Id == promotions[i].OfferID))
						{
							Transform parent = m_bundleParent;
							// The starter offer goes under the starter pack parent and shows its
							// own ribbon; any other offer goes under the bundle parent and shows
							// the daily offer ribbon.
							if (promotions[i].OfferID.Equals("kingboom_offer_starter1"))
							{
								ActivateStarterPack();
								parent = m_starterPackParent;
							}
							else
							{
								ActivateDailyOffer();
							}

							// The ribbon is shown even when the offer has no entry in the server
							// Bundles data and no view is built.
							if (bundlesObject.HasField(promotions[i].OfferID))
							{
								ShopData.BundleItem item = ShopData.BundleItem.Load(promotions[i].OfferID);
								BundleItemView bundleItemView;

								// IAI bundles use one prefab; every other kind uses the IAP
								// prefab.
								if (item.Kind == ShopData.ItemKind.IAI)
								{
									bundleItemView = Instantiate(IAIBundlePrefab, parent, false);
								}
								else
								{
									bundleItemView = Instantiate(IAPBundlePrefab, parent, false);
								}
								bundleItemView.Setup(item);

								m_promotionItems.Add(bundleItemView);

								// The end-date timer is set only for promotions flagged ShowTimer.
								if (promotions[i].ShowTimer)
								{
									bundleItemView.SetupTimer(promotions[i].EndDate);
								}
							}
							// Logged for every new unpurchased promotion, whether or not a view
							// was built.
							FirebaseAnalytics.LogEvent("OfferSpecialOffer_" + promotions[i].OfferID);
						}
					}
				}
			});
		}, true);

		// Each tiered offer shows the player's current tier, so its view is built again on every
		// open: a purchase moves the tier.
		for (int i = 0; i < m_tieredItems.Count; i++)
		{
			Destroy(m_tieredItems[i].gameObject);
		}
		m_tieredItems.Clear();

		for (int i = 0; i < tieredItemsObject.keys.Count; i++)
		{
			ShopData.TieredItem tieredItem = ShopData.TieredItem.Load(tieredItemsObject.keys[i]);
			// Each tiered item asks for the bundle id of its current tier; the view is built from
			// that bundle and also turns on the daily offer ribbon.
			app.controller.shopController.GetCurrentTierItem(tieredItem.Id, delegate (string bundleId)
			{
				TieredBundleItemView tieredItemView = Instantiate(IAITieredBundlePrefab, m_bundleParent, false);
				tieredItemView.Setup(tieredItem, ShopData.BundleItem.Load(bundleId));
				m_tieredItems.Add(tieredItemView);
				ActivateDailyOffer();
			});
		}
	}

	/// <summary>
	/// Fills the VIP tile from the first VIP entry of the server "Subscriptions" data. The tile's
	/// purchase flow hides the store, so closing its confirmation shows the store again.
	/// </summary>
	private void LoadSubscriptions()
	{
		JSONObject subscriptionsObject = app.serverJsonManager.GetJSONObject("Subscriptions", null);

		for (int i = 0; i < subscriptionsObject.keys.Count; i++)
		{
			ShopData.SubscriptionShopItem item = ShopData.SubscriptionShopItem.LoadSubscriptionItem(subscriptionsObject.keys[i]);

			if (item.ValueResource == DBData.SubscriptionTypes.VIP)
			{
				VIPItemHUD.Setup(item, () => gameObject.Activate(), null);
				break;
			}
		}
	}

	private void ActivateStarterPack()
	{
		m_starterPackRibbon.Activate();
	}

	/// <summary>
	/// Deactivates the starter pack ribbon
	/// </summary>
	public void DeactivateStarterPack()
	{
		m_starterPackRibbon.Deactivate();
	}

	/// <summary>
	/// Hides the starter ribbon only when none of the starter parent's children is active in the
	/// hierarchy; a single active child keeps the ribbon visible.
	/// </summary>
	private void CheckDeactivateStarterPack()
	{
		for (int i = 0; i < m_starterPackParent.childCount; i++)
		{
			if (m_starterPackParent.GetChild(i).gameObject.activeInHierarchy)
				return;
		}
		DeactivateStarterPack();
	}

	public void CheckDeactivateDailyOffer()
	{
		for (int i = 0; i < m_bundleParent.childCount; i++)
		{
			if (m_bundleParent.GetChild(i).gameObject.activeInHierarchy)
				return;
		}
		DeactivateDailyOffers();
	}

	private void ActivateDailyOffer()
	{
		m_dailyOfferRibbon.Activate();
	}

	public void DeactivateDailyOffers()
	{
		m_dailyOfferRibbon.Deactivate();
	}

	/// <summary>
	/// Hides the store without running queued callbacks; they run only after the associate popup
	/// calls back.
	/// </summary>
	public void OpenAssociate()
	{
		this.CloseWithoutAction();
		app.hudManager.popUpsHandler.associatePopup.AssociateFB(() =>
		{

			while (m_onClose.Count > 0)
			{
				m_onClose.Pop()();
			}
		});
	}


	/// <summary>
	/// Queues three animations on track 0: the old tab's Off, the new tab's On, then the new tab's
	/// Idle on loop. Switching from Daily to Gems plays "Spins Off", then "Gems On", then "Idle
	/// Gems".
	/// </summary>
	private void ChangeTo(CurrentTab nextTab)
	{
		EnableSpine(true);

		string from = GetAnimationString(currentTab);
		string to = GetAnimationString(nextTab);

		m_spine.AnimationState.SetAnimation(0, from + " Off", false);
		m_spine.AnimationState.AddAnimation(0, to + " On", false, 0);
		m_spine.AnimationState.AddAnimation(0, "Idle " + to, true, 0);
	}

	/// <summary>
	/// Converts the Tabs to the correct animation name
	/// </summary>
	/// <param name="tab">Tab.</param>
	private string GetAnimationString(CurrentTab tab)
	{
		switch (tab)
		{
			case CurrentTab.Daily:
				return "Spins";
			case CurrentTab.Items:
				return "Gold";
			// NONE falls to the default, so it maps to "Gems", the same as the Gems tab.
			default:
				return "Gems";
		}
	}

	public void CheckForNotification()
	{
		app.model.InGameplayModel.canNotify[4] = false;
	}

	/// <summary>
	/// Stops any scroll inertia, then takes the item's y plus half its height, minus the layout's
	/// top padding, as itemY, and sets the content y to its negative. For an item at y -300 with
	/// height 200 and padding 20: itemY = -300 + 100 - 20 = -220, so the content y becomes 220.
	/// </summary>
	private void CenterOnItem(ScrollRect rect, RectTransform item)
	{
		rect.StopMovement();
		var layout = rect.content.GetComponent<VerticalLayoutGroup>();
		float itemY = item.anchoredPosition.y + item.rect.height / 2 -
			(layout != null ? layout.padding.top : 0);

		rect.content.anchoredPosition = new Vector2(
			rect.content.anchoredPosition.x,
			-itemY);
	}
}
