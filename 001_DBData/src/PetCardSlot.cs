/*
 * Serializable pair of a card slot image and its TextMeshPro label.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public struct PetCardSlot
{
    public Image cardSlotImage;
    public TextMeshProUGUI cardSlotText;
}
