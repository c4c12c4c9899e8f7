/*
 * Shows a leaderboard panel with three tabs (league, friends and global) that fills one scrollable
 * list from server data. Each Fill method first calls InitialSetup, which records the tab, locks
 * the toggles and shows a loading indicator. Its asynchronous callbacks then fill reused rows and
 * end with DismissLoading, which unlocks the toggles. Rows come from two pools indexed by list
 * position and are hidden by ClearList rather than destroyed. Open starts on the league tab, and
 * Close resets the tab state and hides the rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBData;
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FriendsLeaderboard : MVCElement
{
    /// <summary>
    /// Which tab is on screen; CLOSED matches no tab, so setting it lets the next Fill call pass
    /// its early-return guard.
    /// </summary>
    private enum showing
    {
        CLOSED,
        FRIENDS,
        GLOBAL,
        LEAGUE
    }

    private FriendsLeaderboard.showing _showing;

    [SerializeField]
    private ScrollRect m_scroll;
    [SerializeField]
    private UserPictureHUD[] m_headRankPictures;
    [SerializeField]
    private GameObject m_leaderboardItem;
    [SerializeField]
    private Transform m_itemParent;
    [SerializeField]
    private RankGroupLeaderboardItem m_rankGroupLeagueItem;
    [SerializeField]
    private Transform m_leagueParent;
    [SerializeField]
    private Transform m_offSeasonParent;
    [SerializeField]
    private Transform m_lastLeagueItem;
    [SerializeField]
    private OffSeasonItem m_offSeasonItem;
    [SerializeField]
    private GameObject m_lastRoundItem;
    [SerializeField]
    private GameObject m_addFriendsItem;
    [SerializeField]
    private GameObject m_seasonLeaderboardGroup;
    [SerializeField]
    private GameObject m_seasonParticipateGroup;
    [SerializeField] 
    private GameObject m_loading;
    [SerializeField]
    private NoDivisionGroup m_noDivision;
    
    [SerializeField]
    private GameObject m_connectedGo;
    
    /// <summary>
    /// Pooled player rows shared by all three tabs; the list index is the row's position, and
    /// ClearList only deactivates them, so the pool only grows.
    /// </summary>
    private List<FriendLeadeboardItem> m_items = new List<FriendLeadeboardItem>();
    /// <summary>
    /// Pooled reward-tier header rows for the league list; ClearList does not hide these, only the
    /// player rows.
    /// </summary>
    private List<RankGroupLeaderboardItem> m_groupDivisions = new List<RankGroupLeaderboardItem>();
    private int m_currentLeague = -1;

    public Toggle m_leagueToggle;
    public Toggle m_friendToggle;
    public Toggle m_globalToggle;
    /// <summary>
    /// Division header instantiated for the league view; its Timer is stopped in Close and
    /// InitialSetup so a countdown does not keep running after the view changes.
    /// </summary>
    private DivisionGroupItem m_divisionGroupItem;

    
    /// <summary>
    /// Registers BackButton as the back-button handler while the panel is enabled; OnDisable
    /// removes the same delegate, so the two must stay paired.
    /// </summary>
    public void OnEnable()
    {
        app.hudManager.interactionManager.AddBackButtonPriority(BackButton);
        SoundManager.instance.TransitionAudioSnapshots("Generic Overlay", SoundManager.instance.shortSnapshotTransitionTime, false);
        SoundManager.instance.PlaySoundEffect("Play_PopUpOpen");
    }

    public void OnDisable()
    {
        app.hudManager.interactionManager.RemoveBackButtonPriority(BackButton);
        SoundManager.instance.TransitionBackSnapshot(SoundManager.instance.shortSnapshotTransitionTime);
        SoundManager.instance.PlaySoundEffect("Play_PopUpClose");
    }

    /// <summary>
    /// Only closes while the panel is active in the hierarchy, so a back press after it is hidden
    /// does nothing.
    /// </summary>
    public void BackButton()
    {
        if (gameObject.activeInHierarchy)
        {
            Close();
        }
    }
    public void Open()
    {
        FlowManager.SetScreen(FlowManager.screen.Leaderboards);
        SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");
        // Reset to CLOSED so the LEAGUE guard in FillLeaderboardLeague does not skip the load;
        // league is the tab shown on opening.
        _showing = showing.CLOSED;
        gameObject.Activate();
        app.hudManager.screenNavigationHandler.ResetLateralMenus(true);
        app.hudManager.screenNavigationHandler.mainOptionsHUDHandler.pnlMain.Deactivate();
        app.hudManager.interactionManager.DisableGestures();
       FillLeaderboardLeague();
    }

    /// <summary>
    /// Undoes Open: stops any running division countdown, returns to the previous screen, restores
    /// the main panel and re-enables the gestures Open disabled.
    /// </summary>
    public void Close()
    {
        if (m_divisionGroupItem)
        {
            m_divisionGroupItem.Timer.StopTimer();
        }
        FlowManager.BackPreviousScreen();
        _showing = showing.CLOSED;
        gameObject.Deactivate();
        app.hudManager.screenNavigationHandler.mainOptionsHUDHandler.pnlMain.Activate();
        app.hudManager.screenNavigationHandler.CheckPowerUp();
        ClearList();
        app.hudManager.interactionManager.EnableGestures();
    }
	
	/// <summary>
	/// Locks the toggles while a request is in flight; each fill path ends by calling
	/// DismissLoading, otherwise the tabs would stay locked.
	/// </summary>
	public void ShowLoading()
	{
		EnableToggles(false);
		ClearList();
		m_loading.Activate();
		m_connectedGo.Deactivate();
	}

	/// <summary>
	/// EnableToggles(true) still keeps the current tab's toggle non-interactable.
	/// </summary>
	public void DismissLoading()
	{
		EnableToggles(true);
		m_loading.Deactivate();
		m_connectedGo.Activate();
	}

    /// <summary>
    /// Reuses the pooled row at index and moves it under parent, or instantiates a new row and
    /// appends it; the returned row is not activated, so callers activate it. With three pooled
    /// rows, index 1 returns the second row and index 3 creates a fourth.
    /// </summary>
    public FriendLeadeboardItem GetItemFromPool(int index, Transform parent)
    {
        FriendLeadeboardItem friend;
        if (index < m_items.Count)
        {
            friend = m_items[index];
            friend.transform.SetParent(parent, false);
        }
        else
        {
            GameObject go = Instantiate(m_leaderboardItem, parent, false);
            friend = go.GetComponent<FriendLeadeboardItem>();
            m_items.Add(friend);
        }
        return friend;
    }

    /// <summary>
    /// Same reuse-or-create rule as GetItemFromPool, but the returned header is always activated
    /// here.
    /// </summary>
    public RankGroupLeaderboardItem GetRankGroupFromPool(int index, Transform parent)
    {
        RankGroupLeaderboardItem rankItem;
        if (index < m_groupDivisions.Count)
        {
            rankItem = m_groupDivisions[index];
            rankItem.transform.SetParent(parent, false);
        }
        else
        {
            var go = Instantiate(m_rankGroupLeagueItem, parent, false);
            rankItem = go.GetComponent<RankGroupLeaderboardItem>();
            m_groupDivisions.Add(rankItem);
        }
        rankItem.gameObject.Activate();
        return rankItem;
    }

    /// <summary>
    /// Friends tab: fetches the friend list, then the player's own resources and social info, adds
    /// the player, sorts by stars, then fetches each user's PurchasesInfo before filling rows; each
    /// step runs inside the previous step's callback.
    /// </summary>
    public void FillLeaderboard()
    {
        if (_showing == showing.FRIENDS)
            return;
        InitialSetup(showing.FRIENDS);
        m_scroll.content = m_itemParent.GetComponent<RectTransform>();
        SocialManager.instance.GetAttackFriendList(friends =>
        {
            if (friends.Count > 0)
            {
                InventoryManager.instance.GetResources(DActionExtension.addAction<UserResources>(this, resources =>
                {
                    SocialManager.instance.GetSocialInfo(DActionExtension.addAction<SocialInfo>(this, socialInfo =>
                    {
                        List<AttackFriend> lbFriendsWithMe = new List<AttackFriend>(friends);
                        // Builds an entry for the local player from their own resources, so they
                        // are ranked among their friends.
                        AttackFriend myFriend = new AttackFriend(GamesparksPlugin.Instance.UserID, resources, null, socialInfo, app.model.UserModel.PurchasesInfo);
                        lbFriendsWithMe.Add(myFriend);
                        // Descending by Exp (b compared to a): Exp 120, 300, 50 becomes 300, 120,
                        // 50, and position i shows rank i + 1.
                        lbFriendsWithMe.Sort((a, b) => b.UserResources[UserResourcesKey.Exp].CompareTo(a.UserResources[UserResourcesKey.Exp]));
                        List<string> userIds = new List<string>();
                        for (int i = 0; i < lbFriendsWithMe.Count; i++)
                        {
                            // Entries with an empty Id are skipped here and in the fill loop, but
                            // i still advances, so a skipped entry's rank and pool slot stay
                            // unused.
                            if (!string.IsNullOrEmpty(lbFriendsWithMe[i].Id))
                            {
                                userIds.Add(lbFriendsWithMe[i].Id);
                            }
                        }
                        SocialManager.GetUsersInfo(userIds, new List<string>{"PurchasesInfo"}, (gsData) =>
                        {
                            for (int i = 0; i < lbFriendsWithMe.Count; i++)
                            {
                                if (!string.IsNullOrEmpty(lbFriendsWithMe[i].Id))
                                {
                                    // A user missing from the reply, or without PurchasesInfo,
                                    // gets an empty PurchasesInfo and so is shown as non-VIP.
                                    PurchasesInfo purchasesInfo = gsData.ContainsKey(lbFriendsWithMe[i].Id) && gsData[lbFriendsWithMe[i].Id].ContainsKey("PurchasesInfo") ?
                                        PurchasesInfo.FromJson(gsData[lbFriendsWithMe[i].Id].GetGSData("PurchasesInfo").JSON) : new PurchasesInfo();
                                    bool friendIsVIP = purchasesInfo.Subscriptions.ContainsKey(SubscriptionTypes.VIP);
                                    FriendLeadeboardItem item = GetItemFromPool(i, m_itemParent);
                                    // Pooled rows keep their old sibling position, so each row is
                                    // moved to match its rank.
                                    item.transform.SetSiblingIndex(i);
                                    // The top ranks also fill the head pictures, one per available
                                    // slot.
                                    if (i < m_headRankPictures.Length)
                                    {
                                        m_headRankPictures[i].GetUserPicture(lbFriendsWithMe[i].SocialInfo, friendIsVIP);
                                    }
                                    item.gameObject.Activate();
                                    item.FillData(i + 1, (int)lbFriendsWithMe[i].UserResources[UserResourcesKey.Exp], lbFriendsWithMe[i].SocialInfo, friendIsVIP);
                                    if (lbFriendsWithMe[i].Id == GamesparksPlugin.Instance.UserID)
                                    {
                                        // The local player's row is tinted orange to stand out.
                                        item.SetBgColor(new Color(1f, 0.6f, 0f));
                                    }
                                }
                            }
                            DismissLoading();
                        });
                    }));
                }), true, true);
            }
            else
            {
                DismissLoading();
            }
            // Runs as soon as the friend list arrives, before the nested requests finish, so the
            // add-friends row shows even with no friends.
            m_addFriendsItem.SetActive(SocialManager.CanAddFriend());
        }, true);
    }

	/// <summary>
	/// Global tab: loads the "stars" leaderboard, fetches PurchasesInfo and SocialInfo for every
	/// listed user, then places each row by its server rank.
	/// </summary>
	public void FillLeaderboardGlobal()
	{
		if (_showing == showing.GLOBAL)
			return;
		InitialSetup(showing.GLOBAL);
		m_scroll.content = m_itemParent.GetComponent<RectTransform>();
		SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");
		GamesparksPlugin.Instance.GetLeaderboard("stars", response =>
		{
			GSEnumerable<LeaderboardDataResponse._LeaderboardData> lbData = response.Data;
			List<string> userIds = new List<string>();
			foreach (var item in lbData)
			{
				userIds.Add(item.UserId);
			}
			
			SocialManager.GetUsersInfo(userIds, 
				new List<string>{"PurchasesInfo", "SocialInfo"}, 
				(gsData) =>
				{
					foreach (var item in lbData)
					{
						PurchasesInfo purchasesInfo = gsData.ContainsKey(item.UserId) && gsData[item.UserId].ContainsKey("PurchasesInfo") ?
							PurchasesInfo.FromJson(gsData[item.UserId].GetGSData("PurchasesInfo").JSON) : new PurchasesInfo();
						// Users without SocialInfo get one built from four empty strings.
						SocialInfo socialInfo = gsData.ContainsKey(item.UserId) && gsData[item.UserId].ContainsKey("SocialInfo") ? 
							SocialInfo.FromJson(gsData[item.UserId].GetGSData("SocialInfo").JSON) : new SocialInfo(string.Empty, string.Empty, string.Empty, string.Empty);

						// Ranks are 1-based, so rank 1 uses pool index 0, sibling position 0 and
						// head picture 0.
						FriendLeadeboardItem friend = GetItemFromPool((int)item.Rank.Value - 1, m_itemParent);
						friend.transform.SetSiblingIndex((int)item.Rank.Value - 1);
						bool invidualIsVIP = purchasesInfo.Subscriptions.ContainsKey(SubscriptionTypes.VIP);
						if (item.Rank.Value - 1 < m_headRankPictures.Length)
						{
							m_headRankPictures[item.Rank.Value - 1].GetUserPicture(socialInfo, invidualIsVIP);
						}
						friend.gameObject.Activate();
						// The displayed score is the entry's "value" field.
						friend.FillData((int)item.Rank.Value, (int)item.GetNumberValue("value").Value, socialInfo, invidualIsVIP);
						if (item.UserId == GamesparksPlugin.Instance.UserID)
						{
							friend.SetBgColor(new Color(1f, 0.6f, 0f));
						}
					}
					DismissLoading();
				});
		});
	}

	/// <summary>
	/// League tab: reads the player's stars, updates the "Global" leaderboard with them, then shows
	/// the room if the player has an active "Global" room with a division above -1, or the
	/// no-division panel otherwise.
	/// </summary>
	public void FillLeaderboardLeague()
	{
		if (_showing == showing.LEAGUE)
			return;
		InitialSetup(showing.LEAGUE);
		
		InventoryManager.instance.GetResource(UserResourcesKey.Exp, stars => 
		{
			LeaderboardManager.UpdateLeaderboard("Global", stars, false, (leaderboardRoom, lbConfig, leaderboards, divisionPromoted) =>
			{
				if (app.model.UserModel.Leaderboards.ActiveRooms.Exists(room => room.Name.Equals("Global") && room.Division > -1))
				{
					m_noDivision.gameObject.Deactivate();
					// When promoted, the promotion popup is shown first; the room is drawn and
					// then dumped only after the popup's callback.
					if (divisionPromoted.Promoted)
					{
						LeaderboardPromotionHUDHandler.Setup(divisionPromoted , () =>
						{
							FinishLBPromotion(leaderboardRoom, lbConfig);
							LeaderboardManager.DumpLeaderboardRoom(leaderboardRoom.LeaderboardName);
						});
					}
					else
					{
						FinishLBPromotion(leaderboardRoom, lbConfig);
					}
				}
				else
				{
					m_offSeasonParent.gameObject.Deactivate();
					m_leagueParent.gameObject.Deactivate();
					m_noDivision.gameObject.Activate();
					m_noDivision.Setup(lbConfig);
					DismissLoading();
				}
			}, true);
		}, true);
	}

    /// <summary>
    /// Draws a league room: picks the in-season or off-season list, builds the division header,
    /// sets up the countdown or off-season item, then either shows the participate prompt or
    /// fetches player info and fills the seats with reward headers between them.
    /// </summary>
    private void FinishLBPromotion(LeaderboardRoom leaderboardRoom, LeaderboardConfig lbConfig)
    {
        Transform parent = m_leagueParent;
        // Off-season while server time is before the config's EndOffSeasonDate.
        bool isOffSeason = app.serverTime < lbConfig.EndOffSeasonDate.DateTimeFromMilliseconds();
        var leaderboard = app.model.UserModel.Leaderboards.ActiveRooms.Find(room => room.Name.Equals(leaderboardRoom.LeaderboardName));
        var endTime = leaderboardRoom.EndSeasonDate.DateTimeFromMilliseconds();

        if (isOffSeason)
        {
            parent = m_offSeasonParent;
        }
        parent.gameObject.Activate();
        m_scroll.content = parent.GetComponent<RectTransform>();

        int rankItemsCount = 0;
        // The header is rebuilt when none exists or when m_currentLeague differs from the room's
        // division; the old one is destroyed first.
        if (m_divisionGroupItem == null || m_currentLeague != leaderboardRoom.Division)
        {
            if (m_divisionGroupItem != null)
                GameObject.Destroy(m_divisionGroupItem.gameObject);

            GameObject go = GameObject.Instantiate(app.inGameObjectReferences.leaderboardDivisions[leaderboardRoom.Division].divisionPrefab, parent);
            go.Activate();
            m_divisionGroupItem = go.GetComponent<DivisionGroupItem>();
        }

        if (isOffSeason)
        {
            m_offSeasonItem.Setup(lbConfig);
            if (leaderboardRoom.PlayerCount > 0)
            {
                m_lastRoundItem.Activate();
                // Off-season with players: shows the last-round item, puts the header at sibling
                // position 3 and hides its countdown text.
                m_divisionGroupItem.transform.SetSiblingIndex(3);
                m_divisionGroupItem.Timer.text.gameObject.Deactivate();
            }
            else
            {
                m_lastRoundItem.Deactivate();
                m_divisionGroupItem.gameObject.Deactivate();
            }
        }
        else
        {
            m_divisionGroupItem.transform.SetAsFirstSibling();
            m_divisionGroupItem.Timer.text.gameObject.Deactivate();
            // The countdown shows only while the season has not ended and its end reward has not
            // been received.
            if (app.serverTime < endTime && !leaderboard.EndRewardReceived)
            {
                m_divisionGroupItem.Timer.text.gameObject.Activate();
                m_divisionGroupItem.Timer.LocalizationKey = "leaderboard_endsIn";
                // When the countdown ends, the results popup opens; after it closes, the room is
                // dumped and _showing is reset to CLOSED so the LEAGUE guard lets the league
                // reload.
                m_divisionGroupItem.Timer.StartTimer(endTime, 60f, true, () => 
                {
                    LeaderboardResultsHUDHandler result = Instantiate(app.hudManager.popUpsHandler.leaderboardResultPopupPrefab, app.hudManager.popUpsHandler.transform, false);
                    result.Setup(leaderboardRoom, () => 
                    {
                        LeaderboardManager.DumpLeaderboardRoom(leaderboardRoom.LeaderboardName);
                        _showing = showing.CLOSED;
                        FillLeaderboardLeague();
                    });
                });
            }
        }

        if (!isOffSeason)
        {
            // In season, an empty room or a season already past its end time shows the participate
            // prompt and returns before any rows are built.
            if (leaderboardRoom.PlayerCount <= 0 || (leaderboardRoom.PlayerCount > 0 && app.serverTime > endTime))
            {
                m_divisionGroupItem.transform.SetAsFirstSibling();
                m_seasonParticipateGroup.Activate();
                m_seasonLeaderboardGroup.Deactivate();
                DismissLoading();
                return;
            }
        }

		// Also reached off-season, where a non-empty room shows its last round.
		if (leaderboardRoom.PlayerCount > 0)
        {
            m_seasonParticipateGroup.Deactivate();
            m_seasonLeaderboardGroup.Activate();
            
        	List<string> keys = leaderboardRoom.Players.Keys.ToList();
        	SocialManager.GetUsersInfo(keys, new List<string> { "SocialInfo", "PurchasesInfo" }, 
        		(gsData) =>
        		{
        			var playerList = leaderboardRoom.Players.OrderByDescending(kvp => kvp.Value);
        			rankItemsCount = 0;
					int playerCount = playerList.Count();
        			// Loops over the room capacity from the config, not over the players, so in
        			// season the empty seats get placeholder rows.
        			for (int i = 0; i < lbConfig.Divisions[leaderboard.Division].playersPerRoom; i++)
        			{
        				// A reward header goes before position i + 1 whenever Rewards has that
        				// key; rankItemsCount counts the headers placed so far.
        				if (!isOffSeason && (leaderboardRoom.Rewards.ContainsKey(i + 1)))
        				{
        					InstatiateRankGroupItem(rankItemsCount, parent, leaderboardRoom, i + 1);
							rankItemsCount++;
		        		}
						
						if (i < playerCount)
        				{
        					KeyValuePair<string, LeaderboardEntry> item = playerList.ElementAt((i));
        					GSData data = (gsData.ContainsKey(item.Key) ? gsData[item.Key] : null);
        					PurchasesInfo purchasesInfo = data != null && data.ContainsKey("PurchasesInfo") ?
        						PurchasesInfo.FromJson(data.GetGSData("PurchasesInfo").JSON) : new PurchasesInfo();
        					SocialInfo socialInfo = data != null && data.ContainsKey("SocialInfo") ? 
        						SocialInfo.FromJson(data.GetGSData("SocialInfo").JSON) : new SocialInfo(string.Empty, string.Empty, string.Empty, string.Empty);
        					bool isVIP = purchasesInfo.Subscriptions.ContainsKey(SubscriptionTypes.VIP);
        					if (i < m_headRankPictures.Length)
        					{
        						m_headRankPictures[i].GetUserPicture(socialInfo, isVIP);
        					}
							// Sibling position is seat number plus headers above it, or a fixed 3
							// off-season. With rewards at 1 and 4: header 1 at 1, players at 2, 3,
							// 4, header 4 at 5, player 4 at 6.
							int rank = i + 1 + (isOffSeason ? 3 : rankItemsCount);
							FriendLeadeboardItem friend = GetItemFromPool(i, parent);
        					friend.transform.SetSiblingIndex(rank);
        					friend.gameObject.Activate();
        					// The label shows i + 1, the seat number, not the sibling position.
        					friend.FillData(i + 1, (int)item.Value.Value, socialInfo, isVIP, item.Value.GlobalRank);
        					if (item.Key == GamesparksPlugin.Instance.UserID)
        					{
        						friend.SetBgColor(new Color(1f, 0.6f, 0f));
        					}
        				}
        				else if (!isOffSeason)
        				{
							FriendLeadeboardItem friend = GetItemFromPool(i, parent);
							int rank = i + 1 + rankItemsCount;
							friend.transform.SetSiblingIndex(rank);
        					friend.gameObject.Activate();
        					friend.FillEmptyData(i + 1);
        				}
        			}
        			// Keeps the closing item at the bottom after rows have been reordered.
        			m_lastLeagueItem.SetAsLastSibling();
        			DismissLoading();
        		});
        }
        else
        {			
            DismissLoading();
        }
    }

    public void InviteFriends()
    {
        SocialManager.CopyFriendCode();
    }

    /// <summary>
    /// Sets up a reward header for divisionKey and places it at divisionKey + rankItemsCount, one
    /// position above the player at that seat, who gets divisionKey + rankItemsCount + 1.
    /// </summary>
    private void InstatiateRankGroupItem(int rankItemsCount, Transform parent, LeaderboardRoom leaderboard, int divisionKey)
    {
        RankGroupLeaderboardItem rankItem = GetRankGroupFromPool(rankItemsCount, parent);
        rankItem.Setup(leaderboard.LeaderboardName, divisionKey, leaderboard.Rewards[divisionKey], divisionKey);
        int rank = divisionKey + rankItemsCount;
        rankItem.transform.SetSiblingIndex(rank);
    }

    /// <summary>
    /// Common reset for every tab. _showing is set first because ChangeToggleState and ShowLoading
    /// (through EnableToggles) both read it.
    /// </summary>
    private void InitialSetup(showing showing)
    {
        _showing = showing;
		SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");
        if(m_divisionGroupItem)
        {
            m_divisionGroupItem.Timer.StopTimer();
        }
        ChangeToggleState();
        ShowLoading();
        foreach (var item in m_headRankPictures)
        {
            item.gameObject.Deactivate();
        }
        m_itemParent.gameObject.Activate();
        m_leagueParent.gameObject.Deactivate();
        m_offSeasonParent.gameObject.Deactivate();
        m_noDivision.gameObject.Deactivate();
        m_addFriendsItem.Deactivate();
    }

    /// <summary>
    /// Hides pooled player rows only; headers and division items are left as they are.
    /// </summary>
    private void ClearList()
    {
        foreach (var item in m_items)
        {
            item.gameObject.Deactivate();
        }
    }

    /// <summary>
    /// Mutes each toggle's first persistent listener while setting isOn, so these changes do not
    /// call back into the Fill methods; listeners are restored to RuntimeOnly afterwards.
    /// </summary>
    private void ChangeToggleState()
    {
        m_leagueToggle.onValueChanged.SetPersistentListenerState(0, UnityEventCallState.Off);
        m_friendToggle.onValueChanged.SetPersistentListenerState(0, UnityEventCallState.Off);
        m_globalToggle.onValueChanged.SetPersistentListenerState(0, UnityEventCallState.Off);

        m_leagueToggle.isOn = _showing == showing.LEAGUE ? true : false;
        m_friendToggle.isOn = _showing == showing.FRIENDS ? true : false;
        m_globalToggle.isOn = _showing == showing.GLOBAL ? true : false;

        m_leagueToggle.GetComponent<SetToggleGraphicState>().SetAnimation(_showing == showing.LEAGUE ? true : false);
        m_friendToggle.GetComponent<SetToggleGraphicState>().SetAnimation(_showing == showing.FRIENDS ? true : false);
        m_globalToggle.GetComponent<SetToggleGraphicState>().SetAnimation(_showing == showing.GLOBAL ? true : false);
        
        m_leagueToggle.onValueChanged.SetPersistentListenerState(0, UnityEventCallState.RuntimeOnly);
        m_friendToggle.onValueChanged.SetPersistentListenerState(0, UnityEventCallState.RuntimeOnly);
        m_globalToggle.onValueChanged.SetPersistentListenerState(0, UnityEventCallState.RuntimeOnly);
    }

    /// <summary>
    /// The active tab's toggle is never interactable, so its own tab cannot be selected again.
    /// </summary>
    private void EnableToggles(bool toggleEnabled)
    {
        m_leagueToggle.interactable = _showing == showing.LEAGUE ? false : toggleEnabled;
        m_friendToggle.interactable = _showing == showing.FRIENDS ? false : toggleEnabled;
        m_globalToggle.interactable = _showing == showing.GLOBAL ? false : toggleEnabled;
    }
}
