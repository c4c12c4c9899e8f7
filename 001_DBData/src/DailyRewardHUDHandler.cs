/*
 * Builds the daily-reward grid from the server list, VIP or regular: one row per list entry and
 * one tile per reward id inside it. Each tile gets its running index across all rows, so rows of 3
 * and 4 rewards give indexes 0 to 6. Later calls only refresh the tomorrow hint unless forced, and
 * a forced call clears the old tiles first.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Spine.Unity;

public class DailyRewardHUDHandler : MVCElement
{
    List<ShopData.RewardItem> dailyList;
    public GameObject dailyItemRow;
    public GameObject dailyItemPrefab1;
    public GameObject dailyItemPrefab2;
    public GameObject prefabsContainer;
    public GameObject tomorrowText;
    public RectTransform handSpine;

    public void StartDailyRewards(bool isForced = false)
    {
        // Updated on every call, even when the grid is not rebuilt.
        tomorrowText.SetActive(!app.controller.dailyController.CanClaim());

        if(isForced)
        {
            CleanDailies();
        }
        else if (dailyList != null)
        {
            // A non-null dailyList means the grid already exists; only isForced rebuilds it.
            return;
        }

        dailyList = new List<ShopData.RewardItem>();

        List<JSONObject> rankList = new List<JSONObject>();

        if (app.controller.subscriptionController.IsVIP)
        {
            rankList = MVCApplication.instance.serverJsonManager.GetJObjectList("DailyRewards_Vip");
        }
        else
        {
            rankList = MVCApplication.instance.serverJsonManager.GetJObjectList("DailyRewards");
        }

        for (int i = 0; i < rankList.Count; i++)
        {
            GameObject currentContainer = Instantiate(dailyItemRow, prefabsContainer.transform);

            for (int j = 0; j < rankList[i].list.Count; j++)
            {
                ShopData.RewardItem rankItem = ShopData.RewardItem.Load(rankList[i].list[j].str);

                GameObject dailyItem;

                // Rewards with a single item use the first tile prefab, and rewards with several
                // items use the second.
                if (rankItem.Items.Count == 1)
                {
                    dailyItem = Instantiate(dailyItemPrefab1, currentContainer.transform);
                }
                else
                {
                    dailyItem = Instantiate(dailyItemPrefab2, currentContainer.transform);
                }

                DailyRewardItemView dailyRewardItem = dailyItem.GetComponent<DailyRewardItemView>();

                // The index passed is the count so far, i.e. this reward's position in dailyList.
                dailyRewardItem.Setup(rankItem, dailyList.Count);
                dailyList.Add(rankItem);
            }
        }

        app.hudManager.popUpsHandler.storePopup.m_dailyGroup.content.ResetPosition();
    }

    public void CleanDailies()
    {
        // Keeps the shared hand hint out of the tiles that are about to be destroyed.
        if (handSpine != null && handSpine.IsChildOf(prefabsContainer.transform))
        {
            handSpine.SetParent(transform, false);
        }

        // Destroy is deferred to the end of the frame, so childCount does not drop while this loop
        // runs.
        for (int i = prefabsContainer.transform.childCount - 1; i >= 0; i--)
        {
            var child = prefabsContainer.transform.GetChild(i);
            Destroy(child.gameObject);
        }
        app.hudManager.popUpsHandler.storePopup.m_dailyGroup.content.ResetPosition();
    }
}
