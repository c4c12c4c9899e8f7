using System;
using System.Collections.Generic;
using System.IO;
using GameServer;
using Host;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	// Issue 11: attacking an island, stealing from the cash king, the power-ups, being attacked or robbed;
	// each test boots a returning player into the main scene as the host does, with its own data folder.
	public class AttackStealTests : IDisposable
	{
		// one of the other players in data/players.json: the first attack target in turn and the richest (the
		// cash king); his island's buildings stand at levels 2, 3, 1, 2, 0
		const string Rex = "5c1a00000000000000000001";

		readonly string m_folder = Path.Combine(Path.GetTempPath(), "attack-" + Guid.NewGuid().ToString("N"));
		readonly ITestOutputHelper m_output;

		public AttackStealTests(ITestOutputHelper output)
		{
			m_output = output;
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", m_folder);
		}

		public void Dispose()
		{
			foreach (string e in Engine.Exceptions)
				m_output.WriteLine(e);
			// the bundles stay loaded across an engine reset
			foreach (AssetBundle loaded in AssetBundle.GetAllLoadedAssetBundles())
				loaded.Unload(false);
			Engine.Reset();
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", null);
			if (Directory.Exists(m_folder))
				Directory.Delete(m_folder, true);
		}

		static MVCApplication App
		{
			get { return MVCApplication.instance; }
		}

		[Fact]
		public void AnAttackDestroysATargetBuildingAndPaysItsCash()
		{
			// Rex's house (level 0) is already damaged, so one more shot destroys it
			string me = Returning((players, id) => players[Rex]["ActiveIsland"]["Damaged"][House] = true);
			double cash = Cash(me);

			BuildingBase house = WinAttack();
			Assert.Equal(Rex, house.Island.OwnerId);
			Tap(house.ButtonPosition);

			Assert.True(Engine.RunUntil(() => Cash(me) == cash + 300000, 300), "cash " + Cash(me));
			Assert.Equal(-1, (int)Island(Rex)["Buildings"][House]);
			Assert.Equal(-1, house.CurrentActiveBuildingNumber);

			// the hit's message confirmed: back to the wheel
			App.InGamePlayNotify("check.attack.process");
			Assert.True(Engine.RunUntil(() => FlowManager.CurrentScreen == FlowManager.screen.Roulette.ToString(), 300), FlowManager.CurrentScreen);
			Assert.Equal(GameStatus.GAMEPLAY_DEFAULT, App.gameStatus);
		}

		[Fact]
		public void AStealWithTheRightGuessPaysTheStolenCash()
		{
			string me = Returning((players, id) => { });
			double cash = Cash(me), kingsCash = Cash(Rex);

			List<CashKingIsland> pickers = WinSteal();
			CashKingIsland king = pickers.Find(p => p.isCashKing);
			Assert.Equal(Rex, king.GetComponentInParent<Island>().OwnerId);
			Tap(king.chooseButton.gameObject);

			Assert.True(Engine.RunUntil(() => Cash(me) == cash + kingsCash, 300), "cash " + Cash(me));
			Assert.Equal(0, Cash(Rex));

			// the steal's message confirmed: back to the wheel
			App.InGamePlayNotify("check.steal.process");
			Assert.True(Engine.RunUntil(() => FlowManager.CurrentScreen == FlowManager.screen.Roulette.ToString(), 300), FlowManager.CurrentScreen);
		}

		[Fact]
		public void APowerShotDoublesAShot()
		{
			// Rex's scenery stands at level 2, undamaged; the player holds one power shot
			string me = Returning((players, id) => players[id]["UserResources"]["CPowerShot"] = 1);
			double cash = Cash(me);

			BuildingBase scenery = WinAttack().Island.BuildingBases[Scenery];
			Tap(App.hudManager.powerUpHud.GetComponentInChildren<Button>(true).gameObject);
			Assert.True(Engine.RunUntil(() => App.model.IslandsModel.isPowerShotEnabled, 100), "power shot loaded");
			Tap(scenery.ButtonPosition);

			// two points of damage: damaged, and one level down; twice the cash
			Assert.True(Engine.RunUntil(() => Cash(me) == cash + 2 * 300000, 300), "cash " + Cash(me));
			Assert.Equal(1, (int)Island(Rex)["Buildings"][Scenery]);
			Assert.True((bool)Island(Rex)["Damaged"][Scenery]);
			Assert.Equal(0, (double)Server.Instance.GetPlayer(me)["UserResources"]["CPowerShot"]);
			Assert.False(App.model.IslandsModel.isPowerShotEnabled);
		}

		[Fact]
		public void EasyStealRulesOutAWrongIsland()
		{
			string me = Returning((players, id) => players[id]["UserResources"]["CEasySteal"] = 1);

			List<CashKingIsland> pickers = WinSteal();
			Tap(App.hudManager.powerUpHud.GetComponentInChildren<Button>(true).gameObject);

			Assert.True(Engine.RunUntil(() => pickers.FindAll(p => p.wasCaughtOnEasySteal).Count == 1, 100), "a wrong island ruled out");
			Assert.False(pickers.Find(p => p.wasCaughtOnEasySteal).isCashKing);
			Assert.Equal(GameStatus.GAMEPLAY_STEAL_ONEOFF, App.gameStatus);
			Assert.Equal(0, (double)Server.Instance.GetPlayer(me)["UserResources"]["CEasySteal"]);
			// the guesses left can be made
			Assert.True(pickers.FindAll(p => !p.wasCaughtOnEasySteal).TrueForAll(p => p.chooseButton.interactable));
		}

		[Fact]
		public void APushDamagesThePlayersIsland()
		{
			string me = Returning((players, id) => players[id]["ActiveIsland"]["Buildings"][House] = 2);
			BuildingBase house = App.model.IslandsModel.PlayerIsland.BuildingBases[House];
			Assert.False(house.IsDamaged);

			Server.Instance.AttackPlayer(Rex, me, House);

			Assert.True(Engine.RunUntil(() => house.IsDamaged, 100), "house damaged");
			Assert.Equal(2, house.CurrentActiveBuildingNumber);
		}

		[Fact]
		public void AShieldTakesTheShotInsteadOfTheBuilding()
		{
			string me = Returning((players, id) => players[Rex]["UserResources"]["Shields"] = 1);
			double cash = Cash(me);

			BuildingBase house = WinAttack();
			Assert.Equal(1, house.Island.Shields);
			Tap(house.ButtonPosition);

			Assert.True(Engine.RunUntil(() => Cash(me) == cash + 100000, 300), "cash " + Cash(me));
			Assert.Equal(0, house.Island.Shields);
			Assert.Equal(0, (double)Server.Instance.GetPlayer(Rex)["UserResources"]["Shields"]);
			Assert.Equal(0, (int)Island(Rex)["Buildings"][House]);
			Assert.False((bool)Island(Rex)["Damaged"][House]);
		}

		[Fact]
		public void RevengesOnIslandsWithBuildingsComeFirst()
		{
			// three who attacked the player, only the second with buildings on their island
			Returning((players, id) => players[id]["Revenges"] = new JObject
			{
				{ "a", Revenge("a", false) },
				{ "b", Revenge("b", true) },
				{ "c", Revenge("c", false) },
			});
			WinAttack();
			AttackSocialList list = App.hudManager.popUpsHandler.attackSocialList;
			Tap(list.revengeButton.gameObject);
			Assert.True(Engine.RunUntil(() => !list.loadingGroup.activeSelf, 100), "revenge list");

			List<string> order = new List<string>();
			foreach (Transform row in list.revengeScroll.content)
				order.Add(row.GetComponent<AttackSocialHUDHandler>().UserId);
			Assert.Equal(new List<string> { "b", "a", "c" }, order);
		}

		static JObject Revenge(string id, bool hasBuildings)
		{
			return new JObject { { "Id", id }, { "Attacks", 1 }, { "MayAttack", true }, { "HasBuildings", hasBuildings } };
		}

		// ---- setup

		// the slots of building types in a stored island
		const int Scenery = (int)BuildingType.Scenery;
		const int House = (int)BuildingType.House;

		static JObject Island(string playerId)
		{
			return (JObject)Server.Instance.GetPlayer(playerId)["ActiveIsland"];
		}

		static double Cash(string playerId)
		{
			return (double)Server.Instance.GetPlayer(playerId)["UserResources"]["Cash"];
		}

		// the wheel stops on Attack; answers the target's house once its buttons are up
		static BuildingBase WinAttack()
		{
			AddAttackAndStealContent();
			App.InGamePlayNotify("roulette.Stopped", App.model.RouletteModel.rouletteReference.GetSliceByName("Attack"));
			BuildingBase house = null;
			Assert.True(Engine.RunUntil(() =>
			{
				house = App.model.IslandsModel.AttackIsland.BuildingBases.Find(b => b.Buildings[0].BuildingType == BuildingType.House);
				return house.ButtonPosition.activeInHierarchy && !App.hudManager.interactionManager.touchBlocker.activeInHierarchy;
			}, 600), "attack screen");
			return house;
		}

		// the wheel stops on Steal; answers the three islands' pickers once they can be chosen
		static List<CashKingIsland> WinSteal()
		{
			AddAttackAndStealContent();
			App.InGamePlayNotify("roulette.Stopped", App.model.RouletteModel.rouletteReference.GetSliceByName("Steal"));
			List<CashKingIsland> pickers = App.hudManager.screenNavigationHandler.cashKingHUDHandler.cashKingIslands;
			Assert.True(Engine.RunUntil(() => pickers.TrueForAll(p => p.chooseButton.interactable) && pickers.Exists(p => p.isCashKing) && !App.hudManager.interactionManager.touchBlocker.activeInHierarchy, 600), "steal screen");
			return pickers;
		}

		// the player taps a button
		static void Tap(GameObject button)
		{
			button.GetComponent<Button>().onClick.Invoke();
		}

		// boots a new player, stores them as one who finished the tutorial (edit changes the stored players,
		// given the player's id) and boots again to the wheel; answers the player's id
		static string Returning(Action<JObject, string> edit)
		{
			Boot.Start();
			Assert.True(Boot.Run(Boot.FrameLimit, true), Boot.Reached);
			string playerId = GamesparksPlugin.Instance.UserID;

			JObject saved = JObject.Parse(File.ReadAllText(Server.SavePath));
			JObject players = (JObject)saved["Players"];
			players[playerId]["PlayerStatus"]["GameStatus"] = (int)GameStatus.GAMEPLAY_DEFAULT;
			edit(players, playerId);
			File.WriteAllText(Server.SavePath, saved.ToString());

			Boot.Start();
			Assert.True(Boot.Run(Boot.FrameLimit, true), Boot.Reached);
			Assert.Equal("wheel screen", Boot.Reached);
			return playerId;
		}

		// The main scene's attack and steal content, which the scene file holds and the host's scene does not
		// build: the attack island (with its shield) and the first target's copy, the three steal islands with
		// their cash king pickers, the sound snapshots of the battle and the steal, and the worlds' island
		// prefab (asset "Island" of the bundle "world0") that targets' islands are copied from. Each island
		// is a copy of the player's island as the host builds it.
		static void AddAttackAndStealContent()
		{
			IslandsModel islands = App.model.IslandsModel;
			islands.AttackIsland = CopyOfPlayerIsland("AttackIsland");
			GameObject shield = new GameObject("Shield");
			shield.SetActive(false);
			shield.transform.SetParent(islands.AttackIsland.transform, false);
			shield.AddComponent<Spine.Unity.SkeletonGraphic>();
			shield.AddComponent<ShieldAnimations>();
			islands.AttackIsland.ShieldGO = shield;
			islands.FirstAttackIsland.island = CopyOfPlayerIsland("FirstAttackIsland");

			CashKingHUDHandler cashKingHUD = App.hudManager.screenNavigationHandler.cashKingHUDHandler;
			islands.StealIslands = new List<Island>();
			cashKingHUD.cashKingIslands = new List<CashKingIsland>();
			for (int i = 0; i < 3; i++)
			{
				Island steal = CopyOfPlayerIsland("StealIsland" + i);
				CashKingIsland picker = UnityEngine.Object.Instantiate((CashKingIsland)Resources.Load("Tests/cashKingIsland", typeof(CashKingIsland)), steal.transform);
				picker.number = i;
				// its button works once the game sets it up
				picker.chooseButton.interactable = false;
				islands.StealIslands.Add(steal);
				cashKingHUD.cashKingIslands.Add(picker);
			}

			// the attack screen's list of revenges and friends to attack instead, its rows' cannon and island
			// each in a column of their own; the revenge tab opens the revenges
			AttackSocialList list = App.hudManager.popUpsHandler.attackSocialList;
			list.gameObject.SetActive(true);
			AttackSocialHUDHandler row = (AttackSocialHUDHandler)Resources.Load("Tests/attackListItem", typeof(AttackSocialHUDHandler));
			if (row.cannonObject.transform.parent == row.transform)
			{
				Column(row.cannonObject);
				Column(row.islandObject);
			}
			list.listItemPrefab = row.gameObject;
			list.revengeButton.onClick.AddListener(list.StartRevengeList);
			list.revengeButton.gameObject.AddComponent<Animator>();
			list.friendsButton.gameObject.AddComponent<Animator>();

			// the pet follows the deck's bone, except while it swings at the stolen cash
			App.view.petView.petSpine.gameObject.AddComponent<Spine.Unity.BoneFollower>();

			UpperHUDHandler upper = App.hudManager.upperHUDHandler;
			upper.attackSelectionPanel = Part<UIMovementAnimator>(upper.gameObject, "attackSelectionPanel").gameObject;

			SoundManager sound = SoundManager.instance;
			sound.availableSnapshots.Add(sound.audioMixer.FindSnapshot(AudioNames.Battle.ToString()));
			sound.availableSnapshots.Add(sound.audioMixer.FindSnapshot(AudioNames.Steal.ToString()));

			// the bundle as the game downloaded it, with the island prefab added: the parts of a copy moved
			// onto the bundle's asset
			string path = Path.Combine(Application.persistentDataPath, "world0");
			foreach (AssetBundle loaded in AssetBundle.GetAllLoadedAssetBundles())
				if (loaded.name == "world0")
					loaded.Unload(false);
			List<string> assets = new List<string>(File.Exists(path) ? File.ReadAllLines(path) : new string[0]);
			assets.Add("GameObject Island");
			File.WriteAllLines(path, assets);
			AssetBundleCreateRequest load = AssetBundle.LoadFromFileAsync(path);
			Assert.True(Engine.RunUntil(() => load.isDone, 5));
			GameObject prefab = load.assetBundle.LoadAsset<GameObject>("Island");
			Island parts = CopyOfPlayerIsland("parts");
			Island island = prefab.AddComponent<Island>();
			island.BuildingBases = parts.BuildingBases;
			island.IslandCeiling = parts.IslandCeiling;
			island.IslandFloor = parts.IslandFloor;
			island.ShieldGO = parts.ShieldGO;
			island.IslandSpine = parts.IslandSpine;
			island.ButtonPositionGraphics = parts.ButtonPositionGraphics;
			while (parts.transform.childCount > 0)
				parts.transform.GetChild(0).SetParent(prefab.transform, false);
			foreach (BuildingBase buildingBase in island.BuildingBases)
				buildingBase.Island = island;
			UnityEngine.Object.Destroy(parts.gameObject);
		}

		// a part of the scene carrying T, filled as the scene file holds it
		static T Part<T>(GameObject parent, string name) where T : Component
		{
			T part = UnityEngine.Object.Instantiate((T)Resources.Load("Tests/" + name, typeof(T)), parent.transform);
			part.name = name;
			return part;
		}

		static void Column(GameObject item)
		{
			GameObject column = new GameObject(item.name + "Column");
			column.AddComponent<RectTransform>();
			column.transform.SetParent(item.transform.parent, false);
			item.transform.SetParent(column.transform, false);
		}

		static Island CopyOfPlayerIsland(string name)
		{
			Island player = App.model.IslandsModel.PlayerIsland;
			Island copy = UnityEngine.Object.Instantiate(player, player.transform.parent);
			copy.name = name;
			// each building's target button, hidden until the game shows it, shows the building's icon
			foreach (BuildingBase buildingBase in copy.BuildingBases)
			{
				buildingBase.ButtonPosition.SetActive(false);
				if (!buildingBase.ButtonPosition.GetComponent<Image>())
					buildingBase.ButtonPosition.AddComponent<Image>();
				if (buildingBase.ButtonPosition.transform.childCount == 0)
					Part<Image>(buildingBase.ButtonPosition, "icon");
			}
			return copy;
		}
	}
}
