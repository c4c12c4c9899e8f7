/*
 * Shows one friend-referral row: FillSocialData stores the referral, shows the claim button or a
 * waiting marker, and asynchronously looks up the friend's last login. ClaimReferral sends the
 * stored referral Id, so FillSocialData must run first.
 */
using System.Collections.Generic;
using DBData;
using UnityEngine;
using TMPro;

public class FriendsRewardHUDHandler : MonoBehaviour 
{
	private FriendReferral m_friendData;

	public UserPictureHUD m_userPicture;
	public TextMeshProUGUI m_userName;
	public TextMeshProUGUI m_lastLogin;
	public TextMeshProUGUI m_referralExplanation;
	
	public GameObject m_btnClaim;
	public GameObject m_waitingObject;

	public void FillSocialData(FriendReferral friendReferral)
	{
		m_friendData = friendReferral;
		m_btnClaim.SetActive(m_friendData.CanClaim);
		m_waitingObject.SetActive(!m_friendData.CanClaim);
		m_userPicture.GetUserPicture(friendReferral.SocialInfo, friendReferral.IsVIP);
		m_userName.text = ExtensionDBData.EncodeGS(friendReferral.SocialInfo.DisplayName).SupressLastName();
		SocialManager.instance.GetFriends(DActionExtension.addAction<List<Friend>>(this, friends =>
		{
			Friend foundFriend = friends.Find(f => f.Id == friendReferral.Id);
			if (foundFriend != null)
			{
				m_lastLogin.text = FriendListHUDHandler.GetLocalizedLastSeen(DBData.DBUtils.DateTimeFromMilliseconds(foundFriend.LastLogin));
			}
			else
			{
				// A referral not found in the friend list has its last-login label hidden.
				m_lastLogin.gameObject.Deactivate();
			}
		}));
		m_referralExplanation.text = Localization.Instance.GetText("friend_referral_waitAndroid");
	}

	public void ClaimReferral()
	{
		MVCApplication.instance.hudManager.popUpsHandler.socialPopup.ReceiveReward(m_friendData.Id);
	}
}
