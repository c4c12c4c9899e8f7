using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Audio;

namespace Host
{
	/// <summary>
	/// The game's four scenes, built in code: each builder adds the scene's root objects with their
	/// components and sets the few values that the scene file holds and that the game needs. The engine
	/// stand-in fills every other serialized field after the builder has run.
	/// </summary>
	public static class SceneBuilders
	{
		public static void Register()
		{
			Engine.RegisterScene("Splash", BuildSplash);
			Engine.RegisterScene("Loading", BuildLoading);
			Engine.RegisterScene("IntroScene", BuildIntro);
			Engine.RegisterScene("MainScene", BuildMain);
		}

		// ---- Splash: the splash movie, then the Loading scene

		static void BuildSplash()
		{
			new GameObject("PlaySplash").AddComponent<PlaySplash>();
		}

		// ---- Loading: sign-in, languages, remote config, the server configuration and the asset version

		static void BuildLoading()
		{
			// FlowManager keeps the screen; it must be enabled before AccountLogin.Awake sets the first one
			new GameObject("FlowManager").AddComponent<FlowManager>();

			GameObject login = new GameObject("AccountLogin");
			AccountLogin accountLogin = login.AddComponent<AccountLogin>();
			login.AddComponent<Settings>();
			accountLogin.m_pnlAccount = Child(login, "pnlAccount");
			// the account panel's guest button: the sign-in a new player chooses
			Child(accountLogin.m_pnlAccount, "btnGuest").AddComponent<Button>().onClick.AddListener(accountLogin.GuestAuth);

			PersistencesInstantiator persistences = new GameObject("PersistencesInstantiator").AddComponent<PersistencesInstantiator>();
			persistences.saveAndLoad = Prefab<SaveAndLoadPreferences>("saveAndLoad");
			persistences.soundManager = SoundManagerPrefab();
			persistences.application = ApplicationPrefab();

			// the scene holds an instance of the application prefab, which AccountLogin wakes
			Object.Instantiate(persistences.application).name = "application";

			new GameObject("AssetsManager").AddComponent<AssetsManager>();
		}

		// the application prefab: MVCApplication with its scenes manager and loading overlay (the rest is
		// filled in), and the Localization that lives as long as it
		static GameObject ApplicationPrefab()
		{
			GameObject application = Resources.Load<GameObject>("Host/application");
			if (application.GetComponent<MVCApplication>())
				return application;
			MVCApplication app = application.AddComponent<MVCApplication>();
			application.AddComponent<Localization>();
			// no scene is current before the main scene starts
			app.curScene = Unused<MVCScene>(application);
			app.scenesManager = Add<ScenesManager>(application, "scenesManager");
			app.scenesManager.loadingOverlay = Add<LoadingOverlay>(app.scenesManager.gameObject, "loadingOverlay");
			// the loading overlay's percentage label
			app.scenesManager.loadingOverlay.m_loadingText = Add<TextMeshProUGUI>(app.scenesManager.loadingOverlay.gameObject, "loadingText").gameObject;
			return application;
		}

		// the sound manager prefab, with the sound mixer and the snapshots that the game switches between
		static GameObject SoundManagerPrefab()
		{
			SoundManager sound = Resources.Load<SoundManager>("Host/soundManager");
			if (sound.availableSnapshotsStrings.Count == 0)
			{
				sound.audioMixer = new AudioMixer();
				sound.availableSnapshotsStrings.AddRange(new string[] { "Default", "Generic Overlay", "Menu", "My Islands", "My Islands Overlay", "Pet Pop Up", "Shop Screen", "Shop Screen Overlay", "Treasure Room", "Chest Pop Up", "Open Chest Overlay", "Battle", "Steal" });
			}
			return sound.gameObject;
		}

		// ---- IntroScene: the intro's pages

		static void BuildIntro()
		{
			MVCIntroScene intro = new GameObject("IntroScene").AddComponent<MVCIntroScene>();
			intro.currentScene = global::Scenes.IntroScene;
			intro.application = MVCApplication.instance;
			// the intro has no model, view, controller or HUD of its own
			intro.model = Unused<MVCModel>(intro.gameObject);
			intro.view = Unused<MVCView>(intro.gameObject);
			intro.controller = Unused<MVCController>(intro.gameObject);
			intro.hudManager = Unused<HUDManager>(intro.gameObject);
			intro.inGameObjectReferences = Unused<InGameObjectReferences>(intro.gameObject);
			intro.m_introNavigation = Child(intro.gameObject, "IntroNavigation").AddComponent<IntroNavigation>();
			// the page's "next" button
			Child(intro.m_introNavigation.gameObject, "btnNext").AddComponent<Button>().onClick.AddListener(intro.m_introNavigation.NextPage);
		}

		// ---- MainScene: the game

		static void BuildMain()
		{
			GameObject root = new GameObject("MainScene");
			MVCMainScene main = root.AddComponent<MVCMainScene>();
			main.currentScene = global::Scenes.MainScene;
			main.application = MVCApplication.instance;

			main.model = Add<MVCModel>(root, "model");
			// the player's island as the scene shows it while its world's asset bundle is not loaded
			main.model.IslandsModel = Add<IslandsModel>(main.model.gameObject, "IslandsModel");
			main.model.IslandsModel.PlayerIsland = BuildIsland(root, "PlayerIsland");
			main.view = Add<MVCView>(root, "view");
			main.view.rouletteView = Add<RouletteView>(main.view.gameObject, "RouletteView");
			// the wheel's gradient presets (the world's one is the second)
			main.view.rouletteView.spriteGradientData = ScriptableObject.CreateInstance<SpriteGradientData>();
			main.view.rouletteView.spriteGradientData.spriteGradientData = new List<SpriteGradientData.SpriteGradientFields> { new SpriteGradientData.SpriteGradientFields(), new SpriteGradientData.SpriteGradientFields() };
			main.view.rouletteView.spriteGradientData.spriteGradientMaterial = new Material(Shader.Find("UI/Default"));

			// the controllers, on the controller's object (the tutorial finds IslandsController there); they
			// start switched off: StartScene switches them on once the scene is current
			GameObject controllers = Child(root, "controller");
			controllers.SetActive(false);
			main.controller = controllers.AddComponent<MVCController>();
			controllers.AddComponent<InGamePlayController>();
			controllers.AddComponent<RouletteController>();
			controllers.AddComponent<DeckController>();
			controllers.AddComponent<IslandsController>();
			controllers.AddComponent<IslandsIdleController>();
			controllers.AddComponent<TreasuresController>();
			controllers.AddComponent<PetController>();
			controllers.AddComponent<ContextualPopupController>();
			controllers.AddComponent<QuestController>();
			controllers.AddComponent<ShopController>();
			controllers.AddComponent<DailyController>();
			controllers.AddComponent<SubscriptionController>();

			BuildHud(main.hudManager = Add<HUDManager>(root, "HUD"));

			// the wheel: its slices and its movement preset
			GameObject wheel = Child(root, "Roulette");
			Roulette roulette = wheel.AddComponent<Roulette>();
			roulette.rouletteSlicesSetup = new List<SliceData>();
			foreach (string slice in new string[] { "Gold1", "Gold2", "Gold3", "Gold4", "Gold5", "Gold6", "Attack", "Steal", "Shield", "MoreSpins" })
				roulette.rouletteSlicesSetup.Add(new SliceData { sliceName = slice });
			roulette.rouletteSlice = Prefab<SliceComponent>("rouletteSlice");
			RoulettePreset preset = ScriptableObject.CreateInstance<RoulettePreset>();
			preset.accelerationCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
			preset.accelerationSpins = 2f;
			preset.accelerationTimeToFullSpeed = 1f;
			preset.decelerationCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
			preset.decelerationSpins = 2f;
			preset.decelerationTimeToComplete = 2f;
			roulette.rouletteMovementPresets = new List<RoulettePreset> { preset };

			// the tutorial starts switched off
			main.tutorialManager = Child(root, "TutorialManager");
			TutorialManager tutorial = main.tutorialManager.AddComponent<TutorialManager>();
			main.tutorialManager.AddComponent<TutorialIslandsController>();
			Add<TutorialInteractionManager>(main.tutorialManager, "TutorialInteraction");
			// the characters' message boxes, closed
			tutorial.tutorialMessageHUD = new List<TutorialManager.TutorialMessagePopup>();
			foreach (TutorialManager.character character in new TutorialManager.character[] { TutorialManager.character.Hoots, TutorialManager.character.JackJaws })
			{
				TutorialMessageHUD message = Add<TutorialMessageHUD>(main.tutorialManager, character + "Message");
				message.gameObject.AddComponent<Button>();
				message.gameObject.SetActive(false);
				tutorial.tutorialMessageHUD.Add(new TutorialManager.TutorialMessagePopup { Character = character, tutorialMessageHUD = message });
			}
			main.tutorialManager.SetActive(false);

			// the managers that the game finds by their static instance
			new GameObject("InventoryManager").AddComponent<InventoryManager>();
			new GameObject("SocialManager").AddComponent<SocialManager>();
			new GameObject("AnalyticsPlugin").AddComponent<AnalyticsPlugin>();

			GameObject camera = new GameObject("Main Camera");
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();
		}

		// an island: its base image and a building base (with its canvas and button) for each building type,
		// each with the type's five buildings, one a level (with its destruction effect)
		static Island BuildIsland(GameObject parent, string name)
		{
			Island island = Add<Island>(parent, name);
			Add<Image>(island.gameObject, "IslandBase");
			island.BuildingBases = new List<BuildingBase>();
			foreach (BuildingType type in System.Enum.GetValues(typeof(BuildingType)))
			{
				BuildingBase buildingBase = Add<BuildingBase>(island.gameObject, type + "Base");
				buildingBase.gameObject.AddComponent<Canvas>();
				buildingBase.ButtonPosition = Add<Button>(buildingBase.gameObject, "ButtonPosition").gameObject;
				buildingBase.Island = island;
				buildingBase.Buildings = new List<Building>();
				for (int level = 0; level < 5; level++)
				{
					Building building = Add<Building>(buildingBase.gameObject, type.ToString() + level);
					building.BuildingType = type;
					building.CurrentBuildingNumber = level;
					Child(building.gameObject, "Destruction FX");
					buildingBase.Buildings.Add(building);
				}
				island.BuildingBases.Add(buildingBase);
			}
			return island;
		}

		static void BuildHud(HUDManager hud)
		{
			hud.interactionManager = Add<InteractionManager>(hud.gameObject, "InteractionManager");
			PopUpsHandler popups = hud.popUpsHandler = Add<PopUpsHandler>(hud.gameObject, "PopUps");
			ClosedPopups(popups);
			popups.petQuestsPopup.m_panelButton = Add<Button>(popups.petQuestsPopup.gameObject, "panelButton").gameObject;
			// the newsfeed's two tabs and its list items
			foreach (string tab in new string[] { "m_feedToggleButton", "m_newsToggleButton" })
			{
				Button button = Add<Button>(popups.newsfeedPopup.gameObject, tab);
				button.gameObject.AddComponent<Animator>();
				Set(popups.newsfeedPopup, tab, button);
			}
			Set(popups.newsfeedPopup, "m_listItemPrefab", Prefab<NewsHUDHandler>("newsItem"));
			Set(popups.newsfeedPopup, "m_feedItemPrefab", Prefab<FeedHUDHandler>("feedItem"));
			popups.petListPopup.m_petLisItemPrefab = Prefab<PetListItem>("petListItem");

			// the scene's particle effects that the game plays by name
			hud.sceneFXManager = Add<FXManager>(hud.gameObject, "SceneFX");
			hud.sceneFXManager.fxList = new FX[] { new FX { fxName = "SpinFluidFX", particleOnScene = Child(hud.sceneFXManager.gameObject, "SpinFluidFX"), fxParticleSystems = new List<ParticleSystem>() } };

			// the top bar: its counters start at 0
			UpperHUDHandler upper = hud.upperHUDHandler = Add<UpperHUDHandler>(hud.gameObject, "UpperHUD");
			upper.money = Label(upper.gameObject, "money", "0");
			upper.gems = Label(upper.gameObject, "gems", "0");
			upper.stars = Label(upper.gameObject, "stars", "0");

			ScreenNavigationHandler navigation = hud.screenNavigationHandler = Add<ScreenNavigationHandler>(hud.gameObject, "ScreenNavigation");
			navigation.mainOverlay = Add<Button>(navigation.gameObject, "mainOverlay").gameObject;
			navigation.rouletteHUDHandler = Add<RouletteHUDHandler>(navigation.gameObject, "RouletteHUD");
			navigation.rouletteHUDHandler.objectButton = Add<Button>(navigation.rouletteHUDHandler.gameObject, "objectButton").gameObject;
			navigation.mainOptionsHUDHandler = Add<MainOptionsHUDHandler>(navigation.gameObject, "MainOptions");
			navigation.mainOptionsHUDHandler.socialPanel = Add<SocialMenuHUDManager>(navigation.mainOptionsHUDHandler.gameObject, "SocialPanel");
			navigation.mainOptionsHUDHandler.socialPanel.statsPrefab = Prefab<StatsHudHandler>("statsItem");
			// the side menu's notification icons, one for each of the game's seven notification flags
			for (int i = 0; i < 7; i++)
				navigation.mainOptionsHUDHandler.genericNotificationIcons.Add(Child(navigation.mainOptionsHUDHandler.gameObject, "notificationIcon" + i));
		}

		// the popups that stay on and show a panel inside: the panel's field
		public static readonly Dictionary<System.Type, string> PopupPanels = new Dictionary<System.Type, string>
		{
			{ typeof(NewsfeedList), "m_root" }, { typeof(SocialPopup), "m_root" }, { typeof(QuestHUDManager), "m_questPanel" }
		};

		// every popup of the game starts closed: its object is off, but for the three that stay on and
		// switch a panel inside; the two that the game instantiates are prefabs
		static void ClosedPopups(PopUpsHandler popups)
		{
			foreach (FieldInfo field in typeof(PopUpsHandler).GetFields())
			{
				if (!typeof(MonoBehaviour).IsAssignableFrom(field.FieldType) || field.FieldType.Assembly != typeof(PopUpsHandler).Assembly)
					continue;
				if (field.Name.EndsWith("Prefab"))
				{
					field.SetValue(popups, Prefab(field.FieldType, field.Name).GetComponent(field.FieldType));
					continue;
				}
				GameObject popup = Child(popups.gameObject, field.Name);
				Component component = popup.AddComponent(field.FieldType);
				field.SetValue(popups, component);
				string panel;
				if (PopupPanels.TryGetValue(field.FieldType, out panel))
				{
					GameObject inside = Child(popup, panel);
					inside.SetActive(false);
					Set(component, panel, inside);
				}
				else
					popup.SetActive(false);
			}
		}

		// a serialized private field, as the scene file sets it
		static void Set(Component component, string field, object value)
		{
			component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
		}

		// a script slot that the scene file leaves empty: the engine stand-in would make a new working object
		// for an empty one, so it gets a component on a switched-off object, which runs nothing
		static T Unused<T>(GameObject owner) where T : Component
		{
			Transform holder = owner.transform.Find("unused");
			if (!holder)
			{
				holder = Child(owner, "unused").transform;
				holder.gameObject.SetActive(false);
			}
			return holder.gameObject.AddComponent<T>();
		}

		static T Add<T>(GameObject parent, string name) where T : Component
		{
			return Child(parent, name).AddComponent<T>();
		}

		static TextMeshProUGUI Label(GameObject parent, string name, string text)
		{
			TextMeshProUGUI label = Add<TextMeshProUGUI>(parent, name);
			label.text = text;
			return label;
		}

		static GameObject Child(GameObject parent, string name)
		{
			GameObject child = new GameObject(name);
			child.AddComponent<RectTransform>();
			child.transform.SetParent(parent.transform, false);
			return child;
		}

		// a prefab built in code: an object in no scene carrying the component, its fields filled as a
		// loaded prefab holds them (the engine stand-in's Resources gives such placeholders)
		static GameObject Prefab<T>(string name) where T : Component
		{
			return Prefab(typeof(T), name);
		}

		static GameObject Prefab(System.Type type, string name)
		{
			return ((Component)Resources.Load("Host/" + name, type)).gameObject;
		}
	}
}
