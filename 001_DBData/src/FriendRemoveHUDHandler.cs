/*
 * Confirmation dialog for removing one friend. Setup stores the friend and fills the picture, name
 * and last-seen text. ConfirmRemoval hides the dialog, shows the list loader and asks
 * SocialManager to remove the friend, reopening the social popup afterwards.
 */
using UnityEngine;

public class FriendRemoveHUDHandler : MVCElement
{
    public UserPictureHUD m_userPicture;
    public TMPro.TextMeshProUGUI m_userName;
    public TMPro.TextMeshProUGUI m_userLastSeen;

    /// <summary>
    /// Set by Setup and read by ConfirmRemoval, so Setup must run first.
    /// </summary>
    private DBData.Friend m_userFriend;

    public void Setup(DBData.Friend friend)
    {
        m_userFriend = friend;

        m_userPicture.GetUserPicture(friend.SocialInfo, friend.IsVIP);
        m_userName.text = friend.SocialInfo.DisplayName;
        m_userLastSeen.text = FriendListHUDHandler.GetLocalizedLastSeen(DBData.DBUtils.DateTimeFromMilliseconds(friend.LastLogin));

        gameObject.Activate();
    }

    public void ConfirmRemoval()
    {
        Close();
        MVCApplication.instance.hudManager.popUpsHandler.socialPopup.m_friendList.m_loading.Activate();
        SocialManager.RemoveFriend(m_userFriend.Id, MVCApplication.instance.hudManager.popUpsHandler.socialPopup.OpenSocial);
    }

    public void Close()
    {
        gameObject.Deactivate();
    }
}
