using System;
using System.Collections.Generic;
using DBData;
using GameServer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	// building and upgrading the island, completing it, the idle workers and the piggy bank, each
	// through the main scene as the host starts it for a returning player.
	public class IslandTests : MainScene
	{
		public IslandTests(ITestOutputHelper output) : base("island", output)
		{
		}

		static JObject Config
		{
			get { return Server.Instance.Config; }
		}

		// A new player's first start makes the account; the stored record is then set as the test needs
		// (the tutorial done, the active island and the test's own values) and the second start reaches the
		// wheel screen.
		static void StartReturningPlayer(int islandNumber, int[] levels, Action<JObject> setRecord)
		{
			NewPlayer();
			Continue((record, players) =>
			{
				record["ActiveIsland"]["Id"] = islandNumber;
				record["ActiveIsland"]["Buildings"] = new JArray(levels);
				setRecord(record);
			});
		}

		// the completed islands below the active one, with their workers
		static void SetCompletedIslands(JObject record, params int[] workers)
		{
			JObject completed = new JObject();
			for (int i = 0; i < workers.Length; i++)
				completed[i.ToString()] = new JObject { { "Id", i }, { "Workers", workers[i] }, { "FriendsWorkers", new JArray() } };
			record["CompletedIsland"] = completed;
		}

		static double Price(int island, int building, int level)
		{
			return (double)Config["Island_BuildCosts"][island][building][level];
		}

		static double Cash()
		{
			return (double)Stored["UserResources"]["Cash"];
		}

		// the build popup's item for a building base's next level, as the popup's button calls it
		// the swipe from the wheel to the island, the build popup opened as the deck's build button opens it, and
		// its item for the building's next level
		static BuildPopUpItem BuildItem(BuildingBase buildingBase)
		{
			App.hudManager.screenNavigationHandler.GoToConstructHUD();
			Engine.Run(60);
			App.hudManager.OpenBuildPopUp();
			BuildPopUpHandler popup = App.hudManager.popUpsHandler.buildPopUp;
			List<BuildPopUpItem> row = new[] { popup.categoryOneItems, popup.categoryTwoItems, popup.categoryThreeItems, popup.categoryFourItems, popup.categoryFiveItems }[App.model.IslandsModel.PlayerIsland.BuildingBases.IndexOf(buildingBase)];
			return row[buildingBase.CurrentActiveBuildingNumber + 1];
		}

		// Raises the fifth building to its top level from the build popup and runs frames until the
		// island-complete sequence's first half has ended: the advance button shown (it starts hidden, as the
		// scene holds it) and the touches back on.
		static void CompleteTheIsland()
		{
			GameObject advanceButton = App.hudManager.screenNavigationHandler.constructionHUDManager.advanceButton;
			advanceButton.SetActive(false);
			bool? blocked = null;
			InteractionManager.OnTouchBlock watch = value => blocked = value;
			InteractionManager.OnTouchBlockEvent += watch;
			try
			{
				BuildItem(App.model.IslandsModel.PlayerIsland.BuildingBases[4]).TryToUpgrade();
				Assert.True(Engine.RunUntil(() => advanceButton.activeSelf && blocked == false, 300));
			}
			finally
			{
				InteractionManager.OnTouchBlockEvent -= watch;
			}
		}

		[Fact]
		public void AnUpgradeSpendsItsPriceAndRaisesTheBuilding()
		{
			StartReturningPlayer(1, new[] { 2, -1, -1, -1, -1 }, record => record["UserResources"]["Cash"] = 1000000);
			BuildingBase first = App.model.IslandsModel.PlayerIsland.BuildingBases[0];
			double price = Price(1, 0, 3);

			BuildItem(first).TryToUpgrade();

			// spent at once on the client, then by the server
			Assert.Equal(1000000 - price, Held(UserResourcesKey.Cash));
			Assert.True(Engine.RunUntil(() => (int)Stored["ActiveIsland"]["Buildings"][0] == 3, 300));
			Assert.Equal(3, first.CurrentActiveBuildingNumber);
			Assert.Equal(1000000 - price, Cash());
			Assert.Equal(1000000 - price, Held(UserResourcesKey.Cash));
		}

		[Fact]
		public void CompletingTheFifthBuildingStartsTheIslandCompleteSequence()
		{
			StartReturningPlayer(0, new[] { 4, 4, 4, 4, 3 }, record => record["UserResources"]["Cash"] = 1000000);

			CompleteTheIsland();

			Assert.True(App.hudManager.interactionManager.BlockBackButton);
			Assert.True(App.model.IslandsModel.PlayerIsland.IsCompleted);
			Assert.Equal(GameStatus.ISLAND_COMPLETE, App.gameStatus);
			Assert.Equal(new[] { 4, 4, 4, 4, 4 }, Stored["ActiveIsland"]["Buildings"].ToObject<int[]>());
		}

		[Fact]
		public void TheIslandsChestLeadsToTheNextIslandWithItsSpins()
		{
			StartReturningPlayer(0, new[] { 4, 4, 4, 4, 3 }, record => record["UserResources"]["Cash"] = 1000000);
			Island island = App.model.IslandsModel.PlayerIsland;
			CompleteTheIsland();
			double spins = (double)Stored["UserResources"]["Spins"];

			// the advance button, then guesses on the buildings' buttons: two wrong, then the one that holds the
			// island's treasure (the first, on island 0): the mystery ends, found, and the popup shows the island's
			// chest, one better for the find
			App.controller.IslandController.IslandCompleteSequenceOnPressButton();
			Assert.True(Engine.RunUntil(() => island.BuildingBases.TrueForAll(b => b.ButtonPosition.activeSelf), 90));
			foreach (int guess in new[] { 1, 2, 0 })
			{
				int guesses = App.model.IslandsModel.Secret.Count;
				island.BuildingBases[guess].ButtonPosition.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
				Assert.True(Engine.RunUntil(() => App.model.IslandsModel.Secret.Count == guesses + 1, 60));
			}
			Assert.True(App.hudManager.mysteryGuessHUD.mysteryFound.gameObject.activeSelf);
			ChestPopupHandler chest = App.hudManager.popUpsHandler.chestPopUp;
			Assert.True(Engine.RunUntil(() => chest.gameObject.activeSelf && chest.isMysteryScreen, 150));
			Assert.Equal((Chest)(int)Config["Island_ChestRewards"][0] + 1, ((RegularChest)chest.GetCurrentChest()).chestType);

			// the island's chest opened (its Open button), its cards revealed and the popup closed
			chest.OpenChestAction();
			Assert.True(Engine.RunUntil(() => (int)Stored["ActiveIsland"]["Id"] == 1, 300));
			// 20 spins for the island, beside what the chest's cards paid
			Assert.True(Engine.RunUntil(() => (double)Stored["UserResources"]["Spins"] >= spins + 20, 60));
			// the extra card's offer, declined
			Assert.True(Engine.RunUntil(() => chest.extraCardObj.activeSelf, 1500));
			chest.ExtraCardEnded();
			Assert.True(Engine.RunUntil(() => !chest.gameObject.activeSelf, 600));

			// the sequence's second half moves the player's island on to the next, empty one
			Assert.True(Engine.RunUntil(() => island.IslandNumber == 1 && island.BuildingBases.TrueForAll(b => b.CurrentActiveBuildingNumber == -1), 300));
			// and the wheel counts the spins
			Assert.True(Engine.RunUntil(() => App.model.RouletteModel.SpinsLeft == (double)Stored["UserResources"]["Spins"], 600));
			// the first island's chest holds a wheel upgrade: the wheel offers it, touches blocked, and its button
			// upgrades the wheel; then the rate-us popup's Cancel and each unlock's popup closed: the sequence ends
			RouletteView wheel = App.view.rouletteView;
			Assert.True(Engine.RunUntil(() => App.hudManager.screenNavigationHandler.rouletteHUDHandler.upgradeButtonContainer.activeInHierarchy && App.hudManager.interactionManager.touchBlocker.activeInHierarchy, 600));
			wheel.sliceUpgradeButton.onClick.Invoke();
			Assert.True(Engine.RunUntil(() => (int)Stored["RouletteInfo"]["RouletteUpgradeNumber"] == 1, 300));
			RateUsHUDHandler rateUs = App.hudManager.popUpsHandler.rateUsPopup;
			Assert.True(Engine.RunUntil(() => rateUs.gameObject.activeSelf, 600));
			rateUs.Cancel();
			FeatureUnlockedHUDHandler unlock = App.hudManager.popUpsHandler.featureUnlockPopup;
			for (int popup = 0; popup < 10 && Engine.RunUntil(() => unlock.gameObject.activeSelf, 30); popup++)
			{
				unlock.Close();
				Engine.Run(20);
			}
			Assert.True(Engine.RunUntil(() => App.gameStatus == GameStatus.GAMEPLAY_DEFAULT, 60));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void AWorkerBoughtRaisesTheIslandsWorkers()
		{
			StartReturningPlayer(2, new[] { -1, -1, -1, -1, -1 }, record => {
				SetCompletedIslands(record, 0, 0);
				record["UserResources"]["Cash"] = 1000000;
			});
			IslandsIdleModel idle = App.model.IslandsIdleModel;
			double price = idle.GetWorkerPrice(1, 0);

			// the side menu's My Islands button: the carousel, a page an island and the coming soon one, on the
			// player's island; a swipe to island 1, where the buy panel opens with the first worker's price, then
			// its button buys
			ScreenNavigationHandler navigation = App.hudManager.screenNavigationHandler;
			navigation.MenuToMap();
			IdleScrollManager carousel = navigation.workersHUDHandler.idleScrollManager;
			Assert.True(Engine.RunUntil(() => FlowManager.CurrentScreen == "Idle", 120));
			Assert.Equal(9, carousel.horizontalScroll._screensContainer.childCount);
			Assert.Equal(2, carousel.GetCurrentSliderPage());
			navigation.RightSwipe();
			Assert.Equal(1, carousel.GetCurrentSliderPage());
			navigation.workersHUDHandler.idleWorkersHandler.GoToBuyWorkerHUD();
			BuyWorkerHUDHandler buy = navigation.workersHUDHandler.idleWorkersHandler.buyWorkersHUDHandler;
			Assert.Equal(NumberFormatter.ToFormattedString(price), buy.priceTexts[0].text);
			Assert.False(buy.checkMarks[0].activeSelf);
			string next = buy.earningNext.text;
			buy.workerButtons[0].onClick.Invoke();

			// the panel's next rate is the rate that the hire gives
			Assert.Equal(1, idle.WorkersPerIslands[1]);
			Assert.Equal(IslandsIdleUtils.GetTotalGoldGeneratedPerDayWithIsland(1) + "/" + Localization.Instance.GetText("map_day"), next);
			Assert.True(Engine.RunUntil(() => (int)Stored["CompletedIsland"]["1"]["Workers"] == 1, 300));
			Assert.Equal(1000000 - price, Cash());
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void ThePiggyBankPaysItsAmount()
		{
			StartReturningPlayer(2, new[] { -1, -1, -1, -1, -1 }, record => {
				SetCompletedIslands(record, 0, 0);
				record["UserResources"]["Cash"] = 1000;
				record["WorkersBank"] = new JObject { { "Amount", 50000 }, { "LastInteraction", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() } };
			});

			// the claim button
			App.hudManager.screenNavigationHandler.workersHUDHandler.RescuePiggyBank();

			Assert.True(Engine.RunUntil(() => (double)Stored["WorkersBank"]["Amount"] == 0, 300));
			Assert.Equal(51000, Cash());
			Assert.Equal(0, App.model.IslandsIdleModel.PiggyBankAmount);
		}

		[Fact]
		public void ARepairShortOfCashIsMadeUpInGemsForTheShortfallOnly()
		{
			StartReturningPlayer(1, new[] { 2, -1, -1, -1, -1 }, record => {
				record["ActiveIsland"]["Damaged"][0] = true;
				record["UserResources"]["Cash"] = 1000;
				record["UserResources"]["Gems"] = 1000;
			});
			BuildingBase first = App.model.IslandsModel.PlayerIsland.BuildingBases[0];
			double repair = Math.Floor(Price(1, 0, 2) * 0.5);
			JObject coins = (JObject)Config["IAI"]["kingboom_g_coins_1"];
			int gems = (int)Math.Ceiling((double)coins["price"] / (double)coins["value"] * (repair - 1000));
			double spentBefore = App.model.TreasuresModel.MoneySpentCache;

			// the building's repair button, then the offer's confirm button
			first.RepairBuilding();
			ContextualOfferHUD offer = App.hudManager.popUpsHandler.contextualOfferPopup;
			Assert.True(Engine.RunUntil(() => offer.gameObject.activeSelf, 300));
			offer.Purchse();

			Assert.True(Engine.RunUntil(() => !(bool)Stored["ActiveIsland"]["Damaged"][0], 300));
			Assert.False(first.IsDamaged);
			Assert.Equal(0, Cash());
			Assert.Equal(1000 - gems, (double)Stored["UserResources"]["Gems"]);
			// the chests count the repair's full price
			Assert.Equal(spentBefore + repair, App.model.TreasuresModel.MoneySpentCache);
		}

		[Fact]
		public void EachLevelCostsItsConfiguredPrice()
		{
			StartReturningPlayer(1, new[] { 0, 1, 2, 3, 4 }, record => { });
			List<BuildingBase> bases = App.model.IslandsModel.PlayerIsland.BuildingBases;

			for (int building = 0; building < bases.Count; building++)
				for (int level = 0; level < 5; level++)
					Assert.Equal(Price(1, building, level), bases[building].Buildings[level].Price);
		}

		[Fact]
		public void TheBankAccruesTheWorkersDailyRateUpToTheWallet()
		{
			long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			StartReturningPlayer(2, new[] { -1, -1, -1, -1, -1 }, record => {
				SetCompletedIslands(record, 0, 1);
				record["WorkersBank"] = new JObject { { "Amount", 1000 }, { "LastInteraction", now - 12 * 3600 * 1000L } };
			});
			IslandsIdleModel idle = App.model.IslandsIdleModel;
			// island 1's first worker: its initial rate and island 1's increase
			double perDay = (int)Config["Idle_InitialWorkerRate"][0] + (int)Config["Idle_IncreaseWorkerRate"][0] * 1;

			App.InGamePlayNotify("get.value.server.island.idle");
			Assert.True(Engine.RunUntil(() => idle.PiggyBankAmount > 1000, 300));
			Assert.InRange(idle.PiggyBankAmount, 1000 + perDay / 2, 1000 + perDay / 2 + 10);
			Assert.Equal(new List<int> { 0, 1 }, idle.WorkersPerIslands);

			// thirty days away: the bank stops at island 2's wallet size
			Stored["WorkersBank"]["LastInteraction"] = now - 30 * 86400 * 1000L;
			App.InGamePlayNotify("get.value.server.island.idle");
			double wallet = (int)Config["Idle_WalletSize"][2];
			Assert.True(Engine.RunUntil(() => idle.PiggyBankAmount == wallet, 300));
			Assert.Equal(new List<int> { 0, 1 }, idle.WorkersPerIslands);
		}
	}
}
