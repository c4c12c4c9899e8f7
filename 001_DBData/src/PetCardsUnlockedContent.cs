/*
 * Reuses the card popup for a pet's new cards: the text keys combine pet type and level, the chest
 * Spine gets that pet's level-0 chest skin, and the inherited FillCards adds the cards.
 */
using UnityEngine;
using Spine.Unity;
using System.Collections.Generic;

public class PetCardsUnlockedContent : CardsUnlockedContent {
    [SerializeField]
    private SkeletonAnimation m_chestSpine;

    public void Setup(DBData.Pet pet, List<Card> cards)
    {
        m_title.text = Localization.Instance.GetText(string.Format("unlocked_title_newCards_{0}_{1}", pet.PetType, pet.Level));
        m_text.text = Localization.Instance.GetText(string.Format("unlocked_desc_newPetCards_{0}_{1}", pet.PetType, pet.Level));
        GetChestUtils.SetChestSkin(new PetChest(pet.PetType, 0), m_chestSpine);
        FillCards(cards);
    }
}
