using System;
using System.Collections.Generic;
using System.IO;
using Assets.SimpleAndroidNotifications;
using GameServer;
using Host;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	// the intro's tutorial, settings and languages, screen navigation and local notifications.
	public class TutorialSettingsTests : MainScene
	{
		readonly ITestOutputHelper m_output;
		readonly List<string> m_played = new List<string>();
		int m_touched;
		int m_handShown;

		public TutorialSettingsTests(ITestOutputHelper output) : base("tutorial")
		{
			m_output = output;
			NotificationManager.Scheduled.Clear();
			Engine.Reset();
		}

		public override void Dispose()
		{
			File.Delete(PortugueseTexts);
			base.Dispose();
		}

		// a second language that the server answers (data/ holds English only): the texts these tests read
		const int Portuguese = 28;

		static string PortugueseTexts
		{
			get { return Path.Combine(AppContext.BaseDirectory, "data", "localization", Portuguese + ".json"); }
		}

		static void AddPortuguese()
		{
			JObject texts = new JObject { { "SpinsTitleNotification", "Giros cheios" }, { "KeysTitleNotification", "Chaves prontas" } };
			JObject portuguese = new JObject { { "_id", Portuguese }, { "Name", "Portuguese" }, { "IsAvailable", true } };
			JObject english = new JObject { { "_id", 10 }, { "Name", "English" }, { "IsAvailable", true } };
			JObject file = new JObject { { "result", new JArray(english, portuguese) }, { "language", new JObject(portuguese) { { "Texts", texts } } } };
			File.WriteAllText(PortugueseTexts, file.ToString());
		}

		static int StoredStatus()
		{
			return (int)Stored["PlayerStatus"]["GameStatus"];
		}

		// a new player booted as the program does, up to the tutorial's first message
		static void NewPlayerAtTheTutorial()
		{
			NewPlayer();
			Assert.Equal("tutorial message", Boot.Reached);
		}

		// a player who has finished the tutorial, booted a second time as the program does, up to the wheel;
		// edit changes the stored record before that second start
		static void ReturningPlayerAtTheWheel(Action<JObject> edit = null)
		{
			NewPlayerAtTheTutorial();
			Continue((record, players) =>
			{
				if (edit != null)
					edit(record);
			});
		}

		// the settings popup, closed, as the main scene's HUD holds it
		static SettingsHUDHandler SettingsPopup()
		{
			return App.hudManager.popUpsHandler.GetComponentInChildren<SettingsHUDHandler>(true);
		}

		static GameObject Child(GameObject parent, string name)
		{
			GameObject child = new GameObject(name);
			child.AddComponent<RectTransform>();
			child.transform.SetParent(parent.transform, false);
			return child;
		}

		// Hoots has asked for a shot since the last one (the first attack's, then the revenge's "Tap his island.")
		bool AskedToShoot()
		{
			int last = m_played.FindLastIndex(step => step.StartsWith("attack "));
			List<string> since = m_played.GetRange(last + 1, m_played.Count - last - 1);
			return since.Contains("message: " + Localization.Instance.GetText("tutorial_attack_hoots_1b")) || since.Contains("message: " + Localization.Instance.GetText("tutorial_revenge_hoots_2c"));
		}

		// the player's part in the tutorial, once the game asks for it: a tap on the message, or on the hand or
		// the swipe that it shows (as InteractionManager reports a swipe to its listeners) once it has shown for a
		// player's reaction time
		void PlayTutorialStep()
		{
			TutorialMessageHUD message = UnityEngine.Object.FindObjectOfType<TutorialMessageHUD>();
			if (message && message.GetComponent<Button>().interactable)
			{
				if (m_played.Count == 0 || m_played[m_played.Count - 1] != "message: " + message.messageTextCompoment.text)
					m_played.Add("message: " + message.messageTextCompoment.text);
				Touch(message.CheckForTextOver);
				m_touched = Time.frameCount;
				return;
			}
			TutorialHandManager hand = UnityEngine.Object.FindObjectOfType<TutorialHandManager>();
			if (hand && hand.handSpine.gameObject.activeInHierarchy && hand._button.gameObject.activeInHierarchy && hand._button.triggers.Count > 0)
			{
				if (++m_handShown < 6)
					return;
				m_handShown = 0;
				string animation = hand.handSpine.AnimationState.GetCurrent(0).Animation.Name;
				m_played.Add("hand: " + animation + " " + hand._currentHandAction.Method.Name);
				if (animation == "swipe_right" || animation == "swipe_left")
					Touch(() => App.hudManager.interactionManager.OnSwipeEvent(animation == "swipe_right" ? Direction.Right : Direction.Left));
				else
					Touch(() => hand._button.OnPointerDown(new PointerEventData(null)));
				m_touched = Time.frameCount;
				return;
			}
			m_handShown = 0;
			// the bottom message's confirm, the steal's first island, the revenge list's first row, the rewards and
			// the popups after the tutorial; and where the tutorial waits for a shot or a spin, a building of the target's
			// island or the spin button
			PopUpsHandler popups = App.hudManager.popUpsHandler;
			CashKingIsland pick = App.hudManager.screenNavigationHandler.cashKingHUDHandler.cashKingIslands.Find(p => p.chooseButton.gameObject.activeInHierarchy && p.chooseButton.interactable);
			AttackSocialList list = popups.attackSocialList;
			TutorialManager tutorial = UnityEngine.Object.FindObjectOfType<TutorialManager>();
			BuildingBase target = AskedToShoot() ? App.model.IslandsModel.AttackIsland.BuildingBases.Find(b => b.ButtonPosition.activeInHierarchy && b.ButtonPosition.GetComponent<Button>().interactable) : null;
			Action touch = null;
			if (popups.BottomMessageBox.gameObject.activeInHierarchy && popups.BottomMessageBox.confirmButton.interactable)
				touch = popups.BottomMessageBox.confirmButton.onClick.Invoke;
			else if (App.hudManager.interactionManager.touchBlocker.activeInHierarchy)
				return;
			else if (pick)
			{
				// the island picked shows the cash king's cash, which it holds
				touch = () =>
				{
					pick.chooseButton.onClick.Invoke();
					string cash = NumberFormatter.ToFormattedString(SocialManager.instance.m_currentCashKing.Cash, false);
					m_played.Add("steal island " + pick.number + " shows " + (pick.socialHudHandler.userCash.text == cash ? "the cash king's cash" : pick.socialHudHandler.userCash.text));
				};
			}
			else if (list.userListPanel.activeInHierarchy && list.revengeScroll.content.childCount > 0)
				touch = list.revengeScroll.content.GetChild(0).GetComponent<AttackSocialHUDHandler>().btnChoose.onClick.Invoke;
			else if (popups.rewardsPopUp.activeInHierarchy && tutorial)
				touch = tutorial.EarnRewardsAfterTutorial;
			else if (popups.associatePopup.gameObject.activeInHierarchy)
				touch = popups.associatePopup.Close;
			else if (popups.featureUnlockPopup.gameObject.activeInHierarchy)
				touch = popups.featureUnlockPopup.Close;
			else if (App.hudManager.screenNavigationHandler.currentBottomGameScreen == BottomGameScreens.Attack && target)
			{
				m_played.Add("attack " + target.name);
				touch = target.ButtonPosition.GetComponent<Button>().onClick.Invoke;
			}
			else if (Time.frameCount - m_touched > 150 && !App.model.RouletteModel.rouletteReference.isSpinning && App.hudManager.screenNavigationHandler.currentBottomGameScreen == BottomGameScreens.Roulette && FlowManager.CurrentScreen == "Roulette")
			{
				m_played.Add("spin button");
				touch = () => { App.hudManager.PressSpinButton(); App.hudManager.UnpressSpinButton(); };
			}
			if (touch != null)
			{
				Touch(touch);
				m_touched = Time.frameCount;
			}
		}

		// a touch, as the event system sends it: what it throws is logged and the frames go on
		static void Touch(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Engine.Exceptions.Add(e.GetType().FullName + ": " + e.Message + "\n" + e.StackTrace);
			}
		}

		// plays the tutorial until the condition holds; what was played shows in the test's output
		void Play(Func<bool> until, int maxFrames)
		{
			for (int frame = 0; frame < maxFrames && !until(); frame++)
			{
				PlayTutorialStep();
				Engine.Step();
			}
			foreach (string played in m_played)
				m_output.WriteLine(played);
			foreach (string exception in Engine.Exceptions)
				m_output.WriteLine(exception);
		}

		// ---- the jobs

		[Fact]
		public void TheTutorialRunsFromItsStartThroughTheSpinsAttacksAndStealToTheGame()
		{
			NewPlayerAtTheTutorial();
			Assert.Equal((int)GameStatus.TUTORIAL_START, StoredStatus());
			Assert.False(App.hudManager.popUpsHandler.rewardsPopUp.activeInHierarchy);

			// Hoots' lines, the first building, a swipe to the wheel and four spins that the tutorial sets up:
			// the last one lands on Attack and the attack begins
			string attackPrompt = "message: " + Localization.Instance.GetText("tutorial_attack_hoots_1a");
			Play(() => m_played.Contains(attackPrompt), 3000);
			Assert.Contains(attackPrompt, m_played);
			Assert.Equal(new[] { "TA_OpenToBuyBuilding", "TA_BuyFirstBuilding", "TA_GoToRoulette", "TA_FirstSpinWheel", "TA_SpinWheel2k", "TA_SpinWheel100k", "TA_SpinWheelToAttack" },
				m_played.FindAll(step => step.StartsWith("hand: ")).ConvertAll(step => step.Substring(step.LastIndexOf(' ') + 1)));
			Assert.Equal("Attack", App.model.RouletteModel.rouletteReference.currentSliceComponent.GetSliceName());
			Assert.Equal(BottomGameScreens.Attack, App.hudManager.screenNavigationHandler.currentBottomGameScreen);
			// the tutorial's islands controller stands in for the game's one, once
			Assert.Single(App.controller.sceneControllers.FindAll(controller => controller is IslandsController));
			Assert.IsType<TutorialIslandsController>(App.controller.IslandController);

			// what the server keeps: the step, Le Maze tower (the third row's first building) and the spins left
			JObject record = Stored;
			Assert.Equal((int)GameStatus.TUTORIAL_SLICE_FIRST_ATTACK, StoredStatus());
			int leMaze = (int)App.model.IslandsModel.PlayerIsland.BuildingBases[2].Buildings[0].BuildingType;
			Assert.Equal(0, (int)record["ActiveIsland"]["Buildings"][leMaze]);
			Assert.Equal(3, (int)record["UserResources"]["Spins"]);

			// a shot at one of the target's buildings: the cannon fires, the hit's message shows and the tutorial
			// moves on to the shield
			Play(() => App.hudManager.popUpsHandler.BottomMessageBox.gameObject.activeInHierarchy, 900);
			Assert.Equal((int)GameStatus.TUTORIAL_SLICE_SHIELD, StoredStatus());

			// the shield, the build, the steal, the revenge and the rewards: the game begins
			Play(() => StoredStatus() == (int)GameStatus.GAMEPLAY_DEFAULT && !UnityEngine.Object.FindObjectOfType<TutorialManager>() && Boot.Waiting() == "wheel screen", 9000);
			Assert.Equal(GameStatus.GAMEPLAY_DEFAULT, App.gameStatus);
			Assert.Equal("wheel screen", Boot.Waiting());
			Assert.EndsWith(" shows the cash king's cash", m_played.Find(step => step.StartsWith("steal island ")));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void ASwipeAfterTheSwipeHandWasTappedDoesNotAdvanceTheTutorial()
		{
			NewPlayerAtTheTutorial();
			TutorialHandManager hand = UnityEngine.Object.FindObjectOfType<TutorialHandManager>();
			TutorialManager tutorial = UnityEngine.Object.FindObjectOfType<TutorialManager>();
			Play(() => hand.handSpine.gameObject.activeInHierarchy && hand._button.triggers.Count > 0 && hand.handSpine.AnimationState.GetCurrent(0).Animation.Name == "swipe_right", 3000);
			Assert.Equal("TA_GoToRoulette", hand._currentHandAction.Method.Name);

			// the hand tapped instead of swiped, as its button's trigger does: the wheel shows
			hand._button.OnPointerDown(new PointerEventData(null));
			int steps = tutorial.tutorialSteps;
			Assert.Equal("TA_FirstSpinWheel", hand._currentHandAction.Method.Name);

			// a swipe right afterwards, as InteractionManager reports it to its listeners (if any), leaves the next
			// step waiting for its tap
			App.hudManager.interactionManager.OnSwipeEvent?.Invoke(Direction.Right);
			Engine.Run(5);
			Assert.Equal(steps, tutorial.tutorialSteps);
			Assert.Equal("TA_FirstSpinWheel", hand._currentHandAction.Method.Name);
			Assert.False(App.model.RouletteModel.rouletteReference.isSpinning);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void TheBackButtonClosesTheOpenPopup()
		{
			ReturningPlayerAtTheWheel();
			SettingsHUDHandler settings = SettingsPopup();
			settings.Open();
			Engine.Run(5);
			Assert.Equal("Settings", FlowManager.CurrentScreen);

			// the device's back key, as InteractionManager reads it
			App.hudManager.interactionManager.BackButton();
			Engine.Run(5);
			Assert.False(settings.gameObject.activeInHierarchy);
			Assert.Equal("Roulette", FlowManager.CurrentScreen);

			// the rate-us popup, once answered, opens no more and leaves the screens as they are
			PlayerPrefs.SetInt("RateUs_Asked", 1);
			bool closed = false;
			App.hudManager.popUpsHandler.rateUsPopup.Open(() => closed = true);
			Assert.True(closed);
			Assert.False(App.hudManager.popUpsHandler.rateUsPopup.gameObject.activeInHierarchy);
			Assert.Equal("Roulette", FlowManager.CurrentOpenedScreen);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void MutedMusicStaysMutedOnTheNextStart()
		{
			ReturningPlayerAtTheWheel();
			SettingsHUDHandler settings = SettingsPopup();
			settings.Open();
			Assert.True(settings.m_musicToggle.isOn);

			// the music toggle switched off, then the settings closed
			settings.m_musicToggle.isOn = false;
			settings.Close();
			Assert.True(SoundManager.instance.isMusicMute);
			Assert.False(SoundManager.instance.isSFXMute);

			Boot.Start();
			Assert.True(Boot.Run(Boot.FrameLimit, true), Boot.Reached);
			Assert.True(SoundManager.instance.isMusicMute);
			Assert.False(SoundManager.instance.isSFXMute);
			settings = SettingsPopup();
			settings.Open();
			Assert.False(settings.m_musicToggle.isOn);
			Assert.True(settings.m_sfxToggle.isOn);
		}

		[Fact]
		public void AFullWheelSchedulesItsNotificationOnceASpinIsSpent()
		{
			int full = 0;
			ReturningPlayerAtTheWheel(record =>
			{
				full = App.model.RouletteModel.rouletteMaxSpins;
				record["UserResources"]["Spins"] = full;
				record["PlayerStatus"]["NextSpinEarned"] = 0;
			});
			Assert.False(NotificationManager.Scheduled.ContainsKey((int)NotificationTypes.Spins));

			// a spin onto a coin slice (one of spins would fill the wheel again), as the spin button starts it
			App.model.RouletteModel.rouletteReference.rouletteSlicesList.ForEach(slice => slice.sliceData.sliceChance = 0);
			App.model.RouletteModel.rouletteReference.GetSliceByName("Gold1").sliceData.sliceChance = 9000;
			App.view.rouletteView.SpinRoulette(false);
			Assert.True(Engine.RunUntil(() => NotificationManager.Scheduled.ContainsKey((int)NotificationTypes.Spins), 300));
			Assert.Equal(full - 1, (int)Stored["UserResources"]["Spins"]);

			// the spent spin comes back with the wave that starts now, an hour from now
			dynamic notification = NotificationManager.Scheduled[(int)NotificationTypes.Spins];
			Assert.InRange(((TimeSpan)notification.Delay).TotalMinutes, 59, 61);
			Assert.Equal(Localization.Instance.GetText("SpinsTitleNotification"), (string)notification.Title);
			Assert.Equal(Localization.Instance.GetText("SpinsTextNotification"), (string)notification.Message);
		}

		[Fact]
		public void ALanguageSwitchRelabelsTheLocalizedTexts()
		{
			ReturningPlayerAtTheWheel();
			FontFamily title = new FontFamily(FontFamily.fontKey.Title) { fontSize = 40 };
			Localization.Instance.fonts = new List<FontFamily> { new FontFamily(FontFamily.fontKey.Default) { fontSize = 30 }, title };

			// a label keyed by its own text, one keyed in its component, and one that only takes the font
			Text label = Child(App.hudManager.gameObject, "label").AddComponent<Text>();
			label.text = "SpinsTitleNotification";
			label.gameObject.AddComponent<Localize>().fontKey = FontFamily.fontKey.Title;
			TMPro.TextMeshProUGUI tmpLabel = Child(App.hudManager.gameObject, "tmpLabel").AddComponent<TMPro.TextMeshProUGUI>();
			tmpLabel.gameObject.AddComponent<Localize_TMPro>().m_key = "KeysTitleNotification";
			Text fixedSize = Child(App.hudManager.gameObject, "fixedSize").AddComponent<Text>();
			fixedSize.fontSize = 12;
			FontChanger fontOnly = fixedSize.gameObject.AddComponent<FontChanger>();
			fontOnly.fontKey = FontFamily.fontKey.Title;
			fontOnly.ignoreSize = true;
			Engine.Run(2);
			Assert.Equal("Spins refilled", label.text);
			Assert.Equal(title.font, label.font);
			Assert.Equal(40, label.fontSize);
			Assert.Equal("Keys ready", tmpLabel.text);
			Assert.Equal(title.font, fixedSize.font);
			Assert.Equal(12, fixedSize.fontSize);

			AddPortuguese();
			Localization.Instance.SwitchLanguage(Portuguese);
			Assert.True(Engine.RunUntil(() => Localization.Instance.GetCurrentLanguage._id == Portuguese, 100));
			Engine.Run(2);
			Assert.Equal("Giros cheios", label.text);
			Assert.Equal("Chaves prontas", tmpLabel.text);
			Assert.Equal(Portuguese, PlayerPrefs.GetInt(Settings.PP_LanguageKey));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void ALanguageSwitchThatTheServerFailsDismissesTheLoadingOverlay()
		{
			// a player who plays in Portuguese, so the settings offer English too
			AddPortuguese();
			PlayerPrefs.SetInt(Settings.PP_LanguageKey, Portuguese);
			ReturningPlayerAtTheWheel();
			Assert.Equal(Portuguese, Localization.Instance.GetCurrentLanguage._id);

			// the settings open and stay a second (the wheel screen's own requests are answered meanwhile)
			SettingsHUDHandler settings = SettingsPopup();
			settings.Open();
			Engine.Run(60);

			// the server answers the texts' request with an error; the settings' language arrow picks English and
			// the loading overlay shows while it is asked
			GameObject overlay = Get<GameObject>(App.scenesManager.loadingOverlay, "m_loadingOverlay");
			Func<string, byte[], WebAnswer> server = Engine.WebHandler;
			Engine.WebHandler = (url, posted) => url.Contains("/localization/") ? new WebAnswer { error = "500 Internal Server Error" } : server(url, posted);
			try
			{
				settings.m_selectableText.m_nextButton.onClick.Invoke();
				Assert.True(overlay.activeInHierarchy);
				Engine.Run(30);
			}
			finally
			{
				Engine.WebHandler = server;
			}
			Assert.False(overlay.activeInHierarchy);
			Assert.Equal(Portuguese, Localization.Instance.GetCurrentLanguage._id);
			Assert.Equal(Portuguese, PlayerPrefs.GetInt(Settings.PP_LanguageKey));
			Assert.Empty(Engine.Exceptions);
		}

		// ---- the rules

		[Fact]
		public void ASavedTutorialStepResumesThereWithThatStepsResources()
		{
			// a player who left during the third scripted spin
			NewPlayerAtTheTutorial();
			JObject saved = JObject.Parse(File.ReadAllText(Server.SavePath));
			saved["Players"][Me]["PlayerStatus"]["GameStatus"] = (int)GameStatus.TUTORIAL_SLICE_100K;
			File.WriteAllText(Server.SavePath, saved.ToString());
			Start();
			TutorialHandManager hand = null;
			for (int frame = 0; frame < Boot.FrameLimit && !(hand && hand._currentHandAction != null && hand._button.triggers.Count > 0); frame++)
			{
				Boot.Run(1, true);
				hand = UnityEngine.Object.FindObjectOfType<TutorialHandManager>();
			}

			// the hand waits on the spin button for that spin, with that step's spins and cash
			Assert.Equal("TA_SpinWheel100k", hand._currentHandAction.Method.Name);
			JObject record = Stored;
			Assert.True(Engine.RunUntil(() => (int)record["UserResources"]["Spins"] == 5, 100));
			Assert.Equal(102000, (double)record["UserResources"]["Cash"]);

			// its spin saves the next step, and the attack comes after it
			Play(() => StoredStatus() == (int)GameStatus.TUTORIAL_SLICE_FIRST_ATTACK && hand._button.gameObject.activeInHierarchy, 600);
			Assert.Equal((int)GameStatus.TUTORIAL_SLICE_FIRST_ATTACK, StoredStatus());
			Assert.Equal("Gold6", App.model.RouletteModel.rouletteReference.currentSliceComponent.GetSliceName());
			Assert.Equal("TA_SpinWheelToAttack", hand._currentHandAction.Method.Name);
		}

		[Fact]
		public void FlowManagerStacksTheOpenScreensAndGoesBackOnlyFromTheTopOne()
		{
			new GameObject("FlowManager").AddComponent<FlowManager>();

			FlowManager.SetScreen(FlowManager.screen.Loading);
			FlowManager.SetScreen(FlowManager.screen.Settings);
			FlowManager.SetScreen(FlowManager.screen.Stats);
			Assert.Equal("Stats", FlowManager.CurrentOpenedScreen);

			// a screen that is not on top does not close
			FlowManager.BackPreviousScreen(FlowManager.screen.Settings);
			Assert.Equal("Stats", FlowManager.CurrentOpenedScreen);
			Assert.Equal("Stats", FlowManager.CurrentScreen);

			// closing the top one shows the one below it again, as a screen change
			FlowManager.BackPreviousScreen();
			Assert.Equal("Settings", FlowManager.CurrentOpenedScreen);
			Assert.Equal("Settings", FlowManager.CurrentScreen);

			// a screen removed from under the top one is skipped when going back
			FlowManager.SetScreen(FlowManager.screen.Menu);
			FlowManager.RemoveScreen(FlowManager.screen.Settings);
			FlowManager.BackPreviousScreen(FlowManager.screen.Menu);
			Assert.Equal("Loading", FlowManager.CurrentOpenedScreen);
			Assert.Equal("Loading", FlowManager.CurrentScreen);
		}
	}
}
