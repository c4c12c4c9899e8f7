/*
 * ShopItemHUD subclass that holds a ShopData.TieredItem reference.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Runtime.CompilerServices;
using DBData;

public class TieredShopItemHUD : ShopItemHUD
{
	ShopData.TieredItem tieredItem;
}
