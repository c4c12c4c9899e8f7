/*
 * Runs the popup that links the player's account to Facebook or Google and handles what happens
 * next. An open call shows the associate panel, and the Facebook and Google link calls show a
 * loading overlay and wait for SocialManager. A Facebook link that succeeds grants a fixed reward
 * and then shows the reward popup. A Google link that succeeds runs the stored callback or closes.
 * When a failed link returns a switch summary with an Id, the already-associated panel shows that
 * account's picture and stars. Each panel swaps the FlowManager screen, and Close restores the
 * previous screen and runs the stored close callback once.
 */
using Firebase.Analytics;
using GameSparks.Api.Responses;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AssociateHudHandler : MVCElement
{
    [SerializeField]
    private GameObject m_associatePopup;
    [SerializeField]
    private GameObject m_alreadyAssociated;
    [SerializeField]
    private GameObject m_rewardPopup;
    [SerializeField]
    private UserPictureHUD m_picture;
    [SerializeField]
    private Button m_gpButton;
    [SerializeField]
    private TextMeshProUGUI m_stars;

    /// <summary>
    /// Callback that Close runs once and then clears. OpenAssociate and OpenRewardPopup always
    /// overwrite it, even with null, while AssociateFB and AssociateGP replace it only when given a
    /// non-null action.
    /// </summary>
    private Action m_onClose;

    #region BACK BUTTON 
    public void OnEnable()
    {
        app.hudManager.interactionManager.AddBackButtonPriority(BackButton);
    }
    public void OnDisable()
    {
        app.hudManager.interactionManager.RemoveBackButtonPriority(BackButton);
    }

    /// <summary>
    /// The already-associated panel is checked first, so Back from it also logs out of Facebook
    /// through CloseAlreadyAssociate. Otherwise it only closes when this object is active in the
    /// hierarchy.
    /// </summary>
    public void BackButton()
    {
        if (m_alreadyAssociated.activeInHierarchy)
        {
            CloseAlreadyAssociate();
        }
        else if (gameObject.activeInHierarchy)
        {
            Close();
        }
    }
    #endregion

    public void OpenAssociate()
    {
        OpenAssociate(null);
    }
    public void OpenAssociate(Action onClose)
    {
        m_onClose = onClose;
        // Shows the main panel, resets the side menus and turns off gestures so that swipes behind
        // the popup do nothing while it is open.
        app.hudManager.screenNavigationHandler.pnlMain.gameObject.Activate();
        app.hudManager.screenNavigationHandler.ResetLateralMenus(false);
        app.hudManager.interactionManager.DisableGestures();
        // The other two Facebook screens are removed before the associate screen is set, so only
        // one of the three Facebook screens is held in the flow.
        FlowManager.RemoveScreen(FlowManager.screen.FacebookAlreadyAssociate);
        FlowManager.RemoveScreen(FlowManager.screen.FacebookRewards);
        FlowManager.SetScreen(FlowManager.screen.FacebookAssociate);

        gameObject.Activate();
        m_associatePopup.Activate();
        m_alreadyAssociated.Deactivate();
        m_rewardPopup.Deactivate();

        // The Google button is hidden once the connection check reports the Google side as logged
        // in. The Facebook flag is ignored here.
        SocialManager.instance.CheckSocialConnections((fbLogged, gpLogged) =>
        {
            m_gpButton.gameObject.SetActive(!gpLogged);
        });
        SoundManager.instance.PlaySoundEffect("Play_PopUpOpen");
    }

    public void AssociateFB(Action OnClose)
    {
        if (OnClose != null)
            m_onClose = OnClose;

        FlowManager.SetScreen(FlowManager.screen.FacebookAssociate);
        SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");
        app.scenesManager.loadingOverlay.ShowOverlay();
        SocialManager.instance.AssociateFB(
            () =>
            {
                // m_onClose is passed on because OpenRewardPopup overwrites the field with its
                // argument. Without it the caller's callback would be lost. The overlay is
                // dismissed later, by OpenRewardPopup.
                GiveReward(m_onClose);
                SocialManager.CheckReferee();                

                FirebaseAnalytics.LogEvent("Facebook_Join");
            },
            (AuthenticationResponse errorResponse) =>
            {
                // A switch summary with a non-empty Id gives the account whose stars, social info
                // and purchases fill the already-associated panel. Any other failure just closes
                // the popup.
                if (errorResponse.SwitchSummary != null && !string.IsNullOrEmpty(errorResponse.SwitchSummary.Id))
                {
                    UserSocial.GetUserStars(errorResponse.SwitchSummary.Id, (stars, socialInfo, purchasesInfo) =>
                    {
                        OpenAlreadyAsociated(stars, socialInfo, SocialManager.SocialCodeTypes.FacebookCode, purchasesInfo);
                    });
                }
                else
                {
                    Close();
                }
                // This runs right after GetUserStars is started, so the overlay may be gone before
                // the already-associated panel appears.
                app.scenesManager.loadingOverlay.DismissOverlay();
            });
    }

    /// <summary>
    /// Grants a fixed 50 spins and 500000 cash. Only after InventoryManager reports the resources
    /// as added does it log analytics, refresh the HUD texts and spin counter, and open the reward
    /// popup.
    /// </summary>
    public void GiveReward(Action onClose = null)
    {
        var rewards = new DBData.UserResources();
        rewards[DBData.UserResourcesKey.Spins] = 50; 
        rewards[DBData.UserResourcesKey.Cash] = 500000;
        InventoryManager.instance.AddResources(rewards, false, (usrResources) =>
        {
            // Firebase gets only the cash amount, labelled as coins. The spins are recorded only
            // by the Resource_Earn events below.
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventEarnVirtualCurrency, new Parameter[]
            {
                new Parameter(FirebaseAnalytics.ParameterVirtualCurrencyName, "Coins"),
                new Parameter(FirebaseAnalytics.ParameterValue, rewards[DBData.UserResourcesKey.Cash]),
                new Parameter(FirebaseAnalytics.ParameterItemName, "FacebookReward")
            });

            AnalyticsPlugin.LogEvent("Resource_Earn",
            new Dictionary<string, string>
            {
                { "Resource", DBData.UserResourcesKey.Spins.ToString() },
                { "Resource_Value", rewards[DBData.UserResourcesKey.Spins].ToString() },
                { "Source", "JoinFacebook" }
            });

            AnalyticsPlugin.LogEvent("Resource_Earn",
            new Dictionary<string, string>
            {
                { "Resource", DBData.UserResourcesKey.Cash.ToString() },
                { "Resource_Value", rewards[DBData.UserResourcesKey.Cash].ToString() },
                { "Source", "JoinFacebook" }
            });

            app.hudManager.upperHUDHandler.UpdateMainTexts();
            app.view.rouletteView.UpdateSpinsValueHUD();

            OpenRewardPopup(onClose);
        });
    }


    public void AssociateGP()
    {
        AssociateGP(null);
    }

    public void AssociateFB()
    {
        AssociateFB(null);
    }
    public void AssociateGP(Action onClose)
    {
        FlowManager.SetScreen(FlowManager.screen.GoogleAssociate);
        if (onClose != null)
            m_onClose = onClose;

        SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");
        app.scenesManager.loadingOverlay.ShowOverlay();

        // Unlike the Facebook link, a Google link that succeeds gives no reward. It runs the
        // callback if one is set and otherwise closes, and in both cases the overlay is not
        // dismissed here.
        SocialManager.instance.AssociateGP(
            () =>
            {
                if (m_onClose != null)
                    m_onClose.Invoke();
                else
                    Close();

                SocialManager.CheckReferee();
                FirebaseAnalytics.LogEvent("Google_Join");
            },
            (AuthenticationResponse errorResponse) =>
            {
                if (errorResponse.SwitchSummary != null && !string.IsNullOrEmpty(errorResponse.SwitchSummary.Id))
                {
                    UserSocial.GetUserStars(errorResponse.SwitchSummary.Id, (stars, socialInfo, purchasesInfo) =>
                    {
                        OpenAlreadyAsociated(stars, socialInfo, SocialManager.SocialCodeTypes.GoogleCode, purchasesInfo);
                    });
                }
                else
                {
                    Close();
                }
                app.scenesManager.loadingOverlay.DismissOverlay();
            });
    }

    /// <summary>
    /// Touches are disabled until Close turns them back on. Any social type other than FacebookCode
    /// takes the Google screen branch.
    /// </summary>
    public void OpenAlreadyAsociated(int stars, DBData.SocialInfo socialInfo, SocialManager.SocialCodeTypes socialType, DBData.PurchasesInfo purchasesInfo)
    {
        app.hudManager.interactionManager.DisableAllTouches();
        
        if (socialType == SocialManager.SocialCodeTypes.FacebookCode)
        {
            FlowManager.RemoveScreen(FlowManager.screen.FacebookAssociate);
            FlowManager.RemoveScreen(FlowManager.screen.FacebookRewards);
            FlowManager.SetScreen(FlowManager.screen.FacebookAlreadyAssociate);
        }
        else
        {
            FlowManager.RemoveScreen(FlowManager.screen.GoogleAssociate);
            FlowManager.RemoveScreen(FlowManager.screen.GoogleRewards);
            FlowManager.SetScreen(FlowManager.screen.GoogleAlreadyAssociate);
        }
        gameObject.Activate();
        m_associatePopup.Deactivate();
        m_rewardPopup.Deactivate();
        m_alreadyAssociated.Activate();
        // The VIP flag for the picture comes from the other account's purchase info, not from the
        // current player's.
        m_picture.GetUserPicture(socialInfo, app.controller.subscriptionController.CheckVIPOnPurchasesInfo(purchasesInfo));
        m_stars.text = stars.ToString();
        SoundManager.instance.PlaySoundEffect("Play_PopUpOpen");
    }

    public void OpenRewardPopup()
    {
        OpenRewardPopup(null);
    }

    public void OpenRewardPopup(Action onClose)
    {
        m_onClose = onClose;
        // Dismisses the overlay that AssociateFB showed, since the reward path never does so
        // itself. Only Facebook screens are adjusted.
        app.scenesManager.loadingOverlay.DismissOverlay();
        app.hudManager.screenNavigationHandler.ResetLateralMenus(false);
        app.hudManager.interactionManager.DisableGestures();

        FlowManager.RemoveScreen(FlowManager.screen.FacebookAssociate);
        FlowManager.RemoveScreen(FlowManager.screen.FacebookAlreadyAssociate);
        
        FlowManager.SetScreen(FlowManager.screen.FacebookRewards);

        gameObject.Activate();
        m_associatePopup.Deactivate();
        m_alreadyAssociated.Deactivate();
        m_rewardPopup.Activate();
        
        SoundManager.instance.PlaySoundEffect("Play_PopUpOpen");
    }
    public void Switch()
    {
        // Stores 1 under the last-login key before the GameSparks connection is closed with true.
        PlayerPrefs.SetInt(AccountLogin.LastLoginKey, 1);
        GamesparksPlugin.Instance.CloseConnection(true);
    }
    public void CloseAlreadyAssociate()
    {
        FacebookPlugin.Instance.Logout(() => { });
        Close();
    }
    public void Close()
    {
        // Steps: go back in the flow, re-enable the touches that OpenAlreadyAsociated turned off,
        // hide the popup, then run the callback. Clearing it afterwards means a later Close does
        // not run it again.
        FlowManager.BackPreviousScreen();
        app.hudManager.interactionManager.EnableAllTouches();
        gameObject.Deactivate();
        if (m_onClose != null)
        {
            m_onClose.Invoke();
            m_onClose = null;
        }
        SoundManager.instance.PlaySoundEffect("Play_PopUpClose");
    }
}
