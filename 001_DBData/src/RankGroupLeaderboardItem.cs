/*
 * Fills one prize row. The title and description come from localization keys built from
 * rewardRank: rewardRank 2 reads "leaderboard_prize2" and "leaderboard_prizeRank2". The reward
 * string is parsed into shop items, and these are shown in icon and value slot pairs.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class RankGroupLeaderboardItem : MVCElement
{
    public TextMeshProUGUI m_title;
    public TextMeshProUGUI m_descriptions;
    public UnityEngine.UI.Image[] m_resourcesImages;
    public TextMeshProUGUI[] m_resourcesValues;

    public void Setup(string lbName,int rank,string rewardString,int rewardRank)
    {
        m_title.text = Localization.Instance.GetText(string.Format("leaderboard_prize{0}", rewardRank));
        m_descriptions.text = Localization.Instance.GetText(string.Format("leaderboard_prizeRank{0}", rewardRank));
        // All slots are hidden first, so a row reused for a smaller reward shows no leftovers.
        for (int i = 0; i < m_resourcesImages.Length; i++)
        {
            m_resourcesImages[i].gameObject.Deactivate();
            m_resourcesValues[i].gameObject.Deactivate();
        }
        ShopData.RewardItem reward = ShopData.RewardItem.Load(rewardString);
        List<ShopData> rewardsList = new List<ShopData>();
        for (int i = 0; i < reward.Items.Count; i++)
        {
            rewardsList.Add(ShopData.LoadItem(reward.Items[i]));
        }
        
        int count = 0;
        // Items fill the slots in order and any extras are skipped. With 3 slots and 5 items, only
        // the first 3 appear.
        foreach (ShopData reward2 in rewardsList)
        {
            if (count < m_resourcesImages.Length)
            {
                m_resourcesImages[count].gameObject.Activate();
                m_resourcesValues[count].gameObject.Activate();

                // A matching rewardImages entry wins over the resource image of a ShopItem or
                // SubscriptionShopItem. Other types keep the previous sprite.
                if (app.inGameObjectReferences.rewardImages.Exists(ri => ri.rewardId.Equals(reward2.ID)))
                {
                    m_resourcesImages[count].sprite = app.inGameObjectReferences.rewardImages.Find(ri => ri.rewardId.Equals(reward2.ID)).image;
                }
                else if(reward2 is ShopData.ShopItem)
                {
                    m_resourcesImages[count].sprite = app.inGameObjectReferences.GetImageColor((reward2 as ShopData.ShopItem).ValueResource).sprite;
                }else if (reward2 is ShopData.SubscriptionShopItem)
                {
                    m_resourcesImages[count].sprite = app.inGameObjectReferences.GetImageColor((reward2 as ShopData.SubscriptionShopItem).ValueResource).sprite;
                }

                // The formatted amount follows an "x" drawn 8 units smaller.
                m_resourcesValues[count].text = string.Format("<size=-8>x</size>{0}", NumberFormatter.ToFormattedString(reward2.Value,true));
            }
            count++;
        }
    }
}
