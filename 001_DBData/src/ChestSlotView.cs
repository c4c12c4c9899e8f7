/*
 * Shows one chest slot. SetupChest switches from the empty placeholder to a Spine chest skinned
 * for the given chest and labels it with the keys it needs, and EmptyChest switches back.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using TMPro;

public class ChestSlotView : MonoBehaviour
{
    [SerializeField] private GameObject m_chestSlot;
    [SerializeField] private GameObject m_emptySlot;
    [SerializeField] private SkeletonAnimation m_chestSpine;
    [SerializeField] public TextMeshProUGUI m_keysRequired;

    public Chest ChestType { get; private set; }

    public void SetupChest(IChest chest, double keys)
    {
        MVCApplication app = MVCApplication.instance;
        m_chestSlot.SetActive(true);
        m_emptySlot.SetActive(false);

        ChestType = chest.chestType;
        GetChestUtils.SetChestSkin(chest, m_chestSpine);
        int totalKeys = app.model.TreasuresModel.GetKeysPerChest(chest);
        m_keysRequired.text = totalKeys.ToString();
        
        // Holding at least the required keys, such as 5 held against 5 needed, loops the openable
        // animation and shows the spine's first child. Otherwise the chest idles closed with that
        // child hidden.
        if(keys >= totalKeys)
        {
            m_chestSpine.AnimationState.SetAnimation(0, "openable", true);   
            m_chestSpine.transform.GetChild(0).gameObject.SetActive(true);
        }
        else 
        {
            m_chestSpine.AnimationState.SetAnimation(0, "idle_closed", true);
            m_chestSpine.transform.GetChild(0).gameObject.SetActive(false);
        }
    }

    public void EmptyChest()
    {
        m_chestSlot.SetActive(false);
        m_emptySlot.SetActive(true);
    }
}
