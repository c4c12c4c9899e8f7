/*
 * Fills one reused news row: the sender's picture, how long ago the news came, and a message and
 * icon chosen by the news type (attack, steal, referral or accepted).
 */
using UnityEngine;
using TMPro;
using System;
using UnityEngine.UI;

public class NewsHUDHandler : MonoBehaviour {
    [SerializeField]
    private Sprite m_attackSprite = null;

    [SerializeField]
    private Sprite m_defenseSprite = null;

    [SerializeField]
    private Sprite m_timedDefenseSprite = null;

    [SerializeField]
    private Sprite m_stealSprite = null;

    [SerializeField]
    private Sprite m_friendSprite = null;

    [SerializeField]
    private UserPictureHUD m_userPicutre = null;

    [SerializeField]
    private TextMeshProUGUI m_msg = null;

    [SerializeField]
    private TextMeshProUGUI m_timeMsg = null;

    [SerializeField]
    private Image m_imageIcon = null;

    public void FillData (INews news) {
		m_userPicutre.GetUserPicture(news.SenderSocialInfo, news.IsVIP);
        // Rows are reused, so the icon that referral and accepted rows hide is shown again first.
        m_imageIcon.gameObject.Activate();
        // Whole hours, truncated: 90 minutes ago shows 1 hour, while 45 minutes ago gives 0 hours
        // and so falls to the minutes branch and shows 45 minutes.
        int hours = (int)(DateTime.UtcNow - news.Date).TotalHours;
        if (hours > 0)
        {
            m_timeMsg.text = (int)(DateTime.UtcNow - news.Date).TotalHours + Localization.Instance.GetText("news_hours") + " " + Localization.Instance.GetText("news_timeAgo");
        }
        else
        {
            m_timeMsg.text = (int)(DateTime.UtcNow - news.Date).TotalMinutes + Localization.Instance.GetText("news_minutes") + " " + Localization.Instance.GetText("news_timeAgo");
        }

        // For an attack, a protected building wins over a plain defense, and both keep the
        // news_gotDefense message. A news type outside these four leaves the message and icon
        // sprite as the row last had them.
        if(news is AttackNews)
        {
            var attack = news as AttackNews;
            m_msg.text = string.Format(Localization.Instance.GetText("news_gotDefense"), attack.SenderSocialInfo.DisplayName.EncodeGS());

            if (attack.BuildingProtected)
            {
                m_imageIcon.sprite = m_timedDefenseSprite;
            } else if (attack.Defense)
            {
                m_imageIcon.sprite = m_defenseSprite;
            }
            else
            {
                // The building name is a localization key built from the enum name in lower case,
                // with "buildings_" in front of it.
                var buildingName = Localization.Instance.GetText("buildings_" + ((BuildingType)attack.BuildingId).ToString().ToLower());
                m_msg.text = string.Format(Localization.Instance.GetText("news_gotAttacked"), attack.SenderSocialInfo.DisplayName.EncodeGS(), buildingName);
                m_imageIcon.sprite = m_attackSprite;
            }
        }else if(news is StealNews)
        {
            var steal = news as StealNews;
            // Stolen cash is floored to a whole number before it is formatted.
            m_msg.text = string.Format(Localization.Instance.GetText("news_gotStolen"), steal.SenderSocialInfo.DisplayName.EncodeGS(), NumberFormatter.ToFormattedString(Mathf.FloorToInt((float)steal.Cash)));
            m_imageIcon.sprite = m_stealSprite;
        }
        else if(news is ReferralNews)
        {
            var referral = news as ReferralNews;
            m_msg.text = string.Format(Localization.Instance.GetText("news_friendReferral"), referral.SenderSocialInfo.DisplayName.EncodeGS());
            // Referral and accepted rows hide the icon.
            m_imageIcon.gameObject.Deactivate();
        }
        else if(news is AcceptedNews)
        {
            var accepted = news as AcceptedNews;
            m_msg.text = string.Format(Localization.Instance.GetText("news_friendAccepted"), accepted.SenderSocialInfo.DisplayName.EncodeGS());
            m_imageIcon.gameObject.Deactivate();
        }
	}
}
