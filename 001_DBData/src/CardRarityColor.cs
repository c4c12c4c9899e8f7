/*
 * Serializable link from a card rarity to its color.
 */
using UnityEngine;

[System.Serializable]
public struct CardRarityColor
{
    public CardRarity rarity;
    public Color color;
}
