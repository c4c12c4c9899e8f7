/*
 * Requests the contextual popups for the current client version from the GameSparks
 * "GetContextualPopups" call and passes the raw "result" GSData list to popupCB. When the response
 * has no "result", popupCB is not called.
 */
using GameSparks.Core;
using System;
using System.Collections.Generic;
using UnityEngine;
using GameSparks.Api.Requests;
using Firebase;
using Firebase.Analytics;
using GameSparks.Api.Responses;
using DBData;
using Parameter = Firebase.Analytics.Parameter;

public class PopupsDB
{
    public static void GetPopups(Action<List<GSData>> popupCB, Action<string> error = null)
    {
        GSRequestData query = new GSRequestData();
        query.AddString("version", MetaDB.CurVersion);
        // The platform is sent as "Android" whatever device the game runs on.
        query.AddString("appPlatform", "Android");

        GamesparksPlugin.Instance.GetRawFromDB("GetContextualPopups", query, (res) =>
        {
            if (res.ScriptData != null && res.ScriptData.ContainsKey("result"))
            {
                var popups = res.ScriptData.GetGSDataList("result");
                popupCB(popups);
            }
        }, error);
    }
}
