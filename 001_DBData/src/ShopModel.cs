/*
 * Holds a public list of Promotion entries and nothing else.
 */
using UnityEngine;
using System.Collections.Generic;
using DBData;
using System;

[System.Serializable]
public class ShopModel : MVCElement
{
    public List<Promotion> promotions;
}
