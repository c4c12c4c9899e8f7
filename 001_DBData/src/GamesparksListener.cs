/*
 * Turns GameSparks script messages into in-game feedback, with the integer under data.code
 * choosing the handler. Attack and steal codes show a localized line in the bottom message box;
 * attacks also notify the gameplay layer. Rank codes show a rank-change message. Friend codes
 * first refresh invites or the friend list, then show a friend message or reopen the social popup
 * when the friends list screen is open. Messages with a missing or unmatched code are ignored.
 */
using UnityEngine;
using GameSparks.Api.Messages;
using GameSparks.Core;
using System;
using System.Collections.Generic;
using DBData;

public class GamesparksListener
{
    /// <summary>
    /// Codes are grouped by hundreds: 0s are attacks, 100s steals, 200s leaderboard and 300s
    /// friends.
    /// </summary>
    private const int ATTACK_RECEIVED_DAMAGED = 0;
    private const int ATTACK_RECEIVED_SHIELD = 1;
    private const int STEAL_REGULAR = 100;
    private const int LB_POSITION_UPGRADE_RANK = 201;
    private const int LB_POSITION_DOWNGRADE_RANK = 202;
    private const int LB_ROOM_ENDED = 203;
    private const int FRIEND_INVITE_RECEIVED = 300;
    private const int FRIEND_INVITE_ACCEPTED = 301;
    private const int FRIEND_REFERRAL = 302;
    private const int FRIEND_REMOVAL = 303;

    public void ScriptMessage(ScriptMessage message)
    {
        // Messages are dropped, not queued, before GAMEPLAY_DEFAULT; with no MVCApplication instance they
        // are still handled.
        var isNotInGame = MVCApplication.instance && MVCApplication.instance.gameStatus < GameStatus.GAMEPLAY_DEFAULT;
        if (isNotInGame)
        {
            return;
        }

        var data = message.Data.GetGSData("data");
        // GetInt returns a nullable int, so a payload without a code skips the switch entirely.
        var code = data.GetInt("code");

        if (code.HasValue)
        {
            // Codes with no case here, such as LB_ROOM_ENDED, fall through and nothing happens.
            switch (code.Value)
            {
                case ATTACK_RECEIVED_DAMAGED:

                    // The localization key is built from the lowercased enum name, so a member
                    // named Tower would give "buildings_tower".
                    string structureNameLocalizationId = "buildings_" + ((BuildingType)data.GetInt("buildingId").Value).ToString().ToLower();

                    string structureName = Localization.Instance.GetText(structureNameLocalizationId);

                    // The attacker name and the localized building name are passed as format
                    // arguments 0 and 1.
                    string StealDamageMessage = String.Format(Localization.Instance.GetText("message_attack_takeDamage"), data.GetString("name"), structureName);
                    ShowBottomText(StealDamageMessage);
                    MVCApplication.instance.InGamePlayNotify("take.damage");
                    break;
                case ATTACK_RECEIVED_SHIELD:
                    string StealShieldMessage = String.Format(Localization.Instance.GetText("message_attack_takeDefense"), data.GetString("name"));
                    ShowBottomText(StealShieldMessage);

                    // The payload's hasBuildProtection flag is passed on as a nullable bool and
                    // may be null.
                    MVCApplication.instance.InGamePlayNotify("defend.damage",null,data.GetBoolean("hasBuildProtection"));
                    break;
                case STEAL_REGULAR:
                    // The stolen amount is floored before display, so 12.9 is shown as 12.
                    var gold = Mathf.FloorToInt((float)data.GetNumber("amount").Value);

                    string stealMessage = String.Format(Localization.Instance.GetText("message_steal_gotStolen"), data.GetString("name"), NumberFormatter.ToFormattedString(gold));
                    ShowBottomText(stealMessage);
                    // Once resources are fetched, a positive pending StolenGoldToLog is reset to 0
                    // and sent as CoinsStolenOnIsland through UserDB.SetAnalytics. Its callback
                    // then logs a Firebase spend-virtual-currency event for that amount. When
                    // nothing is pending, nothing is sent or logged.
                    InventoryManager.instance.GetResources((userResources, analytics) =>
                    {
                        if(analytics.StolenGoldToLog>0)
                        UserDB.SetAnalytics(new Dictionary<string,double>() { { "StolenGoldToLog", 0} },new Dictionary<string,double>() {{ "CoinsStolenOnIsland", analytics.StolenGoldToLog} },
                        (a)=>

                        Firebase.Analytics.FirebaseAnalytics.LogEvent(Firebase.Analytics.FirebaseAnalytics.EventSpendVirtualCurrency,
                        new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterVirtualCurrencyName, "Coins"),
                        new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterValue, analytics.StolenGoldToLog),
                        new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterItemName, "Stolen")), null);
                    });
                    break;
                // Upgrade and downgrade build the same message from the same payload fields. If
                // division, rank or previousRank is missing, .Value throws.
                case LB_POSITION_UPGRADE_RANK:
                    (new ChangeRankUpMsg(5f, data.GetInt("division").Value, data.GetInt("rank").Value, data.GetInt("previousRank").Value)).Show();
                    break;
                case LB_POSITION_DOWNGRADE_RANK:
                    (new ChangeRankUpMsg(5f, data.GetInt("division").Value, data.GetInt("rank").Value, data.GetInt("previousRank").Value)).Show();
                    break;
                case FRIEND_INVITE_RECEIVED:
                    // The message is built inside the UpdateInvites callback, so it appears only
                    // after invites are refreshed. A missing isVIP counts as false.
                    SocialManager.instance.UpdateInvites(() =>
                    {
                        {
                            var socialInfo = SocialInfo.FromJson(data.GetGSData("socialInfo").JSON);

                            bool isVip = data.GetBoolean("isVIP") ?? false;

                            (new FriendsMsg(5f, socialInfo, isVip, String.Format(Localization.Instance.GetText("news_friendInvite"), socialInfo.DisplayName))).Show();
                        }
                    });
                    break;
                case FRIEND_INVITE_ACCEPTED:
                    SocialManager.instance.UpdateInvites(() =>
                    {
                        {
                            var socialInfo = SocialInfo.FromJson(data.GetGSData("socialInfo").JSON);

                            bool isVip = data.GetBoolean("isVIP") ?? false;

                            (new FriendsMsg(5f, socialInfo, isVip, String.Format(Localization.Instance.GetText("news_friendAccepted"), socialInfo.DisplayName))).Show();

                            // The popup is reopened only while the friends list is open, which is
                            // checked by comparing the current screen with the enum member's name.
                            if (FlowManager.CurrentOpenedScreen == FlowManager.screen.FriendsList.ToString())
                            {
                                MVCApplication.instance.hudManager.popUpsHandler.socialPopup.OpenSocial();
                            }
                        }

                    });
                    break;
                case FRIEND_REFERRAL:
                    // Same flow as an invite, differing only in the localized text key.
                    SocialManager.instance.UpdateInvites(() =>
                    {
                        var socialInfo = SocialInfo.FromJson(data.GetGSData("socialInfo").JSON);

                        bool isVip = data.GetBoolean("isVIP") ?? false;

                        (new FriendsMsg(5f, socialInfo, isVip, String.Format(Localization.Instance.GetText("news_friendReferral"), socialInfo.DisplayName))).Show();
                    });
                    break;
                case FRIEND_REMOVAL:
                    // Removal shows no message. It refetches the friend list and then refreshes
                    // the social popup if the friends list screen is showing.
                    SocialManager.instance.GetFriends(DActionExtension.addAction<List<Friend>>(SocialManager.instance, (friends) =>
                    {
                        if (FlowManager.CurrentOpenedScreen == FlowManager.screen.FriendsList.ToString())
                        {
                            MVCApplication.instance.hudManager.popUpsHandler.socialPopup.OpenSocial();
                        }
                    }));
                    break;
            }
        }
    }

    public void ShowBottomText(string msg)
    {
        // All bottom-of-screen texts from the handlers above go through the HUD's
        // BottomMessageBox.
        MVCApplication.instance.hudManager.popUpsHandler.BottomMessageBox.SetToShow(msg);
    }
}
