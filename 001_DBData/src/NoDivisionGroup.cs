/*
 * Shows a leaderboard panel: a round countdown, which division the player is in, and the rewards
 * for joining it. Before the off-season end date the timer counts down to that date as the next
 * round. After it, the timer counts down to the season end. The rest of the panel is filled inside
 * the callback of the inventory's Exp request, so it is set only when that callback runs. The
 * callback switches between two groups of objects by comparing Exp with the first division's
 * threshold. It styles the division name from the prefab at the clamped DivisionRank and fills the
 * reward slots from that division's join reward.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class NoDivisionGroup : MVCElement
{
    [SerializeField] private GameObject[] m_hasStarsItems;
    [SerializeField] private GameObject[] m_noDivisionItems;

    [SerializeField] private TextMeshProUGUI m_divisionName;

    [SerializeField] private TextMeshProUGUI m_title;
    [SerializeField] private CountdownTimerRoutineText m_timerText;
    [SerializeField] private TextMeshProUGUI m_nextDivisionText;

    [SerializeField] private UnityEngine.UI.Image[] m_resourcesImages;
    [SerializeField] private TextMeshProUGUI[] m_resourcesValues;

    public void Setup(DBData.LeaderboardConfig lbConfig)
    {
        // Both sides are compared as DateTime values; the config keeps its dates in milliseconds.
        if (app.serverTime < lbConfig.EndOffSeasonDate.DateTimeFromMilliseconds())
        {
            m_title.text = Localization.Instance.GetText("leaderboard_nextRound");
            m_timerText.LocalizationKey = "leaderboard_beginsIn";
            // The expiry callback is empty, so nothing happens here when the countdown reaches
            // zero.
            m_timerText.StartTimer(lbConfig.EndOffSeasonDate.DateTimeFromMilliseconds(), 60, true, delegate { });
        }
        else
        {
            m_title.text = Localization.Instance.GetText("leaderboard_currentRound");
            m_timerText.LocalizationKey = "leaderboard_endsIn";
            m_timerText.StartTimer(lbConfig.EndSeasonDate.DateTimeFromMilliseconds(), 60, true, delegate { });
        }
        
        InventoryManager.instance.GetResource(DBData.UserResourcesKey.Exp, delegate(double amount)
        {
            // Exp below the first division's value shows the no-division items and hides the star
            // items. With a threshold of 100, an Exp of 99 takes this branch and an Exp of 100
            // takes the other.
            if (lbConfig.Divisions[0].value > amount)
            {
                foreach (GameObject go in m_hasStarsItems)
                {
                    go.Deactivate();
                }

                foreach (GameObject go in m_noDivisionItems)
                {
                    go.Activate();
                }
            }
            else
            {
                foreach (GameObject go in m_hasStarsItems)
                {
                    go.Activate();
                }

                foreach (GameObject go in m_noDivisionItems)
                {
                    go.Deactivate();
                }
            }

            // A negative rank such as -1 becomes 0. The same index picks both the prefab entry and
            // the Divisions entry, so both lists need more than index entries.
            int index = Mathf.Max(lbConfig.DivisionRank, 0);
            DivisionGroupItem item = MVCApplication.instance.inGameObjectReferences.leaderboardDivisions[index].divisionPrefab.GetComponent<DivisionGroupItem>();
            m_divisionName.outlineColor = item.NameOutline;
            m_divisionName.colorGradient = item.NameGradient;
            m_divisionName.text = Localization.Instance.GetText("leaderboard_division_" + index);

            DBData.LeaderboardConfig.Division division = lbConfig.Divisions[index];
            m_nextDivisionText.text = NumberFormatter.ToFormattedString(division.value,false);

            // Every slot is hidden first, so rewards left from an earlier Setup don't stay
            // visible. m_resourcesValues is indexed in step with m_resourcesImages.
            for (int i = 0; i < m_resourcesImages.Length; i++)
            {
                m_resourcesImages[i].gameObject.Deactivate();
                m_resourcesValues[i].gameObject.Deactivate();
            }

            ShopData.RewardItem reward = ShopData.RewardItem.Load(division.joinedDivisionReward);
            List<ShopData> rewardsList = new List<ShopData>();
            for (int j = 0; j < reward.Items.Count; j++)
            {
                rewardsList.Add(ShopData.LoadItem(reward.Items[j]));
            }

            int count = 0;
            // count goes up for every reward, but only rewards whose position is below the slot
            // count are shown. With 3 slots and 5 rewards, the last two are dropped.
            foreach (ShopData reward2 in rewardsList)
            {
                if (count < m_resourcesImages.Length)
                {
                    m_resourcesImages[count].gameObject.Activate();
                    m_resourcesValues[count].gameObject.Activate();

                    // A matching rewardImages entry wins. Otherwise the icon comes from the
                    // resource of a ShopItem or SubscriptionShopItem. Any other type keeps the
                    // slot's previous sprite.
                    if (app.inGameObjectReferences.rewardImages.Exists(ri => ri.rewardId.Equals(reward2.ID)))
                    {
                        m_resourcesImages[count].sprite = app.inGameObjectReferences.rewardImages.Find(ri => ri.rewardId.Equals(reward2.ID)).image;
                    }
                    else if (reward2 is ShopData.ShopItem)
                    {
                        m_resourcesImages[count].sprite = app.inGameObjectReferences.GetImageColor((reward2 as ShopData.ShopItem).ValueResource).sprite;
                    }
                    else if (reward2 is ShopData.SubscriptionShopItem)
                    {
                        m_resourcesImages[count].sprite = app.inGameObjectReferences.GetImageColor((reward2 as ShopData.SubscriptionShopItem).ValueResource).sprite;
                    }

                    // The amount follows an "x" that TextMeshPro draws 8 units smaller.
                    m_resourcesValues[count].text = string.Format("<size=-8>x</size>{0}", NumberFormatter.ToFormattedString(reward2.Value,true));
                }
                count++;
            }
        }, true);
    }
}
