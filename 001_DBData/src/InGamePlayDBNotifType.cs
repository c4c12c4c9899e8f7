using UnityEngine;

/// <summary>
/// Immunity types sent by name to UserDB.SetImmunity; ShopController sends the sibling
/// "StealImmunityOnPurchase" as a literal.
/// </summary>
public enum InGamePlayDBNotifType
{
    StealImmunityOnOpenOldChest
}
