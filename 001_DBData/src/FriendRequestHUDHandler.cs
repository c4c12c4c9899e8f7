/*
 * One pending friend-invite row. FillSocialData fills the picture, name and sent-time text from an
 * invite and keeps its id. AnswerFriendRequest sends the answer for that id and then reopens the
 * social popup, so it must run after FillSocialData.
 */
using UnityEngine;

public class FriendRequestHUDHandler : MonoBehaviour
{
    private string id;

    public UserPictureHUD userPicture;
    public TMPro.TextMeshProUGUI userName;
    public TMPro.TextMeshProUGUI txTimestamp;

    public void FillSocialData(DBData.FriendInvite friendInvite)
    {
        userPicture.GetUserPicture(friendInvite.SocialInfo, friendInvite.IsVIP);
        userName.text = friendInvite.SocialInfo.DisplayName.EncodeGS();
        txTimestamp.text = GetLocalizedLastSeen(DBData.DBUtils.DateTimeFromMilliseconds(friendInvite.Timestamp));

        id = friendInvite.Id;
    }

    public void AnswerFriendRequest(bool hasAccepted)
    {
        // A decline is always sent; an accept is sent only when SocialManager.CanAddFriend allows
        // it, and otherwise nothing happens.
        if ( ( hasAccepted && SocialManager.CanAddFriend() ) || !hasAccepted)
        {
            SocialManager.instance.AnswerInviteRequest(id, hasAccepted, false, false, MVCApplication.instance.hudManager.popUpsHandler.socialPopup.OpenSocial);
        }

    }

    /// <summary>
    /// Uses the same hour thresholds as FriendListHUDHandler.GetLocalizedLastSeen, but with the
    /// invite-sent label. In the day, hour and minute branches the number follows the label with no
    /// space, for example the label, then 3, then the days text.
    /// </summary>
    public static string GetLocalizedLastSeen(System.DateTime date)
    {
        int timeDiff = (int)(System.DateTime.UtcNow - date).TotalHours;
        if (timeDiff > 24 * 14)
            return Localization.Instance.GetText("social_inviteSent") + " 2" + Localization.Instance.GetText("news_weeks") + "+ " + Localization.Instance.GetText("news_timeAgo");
        else if (timeDiff > 24 * 7)
            return Localization.Instance.GetText("social_inviteSent") + " 1" + Localization.Instance.GetText("news_weeks") + " " + Localization.Instance.GetText("news_timeAgo");
        else if (timeDiff > 24)
            return Localization.Instance.GetText("social_inviteSent") + (int)(System.DateTime.UtcNow - date).TotalDays + Localization.Instance.GetText("news_days") + " " + Localization.Instance.GetText("news_timeAgo");
        else if (timeDiff > 0)
            return Localization.Instance.GetText("social_inviteSent") + (int)(System.DateTime.UtcNow - date).TotalHours + Localization.Instance.GetText("news_hours") + " " + Localization.Instance.GetText("news_timeAgo");
        else
            return Localization.Instance.GetText("social_inviteSent") + (int)(System.DateTime.UtcNow - date).TotalMinutes + Localization.Instance.GetText("news_minutes") + " " + Localization.Instance.GetText("news_timeAgo");
    }
}
