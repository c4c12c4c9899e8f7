using System;
using System.Collections.Generic;
using System.IO;
using DBData;
using GameServer;
using Host;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	// Issue 9: the wheel as RouletteController runs it in the main scene that the host builds, each test
	// booting a returning player with its own data folder.
	public class RouletteTests : IDisposable
	{
		readonly string m_folder = Path.Combine(Path.GetTempPath(), "roulette-" + Guid.NewGuid().ToString("N"));
		readonly ITestOutputHelper m_output;

		public RouletteTests(ITestOutputHelper output)
		{
			m_output = output;
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", m_folder);
			Engine.Reset();
		}

		public void Dispose()
		{
			foreach (string exception in Engine.Exceptions)
				m_output.WriteLine(exception);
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

		static RouletteModel Wheel
		{
			get { return App.model.RouletteModel; }
		}

		static JObject Record
		{
			get { return Server.Instance.GetPlayer(GamesparksPlugin.Instance.UserID); }
		}

		static double Stored(string resource)
		{
			return (double)Record["UserResources"][resource];
		}

		// ---- the jobs

		[Fact]
		public void ASpinAtX2SpendsTwoSpinsAndPaysTwiceTheStoppedSlice()
		{
			ReturningPlayerAtTheWheel(record => record["UserResources"]["Spins"] = 10);
			double cash = Stored("Cash");

			App.InGamePlayNotify("roulette.toggle");
			Assert.Equal(2, Wheel.currentMultiplier);
			SpinOnto("Gold4");

			Assert.Equal("Gold4", Wheel.rouletteReference.currentSliceComponent.GetSliceName());
			int value = Wheel.rouletteReference.currentSliceComponent.GetSliceIntValue();
			Assert.True(value > 0);
			Assert.Equal(8, Stored("Spins"));
			Assert.Equal(cash + 2 * value, Stored("Cash"));
			Assert.Equal(8, Wheel.SpinsLeft);
			Assert.Equal(cash + 2 * value, LocalResource(UserResourcesKey.Cash));
			Assert.Empty(Engine.Exceptions);
		}

		[Theory]
		[InlineData("Attack", GameStatus.GAMEPLAY_ATTACK2, BottomGameScreens.Attack)]
		[InlineData("Steal", GameStatus.GAMEPLAY_STEAL2, BottomGameScreens.Steal)]
		public void AnAttackOrStealSliceStartsItsResultAtTheBetsStatus(string slice, GameStatus status, BottomGameScreens screen)
		{
			ReturningPlayerAtTheWheel(record => record["UserResources"]["Spins"] = 10);
			AddTargetIslandPrefab();
			double cash = Stored("Cash");

			App.InGamePlayNotify("roulette.toggle");
			SpinOnto(slice);

			// the result's handler (InGamePlayController) moves the screen to the attack or the steal
			Assert.True(Engine.RunUntil(() => App.hudManager.screenNavigationHandler.currentBottomGameScreen == screen, 900), App.hudManager.screenNavigationHandler.currentBottomGameScreen.ToString());
			Assert.Equal(status, App.gameStatus);
			// the bet is spent; the slice itself pays nothing on the wheel
			Assert.Equal(8, Stored("Spins"));
			Assert.Equal(cash, Stored("Cash"));
		}

		[Fact]
		public void SpinsRefillByTheWavesPassedWhileAway()
		{
			// three spins, and the wave that was due an hour and a half ago: that one and the next have passed
			long due = DateTimeOffset.UtcNow.AddMinutes(-90).ToUnixTimeMilliseconds();
			ReturningPlayerAtTheWheel(record =>
			{
				record["UserResources"]["Spins"] = 3;
				record["PlayerStatus"]["NextSpinEarned"] = due;
			});

			int refilled = 3 + 2 * Wheel.spinsPerWave;
			Assert.Equal(refilled, Stored("Spins"));
			Assert.Equal(refilled, Wheel.SpinsLeft);
			Assert.Equal(refilled + "/" + Wheel.rouletteMaxSpins, App.view.rouletteView.spins.text);
			// the next wave stays on the hourly grid: half an hour from now
			Assert.Equal(due + 2 * 3600000L, (long)(double)Record["PlayerStatus"]["NextSpinEarned"]);
			Assert.InRange(Wheel.secondsPassed, 29 * 60, 31 * 60);
		}

		[Fact]
		public void ASpinWithNoSpinsLeftOpensTheOutOfSpinsPopup()
		{
			ReturningPlayerAtTheWheel(record => record["UserResources"]["Spins"] = 0);
			OutOfSpinsContextualHUD popup = App.hudManager.popUpsHandler.outOfSpinsContextualHUD;
			Assert.False(popup.gameObject.activeInHierarchy);

			App.view.rouletteView.SpinRoulette(false);

			Assert.True(Engine.RunUntil(() => popup.gameObject.activeInHierarchy, 100), "out-of-spins popup");
			Assert.False(Wheel.rouletteReference.isSpinning);
			Assert.Equal(0, Stored("Spins"));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void ASliceUpgradeRaisesTheNextGoldSlicesValue()
		{
			ReturningPlayerAtTheWheel(record => record["UserResources"]["CRouletteUpgrade"] = 1);
			// the configuration's first upgrade is Gold1's, from its level-0 value to its level-1 value
			List<int> values = Wheel.wheelSliceValues["Slice" + Wheel.wheelUpgradeOrder[0]];
			SliceComponent slice = Wheel.rouletteReference.GetSliceByName("Gold" + Wheel.wheelUpgradeOrder[0]);
			Assert.Equal(values[0], slice.GetSliceIntValue());

			// the upgrade button, as the wheel offers it
			App.InGamePlayNotify("upgrade.Roulette");

			Assert.True(Engine.RunUntil(() => slice.GetSliceIntValue() == values[1], 600), "slice value " + slice.GetSliceIntValue());
			Assert.Equal(1, (int)Record["RouletteInfo"]["RouletteUpgradeNumber"]);
			Assert.Equal(0, Stored("CRouletteUpgrade"));
			Assert.Equal(1, Wheel.rouletteUpgradeLevel);
			Assert.Same(slice, Wheel.rouletteReference.currentSliceComponent);
			Assert.Empty(Engine.Exceptions);
		}

		// ---- setup

		// the wheel's next spin lands on the named slice (as the tutorial sets one up: it alone has a
		// chance); the spin button starts it and the frames run until the wheel is free again (after an
		// attack or steal slice, once the targets' islands are ready)
		static void SpinOnto(string sliceName)
		{
			Wheel.rouletteReference.rouletteSlicesList.ForEach(s => s.sliceData.sliceChance = 0);
			Wheel.rouletteReference.GetSliceByName(sliceName).sliceData.sliceChance = 9000;
			App.view.rouletteView.SpinRoulette(false);
			Assert.True(Wheel.rouletteReference.isSpinning);
			Assert.True(Engine.RunUntil(() => !Wheel.rouletteReference.isSpinning, 900), "the wheel stays busy");
		}

		// the client's copy of a resource
		static double LocalResource(UserResourcesKey resource)
		{
			double amount = -1;
			InventoryManager.instance.GetResource(resource, (Action<double>)(value => amount = value), true);
			return amount;
		}

		// a player who has finished the tutorial, booted a second time as the program does, up to the wheel;
		// edit changes the stored record before that second start
		static void ReturningPlayerAtTheWheel(Action<JObject> edit)
		{
			ForgetEarlierStarts();
			Boot.Start();
			Assert.True(Boot.Run(Boot.FrameLimit, true), Boot.Reached);
			JObject saved = JObject.Parse(File.ReadAllText(Server.SavePath));
			JObject record = (JObject)saved["Players"][GamesparksPlugin.Instance.UserID];
			record["PlayerStatus"]["GameStatus"] = (int)GameStatus.GAMEPLAY_DEFAULT;
			edit(record);
			File.WriteAllText(Server.SavePath, saved.ToString());

			ForgetEarlierStarts();
			Boot.Start();
			Assert.True(Boot.Run(Boot.FrameLimit, true), Boot.Reached);
			Assert.Equal("wheel screen", Boot.Reached);
			// what the boot itself logged is other areas' (the stand-in's bundles hold no art); the tests
			// check that the wheel's paths log nothing
			Engine.Exceptions.Clear();
		}

		// a start in a new process: Engine.Reset sends no OnDisable, so the wheel views of earlier starts in this
		// process would stay subscribed to the wheel's static events
		static void ForgetEarlierStarts()
		{
			foreach (System.Reflection.FieldInfo field in typeof(Roulette).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic))
				if (typeof(Delegate).IsAssignableFrom(field.FieldType))
					field.SetValue(null, null);
		}

		// What the attack and steal need and the host's scene does not hold: the worlds' island prefab (asset
		// "Island" of the bundle "world0") that targets' islands are copied from, made of the parts of a copy of
		// the player's island, and the attack list shown.
		static void AddTargetIslandPrefab()
		{
			App.hudManager.popUpsHandler.attackSocialList.gameObject.SetActive(true);
			string path = Path.Combine(Application.persistentDataPath, "world0");
			foreach (AssetBundle loaded in AssetBundle.GetAllLoadedAssetBundles())
				if (loaded.name == "world0")
					loaded.Unload(false);
			List<string> assets = new List<string>(File.Exists(path) ? File.ReadAllLines(path) : new string[0]);
			if (!assets.Contains("GameObject Island"))
				assets.Add("GameObject Island");
			File.WriteAllLines(path, assets);
			AssetBundleCreateRequest load = AssetBundle.LoadFromFileAsync(path);
			Assert.True(Engine.RunUntil(() => load.isDone, 5));
			GameObject prefab = load.assetBundle.LoadAsset<GameObject>("Island");
			Island player = App.model.IslandsModel.PlayerIsland;
			Island parts = UnityEngine.Object.Instantiate(player, player.transform.parent);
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
	}
}
