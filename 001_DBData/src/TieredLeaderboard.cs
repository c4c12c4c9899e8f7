/*
 * Keeps a pool of leaderboard rows under m_itemParent. GetItemFromPool reuses the row at an index,
 * or creates one if the pool is too short. ClearList hides every pooled row without destroying
 * any.
 */
using System.Collections.Generic;
using UnityEngine;

public class TieredLeaderboard : MVCElement
{
    [SerializeField]
    private GameObject m_leaderboardItem;

    [SerializeField]
    private RankGroupLeaderboardItem m_groupDivision;

    [SerializeField]
    private Transform m_itemParent;

    [SerializeField]
    private Transform m_lastItem;

    private List<FriendLeadeboardItem> m_items = new List<FriendLeadeboardItem>(); 

    public FriendLeadeboardItem GetItemFromPool(int index)
    {
        FriendLeadeboardItem item;
        // A new row is appended at m_items.Count, not at index. Indices must be asked for in order
        // from 0 for a row's position to match its index.
        if (index < m_items.Count)
        {
            item = m_items[index];
        }
        else
        {
            // Passing false keeps the prefab's local transform under the parent.
            GameObject go = Instantiate(m_leaderboardItem, m_itemParent,false);
            item = go.GetComponent<FriendLeadeboardItem>();
            m_items.Add(item);
        }

        item.gameObject.Activate();

        return item;
    }

    private void ClearList()
    {
        foreach (FriendLeadeboardItem go in m_items)
        {
            go.gameObject.Deactivate();
        }
    }
}
