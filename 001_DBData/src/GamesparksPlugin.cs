/*
 * Wraps the GameSparks client as a lazily created singleton that survives scene loads, logs the
 * player in (by device, Google Play or Facebook) and sends server script events. The Instance
 * getter builds the object once and wires SDK callbacks that record availability and the signed-in
 * user id, start or stop a disconnect watcher coroutine, and register the push token. Every data
 * call builds a request and passes it through SendGenericRequest. That method shares one
 * loading-overlay timer across requests, retries slow-script errors, and calls CloseConnection on
 * unhandled failures. CloseConnection clears the session state and then either reloads the loading
 * scene directly or first shows a localized failure popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GameSparks;
using GameSparks.Api;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using GooglePlayGames;
using Firebase.Messaging;

public class GamesparksPlugin : MonoBehaviour {
    public delegate void GamesparksInit();
    public delegate void AlreadyAuthenticated(bool authenticated);

    private static GamesparksPlugin s_instance = null;

    /// <summary>
    /// Incremented once per send in SendGenericRequest and never decremented, so it counts the
    /// sends made over the object's lifetime.
    /// </summary>
    [SerializeField]
    private int _requests = 0;

    /// <summary>
    /// Raised by CloseConnection before the session state is cleared, and only when the connection
    /// was marked available.
    /// </summary>
    public static Action OnDisconnect;

    public string UserID { get { return m_userID; } }
    public bool Available { get { return m_available; } }
    public bool ShowingError { get; private set; } = false;



    /// <summary>
    /// Set true by the availability event and cleared only by CloseConnection; it gates success
    /// callbacks and makes CloseConnection run once per session.
    /// </summary>
    private bool m_available = false;
    /// <summary>
    /// Seconds to wait before the loading overlay appears; used by both RequestTimer and
    /// DisconnectRoutine.
    /// </summary>
    private int connectingTimer = 5;
    /// <summary>
    /// Passed as the maximum response time in milliseconds, so 40000 means 40 seconds.
    /// </summary>
    private int timeoutLimit = 40000;
    /// <summary>
    /// tries starts at 1, so a "Long running script" error is resent at tries 1 and 2, giving at
    /// most three sends.
    /// </summary>
    private int triesLimit = 3;
    /// <summary>
    /// True while DisconnectRoutine runs, which stops a repeated unavailable event from starting a
    /// second watcher.
    /// </summary>
    private bool tryToReconnect;
    private Coroutine m_dcRoutine = null;
    /// <summary>
    /// Each send stops and clears earlier timers before adding its own, so this list holds at most
    /// one running timer.
    /// </summary>
    private List<Coroutine> m_requestRoutines = new List<Coroutine>();
    private string m_userID = string.Empty;
    private GamesparksListener gsListener = new GamesparksListener();

    #region Static


    /// <summary>
    /// The first access creates the GameObject with the SDK component and this plugin, then
    /// subscribes the SDK handlers; the handlers go through s_instance, so they act on the current
    /// instance.
    /// </summary>
    public static GamesparksPlugin Instance {
        get {
            if (s_instance == null) {
                var go = new GameObject("GamesparksPlugin");
                go.AddComponent<GameSparksUnity>();
                s_instance = go.AddComponent<GamesparksPlugin>();

                // A false event does not clear m_available. Loss and recovery are handled only
                // once a user id is known: a loss starts the watcher, and a recovery stops it.
                GS.GameSparksAvailable += delegate (bool available) {
                    if (available) {
                        s_instance.m_available = available;
                    }
                    if (!string.IsNullOrEmpty(s_instance.m_userID)) {
                        if (!available) {
                            if (!s_instance.tryToReconnect) {
                                // Any leftover watcher handle is stopped before the new one
                                // replaces it.
                                if (s_instance.m_dcRoutine != null) {
                                    s_instance.StopCoroutine(s_instance.m_dcRoutine);
                                }
                                s_instance.m_dcRoutine = s_instance.StartCoroutine(s_instance.DisconnectRoutine());
                            }
                        }
                        else {
                            s_instance.StopReconnecting();
                        }
                    }
                };

                GS.GameSparksAuthenticated += delegate (string userId) {
                    if (!string.IsNullOrEmpty(userId)) {
                        // Empty ids are ignored; a first or changed id is stored, any watcher is
                        // stopped, and a handler is added so FCM tokens are registered for this
                        // player, with the response discarded.
                        if (userId != s_instance.m_userID || string.IsNullOrEmpty(s_instance.m_userID)) {
                            s_instance.m_userID = userId;
                            s_instance.StopReconnecting();

                            FirebaseMessaging.TokenReceived += delegate (object sender, TokenReceivedEventArgs token) {
                                new PushRegistrationRequest()
                                    .SetDeviceOS("FCM")
                                    .SetPushId(token.Token)
                                    .Send((r2) => { });
                            };
                        }
                    }
                };

                // A server-ended session goes through the normal close path with the
                // SessionTerminated popup.
                SessionTerminatedMessage.Listener += (message) => {
                    s_instance.CloseConnection(false, CloseType.SessionTerminated);
                };

                GameObject.DontDestroyOnLoad(go);
            }
            return s_instance;
        }
    }

    /// <summary>
    /// The Instance getter creates the plugin, so the first loop ends at once; the real wait is for
    /// the SDK instance.
    /// </summary>
    public IEnumerator WaitGameSparksInstance() {
        while (Instance == null) {
            yield return null;
        }
        while (GS.Instance == null) {
            yield return null;
        }
    }

    public bool IsAuthenticated() {
        return GS.Authenticated;
    }

    /// <summary>
    /// CloseConnection removes this subscription, so it must be called again after each new
    /// session; calling it twice adds the handler twice.
    /// </summary>
    public void SetMsgListener() {
        ScriptMessage.Listener += gsListener.ScriptMessage;
    }

    public void AuthenticateGP(string code, bool canSwitch, System.Action authCB, Action<AuthenticationResponse> errorCB) {
        // Casting Social.localUser throws InvalidCastException unless Google Play Games is the
        // active social platform. When canSwitch is false, the server reports an error instead of
        // switching players.
        new GooglePlayConnectRequest().SetCode(code)
            .SetDisplayName(((PlayGamesLocalUser)Social.localUser).userName)
            .SetSyncDisplayName(true)
            .SetDoNotLinkToCurrentPlayer(false)
            .SetRedirectUri("https://www.gamesparks.com/oauth2callback")
            .SetSwitchIfPossible(true)
            .SetErrorOnSwitch(!canSwitch)
            .Send((response) => {
                if (!response.HasErrors) {
                    authCB();
                }
                else {
                    errorCB(response);
                }
            });
    }

    public void AuthenticateFB(string accessToken, bool canSwitch, System.Action authCB, Action<AuthenticationResponse> errorCB) {
        new FacebookConnectRequest().SetAccessToken(accessToken)
            .SetDoNotLinkToCurrentPlayer(false)
            .SetSwitchIfPossible(true)
            .SetErrorOnSwitch(!canSwitch)
            .Send((response) => {
                if (!response.HasErrors) {
                    authCB();
                }
                else {
                    errorCB(response);
                }
            });
    }

    /// <summary>
    /// Facebook and then Google are logged out before device login, so the device session starts
    /// without a social link.
    /// </summary>
    public void Authenticate(Action<bool> authCB) {
        FacebookPlugin.Instance.Logout(() => {
            GooglePlugin.Instance.Logout(() => {
                EndAuthenticate(authCB);
            });
        });
    }

    /// <summary>
    /// Device login; if the server's script data shows that the account is linked to a Facebook or
    /// Google id, the stored key is cleared, the session is closed as a switch, and the whole
    /// Authenticate chain runs again, passing on its result.
    /// </summary>
    public void EndAuthenticate(Action<bool> authCB) {
        ExtendedDeviceAuthentication login = new ExtendedDeviceAuthentication();
        login.SetGUID();
        login.Send((response) => {
            if (response.HasErrors) {
                authCB(false);
            }
            else {
                if (response.ScriptData != null) {
                    if (response.ScriptData.ContainsKey("FacebookId") && !string.IsNullOrEmpty(response.ScriptData.GetString("FacebookId")) ||
                       response.ScriptData.ContainsKey("GoogleId") && !string.IsNullOrEmpty(response.ScriptData.GetString("GoogleId"))) {
                        PlayerPrefs.DeleteKey("GameSpakrs_GUID");
                        // CloseConnection does nothing when the connection is not marked
                        // available, so the scene reload only happens for a live session.
                        CloseConnection(true, CloseType.UNKNOWN);
                        Authenticate((bool success) => {
                            authCB(success);
                        });
                        return;
                    }
                }
                // Success is also reported when there is no script data or neither social id is
                // set.
                authCB(true);
            }
        });
    }

    /// <summary>
    /// These overloads attach the current UserID as "id"; if it is empty, SendGenericRequest closes
    /// the connection and neither callback runs.
    /// </summary>
    public void SendRequest(string scriptName, int intValue, Action<LogEventResponse> logSuccess, Action<string> logError) {
        var request = new LogEventRequest()
            .SetEventKey(scriptName)
            .SetEventAttribute("id", UserID)
            .SetEventAttribute("intValue", intValue);
        SendGenericRequest(request, logSuccess, logError);
    }

    public void SendRequest(string scriptName, int intValue1, int intValue2, Action<LogEventResponse> logSuccess, Action<string> logError) {
        var request = new LogEventRequest()
            .SetEventKey(scriptName)
            .SetEventAttribute("id", UserID)
            .SetEventAttribute("intValue1", intValue1)
            .SetEventAttribute("intValue2", intValue2);
        SendGenericRequest(request, logSuccess, logError);
    }


    public void SendRequest(string scriptName, string target, int intValue, Action<LogEventResponse> logSuccess, Action<string> logError) {
        var request = new LogEventRequest()
            .SetEventKey(scriptName)
            .SetEventAttribute("id", UserID)
            .SetEventAttribute("target", target)
            .SetEventAttribute("intValue", intValue);
        SendGenericRequest(request, logSuccess, logError);
    }

    public void SendRequest(string scriptName, string target, int intValue1, int intValue2, Action<LogEventResponse> logSuccess, Action<string> logError) {
        var request = new LogEventRequest()
            .SetEventKey(scriptName)
            .SetEventAttribute("id", UserID)
            .SetEventAttribute("target", target)
            .SetEventAttribute("intValue1", intValue1)
            .SetEventAttribute("intValue2", intValue2);
        SendGenericRequest(request, logSuccess, logError);
    }

    public void SendStrToDB(string scriptName, string key, string value, Action<LogEventResponse> logSuccess, Action<string> logError) {
        var request = new LogEventRequest()
            .SetEventKey(scriptName)
            .SetEventAttribute("id", UserID)
            .SetEventAttribute("key", key)
            .SetEventAttribute("value", value);
        SendGenericRequest(request, logSuccess, logError);
    }

    /// <summary>
    /// Convert.ToInt64 rounds to the nearest integer with ties to even, so 2.5 becomes 2 and 3.7
    /// becomes 4; values outside the long range throw before anything is sent.
    /// </summary>
    public void SendNumToDB(string scriptName, string key, double value, Action<LogEventResponse> logSuccess, Action<string> logError) {
        var request = new LogEventRequest()
            .SetEventKey(scriptName)
            .SetEventAttribute("id", UserID)
            .SetEventAttribute("key", key)
            .SetEventAttribute("value", Convert.ToInt64(value));
        SendGenericRequest(request, logSuccess, logError);
    }

    public void SendJsonTODB(string scriptName, GSRequestData json, Action<LogEventResponse> logSuccess, Action<string> logError = null) {
        var request = new LogEventRequest()
            .SetEventKey(scriptName)
            .SetEventAttribute("id", UserID)
            .SetEventAttribute("json", json);
        SendGenericRequest(request, logSuccess, logError);
    }

    /// <summary>
    /// Takes an explicit player id instead of UserID; an empty id still triggers the close check.
    /// </summary>
    public void SendJsonTODB(string userId, string scriptName, GSRequestData json, Action<LogEventResponse> logSuccess, Action<string> logError) {
        var request = new LogEventRequest()
            .SetEventKey(scriptName)
            .SetEventAttribute("id", userId)
            .SetEventAttribute("json", json);
        SendGenericRequest(request, logSuccess, logError);
    }

    public void SendRequest(string scriptName, Action<LogEventResponse> logSuccess, Action<string> logError) {
        var request = new LogEventRequest().SetEventKey(scriptName).SetEventAttribute("id", UserID);
        SendGenericRequest(request, logSuccess, logError);
    }

    public void GetFromDB(string scriptName, string key, Action<LogEventResponse> logSuccess, Action<string> logError) {
        var request = new LogEventRequest().SetEventKey(scriptName).SetEventAttribute("id", UserID).SetEventAttribute("key", key);
        SendGenericRequest(request, logSuccess, logError);
    }

    public void GetFromDB(string userId, string scriptName, string key, Action<LogEventResponse> logSuccess, Action<string> logError) {
        var request = new LogEventRequest().SetEventKey(scriptName).SetEventAttribute("id", userId).SetEventAttribute("key", key);
        SendGenericRequest(request, logSuccess, logError);
    }

    /// <summary>
    /// No "id" attribute is set, so the empty-id check is skipped and this works without a
    /// signed-in user id.
    /// </summary>
    public void GetRawFromDB(string scriptName, Action<LogEventResponse> logSuccess, Action<string> logError) {
        var request = new LogEventRequest().SetEventKey(scriptName);
        SendGenericRequest(request, logSuccess, logError);
    }

    /// <summary>
    /// Here "id" comes from the caller, so an empty value closes the connection.
    /// </summary>
    public void GetRawFromDB(string scriptName, string id, Action<LogEventResponse> logSuccess, Action<string> logError = null) {
        var request = new LogEventRequest().SetEventAttribute("id", id).SetEventKey(scriptName);
        SendGenericRequest(request, logSuccess, logError);
    }

    public void GetRawFromDB(string scriptName, GSRequestData json, Action<LogEventResponse> logSuccess, Action<string> logError = null) {
        var request = new LogEventRequest().SetEventAttribute("json", json).SetEventKey(scriptName);
        SendGenericRequest(request, logSuccess, logError);
    }

    public void GetRawFromDB(string scriptName, List<string> ids, Action<LogEventResponse> logSuccess, Action<string> logError) {
        var request = new LogEventRequest().SetEventKey(scriptName).SetEventAttribute("strList", ids);
        SendGenericRequest(request, logSuccess, logError);
    }

    public void GetLeaderboard(string lbName, Action<LeaderboardDataResponse> logSuccess, Action<string> logError = null) {
        // Always asks for 20 entries and carries no "id", so it bypasses the empty-id check.
        var request = new LeaderboardDataRequest().SetLeaderboardShortCode(lbName).SetEntryCount(20);
        SendGenericRequest(request, logSuccess, logError);
    }

    /// <summary>
    /// Shared send path; tries counts attempts for the slow-script retry, and a retry passes the
    /// same request and callbacks back through here.
    /// </summary>
    private void SendGenericRequest<IN, OUT>(GSTypedRequest<IN, OUT> request, Action<OUT> successResponse, Action<string> errorResponse, int tries = 1)
        where IN : GSTypedRequest<IN, OUT>
        where OUT : GSTypedResponse {
        // An empty "id" means the session was cleared, so the connection is closed and no callback
        // is invoked.
        if (request.JSONData.ContainsKey("id") && string.IsNullOrEmpty(request.JSONData["id"].ToString())) {
            Debug.LogWarning("Player was disconnected: Empty id.");
            CloseConnection();
            return;
        }

        // Only the newest request's timer may show the overlay; any response later clears all
        // timers.
        foreach (var requestRoutine in m_requestRoutines) {
            StopCoroutine(requestRoutine);
        }
        m_requestRoutines.Clear();
        m_requestRoutines.Add(StartCoroutine(RequestTimer()));
        _requests++;
        request.SetMaxResponseTimeInMillis(timeoutLimit);
        request.Send((response) => {
            try {
                // With an error handler, timers are stopped, the overlay is dismissed and the
                // error JSON is passed on; without one, the throw routes the failure to the catch
                // block.
                if (response.HasErrors) {
                    if (errorResponse != null) {
                        foreach (var requestRoutine in m_requestRoutines) {
                            StopCoroutine(requestRoutine);
                        }
                        m_requestRoutines.Clear();
                        MVCApplication.instance.scenesManager.loadingOverlay.DismissOverlay();
                        errorResponse.Invoke(response.Errors.JSON);
                    }
                    else {
                        throw new System.Exception(response.Errors.JSON);
                    }
                }
                else if (m_available) {
                    foreach (var requestRoutine in m_requestRoutines) {
                        StopCoroutine(requestRoutine);
                    }
                    m_requestRoutines.Clear();
                    MVCApplication.instance.scenesManager.loadingOverlay.DismissOverlay();
                    successResponse.Invoke(response);
                }
            }
            catch (Exception e) {
                // The catch also receives exceptions thrown by the callbacks themselves. With a
                // slow-script message, tries 1 resends as 2, 2 resends as 3, and 3 falls through
                // to the close.
                if (tries < triesLimit && response.Errors != null && response.Errors.ContainsKey("message") && response.Errors.GetString("message").Contains("Long running script")) {
                    SendGenericRequest(request, successResponse, errorResponse, ++tries);
                }
                else {
                    // The failure is logged to Firebase Analytics, AnalyticsPlugin and the
                    // console; the close type becomes WrongVersion when the exception text
                    // contains "WRONGVERSION".
                    var message = request.JSONString + " : " + e;
                    Firebase.Analytics.FirebaseAnalytics.LogEvent("ERROR", new Firebase.Analytics.Parameter("message", message));
                    AnalyticsPlugin.LogError("Error", message, LogType.Error);
                    Debug.LogWarning(message);
                    CloseConnection(closeType: e.Message.Contains("WRONGVERSION") ? CloseType.WrongVersion : CloseType.UNKNOWN);
                }
            }
        });
    }

    /// <summary>
    /// Shows the overlay once a response has taken connectingTimer seconds; SendGenericRequest
    /// stops this timer when a response arrives. The Seconds component equals whole elapsed seconds
    /// for waits under a minute.
    /// </summary>
    private IEnumerator RequestTimer() {
        DateTime requestTime = DateTime.UtcNow;
        while ((DateTime.UtcNow - requestTime).Seconds < connectingTimer) {
            yield return null;
        }
        MVCApplication.instance.scenesManager.loadingOverlay.ShowOverlay();
    }

    /// <summary>
    /// After connectingTimer seconds it calls ShowOverlay on every frame until StopReconnecting
    /// stops the coroutine.
    /// </summary>
    private IEnumerator DisconnectRoutine() {
        tryToReconnect = true;
        DateTime dc = DateTime.UtcNow;
        while (tryToReconnect) {
            yield return null;
            if ((DateTime.UtcNow - dc).TotalSeconds >= connectingTimer) {
                MVCApplication.instance.scenesManager.loadingOverlay.ShowOverlay();
            }
        }
    }

    /// <summary>
    /// Chooses which message CloseConnection shows; WrongVersion gets a popup that cannot be
    /// closed.
    /// </summary>
    public enum CloseType {
        UNKNOWN,
        ConnectionLost,
        WrongVersion,
        SessionTerminated,
    }

    /// <summary>
    /// Returns at once when not available, so repeated failures produce one popup. Listeners are
    /// notified before the user id and availability are cleared.
    /// </summary>
    public void CloseConnection(bool switching= false, CloseType closeType = CloseType.UNKNOWN) {
        if (!m_available) {
            return;
        }
        if (OnDisconnect != null) {
            OnDisconnect();
        }
        SoundManager.instance.StopAllSounds();
        ScriptMessage.Listener -= gsListener.ScriptMessage;
        m_available = false;
        m_userID = string.Empty;
        StopReconnecting();
        foreach (var requestRoutine in m_requestRoutines) {
            StopCoroutine(requestRoutine);
        }
        SocialManager.instance.ResetSocial();
        // A switch reloads the loading scene with GS.Reset and shows no popup.
        if (switching) {
                MVCApplication.instance.ResetStart();
                MVCApplication.instance.scenesManager.LoadScene(Scenes.Loading, true, GS.Reset);
        }
        else {
            ShowingError = true;
            if (closeType == CloseType.WrongVersion) {
                // The popup's action opens the store link.
                MVCApplication.instance.scenesManager.loadingOverlay.ShowConnectionFailDontClose(Localization.Instance.GetText("network_updateVersion"), () => {
                    Application.OpenURL(Constants.StoreLink);
                });
            }
            else {
                string key;
                switch (closeType) {
                    case CloseType.ConnectionLost: key = "network_connecting"; break;
                    case CloseType.SessionTerminated: key = "network_sessionTerminated"; break;
                    default: key = "network_serverError"; break;
                }
                // Touch input is turned off before the popup so that no game interaction runs
                // behind it.
                if (MVCApplication.instance.hudManager && MVCApplication.instance.hudManager.interactionManager) {
                    MVCApplication.instance.hudManager.interactionManager.DisableAllTouches();
                    MVCApplication.instance.hudManager.interactionManager.enabled = false;
                }
                // Confirming clears ShowingError and restarts from the loading scene with
                // GS.Reset.
                MVCApplication.instance.scenesManager.loadingOverlay.ShowConnectionFailedPopup(Localization.Instance.GetText(key), () => {
                    ShowingError = false;
                    MVCApplication.instance.ResetStart();
                    MVCApplication.instance.scenesManager.LoadScene(Scenes.Loading, true, GS.Reset);
                });
            }
        }
    }

    /// <summary>
    /// Does something only while a watcher is running, and also dismisses the overlay that the
    /// watcher may have shown.
    /// </summary>
    private void StopReconnecting() {
        if (m_dcRoutine != null) {
            StopCoroutine(m_dcRoutine);
            m_dcRoutine = null;
            tryToReconnect = false;
            MVCApplication.instance.scenesManager.loadingOverlay.DismissOverlay();
        }
    }

    /// <summary>
    /// Assigning null removes every subscriber to these static SDK events, not only this plugin's.
    /// </summary>
    private void OnDisable() {
        GS.GameSparksAvailable = null;
        GS.GameSparksAuthenticated = null;
        ScriptMessage.Listener = null;
        foreach (var requestRoutine in m_requestRoutines) {
            StopCoroutine(requestRoutine);
        }
    }

    /// <summary>
    /// Resetting s_instance makes the next Instance access build a new object and subscribe again.
    /// </summary>
    private void OnDestroy() {
        GS.GameSparksAvailable = null;
        GS.GameSparksAuthenticated = null;
        ScriptMessage.Listener = null;
        foreach (var requestRoutine in m_requestRoutines) {
            StopCoroutine(requestRoutine);
        }
        s_instance = null;
    }
    #endregion
}
