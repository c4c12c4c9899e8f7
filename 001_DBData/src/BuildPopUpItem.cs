/*
 * Represents one clickable building slot in the build pop-up. Cached component lookups supply its
 * image, cost text, button and check mark. BuildPopUpHandler sets its base reference and flags,
 * and a click sends try.to.upgrade.building with the base and this item.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;


public class BuildPopUpItem : MVCElement
{
	/// <summary>
	/// Each getter looks its component up on first use and caches it; Unity's null check repeats
	/// the lookup if the cached object was destroyed.
	/// </summary>
	Image _itemImage;
	public Image itemImage {
		get
		{
			if ( !_itemImage ) _itemImage = GetComponent<Image> ();
			return _itemImage;
		}
	}

	TextMeshProUGUI _itemCostText;
	public TextMeshProUGUI itemCostText {
		get
		{
			if ( !_itemCostText ) _itemCostText = GetComponentInChildren<TextMeshProUGUI> ();
			return _itemCostText;
		}
	}

	Button _itemButtom;
	public Button itemButtom
	{
		get
		{
			if ( !_itemButtom ) _itemButtom = GetComponentInChildren<Button> ();
			return _itemButtom;
		}
	}

	Image _checkImage;
	public Image checkImage
	{
		get
		{
			// Requires a direct child named imgCheck.
			if ( !_checkImage ) _checkImage = transform.Find("imgCheck").GetComponent<Image> ();
			return _checkImage;
		}
	}

	public Image itemPurchasedImage;

	public BuildingBase buildingBaseReference;
	public bool isCurrentBuy;
	public bool wasPurchased;
	public GameObject wrench;

	void Awake () {
		SetButtonAction ();
	}

	/// <summary>
	/// Despite the parameter name, false renders gray with the disabled material and blocks clicks,
	/// while true restores white, clears the material and allows clicks.
	/// </summary>
	public void SetItemLocked ( bool canUnlock ) {
		if ( !canUnlock ) {
			itemImage.color = Color.gray;
			itemImage.material = app.inGameObjectReferences.disabledImageMaterial;
			LockInteration ();
		} else {
			itemImage.color = Color.white;
			itemImage.material = null;
			UnlockInteration ();
		}
	}

	public void SetItemImage ( Sprite itemSprite ) {
		itemImage.sprite = itemSprite;
		itemImage.preserveAspect = true;
	}

	/// <summary>
	/// Registered once in Awake, so each click sends one notification.
	/// </summary>
	private void SetButtonAction () {
		GetComponent< Button > ().onClick.AddListener ( () => {
			TryToUpgrade ();
		} );
	}

	public void LockInteration () {
		itemButtom.interactable = false;
	}

	public void UnlockInteration () {
		itemButtom.interactable = true;
	}

	public void TryToUpgrade () {
		app.InGamePlayNotify ( "try.to.upgrade.building", null, buildingBaseReference, this );
	}

	/// <summary>
	/// With no purchase and no wrench, it shows the full price: colored by affordability for the
	/// current buy, gray and unclickable otherwise. A wrench means half price; a purchased item
	/// shows only the check mark.
	/// </summary>
	public void SetProductCostText ( double value ) {
		if ( !wasPurchased && !wrench ) {
			itemCostText.gameObject.Activate ();
			itemCostText.text = NumberFormatter.ToFormattedString ( value );
			checkImage.gameObject.Deactivate ();
			if ( isCurrentBuy ) {
				CheckCurrentBuyTextColor ( value );
			} else {
				itemCostText.color = Color.gray;
				itemButtom.interactable = false;
			}
		} else if (wrench) {
			SetProductDamagedCostText ( value );
		} else {
			itemCostText.gameObject.Deactivate();
			checkImage.gameObject.Activate();
		}
		
	}

	public void SetProductDamagedCostText(double value ) {
		// Halves and truncates toward zero, so 999 becomes 499.
		int halfValue = ( int ) ( value * 0.5 );
		itemCostText.gameObject.Activate ();
		itemCostText.text = NumberFormatter.ToFormattedString ( halfValue );
		checkImage.gameObject.Deactivate ();
		CheckCurrentBuyTextColor ( halfValue );
	}

	void CheckCurrentBuyTextColor ( double value ) {
        // The color is set in the callback given to CanBuy: green when cash suffices, yellow
        // otherwise.
        InventoryManager.instance.CanBuy( DBData.UserResourcesKey.Cash, value, DActionExtension.addAction<bool>( this, ( bool canPurchase ) => {
            if ( canPurchase )
                itemCostText.color = Color.green;
            else
                itemCostText.color = Color.yellow;
        } ) );
    }

	/// <summary>
	/// Visuals are left as they are until the next CheckUnlockedAndCurrentBuy redraws them.
	/// </summary>
	public void ResetItem ()
	{
		isCurrentBuy = false;
		wasPurchased = false;
	}
}
