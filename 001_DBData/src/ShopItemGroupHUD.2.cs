using UnityEngine;

public class ShopItemGroupHUD : MonoBehaviour 
{
	public ShopData.ItemKind ItemKind;
	public Transform ItemsParent;
	public ShopData.Item.Type[] TypesToDisplay;

	/// <summary>
	/// Filling is delegated to the shop controller using the kind and types set on this group.
	/// </summary>
	public void FillGroup()
	{
		MVCApplication.instance.controller.shopController.FillShopItems(ItemKind, ItemsParent, TypesToDisplay);
	}
}
