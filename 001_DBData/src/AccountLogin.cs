/*
 * Drives startup sign-in: Awake shows the loading screen and asks VersionManager which server to
 * use. Error retries the query, Update shows a blocking message that opens the store link, and any
 * other result sets GameSparksSettings for that server. StartRoutine then waits for GameSparks and
 * Localization, loads languages and re-runs the login kind saved in PlayerPrefs under
 * LastLoginKey, or shows the account panel if none is saved. Each successful auth saves its kind
 * and calls CompleteLogin. Each failure returns to the panel, which resets the saved kind.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using Firebase.Analytics;
using Facebook.Unity;

public class AccountLogin : MonoBehaviour {
    /// <summary>
    /// Stored as an int in PlayerPrefs. NOT_CONNECTED is 0, the same value GetInt returns when the
    /// key is missing, so a first launch falls through to the account panel.
    /// </summary>
    public enum LoginKind {NOT_CONNECTED, FACEBOOK_LOGIN, GUEST_LOGIN, GOOGLE_LOGIN};
    public const string LastLoginKey = "AccountLogin_LastLogin";

    public MVCApplication application;
    public Settings settings;
    public Loading m_loading;
    public Button m_gpButton, m_fbButton;
    public GameObject m_pnlAccount;
	bool hasEvent;   
    public Canvas m_canvas;

    void Awake() {
        // The returned application replaces the field, and it must be set before the next line
        // reads scenesManager from it.
        application = application.AwakeApplication();
        m_canvas.worldCamera = application.scenesManager.loadingOverlay.loadingCamera;
        ShowLoading();

        FirstConnection();

        // PreviewBuild is read as it stands during Awake, not after FirstConnection's callback
        // changes it.
        if (!GameSparksSettings.PreviewBuild)
        {
            application.ReporterObject.gameObject.Deactivate(); // Bugs
        }

        // Removed again in OnDestroy so the static event keeps no reference to a destroyed
        // component.
        SoundManager.OnSoundManagerStartedEvent += StartMusic;

    }

    void StartMusic()
    {
        SoundManager.instance.PlayBGMusic("Music_Battle");
    }

    public void FirstConnection()
    {
        StartCoroutine(VersionManager.GetServer(server =>
        {
            // The server type is stored on the application before branching, including Error and
            // Update results.
            application.server = server;

            if(server == VersionManager.ServerType.Error)
            {
                // An Error result starts the whole GetServer coroutine again, and this repeats for
                // as long as Error comes back.
                FirstConnection();
            }
            else if(server == VersionManager.ServerType.Update)
            {
                // No user is authenticated on this path, so languages load with an empty user id.
                // The message's action only opens the store link, and login never continues.
                Localization.Instance.LoadLanguages((int)settings.GetCurrentLanguage(), string.Empty, () => {
                    Localization.Instance.SwitchLanguage((int)settings.GetCurrentLanguage());
                    application.scenesManager.loadingOverlay.ShowConnectionFailDontClose(Localization.Instance.GetText("network_updateVersion"), () => { Application.OpenURL(Constants.StoreLink); });
                });  
            }
            else
            {
                // Each non-error server type writes its own credentials and build flags before
                // StartRoutine begins waiting for the GameSparks instance.
                if(server == VersionManager.ServerType.Preview)
                {
                    GameSparksSettings.ApiKey = "YOUR_API_KEY";
                    GameSparksSettings.ApiSecret = "YOUR_API_SECRET";
                    GameSparksSettings.Credential = "device";
                    GameSparksSettings.PreviewBuild = true;
                    GameSparksSettings.DebugBuild = true;
                }
                if (server == VersionManager.ServerType.Live)
                {
                    GameSparksSettings.ApiKey = "YOUR_API_KEY";
                    GameSparksSettings.ApiSecret = "YOUR_API_SECRET";
                    GameSparksSettings.Credential = "device";
                    GameSparksSettings.PreviewBuild = false;
                    GameSparksSettings.DebugBuild = false;
                }
                if (server == VersionManager.ServerType.Review)
                {
                    GameSparksSettings.ApiKey = "YOUR_REVIEW_API_KEY";
                    GameSparksSettings.ApiSecret = "YOUR_REVIEW_API_SECRET"; 
                    GameSparksSettings.Credential = "device";
                    GameSparksSettings.PreviewBuild = false;
                    GameSparksSettings.DebugBuild = false;
                }

                StartCoroutine(StartRoutine());
            }
            
        }));
    }

    IEnumerator StartRoutine()
    {
        // GamesparksPlugin.Instance.UserID is read below, so the GameSparks instance has to be
        // ready first.
        yield return StartCoroutine(GamesparksPlugin.Instance.WaitGameSparksInstance());

        // Polls once per frame until the Localization singleton exists.
        while (Localization.Instance == null)
        {
            yield return null;
        }
        // settings.Initialize, the language switch and the login choice all run only after the
        // languages have loaded.
        Localization.Instance.LoadLanguages((int)settings.GetCurrentLanguage(), GamesparksPlugin.Instance.UserID, () =>
        {
            settings.Initialize();
            Localization.Instance.SwitchLanguage((int)settings.GetCurrentLanguage());
            GameSparksInitEvent();
        });
    }

    void GameSparksInitEvent()
    {
        // Reads the saved kind. For example, 2 maps to GUEST_LOGIN and calls GuestAuth. A missing
        // key gives 0, which shows the panel.
        LoginKind ppLogin = (LoginKind)PlayerPrefs.GetInt(LastLoginKey);
        if (ppLogin == LoginKind.GUEST_LOGIN)
        {
            GuestAuth();
        }
        else if (ppLogin == LoginKind.FACEBOOK_LOGIN)
        {
            FBAuth();
        }
		else if (ppLogin == LoginKind.GOOGLE_LOGIN) {
			GPAuth ();
        }
        else
        {
            ShowAccountPnl();
        }
    }

    void OnDestroy()
    {
        SoundManager.OnSoundManagerStartedEvent -= StartMusic;
        StopAllCoroutines();
    }  

    #region Authentication

    public void ShowLoading()
    {
        FlowManager.SetScreen(FlowManager.screen.Loading);
        application.scenesManager.loadingOverlay.ShowFullScreenLoading(showLoading: false);
        // Sets the progress to 5 and hides the login panel while an attempt is in flight.
        application.scenesManager.loadingOverlay.SetLoadingPercentage(5);
        m_pnlAccount.SetActive(false);
    }

    public void ShowAccountPnl()
    {
        FlowManager.SetScreen(FlowManager.screen.AccountLogin);
        application.scenesManager.loadingOverlay.ShowFullScreenLoading(showLoading: false);
        // Every failed login path ends here. Writing 0 clears the saved kind, so the next launch
        // does not retry that login.
        PlayerPrefs.SetInt(LastLoginKey, 0);
        m_pnlAccount.SetActive(true);
    }

    public void GuestAuth()
    {
        ShowLoading();
		// Guest login activates GooglePlugin first. GameSparks then reports a plain success flag.
		GooglePlugin.Instance.Activate( () => {
			GamesparksPlugin.Instance.Authenticate(auth => {
                if (auth)
				{
        			PlayerPrefs.SetInt(LastLoginKey, (int)LoginKind.GUEST_LOGIN);
					CompleteLogin();
				}
				else
				{
					ShowAccountPnl();
				}
			});
		});
    }

    public void GPAuth()
    {
        ShowLoading();
        // The sign-in result code is handed to AuthenticateGP. If the server rejects it, the user
        // is logged out of Google before the panel is shown.
        GooglePlugin.Instance.SignIn((success, code) =>
        {
            if (success)
            {
                GamesparksPlugin.Instance.AuthenticateGP(code, true, () =>
                {
                    PlayerPrefs.SetInt(LastLoginKey, (int)LoginKind.GOOGLE_LOGIN);
                    CompleteLogin();
                }, error =>
                {
                    GooglePlugin.Instance.Logout(() => { ShowAccountPnl(); });
                });
            }
            else
            {
                ShowAccountPnl();
            }
        });
    }

    public void FBAuth()
    {
        ShowLoading();
        // Facebook login also activates GooglePlugin before asking FacebookPlugin for a token.
        GooglePlugin.Instance.Activate(() =>
        {
            FacebookPlugin.Instance.Login((success, token) =>
            {
                if (success)
                {
                    GamesparksPlugin.Instance.AuthenticateFB(token, true, () =>
                    {
                        PlayerPrefs.SetInt(LastLoginKey, (int)LoginKind.FACEBOOK_LOGIN);
                        CompleteLogin();
                    }, error =>
                    {
                        // A rejected token logs the user out of Facebook, so the panel starts from
                        // a clean state.
                        FacebookPlugin.Instance.Logout(() => { ShowAccountPnl(); });
                    });
                }
                else
                {
                    ShowAccountPnl();
                }
            });
        });
    }

    public void CompleteLogin()
    {
        // Records the server kind and the Facebook and Google states as analytics properties. Both
        // Facebook callbacks record the actual FB.IsLoggedIn value.
        FirebaseAnalytics.SetUserProperty("server", GameSparksSettings.PreviewBuild ? "preview" : "live");
        FacebookPlugin.Instance.CheckLogin(() =>
        {
            FirebaseAnalytics.SetUserProperty("facebook", FB.IsLoggedIn.ToString());
        }, code =>
        {
            FirebaseAnalytics.SetUserProperty("facebook", FB.IsLoggedIn.ToString());
        });

        GooglePlugin.Instance.CheckLogin(() =>
        {
            FirebaseAnalytics.SetUserProperty("google", "true");
        }, code =>
        {
            FirebaseAnalytics.SetUserProperty("google", "false");
        });

        // Starts loading right away, without waiting for the login checks above to answer.
        Loading.StartLoading();
    }

    #endregion
}
