/*
 * Drives a building-purchase pop-up laid out as five category rows of BuildPopUpItem entries, each
 * row bound to one building base of the player's island. SetUnlockedAndCurrentBuy opens it. On the
 * first opening, PopulateImages fills sprites and base references. CheckUnlockedAndCurrentBuy then
 * recomputes each item's lock, current-buy and purchased state from its base's active building
 * number and damage flag. CheckShieldProtection adds or refreshes one countdown overlay per row
 * while that base's protection time lies ahead. Overlays are tracked in a dictionary keyed by row
 * index, and every removal goes through RemoveShieldProtection.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BuildPopUpHandler : MVCElement
{

	public List<Transform> groupItems;
	public List<BuildPopUpItem> categoryOneItems;
	public List<BuildPopUpItem> categoryTwoItems;
	public List<BuildPopUpItem> categoryThreeItems;
	public List<BuildPopUpItem> categoryFourItems;
	public List<BuildPopUpItem> categoryFiveItems;

	List< List< BuildPopUpItem > > _categories;
	/// <summary>
	/// Built on first access from the five serialized lists, in this order. The list index doubles
	/// as the BuildingBases index and the shield key, so the lists must follow the order of the
	/// island's building bases.
	/// </summary>
	List< List< BuildPopUpItem > > categories => _categories ?? ( _categories = new List< List<BuildPopUpItem> > { categoryOneItems, categoryTwoItems, categoryThreeItems, categoryFourItems, categoryFiveItems } );

	public GameObject wrenchObject;
	public UIScaler uiScaler;
	public GameObject popUpBody;

	public GameObject shieldProtectionPrefab;
	/// <summary>
	/// Row index to the shield overlay instantiated for that row; CheckShieldProtection creates one
	/// only when the key is absent.
	/// </summary>
	Dictionary<int, GameObject> shieldProtections = new Dictionary<int, GameObject>();

	/// <summary>
	/// Count of items read per row in PopulateImages and CheckUnlockedAndCurrentBuy; every category
	/// list and sprite list must hold at least this many entries.
	/// </summary>
	public int numberOfBuildings = 5;


	/// <summary>
	/// Limits PopulateImages to the first SetUnlockedAndCurrentBuy call.
	/// </summary>
	private bool isFirstOpen = true;
	/// <summary>
	/// Registers BackButton while enabled; OnDisable removes the same method, so the back handler
	/// is live only while this object is enabled.
	/// </summary>
	public void OnEnable () {
		app.hudManager.interactionManager.AddBackButtonPriority (BackButton);
	}
	public void OnDisable () {
		app.hudManager.interactionManager.RemoveBackButtonPriority(BackButton);
	}

	public void BackButton () {
		if ( gameObject.activeInHierarchy ) {
			CloseWindow ();
		}
	}
	public void CloseWindow () {

		SoundManager.instance.PlaySoundEffect( "Play_PopUpClose" );
		app.hudManager.interactionManager.EnableGestures ();
		FlowManager.BackPreviousScreen ();

		popUpBody.Deactivate();
		gameObject.Deactivate();
	}

	/// <summary>
	/// Closes after a purchase without the close sound. Gestures come back only while
	/// MoneySpentCache is below ChestIndexValue plus IndexIncreasePerIsland times the island
	/// number. For example, with 1000, 200 and island 3 the threshold is 1600, so a cache of 1500
	/// re-enables gestures and 1600 leaves them off.
	/// </summary>
	public void CloseOnBuyWindow () {

		if ( app.model.TreasuresModel.MoneySpentCache < app.model.TreasuresModel.ChestIndexValue + ( app.model.TreasuresModel.IndexIncreasePerIsland * app.model.IslandsModel.PlayerIsland.IslandNumber ) ) {
			app.hudManager.interactionManager.EnableGestures ();
		}
		FlowManager.BackPreviousScreen ();

		popUpBody.Deactivate();
		gameObject.Deactivate();
	}

	public void SetUnlockedAndCurrentBuy ()
	{
		FlowManager.SetScreen( FlowManager.screen.BuildingPopup );
		gameObject.Activate();
		SoundManager.instance.PlaySoundEffect( "Play_PopUpOpen" );

		// The body is hidden while images load and is shown only after states and shields are
		// refreshed below.
		if ( isFirstOpen ) {
			PopulateImages ();
			isFirstOpen = false;
			popUpBody.Deactivate();
		}

		CheckUnlockedAndCurrentBuy ();
		CheckShieldProtection ();

		popUpBody.Activate();
	}

	/// <summary>
	/// Row i asks building base i for its sprites and gives item j sprite j and the base reference.
	/// SetItemLocked(false) renders every item gray and unclickable until
	/// CheckUnlockedAndCurrentBuy sets the real state.
	/// </summary>
	public void PopulateImages () {
		for ( int i = 0; i < categories.Count; i++ ) {
			List<BuildPopUpItem> categoriesItems = categories[ i ];
			List<Sprite> images = app.model.IslandsModel.PlayerIsland.BuildingBases[ i ].GetBuildingSprites( i );
			for ( int j = 0; j < numberOfBuildings; j++ ) {
				categoriesItems[ j ].SetItemImage ( images[ j ]);
				categoriesItems[ j ].buildingBaseReference = app.model.IslandsModel.PlayerIsland.BuildingBases[ i ];
				categoriesItems[ j ].SetItemLocked ( false );
			}
		}
	}

	/// <summary>
	/// Recomputes items from the base's CurrentActiveBuildingNumber, n. On a damaged base, item n
	/// is the current buy with a wrench and half price, items below n are purchased and
	/// unclickable, and items above n are gray. On an intact base, item n+1 is the current buy,
	/// later items are gray, and items up to n are purchased; with n = 2, items 0 to 2 are
	/// purchased, 3 is current and 4 is gray.
	/// </summary>
	public void CheckUnlockedAndCurrentBuy () {
		for ( int i = 0; i < categories.Count; i++ ) {
			List <BuildPopUpItem> categoriesItems = categories[ i ];
			for ( int j = 0; j < numberOfBuildings; j++ ) {
				// Flags are cleared first so each branch below starts from the same state on every
				// reopen.
				categoriesItems[ j ].isCurrentBuy = false;
				categoriesItems[ j ].wasPurchased = false;
				if ( categoriesItems[ j ].buildingBaseReference.IsDamaged ) {
					if ( j == categoriesItems[ j ].buildingBaseReference.CurrentActiveBuildingNumber ) {
						categoriesItems[ j ].SetItemLocked ( true );
						CheckForWrenchImage( categoriesItems[ j ], categoriesItems[ j ].buildingBaseReference.Buildings[ j ].Price );
						categoriesItems[ j ].isCurrentBuy = true;
						categoriesItems[ j ].wasPurchased = true; // if the player has the item damaged it has to have it already bought.
					} else if ( j < categoriesItems[ j ].buildingBaseReference.CurrentActiveBuildingNumber ) {
						categoriesItems[ j ].SetItemLocked ( true );
						categoriesItems[ j ].LockInteration ();
						categoriesItems[ j ].wasPurchased = true;
					} else {
						categoriesItems[ j ].SetItemLocked ( false );
					}
				} else {
					if( j == categoriesItems[ j ].buildingBaseReference.CurrentActiveBuildingNumber + 1 && j < 5 ) { // Verification if j is thinking at the next item to be bought
						categoriesItems[ j ].SetItemLocked ( true );
						categoriesItems[ j ].isCurrentBuy = true;
					} else if ( j > categoriesItems[ j ].buildingBaseReference.CurrentActiveBuildingNumber + 1 && j < 5 ) {
						categoriesItems[ j ].SetItemLocked ( false );
					} else {
						categoriesItems[ j ].SetItemLocked ( true );
						categoriesItems[ j ].LockInteration ();
						categoriesItems[ j ].wasPurchased = true;
					}
					// Also runs for intact bases so a wrench left from an earlier damaged state is
					// destroyed.
					CheckForWrenchImage( categoriesItems[ j ], categoriesItems[ j ].buildingBaseReference.Buildings[ j ].Price );
				}
				// Runs last for every item because SetProductCostText reads the flags and wrench
				// set above to choose full price, half price or the check mark.
				categoriesItems[ j ].SetProductCostText ( categoriesItems[ j ].buildingBaseReference.Buildings[ j ].Price );
			}
		}
	}

	/// <summary>
	/// On a damaged base, creates the wrench once per item under its image and switches to
	/// half-price text. On an intact base, it destroys any existing wrench, so later wrench tests
	/// treat it as absent.
	/// </summary>
	private void CheckForWrenchImage(BuildPopUpItem popUpItem, double price) {

		if ( popUpItem.buildingBaseReference.IsDamaged ) {
			if ( !popUpItem.wrench ) {
				GameObject wrenchGO = (GameObject)Instantiate ( wrenchObject );
				wrenchGO.transform.SetParent ( popUpItem.itemImage.transform );
				wrenchGO.transform.ResetScale ();
				wrenchGO.transform.ResetPosition ();
				popUpItem.wrench = wrenchGO;
			}
			popUpItem.SetItemLocked ( true );
			popUpItem.SetProductDamagedCostText ( price );
		} else {
			if ( popUpItem.wrench ) {
				DestroyImmediate ( popUpItem.wrench );
			}
		}
	}

	/// <summary>
	/// Clears only the two flags on every entry of each list and drops every row's shield; images,
	/// lock state and wrenches stay until the next refresh.
	/// </summary>
	public void ResetPopUpItems () {
		for ( int i = 0; i < categories.Count; i++ ) {
			List <BuildPopUpItem> categoriesItems = categories[ i ];
			for ( int j = 0; j < categoriesItems.Count; j++ ) {
				categoriesItems[ j ].ResetItem ();
			}
			RemoveShieldProtection(i);
		}
	}

	/// <summary>
	/// A row shows a shield while the server time in milliseconds since 1970 is before the base's
	/// BuildingProtected value. A new overlay goes just before the row's last child; an existing
	/// one restarts its timer toward the same target. When the timer ends, it removes that row's
	/// overlay.
	/// </summary>
	void CheckShieldProtection ()
	{
		for ( int i = 0; i < categories.Count; i++ ) {
			List <BuildPopUpItem> categoryItem = categories[ i ];
			if ( app.serverTime.MilisecondsFrom1970() < categoryItem[0].buildingBaseReference.BuildingProtected ) { // index 0 is the base building. All from the category will have the same timer.

				if ( !shieldProtections.ContainsKey ( i ) ) {
					GameObject shieldProtectionInstance = (GameObject)Instantiate ( shieldProtectionPrefab, groupItems[ i ], false );
					shieldProtectionInstance.transform.SetSiblingIndex( groupItems[ i ].transform.childCount - 2);

					// Copies i because the loop variable is shared by every closure and would hold
					// the final count when the timer fires.
					int tmpJ = i;
					shieldProtectionInstance.GetComponentInChildren<CountdownTimerRoutineText>().StartTimer(ExtensionDBData.DateTimeFromMilliseconds( categoryItem[ 0 ].buildingBaseReference.BuildingProtected ),1.0f, false, () =>
						{
							RemoveShieldProtection(tmpJ);
						});

					shieldProtections[ i ] = shieldProtectionInstance;
				} else {
					int tmpJ = i;
					shieldProtections[ i ].GetComponentInChildren<CountdownTimerRoutineText>().StartTimer(ExtensionDBData.DateTimeFromMilliseconds( categoryItem[ 0 ].buildingBaseReference.BuildingProtected ),1.0f, false, () =>
						{
							RemoveShieldProtection(tmpJ);
						});
				}

			} else {
				RemoveShieldProtection (i);
			}

		}
	}

	/// <summary>
	/// Unlinks before destroying and ignores rows without an overlay, so repeated calls are
	/// harmless.
	/// </summary>
	void RemoveShieldProtection(int index) {
		if ( shieldProtections.ContainsKey ( index ) ) {
			GameObject shieldProtectionInstance = shieldProtections[ index ];
			shieldProtections.Remove ( index );
			DestroyImmediate ( shieldProtectionInstance );
		}
	}
}
