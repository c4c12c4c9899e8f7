/*
 * Builds and switches the two tabs of an attack-target picker: a revenge list, whose rows show an
 * attack count and cash stolen, and a friends list, both filled from SocialManager callbacks with
 * rows cloned from one prefab. StartRevengeList and StartFriendAttackList lock both tab buttons,
 * show the loading group and fetch data only while the matching filled flag is false, then reveal
 * one scroll view and hide the other. Row buttons close the panel and raise an in-game
 * notification carrying the target id. ClearAllLists destroys the rows and resets the flags so the
 * next open fetches again. OverrideForTutorial fills the revenge list from given data and routes
 * the click through TutorialManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AttackSocialList : MVCElement
{

	public GameObject listItemPrefab;

	public ScrollRect revengeScroll, friendsScoll;

	public GameObject userListPanel;

	public GameObject noFriendsPanel;

	public Button revengeButton, friendsButton;

	public TextMeshProUGUI chooseTargeText;

	public GameObject loadingGroup;

	[SerializeField] AttackSocialHUDHandler m_firstAttackTarget;

	/// <summary>
	/// Rows created for the friends tab, in the same order as the AttackFriend list that filled
	/// them; ClearAllLists destroys and empties it.
	/// </summary>
	private List<AttackSocialHUDHandler> friendsHUDList = new List<AttackSocialHUDHandler>();

	/// <summary>
	/// Rows created for the revenge tab. The first-target row is reused, not added here, so it is
	/// never destroyed by ClearAllLists.
	/// </summary>
	private List<AttackSocialHUDHandler> revengesHUDList = new List<AttackSocialHUDHandler>();

	/// <summary>
	/// The filled flags stop a second fetch until ClearAllLists resets them; isClosing makes both
	/// Start methods do nothing while ClosePanel runs.
	/// </summary>
	bool isRevengeFilled, isFriendsFilled, isClosing;

	/// <summary>
	/// Set by the row actions: true after the first-target row is chosen, false after any other
	/// target.
	/// </summary>
	public bool isFirstAttackTarget;

	/// <summary>
	/// Both tab buttons stay non-interactable until ShowRevengeList runs, so a second tap cannot
	/// start another request while one is pending.
	/// </summary>
	public void StartRevengeList()
	{
		if(!isClosing)
		{
			revengeButton.interactable=false;
			friendsButton.interactable= false;
			// Passing true gives the revenge tab the "Pressed" trigger and the friends tab
			// "Normal".
			ToggleTabs(true);
			loadingGroup.SetActive(true);
			userListPanel.Activate();
			if (!isRevengeFilled)
			{
				// The first-target row is filled before the request so its UserId is already set
				// when SetupRevengeList compares revenge ids against it.
				SetupFirstTarget();
				SocialManager.instance.GetRevengeList(delegate(List<DBData.Revenge> revenges) {
					SetupRevengeList(revenges);
					ShowRevengeList();
				});
			}
			else
			{
				ShowRevengeList();
			}
		}
	}

	/// <summary>
	/// Ends the loading state for the revenge tab: unlocks both tabs, hides the loading and
	/// no-friends panels and shows only the revenge scroll view.
	/// </summary>
	void ShowRevengeList()
	{
		revengeButton.interactable=true;
		friendsButton.interactable= true;
		loadingGroup.Deactivate();
		noFriendsPanel.Deactivate();
		revengeScroll.gameObject.Activate();
		friendsScoll.gameObject.Deactivate();
	}

	/// <summary>
	/// Same flow as StartRevengeList, but an empty result shows the no-friends panel instead of
	/// rows. In that case isFriendsFilled stays false, so the next tap fetches again.
	/// </summary>
	public void StartFriendAttackList()
	{
		if(!isClosing)
		{
			revengeButton.interactable=false;
			friendsButton.interactable= false;
			ToggleTabs(false);
			SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");
			loadingGroup.SetActive(true);
			userListPanel.Activate();
			if (!isFriendsFilled)
			{
				SocialManager.instance.GetAttackFriendList (delegate(List<DBData.AttackFriend> friends) {
					if(friends.Count > 0)
					{
						SetupAttackList(friends);
						ShowFriendList();
					}
					else
					{
						ShowNoFriends();
					}
				});
			}
			else
			{
				ShowFriendList();

			}
		}
	}

	void ShowFriendList()
	{
		revengeButton.interactable=true;
		friendsButton.interactable= true;
		loadingGroup.Deactivate();
		noFriendsPanel.Deactivate();
		friendsScoll.gameObject.Activate();
		revengeScroll.gameObject.Deactivate();
	}

	void ShowNoFriends()
	{
		revengeButton.interactable=true;
		friendsButton.interactable= true;
		loadingGroup.Deactivate();
		noFriendsPanel.Activate();
		friendsScoll.gameObject.Deactivate();
		revengeScroll.gameObject.Deactivate();
	}

	/// <summary>
	/// The argument picks which tab animator gets "Pressed": true presses revenge, false presses
	/// friends.
	/// </summary>
	private void ToggleTabs(bool isFriends)
	{
		friendsButton.GetComponent<Animator>().SetTrigger(isFriends?"Normal": "Pressed");
		revengeButton.GetComponent<Animator>().SetTrigger(!isFriends? "Normal": "Pressed");
	}

	void DisableToggles()
	{
		friendsButton.GetComponent<Animator>().SetTrigger("Normal");
		revengeButton.GetComponent<Animator>().SetTrigger("Normal");
	}

	/// <summary>
	/// Fills the fixed row from the first attack island in the islands model, with zero attacks, no
	/// stolen cash and its island icon hidden. Its button goes back to that island instead of
	/// naming a user id.
	/// </summary>
	public void SetupFirstTarget()
	{
		m_firstAttackTarget.gameObject.SetActive(true);
		FillSocialData(m_firstAttackTarget, app.model.IslandsModel.FirstAttackIsland.island.OwnerId, app.model.IslandsModel.FirstAttackIsland.social, (int)app.model.IslandsModel.FirstAttackIsland.stars, app.model.IslandsModel.FirstAttackIsland.isVIP);
		SetAttacksAmount(m_firstAttackTarget, 0);
		SetIslandEmpty(m_firstAttackTarget,true);
		SetStolenAmountText(m_firstAttackTarget, 0);
		Button button = m_firstAttackTarget.GetComponentInChildren<Button>();
		// Listeners are cleared because the row is set up again each time the revenge list is rebuilt;
		// otherwise each rebuild would stack another callback.
		button.onClick.RemoveAllListeners();

		button.onClick.AddListener(delegate {
			SetButtonBackFirstTarget();
		});
	}

	void DisableFirstTarget()
	{
		m_firstAttackTarget.gameObject.Deactivate();
	}

	/// <summary>
	/// Each revenge reuses the first-target row when the ids match, so that player is not listed
	/// twice; any other id gets a new row under the revenge scroll content.
	/// </summary>
	public void SetupRevengeList(List<DBData.Revenge> revenges)
	{
		int limit = revenges.Count;
		for(int i=0 ; i < limit ; i++)
		{
			AttackSocialHUDHandler attackSocialHUD = null;
			if(revenges[i].Id.Equals (m_firstAttackTarget.UserId))
			{
				attackSocialHUD = m_firstAttackTarget;
			}
			else
			{
				attackSocialHUD = InstantiateRevengesHUD();
			}

			FillSocialData(attackSocialHUD, revenges[i].Id, revenges[i].SocialInfo, revenges[i].Exp, revenges[i].IsVIP);

			// Moving a row to sibling index 0 puts it at the top, so islands with buildings come
			// first in reverse order. For example, A(built), B, C(built) ends up as C, A, B.
			if(revenges[i].HasBuildings)
			{
				attackSocialHUD.gameObject.transform.SetSiblingIndex(0);
			}
			SetAttacksAmount(attackSocialHUD, revenges[i].Attacks);
			SetupAttackInfoSpecifics(attackSocialHUD, false);
			SetStolenAmountText(attackSocialHUD, revenges[i].CashStolen);
			SetButtonAction(attackSocialHUD, revenges[i].Id, true);
		}
		isRevengeFilled = true;
	}

	/// <summary>
	/// friendsHUDList is expected to be empty on entry (ClearAllLists empties it), so after the
	/// rows are created index i of the list matches attackFriends[i].
	/// </summary>
	public void SetupAttackList(List<DBData.AttackFriend> attackFriends)
	{
		int limit = attackFriends.Count;
		InstantiateFriendsAttackHUD(limit);

		for(int i=0 ; i < friendsHUDList.Count ; i++)
		{
			// Stars come from the Exp entry of the friend's resources, cast to int. VIP status is
			// worked out from the purchases info, because AttackFriend supplies no flag for it.
			FillSocialData(friendsHUDList[i], attackFriends[i].Id, attackFriends[i].SocialInfo, (int)attackFriends[i].UserResources[DBData.UserResourcesKey.Exp], app.controller.subscriptionController.CheckVIPOnPurchasesInfo(attackFriends[i].PurchasesInfo));

			if(attackFriends[i].Island.HasBuildings)
			{
				friendsHUDList[i].gameObject.transform.SetSiblingIndex(0);
			}

			SetupAttackInfoSpecifics(friendsHUDList[i], true);
			// Friends with no buildings get a localized note; for the rest the island group is
			// hidden again right after SetupAttackInfoSpecifics showed it.
			SetIslandDescription(friendsHUDList[i], attackFriends[i].Island.HasBuildings);

			SetButtonAction(friendsHUDList[i], attackFriends[i].Id, false);
		}
		isFriendsFilled = true;
	}

	/// <summary>
	/// Creates the given number of rows under the friends content and records them; an amount of
	/// zero adds nothing.
	/// </summary>
	void InstantiateFriendsAttackHUD(int amount)
	{
		for(int i =0; i < amount; i++)
		{
			GameObject newListItem = Instantiate(listItemPrefab);
			newListItem.transform.SetParent(friendsScoll.content.transform);
			newListItem.GetComponent<RectTransform>().ResetScale();
			newListItem.GetComponent<RectTransform>().ResetPosition();

			friendsHUDList.Add(newListItem.GetComponent<AttackSocialHUDHandler>());

		}
	}

	/// <summary>
	/// Old listeners are removed so a reused row calls only its newest target. The click also
	/// records in SocialManager whether the attack is a revenge.
	/// </summary>
	void SetButtonAction(AttackSocialHUDHandler aSh, string id, bool isRevenge)
	{
		Button button = aSh.GetComponentInChildren<Button>();

		button.onClick.RemoveAllListeners();

		button.onClick.AddListener(delegate {
			SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");
			SetButtonAttackAction(id);
			SocialManager.instance.m_isRevengeActive = isRevenge;
		});

	}

	/// <summary>
	/// Closes the panel before raising "change.attack.island" with the target id.
	/// </summary>
	void SetButtonAttackAction(string targetId)
	{
		ClosePanel();
		isFirstAttackTarget = false;
		SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");
		app.InGamePlayNotify("change.attack.island", null, targetId);
	}

	void SetButtonBackFirstTarget()
	{
		ClosePanel();
		isFirstAttackTarget = true;
		SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");
		app.InGamePlayNotify("back.first.attack.island");
	}

	/// <summary>
	/// Creates one revenge row under the revenge content with reset scale and position, records it
	/// in revengesHUDList and returns it for filling.
	/// </summary>
	AttackSocialHUDHandler InstantiateRevengesHUD()
	{
		GameObject newListItem = Instantiate(listItemPrefab);
		newListItem.transform.SetParent(revengeScroll.content.transform);
		newListItem.GetComponent<RectTransform>().ResetScale();
		newListItem.GetComponent<RectTransform>().ResetPosition();
		AttackSocialHUDHandler attackSocialHUD =  newListItem.GetComponent<AttackSocialHUDHandler>();
		revengesHUDList.Add(attackSocialHUD);
		return attackSocialHUD;
	}

	/// <summary>
	/// Sets the shared social fields of a row; the stored UserId is what later revenge matching
	/// compares against.
	/// </summary>
	void FillSocialData(AttackSocialHUDHandler attackSocialHUD, string userId, DBData.SocialInfo socialInfo, int stars, bool isVip)
	{
		attackSocialHUD.StartSocialPanel(socialInfo, isVip);
		attackSocialHUD.SetUserStars(stars);
		attackSocialHUD.UserId = userId;
	}

	/// <summary>
	/// Shows the cannon icon and writes the attack count as plain text.
	/// </summary>
	void SetAttacksAmount(AttackSocialHUDHandler attackSocialHUD, int attacks)
	{
		attackSocialHUD.cannonObject.Activate();
		attackSocialHUD.numberOfAttacks.text = attacks.ToString();
	}

	/// <summary>
	/// isClosing is set only for the length of this call, so a Start method triggered from inside
	/// it returns at once. The tutorial hand is hidden only when a TutorialManager exists in the
	/// scene.
	/// </summary>
	public void ClosePanel()
	{
		isClosing = true;
		SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");
		userListPanel.gameObject.SetActive(false);
		revengeScroll.gameObject.Deactivate();
		friendsScoll.gameObject.Deactivate();
		DisableToggles();
		if(FindObjectOfType<TutorialManager>())
		{
			FindObjectOfType<TutorialManager>().tutorialHandManager.DisableHand();
		}
		isClosing=false;
	}

	/// <summary>
	/// The island icon is shown only when the flag is false. The first-target row passes true, so
	/// its icon is hidden.
	/// </summary>
	void SetIslandEmpty(AttackSocialHUDHandler attackSocialHUD, bool hasBuildings)
	{
		attackSocialHUD.islandObject.SetActive(!hasBuildings);
	}

	/// <summary>
	/// The description text is set only for friends without buildings; an existing text is left as
	/// it was otherwise.
	/// </summary>
	void SetIslandDescription(AttackSocialHUDHandler attackSocialHUD, bool hasBuildings)
	{
		if(!hasBuildings)
		{
			attackSocialHUD.descriptionText.text = Localization.Instance.GetText("attack_noBuildings");
		}
		else
		{
			attackSocialHUD.islandObject.transform.parent.gameObject.Deactivate();
		}
	}

	/// <summary>
	/// Friends rows show the island group and hide the cannon group; revenge rows do the opposite.
	/// </summary>
	void SetupAttackInfoSpecifics(AttackSocialHUDHandler attackSocialHUD, bool isAttack)
	{
		if(isAttack)
		{
			attackSocialHUD.islandObject.transform.parent.gameObject.Activate();
			attackSocialHUD.cannonObject.transform.parent.gameObject.Deactivate();
		}
		else
		{
			attackSocialHUD.cannonObject.transform.parent.gameObject.Activate();
			attackSocialHUD.islandObject.transform.parent.gameObject.Deactivate();
		}
	}

	/// <summary>
	/// Zero or negative amounts show "-"; positive amounts are number-formatted into the localized
	/// stolen-cash string.
	/// </summary>
	void SetStolenAmountText(AttackSocialHUDHandler attackSocialHUD, float stolenAmount)
	{
		if(stolenAmount > 0)
		{
			attackSocialHUD.amountStolenText.text = string.Format(Localization.Instance.GetText("attack_friends_stoleAmmount"), NumberFormatter.ToFormattedString(stolenAmount));
		}
		else
		{
			attackSocialHUD.amountStolenText.text = "-";
		}

	}

	/// <summary>
	/// Rows are destroyed only for lists marked filled, but both lists are emptied and both flags
	/// reset either way, so the next Start fetches fresh data.
	/// </summary>
	public void ClearAllLists()
	{
		if(isFriendsFilled)
		{
			for(int i = 0; i < friendsHUDList.Count; i++)
			{
				Destroy(friendsHUDList[i].gameObject);
			}
		}

		if(isRevengeFilled)
		{
			for(int i = 0; i < revengesHUDList.Count; i++)
			{
				Destroy(revengesHUDList[i].gameObject);
			}
		}

		friendsHUDList.Clear();
		revengesHUDList.Clear();

		isRevengeFilled = false;
		isFriendsFilled = false;

	}

	/// <summary>
	/// The default argument makes a call without arguments disable the button.
	/// </summary>
	public void EnableFriendsButton(bool canEnable = false)
	{
		friendsButton.interactable = canEnable;
	}

	public void EnableRevengeButton(bool canEnable = false)
	{
		revengeButton.interactable = canEnable;
	}

    /// <summary>
    /// Shows the choose-target prompt and hides the container of the friends button.
    /// ResetPanelInformationAfterTutorial undoes both.
    /// </summary>
    public void PrepareForTutorial()
    {
        chooseTargeText.gameObject.Activate();
        friendsButton.transform.parent.gameObject.Deactivate();

    }

    public void ResetPanelInformationAfterTutorial()
    {
        chooseTargeText.gameObject.Deactivate();
        friendsButton.transform.parent.gameObject.Activate();
    }

    public void ActivateFriendsButton()
    {
        friendsButton.interactable = true;
    }
	private void SetPanelForTutorial()
	{
		friendsButton.interactable=true;
		friendsButton.gameObject.Activate();
		revengeButton.gameObject.Activate();
		chooseTargeText.gameObject.Deactivate();

	}

	/// <summary>
	/// Tutorial version of the revenge list. Every row gets the tutorial sprite, and clicks go
	/// through TutorialManager's hand action instead of the row button.
	/// </summary>
	public void OverrideForTutorial(List<DBData.Revenge> revenges)
	{
		friendsButton.interactable=false;
		DisableFirstTarget();
		TutorialManager tutorialManager = FindObjectOfType<TutorialManager>();
		tutorialManager.tutorialHandManager.DisableHand();
		tutorialManager.overlayWithMask.Deactivate();
		userListPanel.Activate();
		// Rows are built only once; a later call just shows the revenge scroll view again.
		if(!isRevengeFilled)
		{
			int limit = revenges.Count;
			AttackSocialHUDHandler attackSocialHUD = null;
			for(int i=0 ; i < limit ; i++)
			{
				if(revenges[i].Id.Equals (m_firstAttackTarget.UserId))
				{
					attackSocialHUD = m_firstAttackTarget;
				}
				else
				{
					attackSocialHUD = InstantiateRevengesHUD();
				}
				FillSocialData(attackSocialHUD, revenges[i].Id, revenges[i].SocialInfo, revenges[i].Exp, revenges[i].IsVIP);
				attackSocialHUD.userPicture.LoadPictureFromSprite(tutorialManager.m_jackJawsSprite);
				SetAttacksAmount(attackSocialHUD, revenges[i].Attacks);
				SetIslandEmpty(attackSocialHUD, revenges[i].HasBuildings);
				SetStolenAmountText(attackSocialHUD, revenges[i].CashStolen);
				SetTutorialButtonAction(attackSocialHUD);
			}
			// The hand is sent to the choose button of the last row built, after a 0.5 second
			// delay.
			Transform spanwPoint = attackSocialHUD.btnChoose.transform;
			this.ExecuteDelayed<Transform>(tutorialManager.SendHandToRevengeButton,spanwPoint, 0.5f);
			isRevengeFilled = true;


		}

		revengeScroll.gameObject.Activate();
		friendsScoll.gameObject.Deactivate();
	}

	/// <summary>
	/// Registers a hand action with TutorialManager. When triggered it simulates a revenge on the
	/// row's social info and closes the panel.
	/// </summary>
	void SetTutorialButtonAction(AttackSocialHUDHandler aSh)
	{
		SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");
		TutorialManager tutorialManager = FindObjectOfType<TutorialManager>();
		tutorialManager.SetHandAction(()=>SetTutorialButtonAttackAction(aSh.socialInfo));
	}

	void SetTutorialButtonAttackAction(DBData.SocialInfo socialInfo)
	{
		SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");
		TutorialManager tutorialManager = FindObjectOfType<TutorialManager>();
		tutorialManager.tutorialHandManager.DisableHand();
		tutorialManager.overlayWithMask.Deactivate();
		tutorialManager.SimulateRevenge(socialInfo);
		ClosePanel();
	}
}
