/*
 * Static wrappers that send leaderboard events through GamesparksPlugin and turn the response's
 * script data into model objects for a callback. Each model is built with its own FromJson from
 * the JSON that ExtensionDBData.GetJson extracts under a fixed key. Callbacks run later, inside
 * the response delegate, not before the method returns.
 */
using System;

using DBData;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;

public class LeaderboardsDB {
    public LeaderboardsDB()
    {
    }

    public static void UpdateLeaderboard(string lbName, double value, bool isEligible, Action<LeaderboardRoom, LeaderboardConfig, Leaderboards, DivisionPromoted> leaderboardCB) {
        var requestData = new GSRequestData();
        requestData.AddString("lbName", lbName);
        requestData.AddNumber("value", value);
        requestData.AddBoolean("isEligible", isEligible);
        GamesparksPlugin.Instance.SendJsonTODB("UpdateLeaderboardRoom", requestData, delegate(LogEventResponse response) {
            // Without script data the callback is never called, so a caller waiting on it gets no
            // signal.
            if (response.ScriptData != null) {
                LeaderboardRoom leaderboardRoom = LeaderboardRoom.FromJson(ExtensionDBData.GetJson(response, "LeaderboardRoom"));
                LeaderboardConfig leaderboardConfig = LeaderboardConfig.FromJson(ExtensionDBData.GetJson(response, "LeaderboardConfig"));
                Leaderboards leaderboards = Leaderboards.FromJson(ExtensionDBData.GetJson(response, "Leaderboards"));
                DivisionPromoted divisionPromoted = DivisionPromoted.FromJson(ExtensionDBData.GetJson(response, "DivisionPromoted"));
                leaderboardCB(leaderboardRoom, leaderboardConfig, leaderboards, divisionPromoted);
            }
        });
    }

    /// <summary>
    /// Sends the same three fields as UpdateLeaderboard but names a different server event, and
    /// yields a PlayerStatus.
    /// </summary>
    public static void PromoteLeaderboardDivision(string lbName, double value, bool isEligible, Action<PlayerStatus> promoteCB) {
        var requestData = new GSRequestData();
        requestData.AddString("lbName", lbName);
        requestData.AddNumber("value", value);
        requestData.AddBoolean("isEligible", isEligible);
        GamesparksPlugin.Instance.SendJsonTODB("PromoteLeaderboardDivision", requestData, delegate(LogEventResponse response) {
            // Unlike UpdateLeaderboard, the callback always runs, whatever the response holds.
            PlayerStatus playerStatus = PlayerStatus.FromJson(ExtensionDBData.GetJson(response, "PlayerStatus"));
            promoteCB(playerStatus);
        });
    }

    public static void RewardLeaderboardResult(string lbName, Action<LeaderboardRoom, double> resultsCB) {
		var requestData = new GSRequestData();
        requestData.AddString("lbName", lbName);
        GamesparksPlugin.Instance.SendJsonTODB("RewardLeaderboardResult", requestData, delegate(LogEventResponse response) {
            LeaderboardRoom leaderboardRoom = LeaderboardRoom.FromJson(ExtensionDBData.GetJson(response, "LeaderboardRoom"));
            // ServerTime stays 0.0 unless the script data holds the key with a numeric value, so
            // callers see 0.0 both for a missing field and for a real zero.
            var serverTime = 0.0;
            if (response.ScriptData != null)
                if (response.ScriptData.ContainsKey("ServerTime"))
                {
                    if (response.ScriptData.GetNumber("ServerTime").HasValue)
                    {
                        serverTime = response.ScriptData.GetNumber("ServerTime").Value;
                    }
                }
            resultsCB(leaderboardRoom, serverTime);
        });
    }

    public static void GetLeaderboardRoom(string roomId, Action<LeaderboardRoom> leaderboardRooCB) {
        // The room id is passed as the raw request argument rather than inside a GSRequestData.
        GamesparksPlugin.Instance.GetRawFromDB("GetLeaderboardRoom", roomId, delegate(LogEventResponse response) {
            LeaderboardRoom leaderboardRoom = LeaderboardRoom.FromJson(ExtensionDBData.GetJson(response, "LeaderboardRoom"));
            leaderboardRooCB(leaderboardRoom);
        });
    }
}
