/*
 * Two currencies: Standard and Premium.
 */
using UnityEngine;

public enum CurrencyType
{
    Standard,
    Premium
}
