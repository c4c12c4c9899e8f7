/*
 * Builds and refreshes the social panel's friends tab and referral-rewards tab. OpenFriends and
 * SearchFriend clear the current rows and add invite rows from the user model, then add friend
 * rows from an asynchronous SocialManager.GetFriends call. m_friendsFetchId is bumped before each
 * call so that only the newest callback may build rows. OpenRewards fills rows from pending
 * referrals, then sets the referral slider and tier views from server JSON fields. Spawned row
 * handlers are kept in three lists so the Clear methods can destroy them. CollectSendAll walks the
 * friend rows to collect and send spins, capped by the daily limit.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using TMPro;
using UnityEngine.UI;

public class FriendListHUDHandler : MVCElement
{
    public GameObject m_friendItemPrefab;
    public GameObject m_requestItemPrefab;
    public GameObject m_rewardsItemPrefab;
    /// <summary>
    /// Second parent for friend rows whose friend has energy to claim; such rows are first parented
    /// under m_friendsContent and then moved here.
    /// </summary>
    public GameObject m_claimFriendsContent;
    /// <summary>
    /// Loading indicator shown while a fetch runs; both the success callback and the error callback
    /// hide it.
    /// </summary>
    public GameObject m_loading;
    public ScrollRect m_scrollRect;
    public TMP_InputField m_inputField;

    /// <summary>
    /// Scroll content for the friends tab; request rows and friend rows are parented here, and it
    /// is switched off while the tab is rebuilt.
    /// </summary>
    [HideInInspector]
    public GameObject m_friendsContent;
    [HideInInspector]
    public List<GameObject> m_friendsItems;
    [HideInInspector]
    public List<GameObject> m_requestsItems;
    [HideInInspector]
    public List<GameObject> m_noFriendsItems;

    [HideInInspector]
    public GameObject m_rewardsContent;
    [HideInInspector]
    public List<GameObject> m_rewardsItems;
    [HideInInspector]
    public List<GameObject> m_noRewardsItems;
    /// <summary>
    /// Shown opposite to m_rewardsItems in ActivateClearRewards, and hidden together with
    /// m_noRewardsItems when ActivateRewards(true) runs.
    /// </summary>
    [HideInInspector]
    public List<GameObject> m_clearRewardsItems;

    public TextMeshProUGUI m_dailySpinsText;

    public Slider m_rewardSlider;
    public TextMeshProUGUI m_sliderText;
    public TextMeshProUGUI m_sliderSubText;
    /// <summary>
    /// One view per referral tier, filled by SetRewardsValues in the enumeration order of the
    /// server's tier dictionary; it must have at least as many entries as there are tiers.
    /// </summary>
    public RewardItemView[] m_rewardList;

    /// <summary>
    /// Drives the once-per-second countdown to the next daily spin reset.
    /// </summary>
    public TimerRoutine m_timer;

    /// <summary>
    /// Handlers of the rows this class spawned. The Clear methods destroy their GameObjects and
    /// empty the lists, and CollectSendAll reads m_friendsHUDList to find ids.
    /// </summary>
    private List<FriendGiftHUDHandler> m_friendsHUDList = new List<FriendGiftHUDHandler>();
    private List<FriendRequestHUDHandler> m_requestsHUDList = new List<FriendRequestHUDHandler>();
    private List<FriendsRewardHUDHandler> m_rewardsHUDList = new List<FriendsRewardHUDHandler>();
    /// <summary>
    /// Incremented at the start of each friend fetch. A callback whose captured id no longer
    /// matches returns early, so a slow earlier response cannot add rows after a newer open or
    /// search has begun.
    /// </summary>
    private int m_friendsFetchId;

    private void Start()
    {
        // Each edit of the search box runs a new fetch and a new filter through SearchFriend.
        m_inputField.onValueChanged.AddListener(SearchFriend);

        m_sliderSubText.text = Localization.Instance.GetText("social_disclaimerAndroid");
    }

    /// <summary>
    /// Rebuilds the friends tab: invite rows are created at once, and friend rows are created once
    /// the server list arrives. Reward widgets are hidden and both content roots are deactivated so
    /// that a half-built list is not shown while loading.
    /// </summary>
    public void OpenFriends()
    {
        ClearFriendsList();
        ClearRequestsList();

        m_loading.Activate();

        ActivateRewards(false);

        m_scrollRect.content = m_friendsContent.GetComponent<RectTransform>();
        m_friendsContent.gameObject.Deactivate();
        m_rewardsContent.gameObject.Deactivate();

        // Each invite row is inserted at sibling index 1. With invites A then B, A goes to index
        // 1, and then B takes index 1 and pushes A to index 2, so the later invite appears first.
        foreach (string key in app.model.UserModel.InviteInfo.FriendInvites.Keys)
        {
            GameObject requestObj = Instantiate(m_requestItemPrefab);
            RectTransform rectTransform = requestObj.GetComponent<RectTransform>();
            rectTransform.SetParent(m_friendsContent.transform);
            rectTransform.ResetScale();
            rectTransform.ResetPosition();
            rectTransform.SetSiblingIndex(1);

            ActivateRequests(true);

            m_requestsHUDList.Add(requestObj.GetComponent<FriendRequestHUDHandler>());
            requestObj.GetComponent<FriendRequestHUDHandler>().FillSocialData(app.model.UserModel.InviteInfo.FriendInvites[key]);

        }

        // The id is captured by the callback below and compared against the field when the
        // response arrives.
        int fetchId = ++m_friendsFetchId;
        SocialManager.instance.GetFriends(this.addAction<List<DBData.Friend>>((friends) =>
        {
            if (fetchId != m_friendsFetchId)
                return;
            m_loading.Deactivate();

            SetSpinsProgress();
            // The empty state needs both no friends and no invites; with invites but no friends,
            // the friends widgets are still shown, holding only request rows.
            if (friends.Count <= 0 && app.model.UserModel.InviteInfo.FriendInvites.Count <= 0)
            {
                ActivateFriends(false);

                m_friendsContent.gameObject.Activate();
            }
            else
            {
                ActivateFriends(true);

                m_friendsContent.gameObject.Activate();

                // Comparing b to a sorts the most recent LastLogin first; for example, logins 500
                // and 900 come out ordered 900, 500.
                friends.Sort((DBData.Friend a, DBData.Friend b) =>
                {
                    return b.LastLogin.CompareTo(a.LastLogin);
                });

                foreach (DBData.Friend friend in friends)
                {
                    GameObject friendItemObj = Instantiate(m_friendItemPrefab);
                    RectTransform rectTransform = friendItemObj.GetComponent<RectTransform>();
                    rectTransform.SetParent(m_friendsContent.transform);
                    rectTransform.ResetScale();
                    rectTransform.ResetPosition();

                    // Rows with energy waiting to be claimed are moved under
                    // m_claimFriendsContent; all other rows stay under m_friendsContent.
                    if (friend.HasEnergy)
                    {
                        rectTransform.SetParent(m_claimFriendsContent.transform);
                    }

                    FriendGiftHUDHandler friendGiftHUD = friendItemObj.GetComponent<FriendGiftHUDHandler>();
                    // FillSocialData returns whether this friend makes the popup's button usable.
                    // Any single true result enables the button, and nothing in this loop disables
                    // it again.
                    bool enableRequestButton = friendGiftHUD.FillSocialData(friend);

                    if (enableRequestButton)
                    {
                        app.hudManager.popUpsHandler.socialPopup.EnableButton();
                    }

                    m_friendsHUDList.Add(friendGiftHUD);
                }
            }

            SocialManager.instance.CheckNotification();

        }), this.addAction<int>((code) =>
        {
            // On a failed fetch only the loader is hidden, and the content roots deactivated above
            // stay hidden.
            m_loading.Deactivate();
        }), false);
    }

    /// <summary>
    /// Switches the scroll view to the rewards tab, builds one row per pending referral from the
    /// user model, then refreshes the slider and tier views. No server call is made here, so the
    /// loader is shown and hidden within the same call.
    /// </summary>
    public void OpenRewards()
    {
        ClearRewardsList();

        ActivateRewards(true);
        // Also hides the friends tab's empty-state widgets, which would otherwise stay visible
        // over the rewards tab.
        ActivateNoFriends(false);

        m_scrollRect.content = m_rewardsContent.GetComponent<RectTransform>();
        m_friendsContent.gameObject.Deactivate();
        m_rewardsContent.gameObject.Deactivate();

        // With no pending referrals the content is shown empty; the progress and tier views below
        // are still refreshed.
        if (app.model.UserModel.InviteInfo.PendingReferrals.Count > 0)
        {
            m_loading.Activate();

            foreach (string key in app.model.UserModel.InviteInfo.PendingReferrals.Keys)
            {
                GameObject rewardObj = Instantiate(m_rewardsItemPrefab);
                RectTransform rectTransform = rewardObj.GetComponent<RectTransform>();
                rectTransform.SetParent(m_rewardsContent.transform);
                rectTransform.ResetScale();
                rectTransform.ResetPosition();

                m_loading.Deactivate();
                m_rewardsContent.Activate();

                m_rewardsHUDList.Add(rewardObj.GetComponent<FriendsRewardHUDHandler>());
                rewardObj.GetComponent<FriendsRewardHUDHandler>().FillSocialData(app.model.UserModel.InviteInfo.PendingReferrals[key]);
            }
        }
        else
        {
            m_rewardsContent.Activate();
        }

        // This call may remove the rows just built: when SocialManager.CanAcceptReferral returns
        // false, ActivateClearRewards(true) destroys every reward row.
        SetRewardsProgress();
    }

    public void ClearSearch()
    {
        m_inputField.text = string.Empty;
    }

    /// <summary>
    /// Rebuilds friend rows from a fresh GetFriends result, keeping the names that contain
    /// searchString regardless of case. Only friend rows are cleared, so invite rows from
    /// OpenFriends stay. The no-friends widgets are not toggled, so an empty result shows the
    /// content with no friend rows.
    /// </summary>
    public void SearchFriend(string searchString)
    {
        ClearFriendsList();

        m_loading.Activate();

        int fetchId = ++m_friendsFetchId;
        SocialManager.instance.GetFriends(this.addAction<List<DBData.Friend>>((friends) =>
        {
            if (fetchId != m_friendsFetchId)
                return;
            m_loading.Deactivate();

            SetSpinsProgress();

            // Do local search
            List<DBData.Friend> searchResult = new List<DBData.Friend>();
            for (int i = 0; i < friends.Count; i++)
            {
                // Both sides are lowercased, so "AnA" matches "an"; an empty search string is
                // contained in every name, so it lists all friends.
                if (friends[i].SocialInfo.DisplayName.ToLower().Contains(searchString.ToLower()))
                {
                    searchResult.Add(friends[i]);
                }
            }

            if (searchResult.Count <= 0)
            {
                m_friendsContent.gameObject.Activate();
            }
            else
            {
                m_friendsContent.gameObject.Activate();

                searchResult.Sort((DBData.Friend a, DBData.Friend b) =>
                {
                    return b.LastLogin.CompareTo(a.LastLogin);
                });

                foreach (DBData.Friend friend in searchResult)
                {
                    GameObject friendItemObj = Instantiate(m_friendItemPrefab);
                    RectTransform rectTransform = friendItemObj.GetComponent<RectTransform>();
                    rectTransform.SetParent(m_friendsContent.transform);
                    rectTransform.ResetScale();
                    rectTransform.ResetPosition();

                    if (friend.HasEnergy)
                    {
                        rectTransform.SetParent(m_claimFriendsContent.transform);
                    }

                    FriendGiftHUDHandler friendGiftHUD = friendItemObj.GetComponent<FriendGiftHUDHandler>();
                    bool enableSocialButton = friendGiftHUD.FillSocialData(friend);

                    if (enableSocialButton)
                    {
                        app.hudManager.popUpsHandler.socialPopup.EnableButton();
                    }

                    m_friendsHUDList.Add(friendGiftHUD);
                }
            }

            SocialManager.instance.CheckNotification();


        }), this.addAction<int>((code) =>
        {
            m_loading.Deactivate();
        }), false);
    }
    
    /// <summary>
    /// Shows the count of daily spins collected or, once the cap is reached, a live countdown to
    /// the reset. The cap is 30 unless the server JSON has MaxCollectedSpins. The stored count is
    /// used only if the collection window began less than a day ago by server time.
    /// </summary>
    private void SetSpinsProgress()
    {
        int maxCollectedSpins = 30;
        
        if (MVCApplication.instance.serverJsonManager.HasField("MaxCollectedSpins"))
            maxCollectedSpins = MVCApplication.instance.serverJsonManager.GetIntField("MaxCollectedSpins");
        
        DateTime dateTime = DBData.DBUtils.DateTimeFromMilliseconds(app.model.UserModel.PlayerStatus.SpinsCollectedTime);
        // One day after the day's count began, as the server resets it, e.g. begun 15:00 day N gives
        // reset at 15:00 day N+1.
        DateTime tomorrow = dateTime.AddDays(1);

        int totalSpinsCollected = 0;
        
        // For example, with a window begun 20 hours ago and a count of 12 the text reads 12/30;
        // with a window begun 25 hours ago the count is treated as 0.
        if ((MVCApplication.instance.serverTime - dateTime).TotalDays < 1)
            totalSpinsCollected = app.model.UserModel.PlayerStatus.TotalSpinsCollected;
            
        // Remaining time is measured against the device's UTC clock, while the window check above
        // uses server time.
        TimeSpan timeRemaining = tomorrow - DateTime.UtcNow;

        // When the cap is reached and time remains, a one-second timer subtracts the elapsed time
        // from the remaining span and rewrites the text as H:MM:SS; for example, 3h 5m 9s shows
        // 3:05:09. At zero the timer reopens the social popup and stops.
        if (totalSpinsCollected >= maxCollectedSpins && timeRemaining.TotalSeconds > 0)
        {
            float totalElapsed = 0f;
            m_timer.StartTimer(1f, (seconds) =>
            {
                totalElapsed += seconds;
                // The elapsed seconds are converted to whole milliseconds. The lambda captures the
                // span and counts down from the value computed when the timer started.
                timeRemaining -= new TimeSpan(0, 0, 0, 0, (int) (seconds * 1000));
                m_dailySpinsText.text = string.Format(Localization.Instance.GetText("daily_spins_nextDay") + " {0:D1}:{1:D2}:{2:D2}", timeRemaining.Hours, timeRemaining.Minutes, timeRemaining.Seconds);

                if (timeRemaining.TotalSeconds <= 0)
                {
                    app.hudManager.popUpsHandler.socialPopup.OpenSocial();
                    m_timer.StopTimer();
                }
                    
            });
        }
        else if (totalSpinsCollected == maxCollectedSpins && timeRemaining.TotalSeconds <= 0)
        {
            // Reached only when the count equals the cap exactly and the reset time has passed;
            // the countdown is then formatted once, with no timer.
            m_dailySpinsText.text = string.Format(Localization.Instance.GetText("daily_spins_nextDay") + " {0:D1}:{1:D2}:{2:D2}", timeRemaining.Hours, timeRemaining.Minutes, timeRemaining.Seconds);
        }
        else
        {
            // Otherwise the text shows collected/cap, for example "label : 12/30".
            m_dailySpinsText.text = string.Format("{0} : {1}/{2}", Localization.Instance.GetText("social_dailyCollected"), totalSpinsCollected.ToString(), maxCollectedSpins);
        }
    }

    /// <summary>
    /// Builds a last-login phrase from the whole hours since date, measured against UTC now. More
    /// than 336 hours gives the 2-weeks-plus text, more than 168 the 1-week text, more than 24 the
    /// whole day count, more than 0 the whole hour count, and anything else whole minutes. For
    /// example, 50 hours ago falls in the day branch and prints 2. A date in the future lands in
    /// the minutes branch with a negative number.
    /// </summary>
    public static string GetLocalizedLastSeen(DateTime date)
    {
        int timeDiff = (int)(DateTime.UtcNow - date).TotalHours;
        if (timeDiff > 24 * 14)
            return Localization.Instance.GetText("social_lastLogin") + " 2" + Localization.Instance.GetText("news_weeks") + "+ " + Localization.Instance.GetText("news_timeAgo");
        else if (timeDiff > 24 * 7)
            return Localization.Instance.GetText("social_lastLogin") + " 1" + Localization.Instance.GetText("news_weeks") + " " + Localization.Instance.GetText("news_timeAgo");
        else if (timeDiff > 24)
            return Localization.Instance.GetText("social_lastLogin") + " " + ((int)(DateTime.UtcNow - date).TotalDays) + Localization.Instance.GetText("news_days") + " " + Localization.Instance.GetText("news_timeAgo");
        else if (timeDiff > 0)
            return Localization.Instance.GetText("social_lastLogin") + " " + ((int)(DateTime.UtcNow - date).TotalHours) + Localization.Instance.GetText("news_hours") + " " + Localization.Instance.GetText("news_timeAgo");
        else
            return Localization.Instance.GetText("social_lastLogin") + " " + ((int)(DateTime.UtcNow - date).TotalMinutes) + Localization.Instance.GetText("news_minutes") + " " + Localization.Instance.GetText("news_timeAgo");
    }

    /// <summary>
    /// Sets the slider range from server JSON: the max is 30 unless FriendReferralMax is present,
    /// and the min is read from FriendReferralMin. The value is set to TotalReferrals, so 7
    /// referrals with a max of 30 shows 7/30. Then it refreshes the tier views and switches to the
    /// cleared state when referrals can no longer be accepted.
    /// </summary>
    public void SetRewardsProgress()
    {
        int maxReferral = 30;

        int currentProgress = app.model.UserModel.InviteInfo.TotalReferrals;

        if (app.serverJsonManager.HasField("FriendReferralMax"))
            maxReferral = app.serverJsonManager.GetIntField("FriendReferralMax");


        m_rewardSlider.minValue = app.serverJsonManager.GetFloatField("FriendReferralMin");
        m_rewardSlider.maxValue = maxReferral;
        m_rewardSlider.value = currentProgress;
        m_sliderText.text = string.Format("{0}/{1}", currentProgress.ToString(), maxReferral.ToString());

        SetRewardsValues();
        ActivateClearRewards(!SocialManager.CanAcceptReferral());
    }

    /// <summary>
    /// Each FriendReferralTiers entry maps a threshold string to a reward definition, and only the
    /// first item of each reward decides its icon and amount. A tier whose threshold is at or below
    /// TotalReferrals shows the claimed marker instead of its icon and amount; for example,
    /// threshold "5" with 7 referrals is shown as claimed.
    /// </summary>
    private void SetRewardsValues()
    {
        Dictionary<string, string> dictionary = app.serverJsonManager.GetDictionaryOfString("FriendReferralTiers");
        int totalReferrals = app.model.UserModel.InviteInfo.TotalReferrals;

        int itemIndex = 0;
        foreach (string thresHold in dictionary.Keys)
        {
            ShopData.RewardItem rewardItem = ShopData.RewardItem.Load(dictionary[thresHold]);
            ShopData shopData = ShopData.LoadItem(rewardItem.Items[0]);

            m_rewardList[itemIndex].rewardThreshold.text = thresHold;

            // Resource rewards show the amount with an "x" suffix, and subscription rewards show a
            // day count through a localized format. In both cases a reward-specific image in
            // rewardImages takes priority over the resource's default sprite.
            if (shopData is ShopData.ShopItem)
            {
                m_rewardList[itemIndex].rewardValue.text = shopData.Value.ToString() + "x";

                ResourceImgColor imgColor = app.inGameObjectReferences.GetImageColor((shopData as ShopData.ShopItem).ValueResource);
                if (app.inGameObjectReferences.rewardImages.Exists(ri => ri.rewardId.Equals(rewardItem.Id)))
                {
                    m_rewardList[itemIndex].rewardImage.sprite = app.inGameObjectReferences.rewardImages.Find(ri => ri.rewardId.Equals(rewardItem.Id)).image;
                }
                else
                {
                    m_rewardList[itemIndex].rewardImage.sprite = imgColor.sprite;
                }
            }
            else if (shopData is ShopData.SubscriptionShopItem)
            {
                m_rewardList[itemIndex].rewardValue.text = string.Format(Localization.Instance.GetText("kingboom_vip_rewardDays"), shopData.Value.ToString());

                SubscriptionImgColor imgColor = app.inGameObjectReferences.GetImageColor((shopData as ShopData.SubscriptionShopItem).ValueResource);

                if (app.inGameObjectReferences.rewardImages.Exists(ri => ri.rewardId.Equals(rewardItem.Id)))
                {
                    m_rewardList[itemIndex].rewardImage.sprite = app.inGameObjectReferences.rewardImages.Find(ri => ri.rewardId.Equals(rewardItem.Id)).image;
                }
                else
                {
                    m_rewardList[itemIndex].rewardImage.sprite = imgColor.sprite;
                }
            }

            // int.Parse throws if a tier key is not an integer string.
            if (int.Parse(thresHold) <= totalReferrals)
            {
                m_rewardList[itemIndex].rewardImage.gameObject.Deactivate();
                m_rewardList[itemIndex].rewardValue.gameObject.Deactivate();
                m_rewardList[itemIndex].claimedReward.Activate();
            }
            else
            {
                m_rewardList[itemIndex].rewardImage.gameObject.Activate();
                m_rewardList[itemIndex].rewardValue.gameObject.Activate();
                m_rewardList[itemIndex].claimedReward.Deactivate();
            }

            itemIndex++;
        }
    }
    
    /// <summary>
    /// The friends widgets and the no-friends widgets are always set opposite to each other.
    /// </summary>
    public void ActivateFriends(bool hasFriends)
    {
        foreach (GameObject obj in m_friendsItems)
        {
            obj.SetActive(hasFriends);
        }
        ActivateNoFriends(!hasFriends);
    }

    public void ActivateNoFriends(bool hasNoFriends)
    {
        foreach (GameObject obj in m_noFriendsItems)
        {
            obj.SetActive(hasNoFriends);
        }
    }

    public void ActivateRequests(bool hasRequests)
    {
        foreach (GameObject obj in m_requestsItems)
        {
            obj.SetActive(hasRequests);
        }
    }

    /// <summary>
    /// Passing true shows the reward widgets and hides both the no-rewards and cleared groups;
    /// passing false does the reverse for all three groups.
    /// </summary>
    public void ActivateRewards(bool hasRewards)
    {
        foreach (GameObject obj in m_rewardsItems)
        {
            obj.SetActive(hasRewards);
        }

        foreach (GameObject obj in m_noRewardsItems)
        {
            obj.SetActive(!hasRewards);
        }

        foreach (GameObject obj in m_clearRewardsItems)
        {
            obj.SetActive(!hasRewards);
        }
        
    }

    /// <summary>
    /// Run after ActivateRewards in SetRewardsProgress, so it overrides the reward and cleared
    /// groups; m_noRewardsItems is left as it was.
    /// </summary>
    public void ActivateClearRewards(bool hasCleared)
    {
        foreach (GameObject obj in m_rewardsItems)
        {
            obj.SetActive(!hasCleared);
        }

        foreach (GameObject obj in m_clearRewardsItems)
        {
            obj.SetActive(hasCleared);
        }
        
        if (hasCleared)
            ClearRewardsList();
    }

    /// <summary>
    /// DestroyImmediate removes each row's GameObject at once rather than at the end of the frame,
    /// before the list is emptied.
    /// </summary>
    public void ClearFriendsList()
    {
        foreach (FriendGiftHUDHandler handler in m_friendsHUDList)
        {
            DestroyImmediate(handler.gameObject);
        }

        m_friendsHUDList.Clear();
    }

    public void ClearRequestsList()
    {
        foreach (FriendRequestHUDHandler handler in m_requestsHUDList)
        {
            DestroyImmediate(handler.gameObject);
        }

        m_requestsHUDList.Clear();
    }

    public void ClearRewardsList()
    {
        foreach (FriendsRewardHUDHandler handler in m_rewardsHUDList)
        {
            DestroyImmediate(handler.gameObject);
        }

        m_rewardsHUDList.Clear();
    }

    /// <summary>
    /// One pass over the friend rows gathers ids that have energy to collect and ids that can
    /// receive energy, the latter paired with their Facebook ids at matching indexes. Collection is
    /// trimmed to the daily cap before the spin effect and the server call. Sending marks every
    /// eligible row as sent right away, without waiting for the server.
    /// </summary>
    public void CollectSendAll()
    {
        SocialManager.instance.CheckNotification();

        SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");

        List <string> collectIDs = new List<string>();
        // Finds all energies to collect at the moment
        List<string> sendIDs = new List<string>();
        List<string> collectFacebookIDs = new List<string>();
        foreach (FriendGiftHUDHandler handler in m_friendsHUDList)
        {
            if (handler.hasEnergy)
            {
                collectIDs.Add(handler.id);
            }

            if (handler.canSendEnergy)
            {
                sendIDs.Add(handler.id);
                collectFacebookIDs.Add(handler.facebookId);
            }
        }

        if (collectIDs.Count > 0)
        {
            int maxCollectedSpins = 30;
            
            if (MVCApplication.instance.serverJsonManager.HasField("MaxCollectedSpins"))
                maxCollectedSpins = MVCApplication.instance.serverJsonManager.GetIntField("MaxCollectedSpins");

            DateTime dateTime = DBData.DBUtils.DateTimeFromMilliseconds(MVCApplication.instance.model.UserModel.PlayerStatus.SpinsCollectedTime);
            
            int totalSpinsCollected = 0;

            if ((MVCApplication.instance.serverTime - dateTime).TotalDays < 1)
                totalSpinsCollected = MVCApplication.instance.model.UserModel.PlayerStatus.TotalSpinsCollected;
            
            
            // The surplus is dropped from the front of the list so the total stays at the cap. For
            // example, with a cap of 30, 27 already collected and 5 to collect, 2 are removed and
            // 3 are collected. At or above the cap every id is removed, yet the effect and the
            // call still run with zero.
            if ( maxCollectedSpins - (totalSpinsCollected + collectIDs.Count) < 0 )
            {
                collectIDs.RemoveRange(0, Math.Min(collectIDs.Count, (totalSpinsCollected + collectIDs.Count) - maxCollectedSpins));
            }

            // The effect is parented under the popup's spin anchor with its local values kept, and
            // it animates the number of spins actually being collected.
            GameObject collectanimation = Instantiate(MVCApplication.instance.hudManager.popUpsHandler.socialPopup.m_spinEffectPrefab);
            collectanimation.transform.SetParent(MVCApplication.instance.hudManager.popUpsHandler.socialPopup.m_spinAnchor, false);
            collectanimation.GetComponent<ResourceEffect>().ShowEarnResourceIcon(DBData.UserResourcesKey.Spins, collectIDs.Count, MVCApplication.instance.hudManager.popUpsHandler.socialPopup.m_spinAnchor.position);
            CollectEnergy(collectIDs);
        }

        if (sendIDs.Count > 0)
        {
            SendEnergy(sendIDs, collectFacebookIDs);

            // Disable send button
            foreach (FriendGiftHUDHandler handler in m_friendsHUDList)
            {
                if (handler.canSendEnergy)
                    handler.EnergySent();
            }
        }
    }

    /// <summary>
    /// Before calling the server, each id is marked in PlayerPrefs under the claim prefix. The
    /// success callback copies the returned resources and spin counters into the model, refreshes
    /// the roulette HUD and this panel's counter, and marks the matching rows as collected.
    /// </summary>
    public void CollectEnergy(List<string> ids)
    {
        // Save CollectedEnergy to disable buttons on next restart of HUD
        for ( int i = 0; i < ids.Count; i++ )
        {
            PlayerPrefs.SetInt(FriendGiftHUDHandler.PrefixPPClaim + ids[i], 1);
        }

        // Only the day of the month is stored, for example 14, not the full date.
        PlayerPrefs.SetInt(FriendGiftHUDHandler.LastTimeClaimed, DateTime.UtcNow.Day);

        UserSocial.CollectEnergy(ids, this.addAction<DBData.UserResources, DBData.PlayerStatus>((userResources, playerStatus) =>
        {
            Firebase.Analytics.FirebaseAnalytics.LogEvent("spin_collected");
            InventoryManager.instance.UpdateAllLocalResources(userResources);
            MVCApplication.instance.model.RouletteModel.spinsLeft = (int)userResources[DBData.UserResourcesKey.Spins];
            MVCApplication.instance.view.rouletteView.UpdateSpinsValueHUD();
            
            // Both counters come from the server response, so SetSpinsProgress below works from
            // the server's window start and count.
            MVCApplication.instance.model.UserModel.PlayerStatus.TotalSpinsCollected = playerStatus.TotalSpinsCollected;
            MVCApplication.instance.model.UserModel.PlayerStatus.SpinsCollectedTime = playerStatus.SpinsCollectedTime;
            
            SetSpinsProgress();

            foreach (FriendGiftHUDHandler handler in m_friendsHUDList)
            {
                if (ids.Contains(handler.id))
                    handler.EnergyCollected();
            }

            // Disable all buttons if collect limit for the day has been reached
            if( !SocialManager.CanCollectSpins()) {
                foreach (FriendGiftHUDHandler handler in m_friendsHUDList)
                {
                    if (handler.hasEnergy)
                        handler.spinButton.interactable = false;
                }

                app.hudManager.popUpsHandler.socialPopup.m_sendButton.interactable = false;
            }
        }));
    }

    /// <summary>
    /// Sends two independent requests: a Facebook request of kind "energy" to facebookIds, and a
    /// server call for bdIds. The server call's success only logs an analytics event.
    /// </summary>
    public void SendEnergy(List<string> bdIds, List<string> facebookIds)
    {
        // Send to facebook friends
        FacebookPlugin.Instance.SendRequest(facebookIds, "energy", () => {}, null);

        // Send to all friends
        UserSocial.SendEnergy(bdIds, this.addAction(() =>
        {
            Firebase.Analytics.FirebaseAnalytics.LogEvent("spin_sent");
        }));
    }

    /// <summary>
    /// Inspector-filled widgets for one referral tier; claimedReward replaces rewardImage and
    /// rewardValue once the tier is reached.
    /// </summary>
    [Serializable]
    public struct RewardItemView
    {
        public Image rewardImage;
        public TextMeshProUGUI rewardValue;
        public TextMeshProUGUI rewardThreshold;
        public GameObject claimedReward;
    }
}
