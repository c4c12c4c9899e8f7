using System;
using System.Collections.Generic;
using DBData;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	// the wheel as RouletteController runs it in the main scene that the host builds, each test
	// booting a returning player with its own data folder.
	public class RouletteTests : MainScene
	{
		public RouletteTests(ITestOutputHelper output) : base("roulette", output)
		{
		}

		static RouletteModel Wheel
		{
			get { return App.model.RouletteModel; }
		}

		static double Resource(string resource)
		{
			return (double)Stored["UserResources"][resource];
		}

		// ---- the jobs

		[Fact]
		public void ASpinAtX2SpendsTwoSpinsAndPaysTwiceTheStoppedSlice()
		{
			ReturningPlayerAtTheWheel(record => record["UserResources"]["Spins"] = 10);
			double cash = Resource("Cash");

			App.InGamePlayNotify("roulette.toggle");
			Assert.Equal(2, Wheel.currentMultiplier);
			SpinOnto("Gold4");

			Assert.Equal("Gold4", Wheel.rouletteReference.currentSliceComponent.GetSliceName());
			int value = Wheel.rouletteReference.currentSliceComponent.GetSliceIntValue();
			Assert.True(value > 0);
			Assert.Equal(8, Resource("Spins"));
			Assert.Equal(cash + 2 * value, Resource("Cash"));
			Assert.Equal(8, Wheel.SpinsLeft);
			Assert.Equal(cash + 2 * value, Held(UserResourcesKey.Cash));
			Assert.Empty(Engine.Exceptions);
		}

		// the multiplier button's cap follows the island that the player's record holds: on island 5 it goes x2, x3,
		// x5 and back to x1
		[Fact]
		public void OnIslandFiveTheMultiplierButtonGoesUpToX5()
		{
			ReturningPlayerAtTheWheel(record => record["ActiveIsland"]["Id"] = 5);
			Assert.Equal(5, App.model.IslandsModel.PlayerIsland.IslandNumber);
			List<int> bets = new List<int>();
			for (int i = 0; i < 5; i++)
			{
				App.view.rouletteView.ToggleMultiplier();
				bets.Add(Wheel.currentMultiplier);
			}
			Assert.Equal(new List<int> { 2, 3, 5, 1, 2 }, bets);
		}

		[Fact]
		public void AShieldSliceAndASpinsSlicePayTheirOwnAndTheWheelSpinsOn()
		{
			ReturningPlayerAtTheWheel(record => record["UserResources"]["Spins"] = 10);
			double cash = Resource("Cash");

			// one shield a bet step, each counted once in the top bar by the slice's effect: at x2 two shields, and
			// no spin given back
			App.InGamePlayNotify("roulette.toggle");
			SpinOnto("Shield");
			Assert.Equal(2, Resource("Shields"));
			Assert.Equal(2, Held(UserResourcesKey.Shields));
			Engine.Run(60);
			Assert.Equal(8, Resource("Spins"));
			UpperHUDHandler top = App.hudManager.upperHUDHandler;
			Assert.Equal(new[] { true, true, false }, top.shieldsImage.ConvertAll(image => image.sprite == top.shieldFilledImage).GetRange(0, 3).ToArray());

			// the spins that the slice holds, less the one bet
			while (Wheel.currentMultiplier != 1)
				App.InGamePlayNotify("roulette.toggle");
			SpinOnto("MoreSpins");
			int spins = Wheel.rouletteReference.GetSliceByName("MoreSpins").GetSliceIntValue();
			Assert.True(spins > 0);
			Assert.Equal(7 + spins, Resource("Spins"));
			Assert.Equal(7 + spins, Wheel.SpinsLeft);

			SpinOnto("Gold1");
			Assert.Equal(cash + Wheel.rouletteReference.GetSliceByName("Gold1").GetSliceIntValue(), Resource("Cash"));
			Assert.Empty(Engine.Exceptions);
		}

		[Theory]
		[InlineData("Attack", GameStatus.GAMEPLAY_ATTACK2, BottomGameScreens.Attack)]
		[InlineData("Steal", GameStatus.GAMEPLAY_STEAL2, BottomGameScreens.Steal)]
		public void AnAttackOrStealSliceStartsItsResultAtTheBetsStatus(string slice, GameStatus status, BottomGameScreens screen)
		{
			ReturningPlayerAtTheWheel(record => record["UserResources"]["Spins"] = 10);
			double cash = Resource("Cash");

			App.InGamePlayNotify("roulette.toggle");
			SpinOnto(slice);

			// the result's handler (InGamePlayController) moves the screen to the attack or the steal
			Assert.True(Engine.RunUntil(() => App.hudManager.screenNavigationHandler.currentBottomGameScreen == screen, 900), App.hudManager.screenNavigationHandler.currentBottomGameScreen.ToString());
			Assert.Equal(status, App.gameStatus);
			// the bet is spent; the slice itself pays nothing on the wheel
			Assert.Equal(8, Resource("Spins"));
			Assert.Equal(cash, Resource("Cash"));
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
			Assert.Equal(refilled, Resource("Spins"));
			Assert.Equal(refilled, Wheel.SpinsLeft);
			Assert.Equal(refilled + "/" + Wheel.rouletteMaxSpins, App.view.rouletteView.spins.text);
			// the next wave stays on the hourly grid: half an hour from now
			Assert.Equal(due + 2 * 3600000L, (long)(double)Stored["PlayerStatus"]["NextSpinEarned"]);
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
			// its offers, as the configuration lists them
			Assert.Equal(App.serverJsonManager.GetStringList("OutOfSpinsShopItems"), Array.ConvertAll(popup.m_shopItems, item => item.ShopItem.ID));
			Assert.False(Wheel.rouletteReference.isSpinning);
			Assert.Equal(0, Resource("Spins"));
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
			Assert.Equal(1, (int)Stored["RouletteInfo"]["RouletteUpgradeNumber"]);
			Assert.Equal(0, Resource("CRouletteUpgrade"));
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

		// a player who has finished the tutorial, booted a second time as the program does, up to the wheel once
		// the start's move back to it has ended (MVCApplication.EndQueueProcess); edit changes the stored record
		// before that second start
		static void ReturningPlayerAtTheWheel(Action<JObject> edit)
		{
			NewPlayer();
			Continue((record, players) => edit(record));
			Engine.Run(60);
		}
	}
}
