/*
 * Popup kinds: Info, IAP, IAI and Bundle.
 */
using UnityEngine;

public enum PopupTypes
{
    Info,
    IAP,
    IAI,
    Bundle
}
