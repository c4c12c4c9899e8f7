/*
 * Drives one friend row of the social popup. It fills name, picture and last login, then sets the
 * spin button to collect, send or an idle state. FillSocialData keeps the Friend and returns
 * whether the button can be acted on now. Collecting or sending goes through the popup's friend
 * list, and EnergyCollected or EnergySent then redraws the button and writes the new state back to
 * the Friend through SocialManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using DBData;

public class FriendGiftHUDHandler : MVCElement
{
	public string id, facebookId, googleId;

	public Sprite sendSpin, receiveSpin, noSpin;

	public UserPictureHUD userPicture;

	public TextMeshProUGUI userName, actionText, lastLogin;

	public Button spinButton, removeButton;

	public GameObject fbIcon;
	public Transform spinEffectAnchor;

	public bool hasEnergy, canSendEnergy, isKingBoomFriend;
	private Friend CurrentFriend;

	/// <summary>
	/// PlayerPrefs key for a stored day of the month, compared with today's day of month in
	/// ButtonState.
	/// </summary>
	public const string LastTimeClaimed = "FriendGiftHUDHandler_TimeClaimed";
	/// <summary>
	/// Prefixed to a friend id to form the PlayerPrefs key of that friend's claimed flag, where
	/// nonzero means claimed.
	/// </summary>
	public const string PrefixPPClaim = "FriendGiftHUDHandler_Claimed_";

	public bool FillSocialData(Friend friend)
	{
		CurrentFriend = friend;

		userPicture.GetUserPicture(friend.SocialInfo, friend.IsVIP);
		userName.text = friend.SocialInfo.DisplayName.EncodeGS();

		lastLogin.text = FriendListHUDHandler.GetLocalizedLastSeen(DBUtils.DateTimeFromMilliseconds(friend.LastLogin));

		// Sending becomes possible once 20 hours have passed since the last send, e.g. sent at
		// 08:00 UTC allows a send after 04:00 the next day. The flag is only set here, never
		// cleared.
		if(DBUtils.DateTimeFromMilliseconds(friend.LastTimeSent).Add(new TimeSpan(20,0,0))<DateTime.UtcNow)
		{
			canSendEnergy = true;
		}

		id = friend.Id;
		hasEnergy = friend.HasEnergy;
		facebookId= friend.SocialInfo.FacebookId;
		googleId= friend.SocialInfo.GoogleId;
		isKingBoomFriend = friend.KingBoomFriend;

		RemoveState();
		// Returns true only when the button offers an action now: collecting while spins can still
		// be collected, or sending.
		return ButtonState() && SocialManager.CanCollectSpins();
	}
	private void RemoveState()
	{
		if(isKingBoomFriend)
		{
			fbIcon.Deactivate();
			removeButton.gameObject.Activate();
		}
		else
		{
			fbIcon.Activate();
			removeButton.gameObject.Deactivate();
		}
	}

	/// <summary>
	/// Writes the row's state back to the kept Friend, stamping the send time as milliseconds since
	/// 1970 when asked, then has SocialManager store it and recheck notifications.
	/// </summary>
	private void UpdateCurrentFriend(bool updateSentTime)
	{
		if(updateSentTime)
		{
			CurrentFriend.LastTimeSent = ExtensionDBData.MilisecondsFrom1970(DateTime.UtcNow);
		}
		CurrentFriend.HasEnergy = hasEnergy;

		SocialManager.instance.UpdateFriendStatus(CurrentFriend);
		SocialManager.instance.CheckNotification();
	}

	/// <summary>
	/// Listeners, colour and interactability are reset first because this runs again on the same
	/// row after each collect or send.
	/// </summary>
	private bool ButtonState()
	{
		spinButton.onClick.RemoveAllListeners();
		spinButton.targetGraphic.color=Color.white;
		spinButton.interactable = true;

		if(hasEnergy)
		{			
			actionText.text = Localization.Instance.GetText("social_freeSpin");
			spinButton.targetGraphic.GetComponent<Image>().sprite = receiveSpin;
			spinButton.onClick.AddListener(()=> {
				GameObject newObj = UnityEngine.Object.Instantiate(MVCApplication.instance.hudManager.popUpsHandler.socialPopup.m_spinEffectPrefab);
				newObj.transform.SetParent(MVCApplication.instance.hudManager.popUpsHandler.socialPopup.m_spinAnchor, false);
				newObj.GetComponent<ResourceEffect>().ShowEarnResourceIcon(UserResourcesKey.Spins,1,spinEffectAnchor.position);
				CollectEnergy();

			}
			);
			
			// The collect button stays visible but is disabled when SocialManager says no more
			// spins can be collected.
			if(SocialManager.CanCollectSpins())
			{
				return true;
			}
			else
			{
                spinButton.interactable = false;
                return false;
			}
		}
		else
		{
			if(canSendEnergy)
			{
				actionText.text = Localization.Instance.GetText("social_sendSpin");
				spinButton.targetGraphic.GetComponent<Image>().sprite = sendSpin;
				spinButton.onClick.AddListener(()=> SendEnergy());
				return true;
			}
			else
			{
				// Defaulting to today's day means a missing key never triggers the reset. If a
				// stored day of 5 is read on day 6, this friend's claimed flag goes back to 0.
				int lastDayClaimed = PlayerPrefs.GetInt(LastTimeClaimed,DateTime.UtcNow.Day);
				if(DateTime.UtcNow.Day!=lastDayClaimed)
				{
					PlayerPrefs.SetInt(PrefixPPClaim+id,0);
				}

				// Unclaimed shows the receive sprite at quarter opacity with no text; claimed
				// shows the no-spin sprite and claimed text.
				if(PlayerPrefs.GetInt(PrefixPPClaim+id,0)==0)
				{
					actionText.text = string.Empty;
					spinButton.targetGraphic.GetComponent<Image>().sprite = receiveSpin;
					spinButton.targetGraphic.color=new Color(1,1,1,0.25f);
				}
			    else
			    {
					actionText.text = Localization.Instance.GetText("social_spinClaimed");
					spinButton.targetGraphic.GetComponent<Image>().sprite = noSpin;
			    }

			    return false;
			}
		}
	}

	public void RemoveFriend()
	{
		app.hudManager.popUpsHandler.socialPopup.m_removeFriendConfirmation.Setup(CurrentFriend);
	}

	public void CollectEnergy()
	{
		MVCApplication.instance.hudManager.popUpsHandler.socialPopup.m_friendList.CollectEnergy(new List<string>(){id});
	}

	public void SendEnergy()
	{
		MVCApplication.instance.hudManager.popUpsHandler.socialPopup.m_friendList.SendEnergy(new List<string>(){id},new List<string>(){facebookId});
		EnergySent();
	}

	public void EnergyCollected()
	{
		hasEnergy = false;
		ButtonState();
		UpdateCurrentFriend(false);
	}

	public void EnergySent()
	{
		canSendEnergy = false;
		ButtonState();
		UpdateCurrentFriend(true);
	}
}
