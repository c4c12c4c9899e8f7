using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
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
			AssetBundle.RegisterAsset("Island", IslandPrefab);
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
			// the wheel's upgrade button: its click sends RouletteController the upgrade
			AnimationEventsHandler upgradeEvents = Add<AnimationEventsHandler>(main.view.rouletteView.gameObject, "sliceUpgradeButton");
			main.view.rouletteView.sliceUpgradeButton = upgradeEvents.gameObject.AddComponent<Button>();
			main.view.rouletteView.sliceUpgradeButton.onClick.AddListener(() => upgradeEvents.SendNotification(MVCNotifications.Roulette.UpgradeRoulette));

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

			SceneReferences(main);
			AttackAndSteal(main);
			IslandScreens(main.hudManager.screenNavigationHandler);
			TreasureScreens(main.hudManager);
			SocialScreens(main.hudManager, main.inGameObjectReferences);
			StoreAndDaily(main.hudManager);
			TutorialScreens(main);
			RankBannerAndOfferTimer(main.hudManager);
			ReferralsLinksAndLeagues(main);
			MysteryAndIdleContent(main.hudManager);
			PetChestAndStoreContent(main.hudManager);
			CardBackgroundEffects();
			WheelAndTutorialContent(main, roulette);
			AttackAndStealContent(main);

			GameObject camera = new GameObject("Main Camera");
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();
		}

		static readonly Chest[] Chests = { Chest.Wood, Chest.Silver, Chest.Gold, Chest.Royal, Chest.Pet };

		static Material TitleMaterial()
		{
			return new Material(Shader.Find("UI/Default"));
		}

		// the scene's references: what shows each resource, subscription, chest and card, the league divisions,
		// and the chests' title materials
		static void SceneReferences(MVCMainScene main)
		{
			Sprite sprite = Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
			InGameObjectReferences references = main.inGameObjectReferences = Add<InGameObjectReferences>(main.gameObject, "inGameObjectReferences");
			List<ResourceImgColor> resources = new List<ResourceImgColor>();
			foreach (DBData.UserResourcesKey key in System.Enum.GetValues(typeof(DBData.UserResourcesKey)))
				resources.Add(new ResourceImgColor { resource = key, sprite = sprite, titleMaterial = TitleMaterial(), textColor = Color.white });
			references.resourcesReferences = resources.ToArray();
			List<SubscriptionImgColor> subscriptions = new List<SubscriptionImgColor>();
			foreach (DBData.SubscriptionTypes type in System.Enum.GetValues(typeof(DBData.SubscriptionTypes)))
				subscriptions.Add(new SubscriptionImgColor { subscription = type, sprite = sprite, titleMaterial = TitleMaterial() });
			references.subscriptionsReferences = subscriptions.ToArray();

			TreasuresModel treasures = main.model.TreasuresModel = Add<TreasuresModel>(main.model.gameObject, "treasuresModel");
			List<ChestReference> chests = new List<ChestReference>();
			foreach (Chest chest in Chests)
			{
				chests.Add(new ChestReference { ChestType = chest, DataAsset = ScriptableObject.CreateInstance<Spine.Unity.SkeletonDataAsset>(), ChestSprite = sprite });
				treasures.ChestMaterials_bot.Add(TitleMaterial());
				treasures.ChestMaterials_top.Add(TitleMaterial());
			}
			references.chestReference = chests.ToArray();
			references.EmptyChestSprite = sprite;
			references.cardIcons = new Sprite[] { sprite, sprite, sprite, sprite, sprite, sprite };

			// the league's five divisions, each with its crown
			references.leaderboardDivisions = new List<LeaderboardDivision>();
			for (int i = 0; i < 5; i++)
			{
				GameObject division = Prefab<DivisionGroupItem>("division" + i);
				if (!division.GetComponent<CountdownTimerRoutineText>())
				{
					division.AddComponent<CountdownTimerRoutineText>();
					division.AddComponent<TextMeshProUGUI>();
				}
				references.leaderboardDivisions.Add(new LeaderboardDivision { divisionPrefab = division, crownSprite = Resources.Load<Sprite>("Host/crown" + i) });
			}
		}

		// the attack and steal screens: the attack island (with its shield) and the first target's, the three
		// steal islands with their cash king pickers, the attack list's row and tabs, the pet's bone follower and
		// the top bar's attack target panel (with the target's picture)
		static void AttackAndSteal(MVCMainScene main)
		{
			IslandsModel islands = main.model.IslandsModel;
			islands.AttackIsland = BuildIsland(main.gameObject, "AttackIsland", true);
			GameObject shield = Child(islands.AttackIsland.gameObject, "Shield");
			shield.SetActive(false);
			shield.AddComponent<Spine.Unity.SkeletonGraphic>();
			shield.AddComponent<ShieldAnimations>();
			islands.AttackIsland.ShieldGO = shield;
			islands.FirstAttackIsland.island = BuildIsland(main.gameObject, "FirstAttackIsland", true);

			ScreenNavigationHandler navigation = main.hudManager.screenNavigationHandler;
			CashKingHUDHandler cashKingHUD = navigation.cashKingHUDHandler = Add<CashKingHUDHandler>(navigation.gameObject, "cashKingHUDHandler");
			islands.StealIslands = new List<Island>();
			cashKingHUD.cashKingIslands = new List<CashKingIsland>();
			for (int i = 0; i < 3; i++)
			{
				Island steal = BuildIsland(main.gameObject, "StealIsland" + i, true);
				CashKingIsland picker = Object.Instantiate(Prefab<CashKingIsland>("cashKingIsland").GetComponent<CashKingIsland>(), steal.transform);
				picker.number = i;
				islands.StealIslands.Add(steal);
				cashKingHUD.cashKingIslands.Add(picker);
			}

			// the list of revenges and friends to attack instead: its rows' cannon and island each in a column of
			// their own; the revenge tab opens the revenges
			AttackSocialList list = main.hudManager.popUpsHandler.attackSocialList;
			GameObject row = Prefab<AttackSocialHUDHandler>("attackListItem");
			AttackSocialHUDHandler rowHandler = row.GetComponent<AttackSocialHUDHandler>();
			if (rowHandler.cannonObject.transform.parent == row.transform)
			{
				Column(rowHandler.cannonObject);
				Column(rowHandler.islandObject);
			}
			list.listItemPrefab = row;
			list.revengeButton = Add<Button>(list.gameObject, "revengeButton");
			list.revengeButton.onClick.AddListener(list.StartRevengeList);
			list.revengeButton.gameObject.AddComponent<Animator>();
			list.friendsButton = Add<Button>(list.gameObject, "friendsButton");
			list.friendsButton.gameObject.AddComponent<Animator>();

			// the pet follows the deck's bone, except while it swings at the stolen cash
			main.view.petView = Add<PetView>(main.view.gameObject, "petView");
			main.view.petView.petSpine = Add<Spine.Unity.SkeletonAnimation>(main.view.petView.gameObject, "petSpine");
			main.view.petView.petSpine.gameObject.AddComponent<Spine.Unity.BoneFollower>();

			UpperHUDHandler upper = main.hudManager.upperHUDHandler;
			upper.attackSelectionPanel = Object.Instantiate(Prefab<UIMovementAnimator>("attackSelectionPanel"), upper.transform);
			upper.attackSelectionPanel.name = "attackSelectionPanel";
			SocialHUDHandler target = upper.attackSelectionPanel.AddComponent<SocialHUDHandler>();
			target.userPicture = Add<UserPictureHUD>(target.gameObject, "picture");
			target.userPicture.userPicture = target.userPicture.gameObject.AddComponent<Image>();
		}

		// what the wheel and the tutorial need from the scene: the Shield slice's pay (one shield a bet step, as
		// RouletteController.PaySlice counts them) and the MoreSpins slice's (the wheel's spins a slice wins,
		// RouletteModel.rouletteWinsPerSlice), and the icon of the spins won; the deck's cannon effects and the
		// shields' effects of the top bar; the top bar's shields (three, a fourth for a VIP player); the
		// multiplier's warning, which destroys itself; the out-of-spins popup's offers (three, as the
		// configuration's OutOfSpinsShopItems); the touch blockers' canvas; the tutorial's hand; the tutorial's
		// rewards popup, closed
		static void WheelAndTutorialContent(MVCMainScene main, Roulette roulette)
		{
			roulette.rouletteSlicesSetup.Find(slice => slice.sliceName == "Shield").sliceIntValue = 1;
			roulette.rouletteSlicesSetup.Find(slice => slice.sliceName == "MoreSpins").sliceIntValue = 6;

			FXManager fx = main.hudManager.sceneFXManager;
			List<FX> effects = new List<FX>(fx.fxList);
			foreach (string name in new string[] { "CannonShoot", "PowerShotActive", "PowerShotReady", "ShieldFull", "GainShield1", "GainShield2", "GainShield3", "GainShield4", "LoseShield1", "LoseShield2", "LoseShield3", "LoseShield4" })
			{
				GameObject particles = Child(fx.gameObject, name);
				particles.AddComponent<ParticleSystem>();
				effects.Add(new FX { fxName = name, particleOnScene = particles, fxParticleSystems = new List<ParticleSystem>() });
			}
			fx.fxList = effects.ToArray();

			// the spins won rise from a copy of a switched-off icon (a shown one destroys itself once hidden)
			GameObject earnedSpins = Child(main.view.rouletteView.gameObject, "earnSpinsImage");
			earnedSpins.SetActive(false);
			main.view.rouletteView.earnSpinsImage = earnedSpins.AddComponent<ResourceEffect>();

			UpperHUDHandler upper = main.hudManager.upperHUDHandler;
			upper.shieldFilledImage = Resources.Load<Sprite>("Host/shieldFilled");
			upper.shieldEmptyImage = Resources.Load<Sprite>("Host/shieldEmpty");
			upper.shieldsImage = new List<Image>();
			for (int i = 0; i < 4; i++)
				upper.shieldsImage.Add(Add<Image>(upper.gameObject, "shield" + i));

			GameObject warning = Resources.Load<GameObject>("Host/multiplierWarning");
			if (!warning.GetComponent<GameObjectDestroyer>())
				warning.AddComponent<GameObjectDestroyer>();
			main.inGameObjectReferences.multiplierWarningPrefab = warning;

			OutOfSpinsContextualHUD outOfSpins = main.hudManager.popUpsHandler.outOfSpinsContextualHUD;
			outOfSpins.m_shopItems = new ShopItemHUD[3];
			for (int i = 0; i < outOfSpins.m_shopItems.Length; i++)
				outOfSpins.m_shopItems[i] = Add<ShopItemHUD>(outOfSpins.gameObject, "shopItem" + i);

			// the touch blocker (the HUD's, and the tutorial's own) draws on a canvas of its own, which the
			// tutorial raises above its popups
			foreach (InteractionManager interaction in new InteractionManager[] { main.hudManager.interactionManager, main.tutorialManager.GetComponentInChildren<TutorialInteractionManager>(true) })
			{
				interaction.touchBlocker = Child(interaction.gameObject, "touchBlocker");
				interaction.touchBlocker.AddComponent<Canvas>();
			}

			// the tutorial's hand, an object of its own (the tutorial destroys it with itself): the hand's
			// picture takes the taps
			TutorialHandManager hand = main.tutorialManager.GetComponent<TutorialManager>().tutorialHandManager = Add<TutorialHandManager>(main.hudManager.gameObject, "tutorialHand");
			hand.handSpine = Add<Spine.Unity.SkeletonGraphic>(hand.gameObject, "handSpine");
			hand._button = hand.handSpine.gameObject.AddComponent<UnityEngine.EventSystems.EventTrigger>();

			PopUpsHandler popups = main.hudManager.popUpsHandler;
			popups.rewardsPopUp = Child(popups.gameObject, "rewardsPopUp");
			popups.rewardsPopUp.SetActive(false);
		}

		// what attacks and steals need from the scene: the steal's, the hit's and the attacked island's effects;
		// the steal islands' choose buttons; the multiplier's counter animates; the bottom message box slides
		// in by its own animator; the smoke of a damaged building draws with a renderer; the request's loading
		// panel; the attack list's revenges scroll, and its first row (the first target, from the list's row
		// prefab) on the list's panel
		static void AttackAndStealContent(MVCMainScene main)
		{
			FXManager fx = main.hudManager.sceneFXManager;
			List<FX> effects = new List<FX>(fx.fxList);
			GameObject once = Child(fx.gameObject, "PlayedOnce");
			foreach (string name in new string[] { "StealCoins", "StealCoinsMissed", "Attacked", "AttackHit", "AttackPowerShotHit" })
				effects.Add(new FX { fxName = name, particleObjPrefab = Resources.Load<GameObject>("Host/" + name), isPlayOnce = true, fxContainer = fx.gameObject, fxParent = once.name, fxParticleSystems = new List<ParticleSystem>() });
			fx.fxList = effects.ToArray();

			// the steal islands' choose buttons show with the steal screen (CashKingHUDHandler.ShowHUDAndButton),
			// ready for the first steal (the tutorial's)
			foreach (CashKingIsland picker in main.hudManager.screenNavigationHandler.cashKingHUDHandler.cashKingIslands)
				picker.chooseButton.gameObject.SetActive(false);
			main.hudManager.multipleActionsIndicator = Add<MultipleActionsIndicator>(main.hudManager.gameObject, "multipleActionsIndicator");
			main.hudManager.multipleActionsIndicator.gameObject.AddComponent<Animator>();

			LowerMessageBoxPopUp box = main.hudManager.popUpsHandler.BottomMessageBox;
			box.uiMovementAnimator = box.gameObject.AddComponent<UIMovementAnimator>();
			box.uiMovementAnimator.direction = Direction.Down;
			box.uiMovementAnimator.movementEasing = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
			box.uiMovementAnimator.animationDuration = 0.5f;

			GameObject smoke = Resources.Load<GameObject>("FX/Island/DamageSmoke");
			if (!smoke.GetComponent<ParticleSystem>())
			{
				smoke.AddComponent<ParticleSystem>();
				smoke.AddComponent<Renderer>();
			}

			// the loading that a request shows (as a revenge's island loads): its spine on a panel of its own,
			// closed
			PopUpsHandler popups = main.hudManager.popUpsHandler;
			GameObject loading = Child(popups.gameObject, "loadingOnRequest");
			loading.SetActive(false);
			popups.loadingSpine = Add<Spine.Unity.SkeletonGraphic>(loading, "loadingSpine");

			AttackSocialList list = popups.attackSocialList;
			list.revengeScroll = Add<ScrollRect>(list.gameObject, "revengeScroll");
			list.revengeScroll.content = (RectTransform)Child(list.revengeScroll.gameObject, "content").transform;
			AttackSocialHUDHandler first = Object.Instantiate(list.listItemPrefab, list.userListPanel.transform).GetComponent<AttackSocialHUDHandler>();
			first.name = "firstAttackTarget";
			first.gameObject.SetActive(false);
			Set(list, "m_firstAttackTarget", first);
		}

		static void Column(GameObject item)
		{
			GameObject column = Child(item.transform.parent.gameObject, item.name + "Column");
			item.transform.SetParent(column.transform, false);
		}

		// the island screens: the complete ribbon (drawn on its own canvas) and the workers screen's five workers
		static void IslandScreens(ScreenNavigationHandler navigation)
		{
			ConstructionHUDHandler construction = navigation.constructionHUDManager = Add<ConstructionHUDHandler>(navigation.gameObject, "constructionHUDManager");
			construction.ribbonAndBuilderSpine = Add<Spine.Unity.SkeletonGraphic>(construction.gameObject, "ribbonAndBuilderSpine");
			construction.ribbonAndBuilderSpine.gameObject.AddComponent<Canvas>();

			WorkersHUDHandler workersHUD = navigation.workersHUDHandler = Add<WorkersHUDHandler>(navigation.gameObject, "workersHUDHandler");
			IdleWorkersHUDHandler workers = workersHUD.idleWorkersHandler = Add<IdleWorkersHUDHandler>(workersHUD.gameObject, "idleWorkersHandler");
			workers.workersPanel = Child(workers.gameObject, "workersPanel");
			workers.workers = new List<IdleWorker>();
			for (int i = 0; i < 5; i++)
			{
				GameObject worker = Child(workers.workersPanel, "worker" + i);
				worker.SetActive(false);
				IdleWorker idleWorker = worker.AddComponent<IdleWorker>();
				idleWorker.workerSpine = worker.AddComponent<Spine.Unity.SkeletonGraphic>();
				idleWorker.coinFxObj = Add<ParticleSystem>(worker, "coinFx");
				Add<ParticleSystem>(worker, "Fx_WorkerSpawn");
				workers.workers.Add(idleWorker);
			}
		}

		// the treasure room (closed) with its four chest slots, its claim button, its labels each in a panel and
		// its tutorial; the unlock popup's cards; the chest popup's four slots, its twelve mini cards, its earn icon (a text and an image) and its
		// hidden offers
		static void TreasureScreens(HUDManager hud)
		{
			TreasuresHUDHandler room = hud.treasureHUDHandler = Add<TreasuresHUDHandler>(hud.gameObject, "treasureHUDHandler");
			List<ChestSlotView> roomSlots = new List<ChestSlotView>();
			for (int i = 0; i < 4; i++)
			{
				ChestSlotView slot = Object.Instantiate(Prefab<ChestSlotView>("roomSlot").GetComponent<ChestSlotView>(), room.transform);
				// the slot's chest skeleton holds the "openable" glow as its first child
				Child(((Component)Get(slot, "m_chestSpine")).gameObject, "glow");
				roomSlots.Add(slot);
			}
			Set(room, "chestSlotsView", roomSlots);
			RectTransform claim = Add<Button>(room.gameObject, "keyClaimButton").GetComponent<RectTransform>();
			Set(room, "keyClaimButton", claim);
			foreach (string label in new string[] { "keyTimer", "nextKey", "keysFull" })
				Set(room, label, Add<TextMeshProUGUI>(Child(room.gameObject, label + "Panel"), label));
			room.gameObject.SetActive(false);
			// the in-play tutorials, prefabs that the game loads (the room's, the missions', the idle screen's and
			// the pet level's): each message box is a button
			foreach (TutorialMessageHUD message in new TutorialMessageHUD[] { Resources.Load<TreasureTutorialManager>("Tutorial/pnlTreasureTutorial").treasureTutorialMessageHUD, Resources.Load<MissionsTutorialManager>("Tutorial/pnlMissionsTutorial").missionsTutorialMessageHUD, Resources.Load<IdleTutorialManager>("Tutorial/pnlIdleTutorialMessages").idleTutorialMessageHUD, Resources.Load<PetLevelTutorialManager>("Tutorial/pnlPetLevelTutorial").petLevelTutorialMessageHUD })
				if (!message.GetComponent<Button>())
					message.gameObject.AddComponent<Button>();

			// the unlock popup's prefab for cards: its card is the card prefab, which a layout group places
			CardsUnlockedContent cardsUnlocked = hud.popUpsHandler.featureUnlockPopup.m_cardsUnlockedPrefab = Prefab<CardsUnlockedContent>("cardsUnlocked").GetComponent<CardsUnlockedContent>();
			cardsUnlocked.m_cardPrefab = Prefab<CardView>("card").GetComponent<CardView>();
			if (!cardsUnlocked.m_cardPrefab.GetComponent<LayoutElement>())
				cardsUnlocked.m_cardPrefab.gameObject.AddComponent<LayoutElement>();

			ChestPopupHandler popup = hud.popUpsHandler.chestPopUp;
			popup.cardsAmount = Add<TextMeshProUGUI>(Child(popup.gameObject, "cardsAmountPanel"), "cardsAmount");
			// the extra card's offer and the failed video's message start hidden
			popup.extraCardObj = Child(popup.gameObject, "extraCardObj");
			popup.extraCardObj.SetActive(false);
			popup.popupFailAds = Child(popup.gameObject, "popupFailAds");
			popup.popupFailAds.SetActive(false);
			popup.chestSlotsPanel = Child(popup.gameObject, "chestSlotsPanel");
			popup.chestSlot = new List<ChestSpriteSlotView>();
			for (int i = 0; i < 4; i++)
				popup.chestSlot.Add(Object.Instantiate(Prefab<ChestSpriteSlotView>("popupSlot").GetComponent<ChestSpriteSlotView>(), popup.chestSlotsPanel.transform));
			popup.miniCardsHolder = Child(popup.gameObject, "miniCardsHolder");
			for (int i = 0; i < 12; i++)
				Add<Image>(popup.miniCardsHolder, "miniCard" + i);
			popup.earnImage = Child(popup.gameObject, "earnImage");
			Add<TextMeshProUGUI>(popup.earnImage, "earnText");
			Add<Image>(popup.earnImage, "earnSprite");
		}

		// the social screens: the tabs' animators and toggle graphics, the rows that the lists instantiate and
		// the upper messages' prefabs
		static void SocialScreens(HUDManager hud, InGameObjectReferences references)
		{
			SocialPopup social = hud.popUpsHandler.socialPopup;
			social.m_friendsToggleButton = Child(social.gameObject, "m_friendsToggleButton");
			social.m_friendsToggleButton.AddComponent<Animator>();
			social.m_rewardsToggleButton = Child(social.gameObject, "m_rewardsToggleButton");
			social.m_rewardsToggleButton.AddComponent<Animator>();
			social.m_friendList = Add<FriendListHUDHandler>(social.gameObject, "m_friendList");
			FriendGiftHUDHandler giftRow = Prefab<FriendGiftHUDHandler>("friendGift").GetComponent<FriendGiftHUDHandler>();
			if (!giftRow.spinButton.targetGraphic)
				giftRow.spinButton.targetGraphic = giftRow.spinButton.gameObject.AddComponent<Image>();
			social.m_friendList.m_friendItemPrefab = giftRow.gameObject;
			social.m_spinEffectPrefab = Prefab<ResourceEffect>("spinEffect");
			social.m_friendList.m_requestItemPrefab = Prefab<FriendRequestHUDHandler>("friendRequest");
			social.m_friendList.m_rewardsItemPrefab = Prefab<FriendsRewardHUDHandler>("friendsReward");

			FriendsLeaderboard leaderboard = hud.popUpsHandler.FriendsLeaderboardPopup;
			leaderboard.m_leagueToggle = Add<Toggle>(leaderboard.gameObject, "m_leagueToggle");
			leaderboard.m_friendToggle = Add<Toggle>(leaderboard.gameObject, "m_friendToggle");
			leaderboard.m_globalToggle = Add<Toggle>(leaderboard.gameObject, "m_globalToggle");
			foreach (Toggle toggle in new Toggle[] { leaderboard.m_leagueToggle, leaderboard.m_friendToggle, leaderboard.m_globalToggle })
			{
				toggle.gameObject.AddComponent<Animator>();
				toggle.gameObject.AddComponent<SetToggleGraphicState>();
			}
			Set(leaderboard, "m_leaderboardItem", Prefab<FriendLeadeboardItem>("leaderboardItem"));

			hud.upperMessageHUDHandler = Add<UpperMessagesHUD>(hud.gameObject, "upperMessageHUDHandler");
			Set(hud.upperMessageHUDHandler, "m_prefabs", new List<UpperMessagePrefabs>
			{
				new UpperMessagePrefabs { m_type = UpperMessage.TypeEnum.Social, m_prefab = Prefab<FriendsMsgHUD>("friendsMessage") },
			});
		}

		// the store's tabs animate; the missions popup's two prefabs (a mission slot and the progress badge, each
		// with its Animator); the daily rewards' tile with its two item slots (an image and a count each)
		static void StoreAndDaily(HUDManager hud)
		{
			StoreHUDHandler store = hud.popUpsHandler.storePopup;
			foreach (string tab in new string[] { "m_dailyToggleButton", "m_itemsToggleButton", "m_gemsToggleButton" })
			{
				Button button = Add<Button>(store.gameObject, tab);
				button.gameObject.AddComponent<Animator>();
				Set(store, tab, button);
			}

			QuestHUDManager missions = hud.popUpsHandler.petQuestsPopup;
			foreach (string field in new string[] { "m_questItemPrefab", "m_progressPrefab" })
			{
				GameObject prefab = Prefab(field == "m_questItemPrefab" ? typeof(PetQuestItem) : typeof(MissionProgressItem), field);
				if (!prefab.GetComponent<Animator>())
					prefab.AddComponent<Animator>();
				Set(missions, field, prefab);
			}

			DailyRewardItemView tile = Prefab<DailyRewardItemView>("dailyTile").GetComponent<DailyRewardItemView>();
			for (int i = tile.itemImages.Count; i < 2; i++)
			{
				tile.itemImages.Add(Add<Image>(tile.gameObject, "itemImage" + i));
				tile.itemValuesText.Add(Add<TextMeshProUGUI>(tile.gameObject, "itemCount" + i));
			}
			hud.dailyRewardHUDHandler = Add<DailyRewardHUDHandler>(hud.gameObject, "dailyRewardHUDHandler");
			hud.dailyRewardHUDHandler.dailyItemPrefab1 = hud.dailyRewardHUDHandler.dailyItemPrefab2 = tile.gameObject;
		}

		// the island-complete mystery's three guess slots (closed); the idle screen's canvas, holding the workers
		// screen, off while the game starts on the wheel; the buy panel (closed) with its five workers, each a
		// button with its image, price and check mark
		static void MysteryAndIdleContent(HUDManager hud)
		{
			MysteryGuessHUD mystery = hud.mysteryGuessHUD = Add<MysteryGuessHUD>(hud.gameObject, "mysteryGuessHUD");
			mystery.slots = new List<Image>();
			for (int i = 0; i < 3; i++)
				mystery.slots.Add(Add<Image>(mystery.gameObject, "slot" + i));
			mystery.gameObject.SetActive(false);

			ScreenNavigationHandler navigation = hud.screenNavigationHandler;
			navigation.WorkersAndMapCanvas = Child(navigation.gameObject, "WorkersAndMapCanvas");
			navigation.workersHUDHandler.transform.SetParent(navigation.WorkersAndMapCanvas.transform, false);
			navigation.WorkersAndMapCanvas.SetActive(false);
			// the piggy bank's gold sprite, in a panel of its own that the island-complete sequence hides
			navigation.workersHUDHandler.goldImage = Child(Child(navigation.workersHUDHandler.gameObject, "goldPanel"), "goldImage").GetComponent<RectTransform>();

			BuyWorkerHUDHandler buy = navigation.workersHUDHandler.idleWorkersHandler.buyWorkersHUDHandler = Add<BuyWorkerHUDHandler>(navigation.workersHUDHandler.gameObject, "buyWorkersHUDHandler");
			buy.priceTexts = new List<TextMeshProUGUI>();
			buy.checkMarks = new List<GameObject>();
			buy.workerImages = new List<Image>();
			buy.workerButtons = new List<Button>();
			for (int i = 0; i < 5; i++)
			{
				GameObject worker = Child(buy.gameObject, "worker" + i);
				buy.workerImages.Add(worker.AddComponent<Image>());
				buy.workerButtons.Add(worker.AddComponent<Button>());
				buy.workerButtons[i].onClick.AddListener(buy.ClickBuyWorkerAction);
				buy.priceTexts.Add(Add<TextMeshProUGUI>(worker, "price"));
				buy.checkMarks.Add(Child(worker, "checkMark"));
			}
			buy.gameObject.SetActive(false);

			// the My Islands carousel (its swipes page it): its pages (the current island's pivot with its island, then the coming soon
			// island) and the page prefab, an island's image
			navigation.workersHUDHandler.isEnabled = true;
			IdleScrollManager carousel = navigation.workersHUDHandler.idleScrollManager = Add<IdleScrollManager>(navigation.workersHUDHandler.gameObject, "idleScrollManager");
			ScrollRect scroll = Add<ScrollRect>(carousel.gameObject, "horizontalScroll");
			scroll.content = Child(scroll.gameObject, "content").GetComponent<RectTransform>();
			carousel.horizontalScroll = scroll.gameObject.AddComponent<HorizontalScrollSnap>();
			carousel.islandPivot = IdlePage(Child(scroll.content.gameObject, "islandPivot")).transform;
			carousel.islandPivot.GetComponent<IdleIsland>().isCurrentIsland = true;
			carousel.currentIsland = BuildIsland(carousel.islandPivot.gameObject, "currentIsland");
			carousel.comingSoonIsland = IdlePage(Child(scroll.content.gameObject, "ComingSoonIsland")).transform;
			carousel.comingSoonIsland.gameObject.AddComponent<Image>();
			carousel.comingSoonIsland.GetComponent<IdleIsland>().isComingSoon = true;
			carousel.idleScrollItemPrefab = IdlePage(Prefab<Image>("idleScrollItem")).gameObject;
		}

		// a page of the carousel: its rect and its workers' anchor
		static IdleIsland IdlePage(GameObject page)
		{
			IdleIsland island = page.GetComponent<IdleIsland>();
			if (!island)
			{
				island = page.AddComponent<IdleIsland>();
				island.idleIslandRect = page.GetComponent<RectTransform>();
				island.workersAnchor = Child(page, "workersAnchor").transform;
			}
			return island;
		}

		// the pet room's animator (its level-up triggers) and the unlock popup's prefab for a pet level's cards
		// (its card the card prefab) and for a pet chest's new level (its cards a prefab with an animator); the chest
		// popup's keys-to-open label; the store's items and gems tabs, each
		// with its group of tiles (the items bought with gems, the gems bought for money), and the tiles' and
		// bundles' prefabs of each kind; the confirmation's reward view with three item entries (each an object
		// with its background, title, count and image)
		static void PetChestAndStoreContent(HUDManager hud)
		{
			hud.popUpsHandler.petPopup.gameObject.AddComponent<Animator>();
			FeatureUnlockedHUDHandler unlock = hud.popUpsHandler.featureUnlockPopup;
			unlock.m_petCardsUnlockedPrefab = Prefab<PetCardsUnlockedContent>("petCardsUnlocked").GetComponent<PetCardsUnlockedContent>();
			unlock.m_petCardsUnlockedPrefab.m_cardPrefab = unlock.m_cardsUnlockedPrefab.m_cardPrefab;
			unlock.m_petChestUnlockedContent = Prefab<PetChestUnlockedContent>("petChestUnlocked").GetComponent<PetChestUnlockedContent>();
			Set(unlock.m_petChestUnlockedContent, "m_cardsPrefab", Prefab<Animator>("petChestCard"));
			hud.popUpsHandler.chestPopUp.keysToOpenChest = new TextMeshProUGUI[] { Add<TextMeshProUGUI>(hud.popUpsHandler.chestPopUp.gameObject, "keysToOpenChest") };

			StoreHUDHandler store = hud.popUpsHandler.storePopup;
			store.m_itemsGroup = Add<ScrollRect>(store.gameObject, "m_itemsGroup");
			store.m_gemsGroup = Add<ScrollRect>(store.gameObject, "m_gemsGroup");
			List<ShopItemGroupHUD> groups = new List<ShopItemGroupHUD>();
			foreach (ScrollRect tab in new ScrollRect[] { store.m_itemsGroup, store.m_gemsGroup })
			{
				tab.content = Child(tab.gameObject, "content").GetComponent<RectTransform>();
				ShopItemGroupHUD group = Add<ShopItemGroupHUD>(tab.content.gameObject, "group");
				group.ItemKind = tab == store.m_itemsGroup ? ShopData.ItemKind.IAI : ShopData.ItemKind.IAP;
				group.keyGroup = group.ItemKind.ToString();
				group.ItemsParent = group.transform;
				group.TypesToDisplay = new ShopData.ItemKind[] { group.ItemKind };
				groups.Add(group);
			}
			store.m_itemsSubGroups = groups.ToArray();
			store.IAIPrefab = Prefab<ShopItemHUD>("IAIItem").GetComponent<ShopItemHUD>();
			store.IAPPrefab = Prefab<ShopItemHUD>("IAPItem").GetComponent<ShopItemHUD>();
			store.IAIBundlePrefab = Prefab<BundleItemView>("IAIBundle").GetComponent<BundleItemView>();
			store.IAPBundlePrefab = Prefab<BundleItemView>("IAPBundle").GetComponent<BundleItemView>();

			StoreConfirmationHUDHandler confirmation = hud.storeConfirmationHUDHandler = Add<StoreConfirmationHUDHandler>(hud.gameObject, "storeConfirmationHUDHandler");
			RewardItemView reward = confirmation.m_rewardItemView = Add<RewardItemView>(confirmation.gameObject, "m_rewardItemView");
			reward.m_items = new List<GameObjectArray>();
			reward.m_backgroundItems = new GameObject[3];
			reward.m_title = new TextMeshProUGUI[3];
			reward.m_valueItems = new TextMeshProUGUI[3];
			reward.m_spriteItems = new Image[3];
			for (int i = 0; i < 3; i++)
			{
				GameObject item = Child(reward.gameObject, "item" + i);
				reward.m_items.Add(new GameObjectArray { gameObjects = new GameObject[] { item } });
				reward.m_backgroundItems[i] = Child(item, "background");
				reward.m_title[i] = Add<TextMeshProUGUI>(item, "title");
				reward.m_valueItems[i] = Add<TextMeshProUGUI>(item, "value");
				reward.m_spriteItems[i] = Add<Image>(item, "image");
			}
		}

		// what the tutorial's first steps show: the build popup's five rows of five buildings (each with its cost
		// and check mark) and the wheel timer's colour for each world; and the settings popup (closed), with
		// its toggles and language picker wired to their handlers
		static void TutorialScreens(MVCMainScene main)
		{
			BuildPopUpHandler popup = main.hudManager.popUpsHandler.buildPopUp;
			popup.groupItems = new List<Transform>();
			List<BuildPopUpItem>[] rows = { popup.categoryOneItems = new List<BuildPopUpItem>(), popup.categoryTwoItems = new List<BuildPopUpItem>(), popup.categoryThreeItems = new List<BuildPopUpItem>(), popup.categoryFourItems = new List<BuildPopUpItem>(), popup.categoryFiveItems = new List<BuildPopUpItem>() };
			for (int row = 0; row < rows.Length; row++)
			{
				GameObject group = Child(popup.gameObject, "group" + row);
				popup.groupItems.Add(group.transform);
				for (int level = 0; level < 5; level++)
				{
					GameObject item = Child(group, "item" + row + level);
					item.AddComponent<Image>();
					item.AddComponent<Button>();
					Add<TextMeshProUGUI>(item, "cost");
					Add<Image>(item, "imgCheck");
					rows[row].Add(item.AddComponent<BuildPopUpItem>());
				}
			}

			main.view.rouletteView.rouletteTimerBGColors = ScriptableObject.CreateInstance<RouletteTimerBGColors>();
			main.view.rouletteView.rouletteTimerBGColors.colorsPerWorld = new List<Color> { Color.white, Color.white, Color.white, Color.white, Color.white };

			GameObject settingsPopup = Child(main.hudManager.popUpsHandler.gameObject, "settingsPopup");
			settingsPopup.SetActive(false);
			SettingsHUDHandler settings = settingsPopup.AddComponent<SettingsHUDHandler>();
			settings.m_picture = Add<UserPictureHUD>(settingsPopup, "picture");
			settings.m_picture.userPicture = Add<Image>(settings.m_picture.gameObject, "image");
			settings.m_userName = Add<TextMeshProUGUI>(settingsPopup, "userName");
			settings.m_uid = Add<TextMeshProUGUI>(settingsPopup, "uid");
			settings.m_versionNumber = Add<TextMeshProUGUI>(settingsPopup, "version");
			settings.m_sfxToggle = Add<Toggle>(settingsPopup, "sfx");
			settings.m_musicToggle = Add<Toggle>(settingsPopup, "music");
			settings.m_sfxToggle.onValueChanged.AddListener(on => settings.SetupSound());
			settings.m_musicToggle.onValueChanged.AddListener(on => settings.SetupMusic());
			GameObject language = Child(settingsPopup, "language");
			language.SetActive(false);
			settings.m_selectableText = language.AddComponent<UISelectableText>();
			settings.m_selectableText.m_text = Add<TextMeshProUGUI>(language, "text");
			settings.m_selectableText.m_nextButton = Add<Button>(language, "next");
			settings.m_selectableText.m_prevButton = Add<Button>(language, "previous");
			settings.m_selectableText.OnChangeEvent += text => settings.SetupLanguage();
			language.SetActive(true);
		}

		// the referrals tab's tiers (one slot a tier of the server's FriendReferralTiers); the objects of the
		// AppsFlyer SDK (its plugin and the object that its callbacks reach); the season results' row and the
		// promotion popup's three reward slots (an image and an amount each); the newsfeed and the social popup
		// are their own root, switched on while open (they register the back key in OnEnable, which the scene's
		// switching on at its start sends before the scene is the current one)
		static void ReferralsLinksAndLeagues(MVCMainScene main)
		{
			PopUpsHandler popups = main.hudManager.popUpsHandler;
			FriendListHUDHandler friends = popups.socialPopup.m_friendList;
			friends.m_rewardList = new FriendListHUDHandler.RewardItemView[4];
			for (int i = 0; i < friends.m_rewardList.Length; i++)
			{
				GameObject tier = Child(friends.gameObject, "rewardTier" + i);
				friends.m_rewardList[i] = new FriendListHUDHandler.RewardItemView { rewardImage = Add<Image>(tier, "rewardImage"), rewardValue = Add<TextMeshProUGUI>(tier, "rewardValue"), rewardThreshold = Add<TextMeshProUGUI>(tier, "rewardThreshold"), claimedReward = Child(tier, "claimedReward") };
			}

			new GameObject("AppsFlyerPlugin").AddComponent<AppsFlyerPlugin>();
			new GameObject("AppsFlyerTrackerCallbacks").AddComponent<AppsFlyerTrackerCallbacks>();

			Set(popups.leaderboardResultPopupPrefab, "m_leaderboardItem", Prefab<FriendLeadeboardItem>("leaderboardItem"));
			LeaderboardPromotionHUDHandler promotion = popups.leaderboardPromotionPopupPrefab;
			if (promotion.m_items.Count == 0)
			{
				promotion.m_valueItems = new TextMeshProUGUI[3];
				promotion.m_spriteItems = new Image[3];
				for (int i = 0; i < 3; i++)
				{
					promotion.m_spriteItems[i] = Add<Image>(promotion.gameObject, "rewardImage" + i);
					promotion.m_valueItems[i] = Add<TextMeshProUGUI>(promotion.gameObject, "rewardValue" + i);
					promotion.m_items.Add(new GameObjectArray { gameObjects = new GameObject[] { promotion.m_spriteItems[i].gameObject, promotion.m_valueItems[i].gameObject } });
				}
			}

			Set(popups.newsfeedPopup, "m_root", popups.newsfeedPopup.gameObject);
			popups.socialPopup.m_root = popups.socialPopup.gameObject;
		}

		// an island: its base image and a building base (with its canvas and button) for each building type,
		// each with the type's five buildings, one a level (with its destruction effect)
		static Island BuildIsland(GameObject parent, string name)
		{
			return BuildIsland(parent, name, false);
		}

		// (each building's button shows the building's icon; a target's is hidden until the game shows it)
		static Island BuildIsland(GameObject parent, string name, bool target)
		{
			return BuildIsland(Add<Island>(parent, name), target);
		}

		static Island BuildIsland(Island island, bool target)
		{
			Add<Image>(island.gameObject, "IslandBase");
			island.BuildingBases = new List<BuildingBase>();
			foreach (BuildingType type in System.Enum.GetValues(typeof(BuildingType)))
			{
				BuildingBase buildingBase = Add<BuildingBase>(island.gameObject, type + "Base");
				buildingBase.gameObject.AddComponent<Canvas>();
				buildingBase.ButtonPosition = Add<Button>(buildingBase.gameObject, "ButtonPosition").gameObject;
				buildingBase.ButtonPosition.AddComponent<Image>();
				Object.Instantiate(Prefab<Image>("icon"), buildingBase.ButtonPosition.transform).name = "icon";
				if (target)
					buildingBase.ButtonPosition.SetActive(false);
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

		// the chest popup's card background effects (Resources' FX/Cards/Resources/FX_CardBack_<rarity>), each of
		// three parts, the third the one that a card's rarity switches on
		static void CardBackgroundEffects()
		{
			foreach (CardRarity rarity in System.Enum.GetValues(typeof(CardRarity)))
			{
				GameObject effect = Resources.Load<GameObject>("FX/Cards/Resources/FX_CardBack_" + rarity);
				while (effect.transform.childCount < 3)
					Child(effect, "part" + effect.transform.childCount).SetActive(false);
			}
		}

		// the island prefab of a world's asset bundle (asset "Island" of the bundle worldN), as its prefab file holds
		// it: an island numbered N with its ceiling and floor, shield, spine and buttons' images, one of its building
		// bases holding the mystery treasure
		static void IslandPrefab(GameObject prefab, string bundle)
		{
			Island island = BuildIsland(prefab.AddComponent<Island>(), false);
			island.IslandNumber = int.Parse(bundle.Substring("world".Length));
			island.IslandCeiling = Child(prefab, "IslandCeiling");
			island.IslandFloor = Child(prefab, "IslandFloor");
			island.ShieldGO = Child(prefab, "Shield");
			island.ShieldGO.SetActive(false);
			island.ShieldGO.AddComponent<Spine.Unity.SkeletonGraphic>();
			island.ShieldGO.AddComponent<ShieldAnimations>();
			island.IslandSpine = Add<Spine.Unity.SkeletonGraphic>(prefab, "IslandSpine");
			island.ButtonPositionGraphics = island.BuildingBases.ConvertAll(buildingBase => buildingBase.ButtonPosition.GetComponent<Image>());
			island.BuildingBases[island.IslandNumber % island.BuildingBases.Count].HoldsMysteryTreasue = true;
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

			// the scene's particle effects that the game plays by name (the wheel's, the deck's and the island's
			// effect managers are this one)
			hud.sceneFXManager = Add<FXManager>(hud.gameObject, "SceneFX");
			List<FX> effects = new List<FX>();
			// on the scene: the spin's, the wheel's and the result effects that the server's configuration names
			// for each tier of a win
			foreach (string name in new string[] { "SpinFluidFX", "SpinWheel", "EarnSpins", "CashSmall", "CashMedium", "CashBig", "SpinsSmall", "SpinButtonPress" })
			{
				GameObject particles = Child(hud.sceneFXManager.gameObject, name);
				particles.AddComponent<ParticleSystem>();
				effects.Add(new FX { fxName = name, particleOnScene = particles, fxParticleSystems = new List<ParticleSystem>() });
			}
			// instantiated from a prefab under an anchor: the island's build, chest and completion effects
			foreach (string name in new string[] { "BuildOverlay", "BuildingComplete", "FindChestFX", "IslandComplete", "Fireworks" })
			{
				GameObject container = Child(hud.sceneFXManager.gameObject, name);
				Child(container, "anchor");
				effects.Add(new FX { fxName = name, particleObjPrefab = Resources.Load<GameObject>("Host/" + name), fxContainer = container, fxParent = "anchor", fxParticleSystems = new List<ParticleSystem>() });
			}
			// the chests' break effects, played once
			GameObject breaks = Child(hud.sceneFXManager.gameObject, "Breaks");
			foreach (Chest chest in Chests)
				effects.Add(new FX { fxName = "BreakChest" + chest, particleObjPrefab = Resources.Load<GameObject>("Host/BreakChest" + chest), isPlayOnce = true, fxContainer = hud.sceneFXManager.gameObject, fxParent = breaks.name, fxParticleSystems = new List<ParticleSystem>() });
			hud.sceneFXManager.fxList = effects.ToArray();

			// the top bar: its counters start at 0
			UpperHUDHandler upper = hud.upperHUDHandler = Add<UpperHUDHandler>(hud.gameObject, "UpperHUD");
			upper.money = Label(upper.gameObject, "money", "0");
			upper.gems = Label(upper.gameObject, "gems", "0");
			upper.stars = Label(upper.gameObject, "stars", "0");

			// the power-up button and its label, the count held
			hud.powerUpHud = Add<PowerUpHud>(hud.gameObject, "powerUpHud");
			Button powerUp = Add<Button>(hud.powerUpHud.gameObject, "m_button");
			Set(hud.powerUpHud, "m_button", powerUp);
			Set(hud.powerUpHud, "m_amountText", Add<TextMeshProUGUI>(powerUp.gameObject, "m_amountText").gameObject);

			ScreenNavigationHandler navigation = hud.screenNavigationHandler = Add<ScreenNavigationHandler>(hud.gameObject, "ScreenNavigation");
			// the game starts on the wheel, the lower section
			navigation.currentGameplayScreenSection = GameplayScreenSection.Lower;
			navigation.mainOverlay = Add<Button>(navigation.gameObject, "mainOverlay").gameObject;
			navigation.rouletteHUDHandler = Add<RouletteHUDHandler>(navigation.gameObject, "RouletteHUD");
			navigation.rouletteHUDHandler.objectButton = Add<Button>(navigation.rouletteHUDHandler.gameObject, "objectButton").gameObject;
			// the wheel's upgrade button starts off, until the wheel offers an upgrade
			navigation.rouletteHUDHandler.upgradeButtonContainer = Child(navigation.rouletteHUDHandler.gameObject, "upgradeButtonContainer");
			navigation.rouletteHUDHandler.upgradeButtonContainer.SetActive(false);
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
			{ typeof(QuestHUDManager), "m_questPanel" }, { typeof(AttackSocialList), "userListPanel" }
		};

		// the upper message of a rank gained or lost in the league room, and the offer popup's countdown (its
		// TimerRoutine, on the popup's own object)
		static void RankBannerAndOfferTimer(HUDManager hud)
		{
			((List<UpperMessagePrefabs>)Get(hud.upperMessageHUDHandler, "m_prefabs")).Add(new UpperMessagePrefabs { m_type = UpperMessage.TypeEnum.ChangeRank, m_prefab = Prefab<ChangeRankUpMsgHUD>("changeRankMessage") });
			hud.popUpsHandler.contextualPopup.gameObject.AddComponent<TimerRoutine>();
		}

		// every popup of the game starts closed: its object is off, but for the two that stay on and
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

		static object Get(Component component, string field)
		{
			return component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(component);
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
