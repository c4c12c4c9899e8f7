/*
 * Static helpers wrap the GameSparks requests behind the social features. Each builds
 * GSRequestData, sends it through GamesparksPlugin, parses ScriptData with the model FromJson
 * methods and reports back through a callback. GetFriendCode and VerifyReferral also write into
 * MVCApplication.instance.model.UserModel. Several error handlers are empty, and in those cases
 * the caller's callback is never invoked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using DBData;
using UnityEngine.UI;

public class UserSocial
{
    public string LinkInviteCode = null;

    /// <summary>
    /// Fetches three data keys for another user's id. A missing key leaves exp at 0 or an empty
    /// info object. The callback runs only when ScriptData is present, and errors are only logged.
    /// </summary>
    public static void GetUserStars(string id, Action<int, SocialInfo, PurchasesInfo> responseCB)
    { 
        GSRequestData userData = new GSRequestData();
        userData.AddStringList("keys", new List<string>()
        {
            "UserResources", "SocialInfo", "PurchasesInfo"
        });

        GamesparksPlugin.Instance.SendJsonTODB(id, "GetUserDataArray",
            userData, response =>
            {
                if (response.ScriptData != null)
                {
                    int exp = 0;
                    SocialInfo socialInfo = new SocialInfo(string.Empty, string.Empty, string.Empty, string.Empty);
                    PurchasesInfo purchasesInfo = new PurchasesInfo();

                    if (response.ScriptData.ContainsKey("UserResources"))
                    {
                        GSData data = response.ScriptData.GetGSData("UserResources");
                        // The value is truncated toward zero, so an Exp of 1234.9 becomes 1234.
                        exp = (int)(double)DBUtils.UserResourcesFromGSData(data)[UserResourcesKey.Exp];
                    }

                    if (response.ScriptData.ContainsKey("SocialInfo"))
                    {
                        GSData data = response.ScriptData.GetGSData("SocialInfo");
                        socialInfo = SocialInfo.FromJson(data.JSON);
                    }

                    if (response.ScriptData.ContainsKey("PurchasesInfo"))
                    {
                        GSData data = response.ScriptData.GetGSData("PurchasesInfo");
                        purchasesInfo = PurchasesInfo.FromJson(data.JSON);
                    }

                    responseCB(exp, socialInfo, purchasesInfo);
                }
            }, error =>
            {
                Debug.Log(error);
            });
    }

    /// <summary>
    /// Each missing level (errors, ScriptData, result, SocialInfo) reports null. On success the
    /// local SocialInfo is replaced before the friend code is passed on. A transport error calls
    /// nothing.
    /// </summary>
    public static void GetFriendCode(Action<string> friendCodeCB)
    {
        GamesparksPlugin.Instance.SendRequest("GetFriendCode", response =>
        {
            if (!response.HasErrors)
            {
                if (response.ScriptData != null)
                {
                    if (response.ScriptData.ContainsKey("result"))
                    {
                        GSData resultData = response.ScriptData.GetGSData("result");

                        if (resultData.ContainsKey("SocialInfo"))
                        {
                            GSData socialInfoData = resultData.GetGSData("SocialInfo");
                            SocialInfo socialInfo = SocialInfo.FromJson(socialInfoData.JSON);

                            MVCApplication.instance.model.UserModel.SocialInfo = socialInfo;
                            friendCodeCB(socialInfo.FriendCode);
                        }
                        else
                        {
                            friendCodeCB(null);
                        }
                    }
                    else
                    {
                        friendCodeCB(null);
                    }
                }
                else
                {
                    friendCodeCB(null);
                }
            }
            else
            {
                friendCodeCB(null);
            }
        }, error =>
        {

        });
    }

    /// <summary>
    /// Sends the answer for the invite from senderId. The callback receives the parsed friends, the
    /// InviteInfo and any server message, which is empty when absent.
    /// </summary>
    public static void AnswerFriendInvite(string id, bool hasAccepted, bool isFromCode, bool isReferral = false, Action<List<Friend>, InviteInfo, string> answerCB = null)
    {
        GSRequestData answerData = new GSRequestData();
        answerData.AddBoolean("hasAccepted", hasAccepted);
        answerData.AddBoolean("isFromCode", isFromCode);
        answerData.AddBoolean("isReferral", isReferral);
        answerData.AddString("senderId", id);

        GamesparksPlugin.Instance.SendJsonTODB("AnswerFriendRequest", answerData, response =>
        {
            List<Friend> newFriends = new List<Friend>();
            GSData dataResult = new GSData();

            if (response.ScriptData.ContainsKey("Friends"))
            {
                if(response.ScriptData.GetGSData("Friends") != null)
                { 
                    dataResult = response.ScriptData.GetGSData("Friends");

                    // Each value in the Friends object is parsed as a Friend. The keys are only
                    // used to look the values up, so the list order follows BaseData's key order.
                    foreach (string key in dataResult.BaseData.Keys)
                    {
                        Friend newFriend = Friend.FromJson(dataResult.GetGSData(key).JSON);
                        newFriends.Add(newFriend);
                    }
                }
            }

            // InviteInfo is parsed whether or not the response contains it.
            InviteInfo newInviteInfo = InviteInfo.FromJson(response.GetJson("InviteInfo"));

            string message = string.Empty;
            if(response.ScriptData.ContainsKey("message") && !string.IsNullOrEmpty(response.ScriptData.GetString("message")))
            {
                message = response.ScriptData.GetString("message");
            }
               
            if (answerCB != null)
            {
                answerCB(newFriends, newInviteInfo, message);
            }
        }, error =>
        {
               
        });
    }

    public static void VerifyReferral(Action verifyCB = null)
    {
        GamesparksPlugin.Instance.SendRequest("VerifyReferral", response =>
        {
            // Marks the referral as sent on any successful response, without reading the response.
            MVCApplication.instance.model.UserModel.InviteInfo.Referee.HasSent = true;
            if (verifyCB != null)
            {
                verifyCB();
            }
        }, error => { });
    }

    /// <summary>
    /// Claims rewards for the given referral ids. Resources and subscriptions are sent only when
    /// non-empty, keyed by enum name. For example, a subscriptions entry for value V with count 3
    /// becomes "subscriptions": {"V": 3}.
    /// </summary>
    public static void ReceiveReferralRewards(List<string> referralIds,
        UserResources resources, Dictionary<SubscriptionTypes, int> subscriptions,
        Action<string, InviteInfo, PurchasesInfo, UserResources> receiveCB = null)
    {
        GSRequestData receiveData = new GSRequestData();
        GSRequestData resourcesData = new GSRequestData();
        GSRequestData subsData = new GSRequestData();
        receiveData.AddStringList("referralIds", referralIds);

        if (resources.Count > 0)
        {
            foreach (KeyValuePair<UserResourcesKey, double> item in resources)
            {
                resourcesData.AddNumber(item.Key.ToString(), item.Value);
            }
            receiveData.AddObject("userResources", resourcesData);
        }
        if (subscriptions.Count > 0)
        {
            foreach (SubscriptionTypes key in subscriptions.Keys)
            {
                subsData.AddNumber(key.ToString(), subscriptions[key]);
            }
            receiveData.AddObject("subscriptions", subsData);
        }

        GamesparksPlugin.Instance.SendJsonTODB("ReceiveReferralRewards", receiveData, response =>
        {
            // ReferralReward, userResources and purchasesInfo each fall back to an empty value
            // when missing from the response.
            InviteInfo info = InviteInfo.FromJson(response.GetJson("InviteInfo"));
            string referralReward = string.Empty;
            if (response.ScriptData.ContainsKey("ReferralReward"))
            {
                referralReward = response.ScriptData.GetString("ReferralReward");
            }
            GSData userResourcesGsData = null;
            UserResources userResources = new UserResources();
            if (response.ScriptData.ContainsKey("userResources"))
            {
                userResourcesGsData = response.ScriptData.GetGSData("userResources");
                userResources = DBUtils.UserResourcesFromGSData(userResourcesGsData);
            }
            PurchasesInfo purchasesInfo = new PurchasesInfo();
            if (response.ScriptData.ContainsKey("purchasesInfo"))
            {
                GSData purchaseData = response.ScriptData.GetGSData("purchasesInfo");
                purchasesInfo = PurchasesInfo.FromJson(purchaseData.JSON);
            }
            if (receiveCB != null)
            {
                receiveCB(referralReward, info, purchasesInfo, userResources);
            }
        }, error =>
        {
        });
    }

    public static void RemoveFriend(string friendId, Action<List<Friend>> friendsCB)
    {
        GSRequestData requestData = new GSRequestData();
        requestData.AddString("friendId", friendId);

        // Returns the updated friend list from result.Friends, or an empty list when the response
        // has none.
        GamesparksPlugin.Instance.SendJsonTODB("RemoveFriend", requestData, response =>
        {
            List<Friend> friends = new List<Friend>();
            GSData dataResult = null;

            if(response.ScriptData.GetGSData("result") != null)
            {
                if (response.ScriptData.GetGSData("result").GetGSData("Friends") != null)
                {
                    dataResult = response.ScriptData.GetGSData("result").GetGSData("Friends");

                    foreach (string key in dataResult.BaseData.Keys)
                    {
                        Friend newFriend = Friend.FromJson(dataResult.GetGSData(key).JSON);
                        friends.Add(newFriend);
                    }
                }
            }
            friendsCB(friends);
        }, error =>
        {
        });
    }

    /// <summary>
    /// Revenges are reported only when there are no errors and ScriptData holds result. A result
    /// with no Revenges gives an empty list. errorCB is used directly as the error handler.
    /// </summary>
    public static void GetRevenges(Action<List<Revenge>> revengesCB, Action<string> errorCB = null)
    {
        GamesparksPlugin.Instance.SendRequest("GetRevenges", response =>
        {
            if (!response.HasErrors)
            {
                if (response.ScriptData != null)
                {
                    if (response.ScriptData.ContainsKey("result"))
                    {
                        List<Revenge> newRevenges = new List<Revenge>();
                        GSData resultData = response.ScriptData.GetGSData("result");

                        if (resultData.ContainsKey("Revenges"))
                        {
                            GSData revenges = resultData.GetGSData("Revenges");
                            foreach (string key in revenges.BaseData.Keys)
                            {
                                newRevenges.Add(Revenge.FromJson(revenges.GetGSData(key).JSON));
                            }
                        }

                        // Compares b against a, so the newest LastInteraction comes first.
                        newRevenges.Sort((a, b) => b.LastInteraction.CompareTo(a.LastInteraction));
                        revengesCB(newRevenges);
                    }
                }
            }
        }, errorCB);
    }

    public static void GetPicture(string socialId, SocialManager.SocialCodeTypes codeType, DisposableAction<Sprite> textureCB)
    {
        // An empty or null id returns the default profile picture at once. Code types other than
        // Facebook and Google never call textureCB.
        if (string.IsNullOrEmpty(socialId))
        {
            textureCB.Run(MVCApplication.instance.inGameObjectReferences.defaultProfilePicture);
        }
        else
        {
            switch (codeType)
            {
                case SocialManager.SocialCodeTypes.FacebookCode:
                    FacebookPlugin.Instance.GetPicture(socialId, textureCB);
                    break;
                case SocialManager.SocialCodeTypes.GoogleCode:
                    GooglePlugin.Instance.GetPicture(socialId, textureCB);
                    break;
            }
        }
    }

    public static void SendEnergy(List<string> targetIds, DisposableAction sentCB)
    {
        GSRequestData requestData = new GSRequestData();
        requestData.AddStringList("targets", targetIds);

        // sentCB runs on any successful response, and its content is ignored.
        GamesparksPlugin.Instance.SendJsonTODB("SendEnergy", requestData, response =>
        {
            sentCB.Run();
        }, error =>
        {

        });
    }

    public static void CollectEnergy(List<string> targetIds, DisposableAction<UserResources, PlayerStatus> resourcesCB)
    {
        GSRequestData requestData = new GSRequestData();
        requestData.AddStringList("targets", targetIds);

        GamesparksPlugin.Instance.SendJsonTODB("CollectEnergy", requestData, response =>
        {
            GSData userResourcesGsData = null;
            // When the response lacks UserResources, null is passed on to the converter unchanged.
            if(response.ScriptData.GetGSData("UserResources") != null)
            {
                userResourcesGsData = response.ScriptData.GetGSData("UserResources");
            }
            UserResources resources = DBUtils.UserResourcesFromGSData(userResourcesGsData);
            PlayerStatus playerStatus = PlayerStatus.FromJson(response.GetJson("PlayerStatus"));
            resourcesCB.Run(resources, playerStatus);
        }, error => { });
    }

    /// <summary>
    /// Sends the FacebookId of each given SocialInfo along with the caller's own Facebook id. An
    /// empty list sends nothing, and the response is ignored.
    /// </summary>
    public static void AcceptInvites(string myFacebookId, List<SocialInfo> facebookids)
    {
        if (facebookids.Count > 0)
        {
            List<string> facebooks = new List<string>();
            for (int i = 0; i < facebookids.Count; i++)
            {
                facebooks.Add(facebookids[i].FacebookId);
            }
            GSRequestData requestData = new GSRequestData();
            requestData.AddStringList("targets", facebooks);
            requestData.AddString("facebookId", myFacebookId);

            GamesparksPlugin.Instance.SendJsonTODB("AcceptInvite", requestData, response =>
            {
            }, error =>
            {
            });
        }
    }

    public static void ChangeDisplayName(string displayName, Action<bool> nameChangedCB)
    {
        bool isValidText = true;
        // Names containing a double quote or backslash are rejected. For example, A"B reports
        // false and leaves the model unchanged.
        if (displayName.Contains("\"") || displayName.Contains("\\"))
        {
            isValidText = false;
        }

        // The local model is updated first and UserDB is given no callback, so nameChangedCB
        // reports only this local check, not the server's answer.
        if (isValidText)
        {
            MVCApplication.instance.model.UserModel.SocialInfo.DisplayName = displayName;
            UserDB.ChangeDisplayName(displayName, null);
        }

        nameChangedCB(isValidText);
    }
}
