/*
 * Gathers the player's social state (linked Facebook and Google accounts, friend list, invites,
 * referrals, revenge targets and a randomly chosen cash king) by chaining asynchronous plugin and
 * GameSparks callbacks and passing results to caller callbacks. Results are kept in instance
 * fields (cash king, revenge and attack-friend lists, social info) and in two static CachableData
 * holders for friends and per-user info, so several getters take a flag that reuses them instead
 * of refetching. Social info flows from the plugins through GetUserSocialInfo, gains a friend
 * code, and is written to the user model and UserDB. Friend lists come from GetSocialFriends,
 * which feeds Facebook friend ids into the UpdateFriends server call; notification checks, invite
 * answers and attack lists build on that list. Static members reach the component through the
 * instance field set in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using GameSparks.Core;
using GameSparks.Api.Responses;
using DBData;
using DBUtils = DBData.DBUtils;
using TMPro;

/// <summary>
/// Scene component whose first awakened copy becomes the static instance that the static members
/// call through.
/// </summary>
public class SocialManager : MVCElement
{
    #region NON_REQUIRED_DATA

    /// <summary>
    /// Set by the first instance to Awake. The static GetAttackFriendList calls
    /// instance.GetFriends, so it needs an awakened component.
    /// </summary>
    public static SocialManager instance;
    /// <summary>
    /// Last cash king fetched, preloaded or built for the tutorial. A cached GetCashKing call
    /// returns it only while its Id is non-empty.
    /// </summary>
    public CashKing m_currentCashKing;

    public bool m_isRevengeActive;
    /// <summary>
    /// Cleared each time GetActiveIsland loads a target. It is set to that user id only when the
    /// target is played through a bot island.
    /// </summary>
    public string m_revengeId;
    /// <summary>
    /// Null until GetRevengeList fetches or UpdateRevengeList sets it; ResetSocial nulls it again.
    /// </summary>
    private List<Revenge> m_currentRevengeList;
    /// <summary>
    /// Null until the instance GetAttackFriendList fills it; ResetSocial nulls it again.
    /// </summary>
    private List<AttackFriend> m_currentAttackFriendList;
    /// <summary>
    /// Last social info built by the social-info methods; the same object is also stored in the
    /// user model.
    /// </summary>
    private SocialInfo m_socialInfo;

    /// <summary>
    /// Chooses which request field SendFriendInvite fills with the code it is given.
    /// </summary>
    public enum SocialCodeTypes
    {
        UserId,
        FacebookCode,
        GoogleCode,
        FriendCode
    }

    #endregion

    /// <summary>
    /// Keeps the first instance; a later instance leaves the static field pointing at the first.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    #region SOCIAL CONNECTIONS ACTIONS

    public void CheckSocialConnections(System.Action<bool, bool> checkCB)  //true, false se facebook; false, true se gp
    {
        // The Google check runs inside the Facebook callback, so checkCB receives both results
        // together.
        bool fbLogin = false, gpLogin = false;
        FacebookPlugin.Instance.IsLogged(fbLogged =>
        {
            fbLogin = fbLogged;

            GooglePlugin.Instance.IsLogged(gpLogged =>
            {
                gpLogin = gpLogged;

                checkCB(fbLogin, gpLogin);
            });
        });
    }

    #endregion SOCIAL CONNECTIONS ACTIONS

    #region SOCIAL INFO

    /// <summary>
    /// Rebuilds social info from the logged-in accounts and asks UserSocial for a friend code only
    /// when the fresh info has none. It then stores the info in the user model and persists it
    /// through UserDB, whose completion runs updateCB.
    /// </summary>
    public void UpdateSocialInfo(System.Action updateCB)
    {
        GetUserSocialInfo((sInfo) =>
        {
            m_socialInfo = sInfo;
            if (String.IsNullOrEmpty(m_socialInfo.FriendCode))
            {
                UserSocial.GetFriendCode((friendCode) =>
                {
                    m_socialInfo.FriendCode = friendCode;
                    MVCApplication.instance.model.UserModel.SocialInfo = m_socialInfo;
                    UserDB.UpdateSocialInfo(m_socialInfo, updateCB);
                });
            }
            else
            {
                MVCApplication.instance.model.UserModel.SocialInfo = m_socialInfo;
                UserDB.UpdateSocialInfo(m_socialInfo, updateCB);
            }
        });
    }

    /// <summary>
    /// Lets a DisposableAction receive the result of the Action overload below.
    /// </summary>
    public void GetSocialInfo(DisposableAction<SocialInfo> socialInfoCB)
    {
        GetSocialInfo((socialInfo) =>
        {
            socialInfoCB.Run(socialInfo);
        });
    }

    /// <summary>
    /// Prefers the social info already in the user model, fetching and saving a friend code first
    /// if it lacks one. With no model info, it builds fresh info from the linked accounts, fetches
    /// a friend code, saves it, and only then calls back.
    /// </summary>
    public void GetSocialInfo(System.Action<SocialInfo> socialInfoCB)
    {
        if (MVCApplication.instance.model.UserModel.SocialInfo != null)
        {
            if (String.IsNullOrEmpty(MVCApplication.instance.model.UserModel.SocialInfo.FriendCode))
            {
                UserSocial.GetFriendCode((friendCode) =>
                {
                    MVCApplication.instance.model.UserModel.SocialInfo.FriendCode = friendCode;
                    // Saved without a completion callback, so socialInfoCB runs without waiting
                    // for the write.
                    UserDB.UpdateSocialInfo(MVCApplication.instance.model.UserModel.SocialInfo);
                    m_socialInfo = MVCApplication.instance.model.UserModel.SocialInfo;
                    socialInfoCB(MVCApplication.instance.model.UserModel.SocialInfo);
                });
            }
            else
            {
                socialInfoCB(MVCApplication.instance.model.UserModel.SocialInfo);
            }
        }
        else
        {
            GetUserSocialInfo((sInfo) =>
            {
                UserSocial.GetFriendCode((friendCode) =>
                {
                    m_socialInfo = sInfo;
                    m_socialInfo.FriendCode = friendCode;
                    UserDB.UpdateSocialInfo(m_socialInfo);
                    MVCApplication.instance.model.UserModel.SocialInfo = m_socialInfo;
                    socialInfoCB(MVCApplication.instance.model.UserModel.SocialInfo);
                });
                // Stores the fresh info in the field and the model as soon as the friend code has
                // been requested, without waiting for the friend-code callback.
                m_socialInfo = sInfo;
                MVCApplication.instance.model.UserModel.SocialInfo = m_socialInfo;
            });
        }
    }

    /// <summary>
    /// Collects social info into the shared m_updateSocialInfo field. Each Google or Facebook
    /// user-info request raises a counter, and its reply lowers it. With neither account logged in,
    /// a guest name with a random number is returned at once. Otherwise ReturnSocialInfo waits
    /// until the counter is back to zero.
    /// </summary>
    public void GetUserSocialInfo(System.Action<SocialInfo> socialInfoCB)
    {
        // Each call starts from empty fields and a zero counter, which ReturnSocialInfo relies on
        // to know when every requested reply has come back.
        m_updateSocialInfo = new SocialInfo(string.Empty, string.Empty, string.Empty, string.Empty);
        m_updateSocialInfoCounter = 0;
        FacebookPlugin.Instance.IsLogged(fbLogged =>
        {
            GooglePlugin.Instance.IsLogged(gpLogged =>
            {
                if (gpLogged)
                {
                    // Raised before the request is made, so the coroutine cannot see zero while
                    // this reply is still pending.
                    m_updateSocialInfoCounter++;
                    GooglePlugin.Instance.GetUserInfo(userInfo =>
                    {
                        m_updateSocialInfo.DisplayName = userInfo.displayName;
                        m_updateSocialInfo.GoogleId = userInfo.googleId;
                        m_updateSocialInfoCounter--;
                    });
                }

                if (fbLogged)
                {
                    m_updateSocialInfoCounter++;
                    FacebookPlugin.Instance.GetUserInfo(info =>
                    {
                        // The Facebook name is also kept separately because the Google reply may
                        // arrive later and overwrite DisplayName.
                        m_updateFacebookName = info.displayName;
                        m_updateSocialInfo.DisplayName = info.displayName;
                        m_updateSocialInfo.FacebookId = info.facebookId;
                        m_updateSocialInfoCounter--;
                    });
                }

                if (!fbLogged && !gpLogged)
                {
                    // Integer Random.Range excludes its upper bound, so the suffix is always
                    // smaller than it.
                    m_updateSocialInfo.DisplayName = "Guest" + UnityEngine.Random.Range(0, 31220983);
                    m_updateSocialInfo.FacebookId = string.Empty;
                    m_updateSocialInfo.GoogleId = string.Empty;

                    socialInfoCB(m_updateSocialInfo);
                }
                else
                {
                    StartCoroutine(ReturnSocialInfo(fbLogged, socialInfoCB));
                }
            });
        });
    }

    /// <summary>
    /// Checks the counter once per frame. When every reply is in and Facebook is linked, it puts
    /// the Facebook name back so it wins over the Google name, then calls back. Example: with both
    /// accounts linked the counter goes 0 to 2 and the loop spins until both replies have lowered
    /// it to 0.
    /// </summary>
    private IEnumerator ReturnSocialInfo(bool fbLogin, System.Action<SocialInfo> socialInfoCB)
    {
        while (m_updateSocialInfoCounter > 0)
        {
            yield return null;
        }
        if (fbLogin)
        {
            m_updateSocialInfo.DisplayName = m_updateFacebookName;
        }
        socialInfoCB(m_updateSocialInfo);
    }

    #endregion

    #region PLAYER INVITE FROM FRIEND

    /// <summary>
    /// Shows a two-button decision popup that names the inviter. The answer goes to
    /// AnswerInviteRequest as a non-code, non-referral invite, so the id reaches SendInviteAnswer
    /// without friend-list checks.
    /// </summary>
    public void SetupFriendInvitePopup(string id, SocialInfo inviteInfo)
    {
        // The localized question is expected to hold a format slot that receives the inviter's
        // display name.
        app.hudManager.popUpsHandler.decisionPopup.SetupOpen(Localization.Instance.GetText("invite_title"),
                                                                string.Format(Localization.Instance.GetText("invite_question"), inviteInfo.DisplayName),
                                                                Localization.Instance.GetText("accept"),
                                                                Localization.Instance.GetText("reject"),
                                                                (accepted) =>
                                                                {
                                                                    AnswerInviteRequest(id, accepted, false);
                                                                });
    }

    #endregion

    #region AUXILIARY METHODS

    /// <summary>
    /// Drops only the instance caches so the next calls refetch them. The cash king, revenge id and
    /// static friend and user-info caches are left as they are.
    /// </summary>
    public void ResetSocial()
    {
        m_socialInfo = null;
        m_currentRevengeList = null;
        m_currentAttackFriendList = null;
    }

    #endregion

    #region ASSOCIATE SOCIAL ACCOUNT TO GAMESPARKS ACCOUNT

    /// <summary>
    /// Logs in to Facebook, authenticates GameSparks with the token, records Facebook as the last
    /// login kind and refreshes social info. It then forces a friend refresh before calling
    /// successCB. Authentication errors go to errorCB when one is given.
    /// </summary>
    public void AssociateFB(System.Action successCB, System.Action<AuthenticationResponse> errorCB)
    {
        FacebookPlugin.Instance.Login((success, token) =>
        {
            GamesparksPlugin.Instance.AuthenticateFB(token, false,
                () =>
                {
                    PlayerPrefs.SetInt(AccountLogin.LastLoginKey, (int)AccountLogin.LoginKind.FACEBOOK_LOGIN);
                    UpdateSocialInfo(() =>
                    {
                        // The third argument true becomes forceUpdate, so the friend list is
                        // fetched anew for the newly linked account.
                        GetFriends(DActionExtension.addAction<List<Friend>>(this, friends =>
                        {
                            if (successCB != null)
                                successCB();
                        }), null, true);
                    });
                },
                errorResponse =>
                {
                    if (errorCB != null)
                        errorCB(errorResponse);
                }
            );
        });
    }

    /// <summary>
    /// Same chain as AssociateFB, using the Google sign-in code and the Google login kind.
    /// </summary>
    public void AssociateGP(System.Action successCB, System.Action<AuthenticationResponse> errorCB)
    {
        GooglePlugin.Instance.SignIn((success, code) =>
        {
            GamesparksPlugin.Instance.AuthenticateGP(code, false,
                () =>
                {
                    PlayerPrefs.SetInt(AccountLogin.LastLoginKey, (int)AccountLogin.LoginKind.GOOGLE_LOGIN);
                    UpdateSocialInfo(() =>
                    {
                        GetFriends(DActionExtension.addAction<List<Friend>>(this, friends =>
                        {
                            if (successCB != null)
                                successCB();
                        }), null, true);
                    });
                },
                errorResponse =>
                {
                    if (errorCB != null)
                        errorCB(errorResponse);
                }
            );
        });
    }

    #endregion

    #region CASHKING METHODS

    /// <summary>
    /// The next cached GetCashKing call returns this value, provided its Id is non-empty.
    /// </summary>
    public void PreloadCashKing(CashKing cashKing)
    {
        m_currentCashKing = cashKing;
    }

    /// <summary>
    /// With cashed set and a stored cash king that has a non-empty Id, answers without a request.
    /// Otherwise it picks a tier by weighted chance and asks UserDB for a cash king between that
    /// tier's min and max. The result is stored before the callback runs.
    /// </summary>
    public void GetCashKing(Action<CashKing> action, bool cashed = false)
    {
        if (cashed && m_currentCashKing != null && m_currentCashKing.Id != null && m_currentCashKing.Id != string.Empty)
        {
            action(m_currentCashKing);
        }
        else
        {
            // The index comes from the chance list for the current island count, so CashKingTiers
            // needs at least as many entries as that list.
            int numberOfIsland = GenerateRandomByChance();
            UserDB.GetCashKing(MVCApplication.instance.model.IslandsModel.CashKingTiers[numberOfIsland].min, MVCApplication.instance.model.IslandsModel.CashKingTiers[numberOfIsland].max, (cashKing) =>
            {
                m_currentCashKing = cashKing;
                action(m_currentCashKing);
            });
        }
    }

    /// <summary>
    /// Builds a cash king locally from the given user with a fixed cash amount and no server
    /// request. It is stored so a later cached GetCashKing can return it.
    /// </summary>
    public CashKing GetTutorialCashKing(SocialUser socialUser)
    {
        CashKing cashKing = new CashKing();
        cashKing.Cash = 608353;
        cashKing.SocialInfo = socialUser.SocialInfo;
        cashKing.Id = socialUser.Id;


        m_currentCashKing = cashKing;

        return cashKing;
    }

    #endregion

    #region REVENGE METHODS

    /// <summary>
    /// With cashed set and a list already held, answers immediately. Otherwise it fetches revenges
    /// from UserSocial and keeps them for the next cached call.
    /// </summary>
    public void GetRevengeList(System.Action<List<Revenge>> action, bool cashed = false)
    {
        if (cashed && m_currentRevengeList != null)
        {
            action(m_currentRevengeList);
        }
        else
        {
            UserSocial.GetRevenges(revenges =>
            {
                m_currentRevengeList = revenges;
                action(m_currentRevengeList);
            });
        }
    }

    /// <summary>
    /// Replaces the held list, so the next cached GetRevengeList returns this one.
    /// </summary>
    public void UpdateRevengeList(List<Revenge> revengesList)
    {
        m_currentRevengeList = revengesList;
    }

    /// <summary>
    /// Loads a user's island as the attack target and updates server time when the server sends
    /// one. A user who is not a friend and whose island has no buildings is attacked through a bot
    /// island and remembered as the revenge id. Otherwise the island is copied into the model's
    /// AttackIsland. Both paths fill the attack HUD with the user's social info, VIP state and
    /// experience before calling callback.
    /// </summary>
    public void GetActiveIsland(string userID, System.Action callback)
    {
        UserDB.GetAttackTarget(userID, MVCApplication.instance.gameStatus, (userIsland, serverTime) =>
        {
            // A server time of zero or less is ignored, keeping the previous value.
            if (serverTime > 0)
                MVCApplication.instance.serverTime = ExtensionDBData.DateTimeFromMilliseconds(serverTime);
            m_revengeId = string.Empty;
            // Called with default flags, so a cached friend list is reused when available.
            GetFriends(friends =>
            {
                // Example: a target who is a friend always gets the real island copied, even when
                // it has no buildings.
                if (friends.Find(f => f.Id == userID) == null && !userIsland.Island.HasBuildings)
                {
                    app.controller.IslandController.AttackIslandFromBot(() =>
                    {
                        m_revengeId = userID;
                        app.hudManager.popUpsHandler.attackTargetSocialHUD.StartSocialPanel(userIsland.SocialInfo, app.controller.subscriptionController.CheckVIPOnPurchasesInfo(userIsland.PurchasesInfo));
                        app.hudManager.popUpsHandler.attackTargetSocialHUD.userStars.text = userIsland.UserResources[UserResourcesKey.Exp].ToString();
                        callback();
                    });
                }
                else
                {
                    IslandUtils.CopyIsland(MVCApplication.instance.model.IslandsModel.AttackIsland, userIsland, () =>
                    {
                        app.hudManager.popUpsHandler.attackTargetSocialHUD.StartSocialPanel(userIsland.SocialInfo, app.controller.subscriptionController.CheckVIPOnPurchasesInfo(userIsland.PurchasesInfo));
                        app.hudManager.popUpsHandler.attackTargetSocialHUD.userStars.text = userIsland.UserResources[UserResourcesKey.Exp].ToString();
                        callback();
                    });
                }
            });
        });
    }

    #endregion

    #region ATTACK FRIEND METHODS

    /// <summary>
    /// The inner call binds to the static single-argument overload, which requests user info from
    /// the server each time. This wrapper only adds the instance-level cache.
    /// </summary>
    public void GetAttackFriendList(System.Action<List<AttackFriend>> action, bool cashed = false)
    {
        if (cashed && m_currentAttackFriendList != null)
        {
            action(m_currentAttackFriendList);
        }
        else
        {
            GetAttackFriendList(attackFriends =>
            {
                m_currentAttackFriendList = attackFriends;
                action(m_currentAttackFriendList);
            });
        }
    }

    #endregion

    #region FRIEND METHODS

    /// <summary>
    /// The cashed argument is passed on as forceUpdate: true bypasses the friend cache, false lets
    /// it be used.
    /// </summary>
    public void GetFriends(System.Action<List<Friend>> friendsCB, System.Action<int> error = null, bool cashed = false)
    {
        GetSocialFriends(friendsCB, error, cashed);
    }

    /// <summary>
    /// Wraps the DisposableAction callbacks; the error callback is skipped when none is given.
    /// </summary>
    public void GetFriends(DisposableAction<List<Friend>> friendsCB, DisposableAction<int> error = null, bool cashed = false)
    {
        GetSocialFriends((list) =>
        {
            friendsCB.Run(list);
        }, (code) =>
        {
            if (error != null)
                error.Run(code);
        }, cashed);
    }

    /// <summary>
    /// Returns the cached friends unless forced or the cache is not filled. Otherwise, if the
    /// Facebook login check passes, it lists the Facebook friends and adds their ids as fbids (only
    /// when there are any) before asking the server. If the check fails, the request goes out
    /// without ids. A failure listing Facebook friends goes to errorCB, and no server request is
    /// made.
    /// </summary>
    private void GetSocialFriends(System.Action<List<Friend>> friendsCB, System.Action<int> errorCB = null, bool forceUpdate = false)
    {
        if (!forceUpdate && m_friends != null && m_friends.IsCached)
        {
            friendsCB(m_friends.Item);
        }
        else
        {
            // Built before the login check so both branches send the same request object, with or
            // without Facebook ids.
            GSRequestData requestData = new GSRequestData();
            FacebookPlugin.Instance.CheckLogin(() =>
            {
                List<string> fbIds = new List<string>();
                FacebookPlugin.Instance.GetFriends(friends =>
                {
                    foreach (var friend in friends)
                        fbIds.Add(friend.facebookId);

                    if (fbIds.Count > 0)
                        requestData.AddStringList("fbids", fbIds);

                    RequestSocialFriends(friendsCB, errorCB, requestData, forceUpdate);
                }, code =>
                {
                    errorCB?.Invoke(code);
                });
            }, code =>
            {
                RequestSocialFriends(friendsCB, errorCB, requestData, forceUpdate);
            });
        }
    }

    /// <summary>
    /// Sends UpdateFriends and turns each entry under ScriptData's Friends into a Friend. The list
    /// is cached and passed on even when the reply has errors or no Friends key; in that case it is
    /// empty. A failed send reports code 10 and leaves the cache untouched.
    /// </summary>
    private void RequestSocialFriends(System.Action<List<Friend>> friendsCB, System.Action<int> errorCB, GSRequestData requestData, bool forceUpdate = false)
    {
        List<Friend> friends = new List<Friend>(); // Actual return value

        GamesparksPlugin.Instance.SendJsonTODB("UpdateFriends", requestData,
            response =>
            {
                if (!response.HasErrors && response.ScriptData != null && response.ScriptData.ContainsKey("Friends"))
                {
                    GSData data = response.ScriptData.GetGSData("Friends");
                    foreach (string key in data.BaseData.Keys)
                    {
                        Friend friend = Friend.FromJson(data.GetGSData(key).JSON);
                        friends.Add(friend);
                    }
                }
                // Each successful reply replaces the static cache, which later GetFriends calls
                // and GetKingboomFriends read.
                m_friends.Cache(10, friends, true);
                friendsCB(m_friends.Item);
            },
            error =>
            {
                errorCB?.Invoke(10);
            }
        );
    }

    /// <summary>
    /// Asks the server to verify the referral only when a referee exists that has not yet been
    /// sent, and the player has a Facebook or Google id.
    /// </summary>
    public static void CheckReferee()
    {
        if (MVCApplication.instance.model.UserModel.InviteInfo != null && MVCApplication.instance.model.UserModel.InviteInfo.Referee != null
            && !MVCApplication.instance.model.UserModel.InviteInfo.Referee.HasSent)
        {
            if (!String.IsNullOrEmpty(MVCApplication.instance.model.UserModel.SocialInfo.FacebookId) ||
                !String.IsNullOrEmpty(MVCApplication.instance.model.UserModel.SocialInfo.GoogleId))
            {
                UserSocial.VerifyReferral();
            }
        }
    }

    /// <summary>
    /// Counts cached friends whose KingBoomFriend flag is set and returns 0 when the cache has no
    /// list. It reads only the cache, so the count is as recent as the last friend fetch.
    /// </summary>
    public static int GetKingboomFriends()
    {
        int total = 0;
        if (m_friends.Item != null)
        {
            for (int i = 0; i < m_friends.Item.Count; i++)
            {
                if (m_friends.Item[i].KingBoomFriend)
                    total++;
            }
        }
        return total;
    }

    /// <summary>
    /// Claims the rewards for the given referral ids, then applies the reply. Invite and purchase
    /// info go into the model, subscription status is rechecked, local resources are updated, and
    /// roulette spins are set from the returned Spins value. The accepted-invite total is sent as
    /// an analytics user property before collectCB runs.
    /// </summary>
    public static void CollectReward(List<string> referralIds, UserResources resources, Dictionary<SubscriptionTypes,int> subscriptions, System.Action collectCB)
    {
        UserSocial.ReceiveReferralRewards(referralIds, resources, subscriptions, (rewardId, inviteInfo, purchasesInfo, userResources) =>
        {
            MVCApplication.instance.model.UserModel.InviteInfo = inviteInfo;
            MVCApplication.instance.model.UserModel.PurchasesInfo = purchasesInfo;
            MVCApplication.instance.controller.subscriptionController.CheckSubscriptionStatus();
            InventoryManager.instance.UpdateAllLocalResources(userResources, false);
            MVCApplication.instance.model.RouletteModel.spinsLeft = (int)userResources[UserResourcesKey.Spins];

            Firebase.Analytics.FirebaseAnalytics.SetUserProperty("TotalAccepetedInvites", inviteInfo.TotalReferrals.ToString());

            collectCB();
        });
    }

    /// <summary>
    /// Builds share text from the localized prompt plus an invite link that carries the player's
    /// friend code. It copies the text to the clipboard and then opens the native share sheet with
    /// it.
    /// </summary>
    public static void CopyFriendCode()
    {
        var text = Localization.Instance.GetText("friend_invite_shareText") + " https://invites.example/share?af_app_invites=" + MVCApplication.instance.model.UserModel.SocialInfo.FriendCode;

        // A Unity TextEditor that selects all its text and calls Copy places that text on the
        // system clipboard.
        TextEditor textEditor = new TextEditor();
        textEditor.text = text;
        textEditor.SelectAll();
        textEditor.Copy();

        NativeShare.Share(text, null, null, string.Empty, "text/html", false, "Select sharing app");
    }

    /// <summary>
    /// Refuses locally when the cached friend count has reached the server MaxFriends value.
    /// Otherwise it sends SetFriendRequest with the code under a field chosen by codeType. A
    /// message key in the reply maps to a localized error with null info. A socialInfo key yields
    /// the sent text and the invitee's info. A send error gives the generic text.
    /// </summary>
    public static void SendFriendInvite(string code, SocialCodeTypes codeType, System.Action<string, SocialInfo> inviteCB)
    {
        // Example: with 30 flagged friends cached and MaxFriends at 30, the invite stops here
        // without a request.
        if (GetKingboomFriends() >= MVCApplication.instance.serverJsonManager.GetIntField("MaxFriends"))
        {
            inviteCB(string.Format(Localization.Instance.GetText("social_error_maxFriends"), MVCApplication.instance.serverJsonManager.GetIntField("MaxFriends").ToString()), null);
            return;
        }

        GSRequestData request = new GSRequestData();

        switch (codeType)
        {
            case SocialCodeTypes.FriendCode:
                request.AddString("receiverCode", code);
                break;
            case SocialCodeTypes.UserId:
                request.AddString("receiverId", code);
                break;
            case SocialCodeTypes.FacebookCode:
                request.AddString("receiverFBCode", code);
                break;
        }

        GamesparksPlugin.Instance.SendJsonTODB("SetFriendRequest", request,
            response =>
            {
                if (response.ScriptData != null && response.ScriptData.ContainsKey("message"))
                {
                    var _return = response.ScriptData.GetString("message");

                    // Known server message codes map to specific localized texts; any other code
                    // gets the generic error.
                    switch (_return)
                    {
                        case "maxFriends":
                            inviteCB(string.Format(Localization.Instance.GetText("social_error_maxFriends"), MVCApplication.instance.serverJsonManager.GetIntField("MaxFriends").ToString()), null);
                            break;

                        case "dontExists":
                            inviteCB(Localization.Instance.GetText("social_error_noUser"), null);
                            break;

                        case "yourself":
                            inviteCB(Localization.Instance.GetText("social_error_selfInvite"), null);
                            break;

                        case "alreadyInvited":
                            inviteCB(Localization.Instance.GetText("social_error_alreadyInvited"), null);
                            break;

                        default:
                            inviteCB(Localization.Instance.GetText("social_error_generic"), null);
                            break;
                    }

                }
                else if (response.ScriptData != null && response.ScriptData.ContainsKey("socialInfo"))
                {
                    // The invitee's info is parsed from the reply so the caller can show who was
                    // invited.
                    SocialInfo socialInfo = SocialInfo.FromJson(response.ScriptData.GetGSData("socialInfo").JSON);

                    inviteCB(Localization.Instance.GetText("friend_invite_sent"), socialInfo);
                }
            },
            error =>
            {
                inviteCB(Localization.Instance.GetText("social_error_generic"), null);
            }
        );
    }

    /// <summary>
    /// Gets friends (cache allowed), then requests each friend's social info, resources, active
    /// island and purchases, building one AttackFriend per returned user. An empty friend list or a
    /// friend error returns the empty list at once.
    /// </summary>
    public static void GetAttackFriendList(System.Action<List<AttackFriend>> friendsCB)
    {
        List<AttackFriend> attackFriends = new List<AttackFriend>();

        instance.GetFriends(DActionExtension.addAction<List<Friend>>(MVCApplication.instance, friends =>
        {
            if (friends.Count > 0)
            {
                List<string> idList = new List<string>();
                foreach (Friend friend in friends)
                    idList.Add(friend.Id);

                GSRequestData requestData = new GSRequestData();
                requestData.AddStringList("ids", idList);
                requestData.AddStringList("fields", new List<string>() { "SocialInfo", "UserResources", "ActiveIsland", "PurchasesInfo" });

                // The fields list limits the returned documents to the four parts that
                // AttackFriend needs.
                GamesparksPlugin.Instance.GetRawFromDB("GetUsersInfo", requestData,
                    response =>
                    {
                        if (!response.HasErrors && response.ScriptData != null && response.ScriptData.ContainsKey("result"))
                        {
                            List<GSData> userDatas = response.ScriptData.GetGSDataList("result");

                            foreach (GSData userData in userDatas)
                            {
                                // Each returned document carries its user id as _id.$oid.
                                string id = userData.GetGSData("_id").GetString("$oid");
                                // A field missing from a document falls back to a blank JSON
                                // string or a new UserResources before parsing.
                                string socialInfoJson = "";
                                UserResources userResources = new UserResources();
                                string islandRawJson = "";
                                string purchasesInfoRaw = "";
                                if (userData.ContainsKey("SocialInfo"))
                                    socialInfoJson = userData.GetGSData("SocialInfo").JSON;
                                if (userData.ContainsKey("UserResources"))
                                    userResources = DBUtils.UserResourcesFromGSData(userData.GetGSData("UserResources"));
                                if (userData.ContainsKey("ActiveIsland"))
                                    islandRawJson = userData.GetGSData("ActiveIsland").JSON;
                                if (userData.ContainsKey("PurchasesInfo"))
                                    purchasesInfoRaw = userData.GetGSData("PurchasesInfo").JSON;

                                AttackFriend attackFriend = new AttackFriend(id, userResources, ActiveIsland.FromJson(islandRawJson), DBData.SocialInfo.FromJson(socialInfoJson), PurchasesInfo.FromJson(purchasesInfoRaw));
                                attackFriends.Add(attackFriend);
                            }

                            friendsCB(attackFriends);
                        }
                    }
                );
            }
            else
            {
                friendsCB(attackFriends);
            }
        }), DActionExtension.addAction<int>(MVCApplication.instance, code =>
        {
            friendsCB(attackFriends);
        }), false);
    }

    /// <summary>
    /// Instance entry point to the static UpdateFriendData.
    /// </summary>
    public void UpdateFriendStatus(Friend friend)
    {
        UpdateFriendData(friend);
    }

    /// <summary>
    /// Removes the friend through UserSocial, replaces the friend cache with the list the server
    /// returns, then calls friendsCB.
    /// </summary>
    public static void RemoveFriend(string friendId, System.Action friendsCB)
    {
        UserSocial.RemoveFriend(friendId, friends =>
        {
            UpdateFriends(friends);
            friendsCB();
        });
    }

    /// <summary>
    /// Clears the social notification flag and icon, then turns both back on if any of three checks
    /// passes. The checks are: spins can still be collected and a friend has energy; referrals are
    /// below the cap and a pending one can be claimed; or friends are below the cap and invites are
    /// waiting. It finishes by letting the main options HUD refresh its generic icon. The friend
    /// list comes from GetFriends with the cache allowed.
    /// </summary>
    public void CheckNotification()
    {
        MVCApplication.instance.model.InGameplayModel.canNotify[3] = false;
        app.hudManager.popUpsHandler.socialPopup.m_notificationIcon.Deactivate();

        GetFriends(DActionExtension.addAction<List<Friend>>(this, friends =>
        {
            if (CanCollectSpins())
            {
                for (int i = 0; i < friends.Count; i++)
                {
                    if (friends[i].HasEnergy)
                    {
                        MVCApplication.instance.model.InGameplayModel.canNotify[3] = true;
                        app.hudManager.popUpsHandler.socialPopup.m_notificationIcon.Activate();
                    }
                }
            }

            // Reads InviteInfo from the model, so the invite info has to be loaded before this
            // check runs.
            if (CanAcceptReferral())
            {
                foreach (string chave in app.model.UserModel.InviteInfo.PendingReferrals.Keys)
                {
                    if (app.model.UserModel.InviteInfo.PendingReferrals[chave].CanClaim)
                    {
                        MVCApplication.instance.model.InGameplayModel.canNotify[3] = true;
                        app.hudManager.popUpsHandler.socialPopup.m_notificationIcon.Activate();
                    }
                }
            }

            if (CanAddFriend())
            {
                if (app.model.UserModel.InviteInfo.FriendInvites.Count > 0)
                {
                    MVCApplication.instance.model.InGameplayModel.canNotify[3] = true;
                    app.hudManager.popUpsHandler.socialPopup.m_notificationIcon.Activate();
                }
            }

            app.hudManager.screenNavigationHandler.mainOptionsHUDHandler.TryToShowGenericNotificationIcon();
        }), null, false);
    }
    /// <summary>
    /// Runs the same checks on a list the caller already holds, so no friend request is made.
    /// </summary>
    public void CheckNotification(List<Friend> friends)
    {
        MVCApplication.instance.model.InGameplayModel.canNotify[3] = false;
        app.hudManager.popUpsHandler.socialPopup.m_notificationIcon.Deactivate();

        if (CanCollectSpins())
        {
            for (int i = 0; i < friends.Count; i++)
            {
                if (friends[i].HasEnergy)
                {
                    MVCApplication.instance.model.InGameplayModel.canNotify[3] = true;
                    app.hudManager.popUpsHandler.socialPopup.m_notificationIcon.Activate();
                }
            }
        }

        if (CanAcceptReferral())
        {
            foreach (string chave in app.model.UserModel.InviteInfo.PendingReferrals.Keys)
            {
                if (app.model.UserModel.InviteInfo.PendingReferrals[chave].CanClaim)
                {
                    MVCApplication.instance.model.InGameplayModel.canNotify[3] = true;
                    app.hudManager.popUpsHandler.socialPopup.m_notificationIcon.Activate();
                }
            }
        }

        if (CanAddFriend())
        {
            if (app.model.UserModel.InviteInfo.FriendInvites.Count > 0)
            {
                MVCApplication.instance.model.InGameplayModel.canNotify[3] = true;
                app.hudManager.popUpsHandler.socialPopup.m_notificationIcon.Activate();
            }
        }

        app.hudManager.screenNavigationHandler.mainOptionsHUDHandler.TryToShowGenericNotificationIcon();
    }

    /// <summary>
    /// True while total referrals are below the server FriendReferralMax value, or below 30 when
    /// the server config lacks that field. Example: 29 referrals with no server value gives true;
    /// 30 gives false.
    /// </summary>
    public static bool CanAcceptReferral()
    {
        int maxReferrals = 30;
        int amountInvited = MVCApplication.instance.model.UserModel.InviteInfo.TotalReferrals;

        if (MVCApplication.instance.serverJsonManager.HasField("FriendReferralMax"))
        {
            maxReferrals = MVCApplication.instance.serverJsonManager.GetIntField("FriendReferralMax");
        }

        if (amountInvited < maxReferrals)
        {
            return true;
        }
        else
            return false;
    }

    /// <summary>
    /// Counts spins as collected only when the last collection is less than one day before server
    /// time; an older collection counts as 0. The result is true while that count is below
    /// MaxCollectedSpins (default 30). Example: 30 spins collected 25 hours ago count as 0, so it
    /// returns true.
    /// </summary>
    public static bool CanCollectSpins()
    {
        int maxSpins = 30;
        DateTime lastCollectMail = DBData.DBUtils.DateTimeFromMilliseconds(MVCApplication.instance.model.UserModel.PlayerStatus.SpinsCollectedTime);
        int collectedValue = (MVCApplication.instance.serverTime - lastCollectMail).TotalDays < 1 ? MVCApplication.instance.model.UserModel.PlayerStatus.TotalSpinsCollected : 0;

        if (MVCApplication.instance.serverJsonManager.HasField("MaxCollectedSpins"))
        {
            maxSpins = MVCApplication.instance.serverJsonManager.GetIntField("MaxCollectedSpins");
        }

        if (collectedValue < maxSpins)
        {
            return true;
        }
        else
            return false;
    }

    /// <summary>
    /// True while cached flagged friends are below MaxFriends (default 30). It relies on the friend
    /// cache, so an empty cache gives 0 friends.
    /// </summary>
    public static bool CanAddFriend()
    {
        int maxFriends = 30;
        int amountAdded = GetKingboomFriends();

        if (MVCApplication.instance.serverJsonManager.HasField("MaxFriends"))
        {
            maxFriends = MVCApplication.instance.serverJsonManager.GetIntField("MaxFriends");
        }

        if (amountAdded < maxFriends)
        {
            return true;
        }
        else
            return false;
    }

    /// <summary>
    /// Sends the current invited amount through UserDB. On success it stores the returned invite
    /// info and server time, replaces the friend cache, reruns the notification check and calls
    /// inviteInfoCB. Errors go to errorCB.
    /// </summary>
    public void UpdateInvites(System.Action inviteInfoCB, System.Action<string> errorCB = null)
    {
        UserDB.UpdateInvites(MVCApplication.instance.model.UserModel.InviteInfo.AmountInvited, ( inviteInfo, serverTime, friends) =>
        {
            MVCApplication.instance.model.UserModel.InviteInfo = inviteInfo;
            MVCApplication.instance.serverTime = serverTime;
            UpdateFriends(friends);
            // Runs after UpdateFriends, so the GetFriends call inside it can use the list just
            // cached.
            CheckNotification();
            inviteInfoCB();
        }, errorCB);
    }
    #endregion

    #region AUXILIARY_METHODS

    /// <summary>
    /// Returns requested fields for the given users. Only ids missing from the static cache, or
    /// lacking any requested field, are fetched from the server. Fetched fields are merged field by
    /// field into existing entries, and new users are added; when nothing is cached yet, a new
    /// cache is made. The callback gets the whole cache dictionary, not only the requested ids.
    /// </summary>
    public static void GetUsersInfo(List<string> idList, List<string> fieldsList, System.Action<Dictionary<string, GSData>> usersInfoCB)
    {
        // An empty id list is answered at once with a new empty dictionary, without touching the
        // cache.
        if (idList.Count == 0)
        {
            usersInfoCB(new Dictionary<string, GSData>());
        }
        else
        {
            List<string> notCachedId = new List<string>();
            if (m_usersInfo != null && m_usersInfo.IsCached)
            {
                foreach (string id in idList)
                {
                    // Example: a cached user holding only SocialInfo, asked for SocialInfo and
                    // UserResources, is requested again.
                    if (!m_usersInfo.Item.ContainsKey(id) || !fieldsList.All(field => m_usersInfo.Item[id].ContainsKey(field)))
                    {
                        notCachedId.Add(id);
                    }
                }
            }
            else
            {
                // With no usable cache, every requested id is fetched.
                notCachedId = idList;
            }

            if (notCachedId.Count > 0)
            {
                GSRequestData requestData = new GSRequestData();
                requestData.AddStringList("ids", notCachedId);
                requestData.AddStringList("fields", fieldsList);

                GamesparksPlugin.Instance.GetRawFromDB("GetUsersInfo", requestData,
                    response =>
                    {
                        if (response.ScriptData != null)
                        {
                            Dictionary<string, GSData> data = new Dictionary<string, GSData>();

                            var usersData = response.ScriptData.GetGSDataList("result");

                            foreach (GSData userData in usersData)
                            {
                                string id = userData.GetGSData("_id").GetString("$oid");
                                GSData usersInfo = new GSData();
                                // Only fields that were both requested and returned are kept, so a
                                // later call still sees a missing field and refetches that user.
                                for (int i = 0; i < fieldsList.Count; i++)
                                {
                                    if (userData.ContainsKey(fieldsList[i]))
                                        usersInfo.BaseData[fieldsList[i]] = userData.GetGSData(fieldsList[i]);
                                }

                                data[id] = usersInfo;
                            }

                            if (data.Count > 0)
                            {
                                // Merging keeps fields cached from earlier calls that this request
                                // did not ask for.
                                if (m_usersInfo.IsCached)
                                {
                                    foreach (string key in data.Keys)
                                    {
                                        if (m_usersInfo.Item.ContainsKey(key))
                                        {
                                            foreach (string infoKey in data[key].BaseData.Keys)
                                            {
                                                m_usersInfo.Item[key].BaseData[infoKey] = data[key].BaseData[infoKey];
                                            }
                                        }
                                        else
                                        {
                                            m_usersInfo.Item[key] = data[key];
                                        }
                                    }
                                }
                                else
                                {
                                    m_usersInfo.Cache(10, data, true);
                                }
                            }
                        }

                        // The callback runs even when ScriptData is null; it then receives
                        // whatever the cache already holds.
                        usersInfoCB(m_usersInfo != null ? m_usersInfo.Item : new Dictionary<string, GSData>());
                    }
                );
            }
            else
            {
                // Every id and field was already cached, so no request is made.
                usersInfoCB(m_usersInfo.Item);
            }
        }
    }

    #region FRIENDS DATA

    /// <summary>
    /// Created at class load and never reassigned here, so static methods can reach them before any
    /// fetch. Their Item lists are filled by RequestSocialFriends, UpdateFriends and GetUsersInfo.
    /// </summary>
    private static CachableData<List<Friend>> m_friends = new CachableData<List<Friend>>();
    private static CachableData<Dictionary<string, GSData>> m_usersInfo = new CachableData<Dictionary<string, GSData>>();

    /// <summary>
    /// Copies energy and last-sent time onto the cached friend with the same id, changing that
    /// cached entry in place.
    /// </summary>
    public static void UpdateFriendData(Friend friend)
    {
        m_friends.Item.Find(f => f.Id == friend.Id).HasEnergy = friend.HasEnergy;
        m_friends.Item.Find(f => f.Id == friend.Id).LastTimeSent = friend.LastTimeSent;
    }

    /// <summary>
    /// Replaces the friend cache and reports the list size as an analytics user property.
    /// </summary>
    public static void UpdateFriends(List<Friend> newFriendsList)
    {
        m_friends.Cache(10, newFriendsList, true);
        Firebase.Analytics.FirebaseAnalytics.SetUserProperty("FriendsPlaying", newFriendsList.Count.ToString());
    }

    #endregion FRIENDS DATA

    /// <summary>
    /// For a code invite, answering is skipped (answerCB still runs) when the code is the player's
    /// own or belongs to an existing friend. Otherwise the invite is sent through SendInviteAnswer.
    /// Invites not typed as codes go there directly.
    /// </summary>
    public void AnswerInviteRequest(string id, bool hasAccepted, bool isFromCode, bool isReferral = false, System.Action answerCB = null)
    {
        if(isFromCode)
        {
            if (id != MVCApplication.instance.model.UserModel.SocialInfo.FriendCode)
            {
                GetFriends(DActionExtension.addAction<List<Friend>>(this, friends =>
                {
                    for (int i = 0; i < friends.Count; i++)
                    {
                        if (friends[i].SocialInfo.FriendCode == id)
                        {
                            if (answerCB != null)
                                answerCB();
                            // This return leaves only the callback, so no answer is sent for a
                            // code that already belongs to a friend.
                            return;
                        }
                    }
                    SendInviteAnswer(id, hasAccepted, isFromCode, isReferral, answerCB);
                }), null, false);
            }
            else
            {
                if (answerCB != null)
                    answerCB();
            }
            // The code path answers later inside the friend callback, so it must not fall through
            // to the direct send below.
            return;
        }
        SendInviteAnswer(id, hasAccepted, isFromCode, isReferral, answerCB);
    }

    /// <summary>
    /// The rest of AnswerInviteRequest, once a code invite has been checked against the friends.
    /// </summary>
    private void SendInviteAnswer(string id, bool hasAccepted, bool isFromCode, bool isReferral, System.Action answerCB)
    {
        // A referral whose code matches the referee already stored is not sent again; answerCB
        // still runs.
        if(isReferral)
        {
            if(app.model.UserModel.InviteInfo.Referee != null 
                && !String.IsNullOrEmpty(app.model.UserModel.InviteInfo.Referee.Id)
                && app.model.UserModel.InviteInfo.Referee.SocialInfo.FriendCode == id)
            {
                if (answerCB != null)
                    answerCB();

                return;
            }
        }
        // The server reply replaces the friend cache and the invite info. A non-empty message is a
        // localization key shown in the bottom message box.
        UserSocial.AnswerFriendInvite(id, hasAccepted, isFromCode, isReferral, (friends, inviteInfo, message) =>
        {
            UpdateFriends(friends);
            MVCApplication.instance.model.UserModel.InviteInfo = inviteInfo;
            if (!String.IsNullOrEmpty(message))
            {
                MVCApplication.instance.hudManager.popUpsHandler.BottomMessageBox.SetToShow(Localization.Instance.GetText(message));
            }
            if (answerCB != null)
                answerCB();
        });
    }

    #endregion AUXILIARY_METHODS

    #region PRIVATE METHODS

    /// <summary>
    /// Picks an index weighted by the chance list for the current number of islands. It rolls a
    /// float between 0 and the sum of the chances, then returns the first index whose running sum
    /// is above the roll. Example: chances 0.5, 0.3 and 0.2 with a roll of 0.6 give running sums
    /// 0.5 and 0.8, so the result is index 1.
    /// </summary>
    private int GenerateRandomByChance()
    {
        List<float> chances = app.model.IslandsModel.CashKingTiersChance[app.model.IslandsModel.NumberOfIslands];
        int size = chances.Count;
        float totalAmount = 0;
        for (int i = 0; i < size; i++)
        {
            totalAmount += chances[i];
        }

        float roll = UnityEngine.Random.Range(0, totalAmount);
        float amount = 0;
        for (int i = 0; i < size; i++)
        {
            amount += chances[i];
            if (roll < amount)
            {
                return i;
            }

        }
        // Reached when the roll equals the total (Unity's float Range can return its maximum) or
        // the list is empty; index 0 is used then.
        return 0;
    }

    #endregion PRIVATE METHODS

    #region NON_REQUIRED_DATA

    /// <summary>
    /// Facebook display name from the latest Facebook reply; ReturnSocialInfo puts it back over any
    /// Google name.
    /// </summary>
    private string m_updateFacebookName = string.Empty;
    /// <summary>
    /// Number of plugin user-info replies still outstanding; ReturnSocialInfo waits for it to reach
    /// zero.
    /// </summary>
    private int m_updateSocialInfoCounter;
    /// <summary>
    /// Result object filled by the plugin callbacks and handed to GetUserSocialInfo's caller; each
    /// call replaces it with a new empty one.
    /// </summary>
    private SocialInfo m_updateSocialInfo = new SocialInfo(string.Empty, string.Empty, string.Empty, string.Empty);

    #endregion NON_REQUIRED_DATA
}
