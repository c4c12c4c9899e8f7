/*
 * Fetches language data in two ways. The list of languages comes through a GameSparks event. The
 * text for one language comes through a direct web request that runs as a Unity coroutine, which
 * the caller must start.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using DBData;
using GameSparks.Api.Responses;
using GameSparks.Core;
public class LocalizationDB {
    public LocalizationDB()
    {
    }

	public static void GetJson (Action<List<Language>> languageCB, Action<string> errorCB = null)
	{		
		GamesparksPlugin.Instance.GetRawFromDB("GetLanguages", delegate(LogEventResponse response) {
			var languages = new List<Language>();

			// Without a result key the callback still runs, with an empty list; each list entry is
			// parsed by Language.FromJson.
			if(response.ScriptData.ContainsKey("result"))
			{
				var data = response.ScriptData.GetGSDataList("result");

				foreach(var value in data)
				{
					var json = value.JSON;
					languages.Add(Language.FromJson(json));
				}
			}
            languageCB(languages);
		}, errorCB);
    }

    /// <summary>
    /// Coroutine; the host is chosen by GameSparksSettings.PreviewBuild, and the callback receives
    /// the text after EncodeGS; a failed request calls errorCB instead.
    /// </summary>
    public static IEnumerator GetLocalization(int languageIndex, string playerId, Action<string> languageCB, Action errorCB = null)
	{
		string url = string.Format("https://YOUR_API_KEY.preview.gamesparks.net/callback/YOUR_API_KEY/localization/YOUR_CALLBACK_SECRET?language={0}&playerId={1}", languageIndex, playerId);
		if (!GameSparksSettings.PreviewBuild)
            url = string.Format("https://YOUR_API_KEY.live.gamesparks.net/callback/YOUR_API_KEY/localization/YOUR_CALLBACK_SECRET?language={0}&playerId={1}", languageIndex, playerId);
        
        WWW www = new WWW(url);
		// Yielding the WWW suspends the coroutine until the request finishes.
		yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError("GetLocalization request failed: " + www.error);
            if (errorCB != null)
                errorCB();
            yield break;
        }

        // The decoded text is then unescaped for line breaks: each two-character sequence of
        // backslash and n becomes a real newline, so a\nb reaches the callback as two lines.
        string json = ExtensionDBData.EncodeGS(www.text);
        json = json.Replace("\\n", "\n");

        languageCB(json);
    }
}
