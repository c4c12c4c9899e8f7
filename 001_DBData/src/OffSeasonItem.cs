/*
 * Fills the off-season leaderboard card. If a higher division exists, it shows that division's
 * threshold and join rewards; otherwise it hides the promotion group. It then styles the current
 * division's name and counts down to the off-season end. When the countdown ends, the callback
 * dumps the leaderboard room by the config's name and opens the friends leaderboard popup.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class OffSeasonItem : MVCElement
{
    [SerializeField]
    private TextMeshProUGUI m_nextDivisionText;
    
    [SerializeField]
    private UnityEngine.UI.Image[] m_resourcesImages;
    [SerializeField]
    private TextMeshProUGUI[] m_resourcesValues;

    [SerializeField]
    private TextMeshProUGUI m_divisionName;
    [SerializeField]
    private CountdownTimerRoutineText m_timer;

    [SerializeField]
    private GameObject m_promotionGroup;

    public void Setup(DBData.LeaderboardConfig lbConfig)
    {
        // Promotion needs a rank below the last index. With 4 divisions, ranks 0 to 2 show
        // division rank+1, rank 3 hides the group, and rank -1 shows division 0.
        if (lbConfig.DivisionRank < lbConfig.Divisions.Count-1)
        {
            m_promotionGroup.Activate();

            DBData.LeaderboardConfig.Division division = lbConfig.Divisions[lbConfig.DivisionRank + 1];
            m_nextDivisionText.text = NumberFormatter.ToFormattedString(division.value,false);

            // All slots are hidden before any are shown again, so rewards from an earlier Setup
            // are cleared.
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
            // Rewards past the slot count are counted but not shown. Icons follow the rules used
            // in NoDivisionGroup: a rewardImages match first, then the ShopItem or
            // SubscriptionShopItem resource image.
            foreach (ShopData reward2 in rewardsList)
            {
                if (count < m_resourcesImages.Length)
                {
                    m_resourcesImages[count].gameObject.Activate();
                    m_resourcesValues[count].gameObject.Activate();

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

                    // The amount is drawn after a smaller "x" through a TextMeshPro size tag.
                    m_resourcesValues[count].text = string.Format("<size=-8>x</size>{0}", NumberFormatter.ToFormattedString(reward2.Value,true));
                }
                count++;
            }
        }else
        {
            m_promotionGroup.Deactivate();
        }

        // A negative DivisionRank is clamped to 0, as NoDivisionGroup does.
        int index = Mathf.Max(lbConfig.DivisionRank, 0);
        DivisionGroupItem item = MVCApplication.instance.inGameObjectReferences.leaderboardDivisions[index].divisionPrefab.GetComponent<DivisionGroupItem>();
        m_divisionName.outlineColor = item.NameOutline;
        m_divisionName.colorGradient = item.NameGradient;
        m_divisionName.text = Localization.Instance.GetText("leaderboard_division_" + index);

        m_timer.LocalizationKey = "leaderboard_beginsIn";
        // Expiry runs the dump first and then opens the friends popup, so the popup opens after
        // the room has been dumped.
        m_timer.StartTimer(lbConfig.EndOffSeasonDate.DateTimeFromMilliseconds(), 60, true, delegate {
            LeaderboardManager.DumpLeaderboardRoom(lbConfig.Name);
            app.hudManager.popUpsHandler.FriendsLeaderboardPopup.Open();
        });
    }
}
