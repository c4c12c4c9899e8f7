/*
 * Token tiers: bronze, silver and gold.
 */
using UnityEngine;

public enum TokenType {
    Bronze,
    Silver,
    Gold
}
