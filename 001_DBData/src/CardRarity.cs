/*
 * Card rarity tiers, declared Common to Legendary, plus a separate PetChestCard value.
 */
using UnityEngine;

public enum CardRarity
{
    Common,
    Rare,
    Epic,
    Legendary,
    PetChestCard
}
