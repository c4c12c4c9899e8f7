/*
 * A clickable chest icon that remembers which chest type and slot index it shows. A click hands
 * the slot itself to the chest popup's Swap.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using TMPro;
using System;

public class ChestSpriteSlotView : MVCElement
{
    [SerializeField] private Image m_chestimage;
    [SerializeField] private Button m_button;

    private Chest m_chestType;
    private int m_slotIndex;

    private Action<ChestSpriteSlotView> m_clickAction;

    public Chest ChestType
    {
        get
        {
            return m_chestType;
        }
    }

    public int SlotIndex
    {
        get
        {
            return m_slotIndex;
        }
    }

    public void FillSlot(Chest chestType, int slotIndex)
    {        
        m_chestType = chestType;        
        m_chestimage.sprite = GetChestUtils.GetChestSprite(m_chestType);
        m_slotIndex = slotIndex;
        
        m_chestimage.gameObject.SetActive(true);
    }

    public void EmptySlot()
    {
        // An emptied slot keeps its image but shows the Empty sprite and turns its button off.
        // FillSlot does not turn the button back on, so EnableButton(true) has to be called
        // separately.
        m_chestType = Chest.Empty;        
        m_chestimage.sprite = GetChestUtils.GetChestSprite(Chest.Empty);
        EnableButton(false);
    }

    public void EnableButton(bool state)
    {
        m_button.interactable = state;
    }
    public void OnClick()
    {
        app.hudManager.popUpsHandler.chestPopUp.Swap(this);
    }

}
