/*
 * Fills a news card about friends who joined. An empty list hides the card. Otherwise there is one
 * picture slot per friend, up to the number of slots, and one of three localized messages is
 * chosen by how many friends there are. The card also shows a spin bonus of twenty per friend.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System;

public class NewsInviteItem : MonoBehaviour
{
    [SerializeField] private UserPictureHUD[] m_pictures;
    [SerializeField] private TextMeshProUGUI m_inviteText;
    [SerializeField] private TextMeshProUGUI m_amountSpinsText;

    public void Setup(List<DBData.SocialInfo> friendsInfo)
    {
        // An empty list hides the card and returns at once, so the slots and texts keep whatever
        // an earlier call put in them.
        if (friendsInfo.Count <= 0)
        {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);
        // Slots past the friend count are hidden. With 3 slots and 2 friends, the third slot is
        // turned off.
        for (int i = 0; i < m_pictures.Length; i++)
        {
            if (i < friendsInfo.Count)
            {
                m_pictures[i].gameObject.SetActive(true);
                m_pictures[i].GetUserPicture(friendsInfo[i]);
            }
            else
            {
                m_pictures[i].gameObject.SetActive(false);
            }
        }

        if (friendsInfo.Count == 1)
        {
            m_inviteText.text = string.Format(Localization.Instance.GetText("news_1FriendJoined"), friendsInfo[0].DisplayName);
        }
        else if (friendsInfo.Count == 2)
        {
            m_inviteText.text = string.Format(Localization.Instance.GetText("news_2FriendsJoined"), friendsInfo[0].DisplayName, friendsInfo[1].DisplayName);
        }
        else
        {
            // Only the first two names are joined, each one followed by a comma. The second format
            // argument is the friend count minus the slot count: 5 friends and 3 slots give 2.
            string friendNames = string.Empty;
            int limitUsernames = Mathf.Min(2, friendsInfo.Count);
            for (int i = 0; i < limitUsernames; i++)
            {
                friendNames += friendsInfo[i].DisplayName + ",";
            }

            m_inviteText.text = string.Format(Localization.Instance.GetText("news_ManyFriendsJoined"), friendNames, friendsInfo.Count - m_pictures.Length);
        }


        // The bonus is twenty per friend, so 4 friends show "+80".
        m_amountSpinsText.text = "+" + (friendsInfo.Count * 20);
    }
}
