/*
 * Serializable pair of a CardRarity value and its Sprite.
 */
using UnityEngine;

[System.Serializable]
public class CardIcon
{
	public CardRarity cardType;
	public Sprite Sprite;
}
