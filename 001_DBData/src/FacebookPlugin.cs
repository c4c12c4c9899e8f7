/*
 * Wraps the Facebook Unity SDK as a lazily created, scene-persistent singleton that exposes
 * callback-based login, profile, friends, app request, feed sharing and profile picture calls.
 * Every SDK call goes through CheckInit, which starts FB.Init once and queues callers until it
 * finishes. Most calls also pass through CheckLogin, which reports an error code when no user is
 * logged in. Calls that need the current user's id chain GetUserInfo first, so one request may
 * trigger init, a login check, a profile Graph request and then the actual Graph request.
 * Downloaded profile pictures are kept as Sprites in a per-instance cache keyed by Facebook id.
 */
using Facebook.MiniJSON;
using Facebook.Unity;
using Firebase.Analytics;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FacebookPlugin : MonoBehaviour
{
    /// <summary>
    /// Set by the Instance getter and cleared in OnDestroy, so a later Instance access creates a
    /// fresh object.
    /// </summary>
    public static FacebookPlugin s_instance = null;

    /// <summary>
    /// Held per instance, so it is lost when the object is destroyed. Entries are added only after
    /// a successful download.
    /// </summary>
    private Dictionary<string, Sprite> pictureCache = new Dictionary<string, Sprite>();

    /// <summary>
    /// Non-null only while FB.Init is in flight. During that window it holds the callbacks from
    /// every CheckInit call.
    /// </summary>
    private List<System.Action> pendingInit = null;

    /// <summary>
    /// Creates a new GameObject carrying this component on first access and marks it
    /// DontDestroyOnLoad so it survives scene loads.
    /// </summary>
    public static FacebookPlugin Instance
    {
        get
        {
            if (s_instance == null)
            {
                GameObject go = new GameObject("FacebookPlugin");
                s_instance = go.AddComponent<FacebookPlugin>();
                DontDestroyOnLoad(go);
            }

            return s_instance;
        }
    }

    /// <summary>
    /// Runs success at once when the SDK is ready. Otherwise the first caller creates the queue and
    /// starts FB.Init, and later callers just append, so Init is started once. For example, three
    /// calls made before init completes leave three callbacks that all run, in order, after
    /// ActivateApp.
    /// </summary>
    private void CheckInit(System.Action success)
    {
        if (!FB.IsInitialized)
        {
            if (pendingInit != null)
            {
                pendingInit.Add(success);
                return;
            }
            pendingInit = new List<System.Action>() { success };
            FB.Init(delegate ()
            {
                FB.ActivateApp();
                // The list is detached and the field cleared before the callbacks run. A callback
                // that calls CheckInit again therefore starts a fresh queue or runs directly,
                // instead of appending to the list being iterated.
                List<System.Action> waiting = pendingInit;
                pendingInit = null;
                foreach (System.Action cb in waiting)
                {
                    cb();
                }
            });
        }
        else
        {
            success();
        }
    }

    /// <summary>
    /// Requires init and then login. When no one is logged in it calls FB.LogOut before passing 21
    /// to error.
    /// </summary>
    public void CheckLogin(System.Action loginSuccessCB, System.Action <int> error)
    {
        CheckInit(delegate ()
        {
            if (FB.IsLoggedIn)
            {
                loginSuccessCB();
            }
            else
            {
                FB.LogOut();
                error(21);
            }
        });
    }

    /// <summary>
    /// Maps CheckLogin onto a bool; the false path still goes through CheckLogin's FB.LogOut.
    /// </summary>
    public void IsLogged(System.Action <bool> loggedCB)
    {
        CheckLogin(delegate ()
        {
            loggedCB(true);
        },delegate(int code)
        {
            loggedCB(false);
        });
    }

    /// <summary>
    /// Opens the login dialog when no one is logged in or the current token lacks user_friends;
    /// otherwise it returns the existing token without user interaction. A result counts as success
    /// only with no error, a non-empty raw result and no cancellation. Failure yields false and an
    /// empty token.
    /// </summary>
    public void Login(System.Action<bool, string> loginSuccessCB)
    {
        CheckInit(delegate ()
        {
            if (!FB.IsLoggedIn || !AccessToken.CurrentAccessToken.Permissions.Contains("user_friends"))
            {
                FB.LogInWithReadPermissions(new List<string>() { "user_friends", "public_profile" }, delegate (ILoginResult result)
                {
                    if (string.IsNullOrEmpty(result.Error) && !string.IsNullOrEmpty(result.RawResult) && !result.Cancelled)
                    {
                        loginSuccessCB(true, AccessToken.CurrentAccessToken.TokenString);
                    }
                    else
                    {
                        loginSuccessCB(false, string.Empty);
                    }
                });
            }
            else
            {
                loginSuccessCB(true, AccessToken.CurrentAccessToken.TokenString);
            }
        });
    }

    /// <summary>
    /// Logs out and runs the callback on both branches, so the callback runs once init completes
    /// whatever the login state.
    /// </summary>
    public void Logout(System.Action loggout)
    {
        CheckLogin(delegate () 
        {
            FB.LogOut();
            loggout();
        },delegate (int error) 
        {
            FB.LogOut();
            loggout();
        });
    }

    public struct UserInfo
    {
        public string facebookId;
        public string displayName;
    }

    /// <summary>
    /// Shortcut that queries the Graph node "me" for the logged-in user.
    /// </summary>
    public void GetUserInfo(System.Action<UserInfo> userInfoCB, System.Action<int> errorCB = null)
    {
        GetUserInfo("me", userInfoCB, errorCB);
    }

    /// <summary>
    /// Requests name, gender and locale for the given id. facebookId in the result is filled from
    /// the current access token, not from the response. Locale and gender are pushed to Firebase
    /// Analytics as user properties when present. A failed Graph call reports 23, and a failed
    /// login check forwards its own code.
    /// </summary>
    public void GetUserInfo(string id, System.Action<UserInfo> userInfoCB, System.Action<int> errorCB = null)
    {
        CheckLogin(delegate () 
        {
            FB.API("/"+id+"?fields=name,gender,locale", HttpMethod.GET, delegate (IGraphResult result)
            {
                if (string.IsNullOrEmpty(result.Error) && !string.IsNullOrEmpty(result.RawResult) && !result.Cancelled)
                {
                    UserInfo userInfo = new UserInfo();
                    IDictionary<string, object> dict = Json.Deserialize(result.RawResult) as IDictionary<string, object>;
                    userInfo.facebookId = AccessToken.CurrentAccessToken.UserId;
                    userInfo.displayName = (string)dict["name"];
                    if (dict.ContainsKey("locale"))
                    {
                        FirebaseAnalytics.SetUserProperty("locale", (string)dict["locale"]);
                    }
                    if (dict.ContainsKey("gender"))
                    {
                        FirebaseAnalytics.SetUserProperty("gender", (string)dict["gender"]);
                    }
                    userInfoCB(userInfo);
                }
                else if (errorCB != null)
                {
                    errorCB(23);
                } 
            });
        }, delegate (int code)
        {
            if (errorCB != null)
            {
                errorCB(code);
            }
        });
    }

    public void GetAccessToken(System.Action<string> accessTokenCB, System.Action<int> errorCB = null)
    {
        CheckLogin(delegate () 
        {
            accessTokenCB(AccessToken.CurrentAccessToken.TokenString);
        }, delegate (int code) 
        {
            if (errorCB != null)
            {
                errorCB(code);
            }  
        });
    }

    /// <summary>
    /// Chains CheckLogin, then GetUserInfo for the current user's id, then a Graph request for that
    /// id's friends. Each entry of the response's data array becomes a UserInfo with name and id. A
    /// failure of the friends call reports 24; earlier failures pass their own code through
    /// errorCB.
    /// </summary>
    public void GetFriends(System.Action<IList<UserInfo>> friendsCB, System.Action<int> errorCB = null)
    {
        CheckLogin(delegate ()
        {
            GetUserInfo(delegate (UserInfo userInfo)
            {
                FB.API(userInfo.facebookId + "/friends", HttpMethod.GET, delegate (IGraphResult result)
                {
                    if (string.IsNullOrEmpty(result.Error) && !string.IsNullOrEmpty(result.RawResult) && !result.Cancelled)
                    {
                        IDictionary<string, object> dict = Json.Deserialize(result.RawResult) as IDictionary<string, object>;
                        IList<object> data = dict["data"] as IList<object>;
                        IList<UserInfo> friends = new List<UserInfo>();
                        foreach (Dictionary<string,object> friendData in data)
                        {
                            UserInfo friend = new UserInfo();
                            friend.displayName = (string)friendData["name"];
                            friend.facebookId = (string)friendData["id"];
                            friends.Add(friend);
                        }
                        friendsCB(friends);
                    }
                    else if (errorCB != null)
                    {
                        errorCB(24);
                    }
                });
            }, errorCB);
        }, errorCB);
    }

    /// <summary>
    /// Calls GetUserInfo first, which ensures init and login, then sends an app request carrying
    /// data to the given ids. Success requires no error, a non-empty raw result and no
    /// cancellation; otherwise errorCB gets 20.
    /// </summary>
    public void SendRequest(IEnumerable<string> ids, string data, Action successCB, Action<int> errorCB = null)
    {
        GetUserInfo(delegate (UserInfo userInfo)
        {
            FB.AppRequest("request", ids, null, null, null, data, string.Empty, delegate (IAppRequestResult result)
            {
                Debug.Log("FB SEND REQUEST : " + result.RawResult);
                if (string.IsNullOrEmpty(result.Error) && !string.IsNullOrEmpty(result.RawResult) && !result.Cancelled)
                {
                    successCB();
                }
                else if (errorCB != null)
                {
                    errorCB(20);
                }
            });
        }, errorCB);
    }

    /// <summary>
    /// Serves a cached Sprite synchronously when one exists; otherwise it starts a download
    /// coroutine, so pictureCB may run now or on a later frame.
    /// </summary>
    public void GetPicture(string facebookId, DisposableAction<Sprite> pictureCB)
    {
        if (pictureCache.ContainsKey(facebookId) && pictureCache[facebookId] != null)
        {
            pictureCB.Run(pictureCache[facebookId]);
            return;
        }

         StartCoroutine(DownloadPicture(facebookId, pictureCB));
    }

    private IEnumerator DownloadPicture(string facebookId, DisposableAction<Sprite> picture)
    {
        yield return null;
        WWW www = new WWW("http://graph.facebook.com/" + facebookId + "/picture?width=100&height=100");
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            Texture2D texture = www.texture;
            // A pivot of Vector2.zero puts the sprite origin at its bottom-left corner, and the
            // rect spans the whole downloaded texture.
            Sprite photo = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            pictureCache[facebookId] = photo;
            picture.Run(photo);
        }
        else
        {
            // On failure only a warning is logged and the picture callback is not run.
            Debug.LogWarning(www.error);
        }
        
    }

    /// <summary>
    /// Issues a Graph DELETE on the request id after GetUserInfo confirms login. onDeleteCB is
    /// called only for a response that passes the usual success test, and then it receives true; a
    /// failed response calls nothing.
    /// </summary>
    public void DeleteRequests(string requestId, System.Action<bool> onDeleteCB = null)
    {
        GetUserInfo(delegate (UserInfo userInfo)
        {
            FB.API(requestId, HttpMethod.DELETE, delegate (IGraphResult result)
            {
                if (string.IsNullOrEmpty(result.Error) && !string.IsNullOrEmpty(result.RawResult) && !result.Cancelled)
                {
                    bool deleted = false;
                    if (string.IsNullOrEmpty(result.Error) && !result.Cancelled)
                    {
                        deleted = true;
                    }

                    if (onDeleteCB != null)
                    {
                        onDeleteCB(deleted);
                    }
                }
            });
        });
    }

    /// <summary>
    /// One pending app request: its Graph id, the data string attached when it was sent, and the
    /// sender's name and id.
    /// </summary>
    public struct Request
    {
        public string id;
        public string data;
        public UserInfo from;
    }
    /// <summary>
    /// Reads the current user's apprequests edge and maps each entry of data to a Request, taking
    /// the sender from the nested from object; a failed call reports 20.
    /// </summary>
    public void GetAppRequests(System.Action<List<Request>> requestCB, System.Action<int> error = null)
    {
        GetUserInfo(delegate (UserInfo userInfo)
        {
            FB.API(userInfo.facebookId + "/apprequests", HttpMethod.GET, delegate (IGraphResult result)
            {
                if (string.IsNullOrEmpty(result.Error) && !string.IsNullOrEmpty(result.RawResult) && !result.Cancelled)
                {
                    IDictionary<string, object> dict = Json.Deserialize(result.RawResult) as IDictionary<string, object>;
                    IList<object> data = dict["data"] as IList<object>;

                    List<Request> requests = new List<Request>();
                    foreach (Dictionary<string, object> reqData in data)
                    {
                        Request req = new Request();
                        req.id = (string)reqData["id"];
                        req.data = (string)reqData["data"];
                        req.from = new UserInfo();
                        req.from.displayName = (string)(reqData["from"] as Dictionary<string, object>)["name"];
                        req.from.facebookId = (string)(reqData["from"] as Dictionary<string, object>)["id"];
                        requests.Add(req);
                    }
                    requestCB(requests);
                }
                else if (error != null)
                {
                    error(20);
                }
            });
        }, error);
    }

    /// <summary>
    /// Needs only init, not login, before opening the feed share dialog. url and pictureUrl are
    /// turned into Uri objects here, so both must be valid absolute URIs or the Uri constructor
    /// throws. Success checks only error and cancellation.
    /// </summary>
    public void PostFacebook(string url, string linkName, string linkCaption, string linkDescription, string pictureUrl, string urlAudioVideo, System.Action response, System.Action<int> error = null)
    {
        CheckInit(delegate ()
        {
            FB.FeedShare(string.Empty, new Uri(url), linkName, linkCaption, linkDescription, new Uri(pictureUrl), urlAudioVideo, delegate (IShareResult result)
            {
                if (string.IsNullOrEmpty(result.Error) && !result.Cancelled)
                {
                    response();
                }
                else if (error != null)
                {
                    error(20);
                }
            });
        });
    }

    /// <summary>
    /// Clears the static reference so that Instance builds a new object instead of returning a
    /// destroyed one.
    /// </summary>
    private void OnDestroy()
    {
        s_instance = null;
    }
}
