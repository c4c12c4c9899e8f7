/*
 * A persistent singleton MonoBehaviour that hosts the current MVCScene and forwards model, view,
 * controller and HUD access to it. It also advances a local copy of server time each frame and
 * calls the update delegates unless paused. Startup runs in order: AfterLogin ("start.one"),
 * CallStart2 ("start.two"), then CallMVCStart. ResetStart clears the flags these set. A queue of
 * startup actions runs one at a time through NextStartupStep, with touches disabled.
 * EndStartupQueue and EndQueueProcess then return from the game-start screen, re-enable touches
 * and refresh roulette state.
 */
using System.Collections;
using System.Collections.Generic;
using GameSparks.RT;
using UnityEngine;
using System;
using Facebook.Unity;
using Firebase.Analytics;
using Firebase.Messaging;
using DBData;

public class MVCApplication : MonoBehaviour
{
    /// <summary>
    /// In the Review and Preview server modes, draws a label along the bottom edge with a font 4%
    /// of screen height. Example: a 1920-pixel screen gives fontSize 76 and the label at y = 1844.
    /// </summary>
    public void OnGUI()
    {
        if (server == VersionManager.ServerType.Review)
        {
            GUIStyle style = new GUIStyle();
            style.fontStyle = FontStyle.Bold;
            style.normal.textColor = Color.white;
            style.fontSize = (int)(Screen.height * 0.04f);
            GUI.Label(new Rect(0, Screen.height - style.fontSize, Screen.width, style.fontSize), "REVIEW server", style);
        }
        else if (server == VersionManager.ServerType.Preview)
        {
            GUIStyle style = new GUIStyle();
            style.fontStyle = FontStyle.Bold;
            style.normal.textColor = Color.red;
            style.fontSize = (int)(Screen.height * 0.04f);
            GUI.Label(new Rect(0, Screen.height - style.fontSize, Screen.width, style.fontSize), "DEV server", style);         
        } 
    }
    public delegate void MVCStart();
    public delegate void MVCUpdate();
    public delegate void MVCFixedUpdate();
    public delegate void PauseGame();

    public static MVCApplication instance;
    public MVCScene curScene;
    public ScenesManager scenesManager;
    public GameStates gameState;
    /// <summary>
    /// Maps each Scenes value to its loaded MVCScene; curScene is the one all forwarding properties
    /// read.
    /// </summary>
    public Dictionary<Scenes, MVCScene> loadedScenes = new Dictionary<Scenes, MVCScene>();
    private bool isGameOver = false;
    public bool pause;
    public Reporter ReporterObject;
    public GameStatus gameStatus = GameStatus.GAMEPLAY_DEFAULT;


    public MVCStart mvcStart;
    public MVCFixedUpdate mvcFixedUpdate;
    public MVCUpdate mvcUpdate;
    public PauseGame pauseGame;
    public JSONManager serverJsonManager;
	public VersionManager.ServerType server;
    public bool StartupRunning;
    /// <summary>
    /// Advanced in Update, so it stays close to the server clock between syncs.
    /// </summary>
    public DateTime serverTime;

    /// <summary>
    /// This and the following forwarding properties dereference curScene, so they need a current
    /// scene.
    /// </summary>
    public InGameObjectReferences inGameObjectReferences
    {
        get { return curScene.inGameObjectReferences; }
    }

    public MVCModel model
    {
        get { return curScene.model; }
    }

    public MVCView view
    {
        get { return curScene.view; }
    }

    public MVCController controller
    {
        get { return curScene.controller; }
    }

    public HUDManager hudManager
    {
        get { return curScene.hudManager; }
    }

    public bool Start1 { get; set; }
    public bool Start2 { get; set; }
    public bool StartCompleted { get; set; }

    /// <summary>
    /// Each action is expected to call NextStartupStep when it is done; otherwise the queue stops
    /// with touches disabled.
    /// </summary>
    public List<System.Action> startupQueue = new List<Action>();

    public bool HasQueue
    {
        get
        {
            if (startupQueue.Count > 0)
                return true;
            else
                return false;
        }
    }

    public bool IsGameOver
    {
        get { return isGameOver; }
        set { isGameOver = value; }
    }

    /// <summary>
    /// A second copy destroys its own GameObject and returns the existing instance. The seed comes
    /// from the clock. Example: minute 30, month 4, second 10 gives 30 * 4 + 10 = 130.
    /// </summary>
    public MVCApplication AwakeApplication()
    {
        if (instance != null && instance != this)
        {
            DestroyImmediate(this.gameObject);
        }
        else
        {
            // Set MultiTouch
            Input.multiTouchEnabled = false;

            // MVCApplication instance
            instance = this;

            DontDestroyOnLoad(this.gameObject);

            UnityEngine.Random.InitState(DateTime.Now.Minute * DateTime.Now.Month + DateTime.Now.Second);
        }
        return instance;
    }

    public void StartScene()
    {
        if (curScene)
        {
            curScene.StartScene();
        }
    }

    public void AfterLogin()
    {
        Notify("start.one");
        Start1 = true;
    }

    public void CallStart2()
    {
        Notify("start.two");
        Start2 = true;
    }

    /// <summary>
    /// mvcStart is invoked without a null check, so at least one handler must be registered first.
    /// </summary>
    public void CallMVCStart()
    {
        mvcStart();
        StartCompleted = true;
    }

    /// <summary>
    /// There are three cases. A non-empty queue that is not running starts: it moves to the
    /// game-start screen, then pops the first action. A running queue is ended, whatever it still
    /// holds. Otherwise there is no queue, so only the end-of-queue refresh runs.
    /// </summary>
    public void StartStartupQueue()
    {
        if (startupQueue.Count > 0 && !StartupRunning)
        {
            StartupRunning = true;
            hudManager.screenNavigationHandler.GoToGameStart(delegate
                {
                    controller.rouletteController.CheckSpinsStatus(false);
                    FlowManager.SetScreen(FlowManager.screen.Roulette);
                    NextStartupStep();
                });
        }
        else if (StartupRunning)
        {
            EndStartupQueue();
            FlowManager.SetScreen(FlowManager.screen.Roulette);
        }
        else
        {
            view.rouletteView.UpdateSliceUpgradeButtonValue(delegate
            {
                EndQueueProcess();
                FlowManager.SetScreen(FlowManager.screen.Roulette);
            });
        }
    }

    /// <summary>
    /// Besides answering, this ends a running queue once it is empty.
    /// </summary>
    public bool NeedStartup()
    {
        if (startupQueue.Count > 0)
            return true;
        else
        {
            if (StartupRunning)
                EndStartupQueue();
            return false;
        }
    }

    /// <summary>
    /// The action is removed before it is invoked, so a call to NextStartupStep from inside it sees
    /// the next item.
    /// </summary>
    public void NextStartupStep()
    {
        if (startupQueue.Count > 0)
        {
            hudManager.interactionManager.DisableAllTouches(); 
            System.Action action = startupQueue[0];
            startupQueue.RemoveAt(0);
            action();
        }
        else
        {
            if(StartupRunning)
                EndStartupQueue();
        }
    }

    /// <summary>
    /// The flag is cleared before the screen transition, so StartStartupQueue and NeedStartup treat
    /// the queue as finished right away.
    /// </summary>
    public void EndStartupQueue()
    {
        StartupRunning = false;
        hudManager.screenNavigationHandler.BackFromGameStart(EndQueueProcess);
    }

    /// <summary>
    /// LinkFriendCode is answered once and then cleared, so later queue endings do not repeat the
    /// invite answer.
    /// </summary>
    private void EndQueueProcess()
    {
        view.rouletteView.UpdateSliceUpgradeButtonValue(delegate
            {
                hudManager.interactionManager.EnableAllTouches();

                if (model.RouletteModel.tmpSpins > 0)
                {
                    view.rouletteView.UpdateSpinsHUDByTime(model.RouletteModel.tmpSpins);
                }

                controller.rouletteController.CheckSpinsStatus(false);
                view.rouletteView.CheckIfUpgradable(true, false);
                view.rouletteView.UpdateSpinsValueHUD(false);

                if (!string.IsNullOrEmpty(AnalyticsPlugin.LinkFriendCode))
                {
                    SocialManager.instance.AnswerInviteRequest(AnalyticsPlugin.LinkFriendCode, true, true, false, null);
                    AnalyticsPlugin.LinkFriendCode = string.Empty;
                }

            });
    }

    /// <summary>
    /// Unlike EndStartupQueue, this does not leave the game-start screen or re-enable touches.
    /// </summary>
    public void ClearStartupQueue()
    {
        StartupRunning = false;
        startupQueue.Clear();
    }

    public GameStates GetCurrentGameScene()
    {
        return gameState;
    }

    public void Notify(string action, UnityEngine.Object target = null, params object[] data)
    {
        curScene.Notify(action, target, data);
    }

    /// <summary>
    /// Dropped entirely once IsGameOver is set; Notify goes to the scene, while this goes to the
    /// controller.
    /// </summary>
    public void InGamePlayNotify(string action, UnityEngine.Object target = null, params object[] data)
    {
        if (IsGameOver)
        {
            return;
        }
        controller.OnNotification(action, target, data);
    }

    private void Update()
    {
        // Runs even while paused, using scaled frame time. Example: at 60 fps each frame adds
        // about 16.7 ms.
        serverTime = serverTime.AddMilliseconds(Time.deltaTime * 1000);
        if (mvcUpdate != null && gameState != GameStates.Paused)
        {
            mvcUpdate();
        }
    }

    private void FixedUpdate()
    {
        if (mvcFixedUpdate != null && gameState != GameStates.Paused)
        {
            mvcFixedUpdate();
        }
    }

    /// <summary>
    /// Toggles only between Gameplay and Paused; any other state is left as it is.
    /// </summary>
    public void Pause()
    {
        if (gameState == GameStates.Gameplay)
        {
            gameState = GameStates.Paused;
        }
        else if (gameState == GameStates.Paused)
        {
            gameState = GameStates.Gameplay;
        }
    }

    public void ResetStart()
    {
        StartCompleted = false;
        Start1 = false;
        Start2 = false;
    }
    
    /// <summary>
    /// Callers can yield on the returned coroutine to wait until the game is unpaused.
    /// </summary>
    public Coroutine ForPausedLength()
    {
        return StartCoroutine(PauseRoutine());
    }

    /// <summary>
    /// Polls once per fixed step while paused, then waits for the end of the frame before
    /// finishing.
    /// </summary>
    public IEnumerator PauseRoutine()
    {
        while (gameState == GameStates.Paused)
        {
            yield return new WaitForFixedUpdate();
        }
        yield return new WaitForEndOfFrame();
    }
}
