/*
 * Keeps a public list of IPopup items, starting empty.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class ContextualPopupModel : MVCElement
{
    public List<IPopup> PopupList = new List<IPopup>();
}
