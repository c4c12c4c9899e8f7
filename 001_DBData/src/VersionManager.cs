/*
 * Chooses which backend a build should use by fetching the published build versions and comparing
 * them with the running app's version. GetServer is a Unity coroutine: it waits on the web
 * request, stores the outcome in CurrentServerType, then hands it to the callback.
 * StringVersionCheck does the part-by-part comparison used by every branch.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class VersionManager
{
    public static int CurrentVersion = 2;
    public static ServerType CurrentServerType { get; private set; }

    public static IEnumerator GetServer(Action<ServerType> serverCB)
    {
        string previewUrl = "https://YOUR_API_KEY.preview.gamesparks.net/callback/YOUR_API_KEY/gameversion/YOUR_CALLBACK_SECRET";
        string liveUrl = "https://YOUR_API_KEY.live.gamesparks.net/callback/YOUR_API_KEY/gameversion/YOUR_CALLBACK_SECRET";

        string url = previewUrl;
        if (!GameSparksSettings.PreviewBuild)
        {
            url = liveUrl;
        }

        WWW www = new WWW(url);
        yield return www;
        if (string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(www.text))
        {
            // All backslashes are stripped before parsing, which also removes any escape sequences
            // inside string values.
            string cleanString = www.text.Replace("\\", string.Empty);
            JSONObject node = new JSONObject(cleanString).GetField("result");
            if (!GameSparksSettings.PreviewBuild)
            {
                string liveVersion = node.GetField("BuildVersionLive").str;
                string reviewVersion = node.GetField("BuildVersionReview").str;

                // Review is tested before Live, so a build new enough for both is routed to
                // Review.
                if (StringVersionCheck(reviewVersion))
                {
                    CurrentServerType = ServerType.Review;
                }
                else if (StringVersionCheck(liveVersion))
                {
                    CurrentServerType = ServerType.Live;
                }
                else
                {
                    CurrentServerType = ServerType.Update;
                }
            }
            else
            {
                string previewVersion = node.GetField("BuildVersionPreview").str;
                if (StringVersionCheck(previewVersion))
                {
                    CurrentServerType = ServerType.Preview;
                }
                else
                {
                    CurrentServerType = ServerType.Update;
                }
                
            }
        }
        else
        {
            CurrentServerType = ServerType.Error;
        }
        serverCB(CurrentServerType);
    }

    /// <summary>
    /// Returns true when the app version is at least the given version, comparing numeric parts
    /// left to right. For example, server "1.2" and app "1.3" give true at the second part, while
    /// server "1.2.1" and app "1.2" give false.
    /// </summary>
    public static bool StringVersionCheck(string versionString)
    {
        string[] newVersion = versionString.Split('.');
        string[] currentVersion = Application.version.Split('.');

        for (int i = 0; i < newVersion.Length; i++)
        {
            int newValue = int.Parse(newVersion[i]);
            // App parts beyond its length count as 0.
            int currentValue = i < currentVersion.Length ? int.Parse(currentVersion[i]) : 0;
            if (newValue > currentValue)
            {
                return false;
            }
            else if (newValue < currentValue)
            {
                return true;
            }
        }

        // Every compared part is equal, so the result is true. Extra app parts are never examined,
        // so server "1.2" and app "1.2.5" give true.
        return true;
    }

    public enum ServerType
    {
        Update = 0,
        Preview = 1,
        Live = 2,
        Review = 3,
        Error = 4
    }
}
