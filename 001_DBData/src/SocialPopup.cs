/*
 * Drives the social popup, which has a friends tab and a rewards tab. OpenSocial shows the root,
 * hides the main options panel, turns off gestures and opens the friends tab. Close undoes these
 * steps, returns to the previous flow screen and runs a close callback once. Enabling the
 * component registers the back-button handler and changes the audio snapshot; disabling it
 * reverses both. ReceiveReward chooses a referral reward, collects it for the friend and then
 * refreshes the rewards tab.
 */
using UnityEngine;
using UnityEngine.UI;
using GameSparks.Api.Requests;
using System.Collections.Generic;
using System.Linq;

public class SocialPopup : MVCElement
{
    public GameObject m_root;
    public GameObject m_notificationIcon;

    public FriendListHUDHandler m_friendList;
    public GameObject m_giftActions;
    public GameObject m_rewardActions;

    public GameObject m_addFriendPopup;
    public InputField m_addFriendInput;
    public FriendRemoveHUDHandler m_removeFriendConfirmation;

    public GameObject m_spinEffectPrefab;
    public Transform m_spinAnchor;

    public Button m_sendButton;

    public GameObject m_friendsToggleButton;
    public GameObject m_rewardsToggleButton;

    /// <summary>
    /// Marks which tab toggle shows as pressed.
    /// </summary>
    enum showing
    {
        Friends,
        Rewards
    }

    private showing _showing;

    /// <summary>
    /// Called by Close and then cleared, so it runs at most once per assignment.
    /// </summary>
    private System.Action m_onClose;

    public void OnEnable()
    {
        SoundManager.instance.TransitionAudioSnapshots("Generic Overlay", SoundManager.instance.shortSnapshotTransitionTime, false);
        // The priority added here is removed in OnDisable. The two calls must stay paired.
        app.hudManager.interactionManager.AddBackButtonPriority(BackButton);

        SoundManager.instance.PlaySoundEffect("Play_PopUpOpen");
    }

    public void OnDisable()
    {
        SoundManager.instance.TransitionBackSnapshot(SoundManager.instance.shortSnapshotTransitionTime);
        app.hudManager.interactionManager.RemoveBackButtonPriority(BackButton);

        SoundManager.instance.PlaySoundEffect("Play_PopUpClose");
    }

    public void BackButton()
    {
        // The back button closes the popup only while the root is visible; otherwise the press is
        // ignored.
        if (m_root.activeInHierarchy)
        {
            Close();
        }
    }

    private void SetToggle(showing tab)
    {
        // Both toggles are reset to Normal before the chosen one gets Pressed, so only one toggle
        // looks pressed.
        m_friendsToggleButton.GetComponent<Animator>().SetTrigger("Normal");
        m_rewardsToggleButton.GetComponent<Animator>().SetTrigger("Normal");
        switch (tab)
        {
            case showing.Friends:
                
                m_friendsToggleButton.GetComponent<Animator>().SetTrigger("Pressed");
                break;
            case showing.Rewards:
                m_rewardsToggleButton.GetComponent<Animator>().SetTrigger("Pressed");
                break;
            default:
                break;
        }
    }

    public void OpenSocial()
    {
        // The send button stays off after opening until EnableButton is called.
        m_sendButton.interactable = false;
        m_root.SetActive(true);

        app.hudManager.screenNavigationHandler.ResetLateralMenus();
        app.hudManager.screenNavigationHandler.mainOptionsHUDHandler.pnlMain.Deactivate();

        app.hudManager.interactionManager.DisableGestures();

        OpenSocialFriends();
    }

    public void OpenSocialFriends()
    {
        // Each tab removes the other tab's screen before setting its own, so the flow holds only
        // one of the two.
        FlowManager.RemoveScreen(FlowManager.screen.RewardsList);
        FlowManager.SetScreen(FlowManager.screen.FriendsList);
        SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");

        // A single list object serves both tabs; only its mode and the action groups change.
        m_friendList.gameObject.SetActive(true);
        m_friendList.OpenFriends();
        m_giftActions.Activate();
        m_rewardActions.Deactivate();

        SetToggle(showing.Friends);
    }

    public void OpenSocialRewards()
    {
        FlowManager.RemoveScreen(FlowManager.screen.FriendsList);
        FlowManager.SetScreen(FlowManager.screen.RewardsList);
        SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");

        m_friendList.gameObject.SetActive(true);
        m_friendList.OpenRewards();
        m_giftActions.Deactivate();
        m_rewardActions.Activate();

        SetToggle(showing.Rewards);
    }

    public void ReceiveReward(string friendId)
    {
        Dictionary<string, string> tierRewards = app.serverJsonManager.GetDictionaryOfString("FriendReferralTiers");
        // The key is the number of the next referral: with 2 referrals it is "3". If that tier is
        // missing, the general FriendReferralReward string is used.
        string tierRewardKey = (app.model.UserModel.InviteInfo.TotalReferrals+1).ToString();
        string rewardString = tierRewards.ContainsKey(tierRewardKey) ? tierRewards[tierRewardKey] : app.serverJsonManager.GetStringField("FriendReferralReward");
        ShopData.RewardItem reward = ShopData.RewardItem.Load(rewardString);
        // Each step waits for the one before it. Resources are worked out from the reward,
        // collected for this friend, and shown with the reward effect. Only after that are the HUD
        // texts, analytics, rewards tab and notification check updated.
        DBData.DBUtils.ResourcesFromReward(reward,delegate (DBData.UserResources earnedResources,Dictionary<DBData.SubscriptionTypes, int> earnedSubscriptions)
        {
            SocialManager.CollectReward(new List<string>() { friendId }, earnedResources, earnedSubscriptions, delegate 
            {
                app.hudManager.storeConfirmationHUDHandler.SetupToShowFX(reward, delegate
                {
                    app.hudManager.upperHUDHandler.UpdateMainTexts();
                    List<Firebase.Analytics.Parameter> parameters = new List<Firebase.Analytics.Parameter>();
                    // TotalReferrals is read after the collect callback has run.
                    parameters.Add(new Firebase.Analytics.Parameter("TotalReferrals", app.model.UserModel.InviteInfo.TotalReferrals));
                    Firebase.Analytics.FirebaseAnalytics.LogEvent("Claim_Referral", parameters.ToArray());

                    AnalyticsPlugin.LogEvent("Claim_Referral", new Dictionary<string, string>() { { "TotalReferrals", app.model.UserModel.InviteInfo.TotalReferrals.ToString() } });

                    m_friendList.m_loading.Activate();
                    OpenSocialRewards();

                    SocialManager.instance.CheckNotification();
                });
            });
        });
    }

    public void Close()
    {
        // The previous screen is restored before the popup hides and gestures come back.
        FlowManager.BackPreviousScreen();

        app.hudManager.screenNavigationHandler.mainOptionsHUDHandler.pnlMain.Activate();
        app.hudManager.screenNavigationHandler.CheckPowerUp();

        m_root.SetActive(false);

        app.hudManager.interactionManager.EnableGestures();

        // The callback is set to null after it runs, so a second Close does not call it again.
        if (m_onClose != null)
        {
            m_onClose();
            m_onClose = null;
        }
    }

    public void CopyFriendCode()
    {
        SocialManager.CopyFriendCode();
    }

    public void ShowAddFriendPopup()
    {
        m_addFriendPopup.Activate();
    }

    public void CloseAddFriendPopup()
    {
        m_addFriendPopup.Deactivate();
    }

    public void EnableButton()
    {
        m_sendButton.interactable = true;
    }
}
