using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// Starts the game as the phone does (the Splash scene first) and runs its frames. Where the boot waits
	/// for a tap that a player makes to get into the game, it plays the player's part: the guest sign-in on
	/// the account panel, the intro's pages, a name in the name popup, closing the newsfeed and the offer
	/// popup that the startup shows. It stops when the game waits for the player otherwise (the tutorial's
	/// first message, the wheel screen) or at the frame limit.
	/// </summary>
	public static class Boot
	{
		public const int FrameLimit = 6000;
		public const string PlayerName = "Player";

		// what the boot reached (the last waiting point, or the frame limit)
		public static string Reached = "";

		// a fresh world and server, the scenes registered and Splash loading; GAME_DATA_PATH names the data folder,
		// GAME_OPEN_LINK the link (an invite link) that the game is opened with
		public static void Start()
		{
			AppsFlyer.OpenLink = Environment.GetEnvironmentVariable("GAME_OPEN_LINK");
			GameSparks.Core.GS.Reset();
			Engine.Reset();
			GameServer.Server.Restart();
			SceneBuilders.Register();
			Engine.LoadScene("Splash");
		}

		// runs frames until the game waits for the player (giveName: false stops at the name popup)
		public static bool Run(int maxFrames, bool giveName)
		{
			for (int frame = 0; frame < maxFrames; frame++)
			{
				string waiting = Waiting();
				if (waiting == "account panel")
					Tap(GameObject.Find("btnGuest"));
				else if (waiting == "intro")
					Tap(GameObject.Find("btnNext"));
				else if (waiting == "name popup" && giveName)
					GiveName();
				else if (waiting == "newsfeed")
					Act(MVCApplication.instance.hudManager.popUpsHandler.newsfeedPopup.Close);
				else if (waiting == "offer popup")
					Act(MVCApplication.instance.hudManager.popUpsHandler.contextualPopup.Close);
				else if (waiting != null)
				{
					Reached = waiting;
					return true;
				}
				Engine.Step();
			}
			Reached = "frame limit (" + maxFrames + " frames)";
			return false;
		}

		// the point where the game waits for the player, or null while it is busy
		public static string Waiting()
		{
			AccountLogin login = UnityEngine.Object.FindObjectOfType<AccountLogin>();
			if (login && login.m_pnlAccount.activeInHierarchy)
				return "account panel";
			MVCIntroScene intro = UnityEngine.Object.FindObjectOfType<MVCIntroScene>();
			if (intro && intro.gameObject.activeInHierarchy)
				return "intro";
			MVCApplication app = MVCApplication.instance;
			if (!app || !app.curScene || !(app.curScene is MVCMainScene) || !app.curScene.gameObject.activeInHierarchy)
				return null;
			if (app.hudManager.popUpsHandler.changeDisplayNamePopup.gameObject.activeInHierarchy)
				return "name popup";
			if (IsOpen(app.hudManager.popUpsHandler.newsfeedPopup))
				return "newsfeed";
			if (app.StartupRunning && IsOpen(app.hudManager.popUpsHandler.contextualPopup))
				return "offer popup";
			TutorialMessageHUD message = UnityEngine.Object.FindObjectOfType<TutorialMessageHUD>();
			if (message)
				return "tutorial message";
			List<string> open = OpenPopups();
			if (open.Count > 0)
				return "popup " + open[0];
			if (app.StartCompleted && !app.StartupRunning && !app.HasQueue && FlowManager.CurrentScreen == "Roulette")
				return "wheel screen";
			return null;
		}

		static void Tap(GameObject button)
		{
			Act(() => button.GetComponent<Button>().onClick.Invoke());
		}

		static void GiveName()
		{
			ChangeDisplayNameHUDHandler popup = MVCApplication.instance.hudManager.popUpsHandler.changeDisplayNamePopup;
			popup.m_inputfield.text = PlayerName;
			// the popup's confirm button
			Act(popup.ChangeName);
		}

		// a touch, as the event system sends it: what it throws is logged and the frames go on
		static void Act(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Engine.Exceptions.Add(e.GetType().FullName + ": " + e.Message + "\n" + e.StackTrace);
				Debug.LogException(e);
			}
		}

		// a popup is open when its object is on (and its panel, for those that show a panel inside)
		public static bool IsOpen(MonoBehaviour popup)
		{
			string panel;
			if (!popup.gameObject.activeInHierarchy)
				return false;
			if (!SceneBuilders.PopupPanels.TryGetValue(popup.GetType(), out panel))
				return true;
			GameObject inside = (GameObject)popup.GetType().GetField(panel, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).GetValue(popup);
			return inside.activeInHierarchy;
		}

		// the main scene's popups that are open
		public static List<string> OpenPopups()
		{
			List<string> open = new List<string>();
			MVCApplication app = MVCApplication.instance;
			if (!app || !(app.curScene is MVCMainScene))
				return open;
			foreach (System.Reflection.FieldInfo field in typeof(PopUpsHandler).GetFields())
			{
				MonoBehaviour popup = field.GetValue(app.hudManager.popUpsHandler) as MonoBehaviour;
				if (popup && !field.Name.EndsWith("Prefab") && field.FieldType.Assembly == typeof(PopUpsHandler).Assembly && IsOpen(popup))
					open.Add(field.Name);
			}
			return open;
		}

		// the screen that FlowManager holds and the popups that are open
		public static string Screen()
		{
			string screen;
			try
			{
				screen = FlowManager.CurrentScreen;
			}
			catch (Exception)
			{
				screen = "(none)";
			}
			List<string> open = OpenPopups();
			return screen + (open.Count > 0 ? " (open: " + string.Join(", ", open) + ")" : "");
		}
	}
}
