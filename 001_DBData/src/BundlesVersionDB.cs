/*
 * Requests "GetBundlesVersion" through GamesparksPlugin. It passes the JSON from the response's
 * ScriptData "json" entry to jsonCB, or an empty string when that entry is missing, and errors go
 * to errorCB.
 */
using System;



using GameSparks.Core;

using GameSparks.Api.Requests;

using GameSparks.Api.Responses;

using UnityEngine;



public class BundlesVersionDB : MonoBehaviour

{

	public static void GetJson(Action<string> jsonCB, Action<string> errorCB = null)

	{

		GamesparksPlugin.Instance.GetRawFromDB("GetBundlesVersion", (response) =>

			{

				if (!response.ScriptData.ContainsKey("json"))

				{

					jsonCB(string.Empty);

				}

				else

				{

					string json = response.ScriptData.GetGSData("json").JSON;

					jsonCB(json);

				}

			}, errorCB);



	}



}
