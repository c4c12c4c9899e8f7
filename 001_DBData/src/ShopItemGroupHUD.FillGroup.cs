/*
 * Asks the shop controller to fill ItemsParent with shop items of ItemKind, limited to
 * TypesToDisplay.
 */
using UnityEngine;

public partial class ShopItemGroupHUD
{
	public ShopData.ItemKind ItemKind;
	public Transform ItemsParent;
	public ShopData.ItemKind[] TypesToDisplay;

	public void FillGroup()
	{
		MVCApplication.instance.controller.shopController.FillShopItems(ItemKind, ItemsParent, TypesToDisplay);
	}
}
