/*
 * Declares a shop group element with a string group key and an initially empty private list of
 * GameObjects.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class ShopItemGroupHUD : MVCElement
{
    private List<GameObject> m_items = new List<GameObject>();
    public string keyGroup;

}
