/*
 * Wraps Google Play Games sign-in as a lazily created singleton that survives scene loads. SignIn
 * configures and activates the platform and authenticates the local user. After a two-second wait
 * it asks for a server auth code, starting over whenever the code comes back empty. CheckLogin
 * gates GetUserInfo and IsLogged on the user being authenticated, and signs out and reports code
 * 41 otherwise. Player pictures load through Unity's Social API and are cached as Sprites per id.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GooglePlugin : MonoBehaviour
{
    public static GooglePlugin s_instance = null;

    private PlayGamesClientConfiguration config;

    private Dictionary<string, Sprite> pictureCache = new Dictionary<string, Sprite>();

    public static GooglePlugin Instance
    {
        get
        {
            if (s_instance == null)
            {
                GameObject go = new GameObject("GooglePlugin");
                s_instance = go.AddComponent<GooglePlugin>();
                DontDestroyOnLoad(go);
            }

            return s_instance;
        }
    }

    public struct UserInfo
    {
        public string googleId;
        public string displayName;
    }

    /// <summary>
    /// Once CheckLogin passes, reads the display name and id from the platform synchronously; no
    /// network request is made here.
    /// </summary>
    public void GetUserInfo(System.Action<UserInfo> userInfoCB, System.Action<int> errorCB = null)
    {
        CheckLogin(delegate ()
        {
            UserInfo userInfo = new UserInfo();
            userInfo.displayName = PlayGamesPlatform.Instance.GetUserDisplayName();
            userInfo.googleId = PlayGamesPlatform.Instance.GetUserId();
            userInfoCB(userInfo);
        }, delegate (int code)
        {
            if (errorCB != null)
            {
                errorCB(code);
            }
        });
    }

    /// <summary>
    /// On every call, rebuilds the configuration (email, server auth code and ID token) and
    /// activates Play Games as Unity's Social platform. activateCB then runs synchronously.
    /// </summary>
    public void Activate(System.Action activateCB)
    {
        config = new PlayGamesClientConfiguration.Builder().RequestEmail().RequestServerAuthCode(false).RequestIdToken().Build();
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();

        activateCB();
    }

    public void SignIn(System.Action<bool, string> loginSuccessCB)
    {
        Activate(delegate ()
        {
            Social.localUser.Authenticate(delegate (bool success)
            {
                if (success)
                {
                    StartCoroutine(TrySignIn(loginSuccessCB));
                }
                else
                {
                    loginSuccessCB(false, string.Empty);
                }
            });
        });
    }

    /// <summary>
    /// An empty auth code restarts the whole SignIn, including Activate and Authenticate. Retries
    /// therefore repeat until a code arrives or authentication fails.
    /// </summary>
    private IEnumerator TrySignIn(System.Action<bool, string> loginSuccessCB)
    {
        yield return new WaitForSeconds(2);
        PlayGamesPlatform.Instance.GetAnotherServerAuthCode(true, delegate (string authCode)
        {
            if (string.IsNullOrEmpty(authCode))
            {
                SignIn(loginSuccessCB);
            }
            else
            {
                loginSuccessCB(true, authCode);
            }
        });
    }

    public void GetPicture(string googleId , DisposableAction<Sprite> pictureCB)
    {
        if (pictureCache.ContainsKey(googleId) && pictureCache[googleId] != null)
        {
            pictureCB.Run(pictureCache[googleId]);
        }
        else
        {
            Social.LoadUsers(new string[] { googleId }, delegate (IUserProfile[] users)
            {
                StartCoroutine(GetUserPicture(googleId, users, pictureCB));
            });
        }
        
    }

    /// <summary>
    /// Polls each frame until a profile's image is loaded, then caches it and delivers it. All
    /// profiles are stored under the requested id, so with several profiles the last one stays
    /// cached and pictureCB runs once per profile. An empty array calls nothing.
    /// </summary>
    private IEnumerator GetUserPicture(string googleId, IUserProfile[] users, DisposableAction<Sprite> pictureCB)
    {
        foreach (IUserProfile user in users)
        {
            while (!user.image)
            {
                yield return null;
            }
            Texture2D texture = user.image;
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            pictureCache[googleId] = sprite;
            pictureCB.Run(sprite);
        }

    }

    /// <summary>
    /// Requires both that Unity's local user is not offline and that Play Games reports
    /// authentication. Otherwise it signs out before passing 41 to error.
    /// </summary>
    public void CheckLogin(System.Action loginSuccessCB, System.Action<int> error)
    {
        if (Social.localUser.state != UserState.Offline && PlayGamesPlatform.Instance.IsAuthenticated())
        {
            loginSuccessCB();
        }
        else
        {
            Logout(delegate()
            {
                error(41);
            });
        }
    }
    public void IsLogged(System.Action<bool> loggedCB)
    {
        CheckLogin(delegate ()
        {
            loggedCB(true);
        }, delegate (int code)
        {
            loggedCB(false);
        });
    }

    public void Logout(System.Action logoutCB)
    {
        PlayGamesPlatform.Instance.SignOut();
        logoutCB();
    }
}
