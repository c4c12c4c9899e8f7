/*
 * Shows the buy-worker panel for the island page currently selected on the workers screen.
 * InitiateBuyWorkerHUD registers the screen and fills the five slots with prices or check marks.
 * It then writes the current and next per-day earnings and highlights the next buyable slot. It
 * also blocks gestures and the pet quests panel, and wires the overlay so a tap outside goes back
 * through the idle workers handler. CloseBuyWorkersPanel reverses these steps, and every slot list
 * must hold five entries.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

public class BuyWorkerHUDHandler : MVCElement
{
	public List<TextMeshProUGUI> priceTexts;
	public List<GameObject> checkMarks;
	public List<Image> workerImages;
	public List<Button> workerButtons;

	public TextMeshProUGUI earningCurrent;
	public TextMeshProUGUI earningNext;

	public Transform workersBase;

	public GameObject idleStar;

	public Button pnlOverlay;
	
	public void InitiateBuyWorkerHUD() {

		FlowManager.SetScreen(FlowManager.screen.Workers);

		gameObject.Activate();
		PopulatePrices();
		PopulateValuesEstimate();
		SetLocked();

		app.hudManager.interactionManager.DisableGestures();
		app.hudManager.popUpsHandler.petQuestsPopup.LockPanel();

		pnlOverlay.gameObject.Activate();
		// Old listeners are removed first so repeated openings do not stack handlers.
		pnlOverlay.onClick.RemoveAllListeners();
		pnlOverlay.onClick.AddListener(touchesBeganHandler);

		SoundManager.instance.PlaySoundEffect("Play_PopUpOpen");
		SoundManager.instance.TransitionAudioSnapshots("My Islands Overlay", SoundManager.instance.shortSnapshotTransitionTime);
	}

	/// <summary>
	/// Slots below the island's active worker count get a check mark and are disabled. Later slots
	/// show their price in gray and stay clickable until SetLocked narrows them; with two workers,
	/// slots 0 and 1 are checked and 2 to 4 show prices.
	/// </summary>
	private void PopulatePrices () {
		int currentIslandID = app.hudManager.screenNavigationHandler.workersHUDHandler.idleScrollManager.GetCurrentSliderPage();
		int numerOfCurrentWorkersOnIslan = app.hudManager.screenNavigationHandler.workersHUDHandler.GetCurrentActiveWorkersOnIsland ();

		for ( int i = 0; i < 5; i++ ) {
			if ( i < numerOfCurrentWorkersOnIslan ) {
				priceTexts[ i ].gameObject.Deactivate ();
				checkMarks[ i ].gameObject.Activate ();
				workerButtons[ i ].interactable = false;
			} else {
				priceTexts[ i ].gameObject.Activate ();
				checkMarks[ i ].gameObject.Deactivate ();
				workerButtons[ i ].interactable = true;
				priceTexts[ i ].text = NumberFormatter.ToFormattedString(app.model.IslandsIdleModel.GetWorkerPrice( currentIslandID, i));
				priceTexts[ i ].color = Color.gray;
			}
		}
	}

	/// <summary>
	/// Both amounts use default double formatting followed by a slash and the localized day word.
	/// </summary>
	private void PopulateValuesEstimate () {
		int currentIslandID = app.hudManager.screenNavigationHandler.workersHUDHandler.idleScrollManager.GetCurrentSliderPage();
		double totalMoneyEarnedPerDay = IslandsIdleUtils.GetTotalGoldGeneratedPerDayWithIsland (currentIslandID);
		double nextTotalMoneyEarnedPerDay = (double)IslandsIdleUtils.GetNextTotalGoldGeneratedPerDayWithIsland (currentIslandID);
		string currentEarning = totalMoneyEarnedPerDay.ToString() + "/" + Localization.Instance.GetText("map_day");
		string nextEarning = nextTotalMoneyEarnedPerDay.ToString() + "/" + Localization.Instance.GetText("map_day");

		earningCurrent.text = currentEarning;
		earningNext.text = nextEarning;
	}

	/// <summary>
	/// Only the slot equal to the active worker count stays clickable, its price green or yellow by
	/// affordability. Later slots get black images and the rest stay white. With two workers slot 2
	/// is buyable and slots 3 and 4 are black; with five, no slot is clickable.
	/// </summary>
	public void SetLocked () {
		int currentIndex = app.hudManager.screenNavigationHandler.workersHUDHandler.GetCurrentActiveWorkersOnIsland ();

		for ( int i = 0; i < 5; i++ ) {
			if ( i == currentIndex ) {
				int currentIslandID = app.hudManager.screenNavigationHandler.workersHUDHandler.idleScrollManager.GetCurrentSliderPage();
				float workerPrice = app.model.IslandsIdleModel.GetWorkerPrice(currentIslandID, currentIndex );

				workerButtons[ i ].interactable = true;
				workerImages[ i ].color = Color.white;
				// Copies i so the callback colors this slot rather than the loop's final index.
				int priceIndex = i;
				InventoryManager.instance.CanBuy(DBData.UserResourcesKey.Cash, workerPrice, DActionExtension.addAction<bool>(this, (bool canBuy) => {
					if(canBuy)
						priceTexts[ priceIndex ].color = Color.green;
					else
						priceTexts[ priceIndex ].color = Color.yellow;
				}));
				
			} else {
				workerButtons[ i ].interactable = false;
			}

			if ( i > currentIndex ) {
				workerImages[ i ].color = Color.black;
			} else {
				workerImages[ i ].color = Color.white;
			}
		}
	}

	/// <summary>
	/// Sends only the current island page as the id with the try.to.buy.worker notification.
	/// </summary>
	public void ClickBuyWorkerAction () {
		int currentIslandID = app.hudManager.screenNavigationHandler.workersHUDHandler.idleScrollManager.GetCurrentSliderPage();

		app.InGamePlayNotify ( "try.to.buy.worker", null, currentIslandID );
	}

	/// <summary>
	/// Overlay click handler wired in InitiateBuyWorkerHUD.
	/// </summary>
	void touchesBeganHandler() {
		app.hudManager.screenNavigationHandler.workersHUDHandler.idleWorkersHandler.BackFromBuyWorkerHUD ();
	}

	public void CloseBuyWorkersPanel () {
		FlowManager.BackPreviousScreen();

		SoundManager.instance.PlaySoundEffect("Play_PopUpClose");
		SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");
		app.hudManager.interactionManager.EnableGestures();

		gameObject.Deactivate();
	   	pnlOverlay.gameObject.Deactivate();
		SoundManager.instance.TransitionAudioSnapshots("My Islands", SoundManager.instance.shortSnapshotTransitionTime);
		app.hudManager.popUpsHandler.petQuestsPopup.UnlockPanel();
	}

	/// <summary>
	/// True for any layer other than UIBuyWorker.
	/// </summary>
	private bool HasTouchedOutsidePanel (int layer) {
		return LayerMask.LayerToName (layer) != "UIBuyWorker" ? true : false;
	}

	/// <summary>
	/// Passing false keeps the star's local transform values under workersBase.
	/// </summary>
	public void SpawnStar () {
		Instantiate ( idleStar, workersBase, false );
	}
}
