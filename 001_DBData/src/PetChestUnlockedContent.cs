/*
 * Shows how many card slots a pet chest has gained. Setup reads the TotalCards loot entry for the
 * previous, the current and the highest level, and spawns one slot for each card of the highest
 * level. On enable, the slots animate by range and the counter moves from the previous total to
 * the current one. On disable, the slots are destroyed.
 */
using UnityEngine.UI;
using TMPro;
using UnityEngine;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
public class PetChestUnlockedContent : FeatureUnlockedPopupContent
{
    [SerializeField]
    private GameObject m_cardsPrefab;

    [SerializeField]
    private Transform m_cardsParent;

    [SerializeField]
    private SkeletonAnimation m_chestSpine;

    [SerializeField]
    private TextMeshProUGUI m_textMeshCardNumbers;

    [SerializeField]
    private Animator m_cardNumbersAnimator;

    float m_prevCards;
    float m_curCards;
    float m_maxCards;

    List<GameObject> m_cards = new List<GameObject>();

    public void Setup(PetChest petChest)
    {
        GetChestUtils.SetChestSkin(petChest, m_chestSpine);
            Dictionary<string, float> prevList = null;
        if(petChest.level > 0) {
            prevList = app.model.TreasuresModel.ChestLoot[petChest.chestType][petChest.level - 1];
        }
        // The level is clamped to the last loot entry, so a level 5 chest with three entries uses
        // index 2.
        Dictionary<string, float> curList = app.model.TreasuresModel.ChestLoot[petChest.chestType][
            Mathf.Min(app.model.TreasuresModel.ChestLoot[petChest.chestType].Count - 1, petChest.level)];
        // A level 0 chest has no previous entry, so its count starts at zero.
        m_prevCards = prevList == null ? 0 : prevList["TotalCards"];
        m_curCards = curList["TotalCards"];
        m_maxCards = app.model.TreasuresModel.ChestLoot[petChest.chestType][app.model.TreasuresModel.ChestLoot[petChest.chestType].Count - 1]["TotalCards"];

        m_textMeshCardNumbers.text = m_prevCards.ToString();

        for (int i = 0; i < m_maxCards; i++) {
            GameObject obj = Instantiate(m_cardsPrefab, m_cardsParent, false);
            obj.Activate();
            m_cards.Add(obj);
        }
    }
    
    private void OnEnable()
    {
        StartCoroutine(EnableEffects());
    }

    IEnumerator EnableEffects()
    {
        while(!gameObject.activeSelf) {
                yield return new WaitForEndOfFrame();
        }
        for(int i = 0; i < m_cards.Count; i++) {
            Animator anim = m_cards[i].GetComponent<Animator>();

            // Example: with previous 3, current 5 and maximum 8, slots 0-2 show as already
            // present, slots 3-4 animate in and slots 5-7 get no trigger.
            if (i < m_prevCards) {
                anim.SetTrigger("onscreen");
            }
            else if (i < m_curCards) {
                anim.SetTrigger("show");
            }
        }
        m_cardNumbersAnimator.SetTrigger("show");

        // The counter keeps showing the previous total until this wait ends.
        yield return new WaitForSeconds(5.85f);

        m_textMeshCardNumbers.text = m_curCards.ToString();
    }

    private void OnDisable()
    {
        // Slots are destroyed on disable, so enabling again without a new Setup triggers no slot
        // animations.
        for (int i = m_cards.Count - 1; i >= 0; i--) {
            GameObject obj = m_cards[i];
            m_cards.RemoveAt(i);
            Destroy(obj);
        }
    }
}
