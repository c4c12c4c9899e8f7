/*
 * Requests the meta JSON for the version that remote config reports and hands the JSON text to a
 * callback.
 */
using System;

using UnityEngine;

using DBData;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;

public class MetaDB {
    public MetaDB()
    {
    } 

    public static string CurVersion
    {
        get 
        {
			return RemoteConfigPlugin.Instance.GetStringValue("version");
		}
    }

    public static void GetJson(Action<string> jsonCB, Action<string> errorCB = null) {
        GamesparksPlugin.Instance.GetRawFromDB("GetMetaJson", new GSRequestData().AddString("version", CurVersion), delegate(LogEventResponse response) {

			// A missing json key yields an empty string rather than an error call.
			if(!response.ScriptData.ContainsKey("json"))
				jsonCB(string.Empty);
			else
			{
				var json = response.ScriptData.GetGSData("json").JSON;

				jsonCB(json);
			}
		}, errorCB);
    }
}
