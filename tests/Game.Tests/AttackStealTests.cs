using System;
using System.Collections.Generic;
using System.IO;
using GameServer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	// attacking an island, stealing from the cash king, the power-ups, being attacked or robbed;
	// each test boots a returning player into the main scene as the host does, with its own data folder.
	public class AttackStealTests : MainScene
	{
		// one of the other players in data/players.json: the first attack target in turn and the richest (the
		// cash king); his island's buildings stand at levels 2, 3, 1, 2, 0
		const string Rex = "5c1a00000000000000000001";
		// three more of them: Mia's island stands built, Old Salty's and Bo's hardly
		const string Mia = "5c1a00000000000000000003", Salty = "5c1a00000000000000000004", Bo = "5c1a00000000000000000005";

		public AttackStealTests(ITestOutputHelper output) : base("attack", output)
		{
		}

		[Fact]
		public void AnAttackDestroysATargetBuildingAndPaysItsCash()
		{
			// Rex's house (level 0) is already damaged, so one more shot destroys it
			string me = Returning((record, players) => players[Rex]["ActiveIsland"]["Damaged"][House] = true);
			double cash = Cash(me);

			BuildingBase house = WinAttack();
			Assert.Equal(Rex, house.Island.OwnerId);
			// the target's island is loaded from the world's prefab: the player's own stays the player's
			Assert.Equal(me, App.model.IslandsModel.PlayerIsland.OwnerId);
			Assert.Equal(Island(me)["Buildings"].ToObject<List<int>>(), App.model.IslandsModel.PlayerIsland.buildingsCurrentNumbers);
			Tap(house.ButtonPosition);

			Assert.True(Engine.RunUntil(() => Cash(me) == cash + 300000, 300), "cash " + Cash(me));
			Assert.Equal(-1, (int)Island(Rex)["Buildings"][House]);
			Assert.Equal(-1, house.CurrentActiveBuildingNumber);

			ConfirmTheMessage();
			Assert.Equal(GameStatus.GAMEPLAY_DEFAULT, App.gameStatus);
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void AStealGuessPaysTheChosenIslandsCash(bool right)
		{
			string me = Returning((record, players) => { });
			double cash = Cash(me);

			List<CashKingIsland> pickers = WinSteal();
			CashKingIsland chosen = pickers.Find(p => p.isCashKing == right);
			string owner = chosen.GetComponentInParent<Island>().OwnerId;
			Assert.Equal(right, owner == Rex);
			double ownersCash = Cash(owner);
			Tap(chosen.chooseButton.gameObject);

			// the right guess takes all the king holds, a wrong one what that island's owner holds
			Assert.True(Engine.RunUntil(() => Cash(me) == cash + ownersCash, 300), "cash " + Cash(me));
			Assert.Equal(0, Cash(owner));
			ConfirmTheMessage();
		}

		[Fact]
		public void AStealAtX2FromIslandsWithNoCashCanStillBeConfirmed()
		{
			// on island 1 (where the bet goes up to x2); no one else holds cash, so the doubled sum has nothing to
			// count up to
			Returning((record, players) =>
			{
				record["ActiveIsland"]["Id"] = 1;
				foreach (JProperty player in players.Properties())
					if (player.Value != record)
						player.Value["UserResources"]["Cash"] = 0;
			});
			// the wheel's bet button
			App.view.rouletteView.ToggleMultiplier();
			Assert.Equal(2, App.model.RouletteModel.currentMultiplier);

			Tap(WinSteal()[0].chooseButton.gameObject);
			LowerMessageBoxPopUp box = App.hudManager.popUpsHandler.BottomMessageBox;
			Assert.True(Engine.RunUntil(() => box.gameObject.activeInHierarchy && box.messageTxt.text != "", 300), "message");
			// the count up's end makes the confirm button usable and puts the bet's indicator away
			Assert.True(Engine.RunUntil(() => box.confirmButton.interactable, 300), "confirm button not interactable");
			Assert.False(App.hudManager.multipleActionsIndicator.gameObject.activeSelf);
			ConfirmTheMessage();
			Assert.Equal(GameStatus.GAMEPLAY_DEFAULT, App.gameStatus);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void APowerShotDoublesAShot()
		{
			// Rex's scenery stands at level 2, undamaged; the player holds one power shot
			string me = Returning((record, players) => record["UserResources"]["CPowerShot"] = 1);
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
			string me = Returning((record, players) => record["UserResources"]["CEasySteal"] = 1);

			List<CashKingIsland> pickers = WinSteal();
			// the power-up button's label reads the easy steals held
			Button power = App.hudManager.powerUpHud.GetComponentInChildren<Button>(true);
			TMPro.TextMeshProUGUI count = power.GetComponentInChildren<TMPro.TextMeshProUGUI>(true);
			Assert.Equal("1", count.text);
			Tap(power.gameObject);

			Assert.True(Engine.RunUntil(() => pickers.FindAll(p => p.wasCaughtOnEasySteal).Count == 1, 100), "a wrong island ruled out");
			Assert.True(Engine.RunUntil(() => count.text == "0", 100), "label " + count.text);
			Assert.False(pickers.Find(p => p.wasCaughtOnEasySteal).isCashKing);
			Assert.Equal(GameStatus.GAMEPLAY_STEAL_ONEOFF, App.gameStatus);
			Assert.Equal(0, (double)Server.Instance.GetPlayer(me)["UserResources"]["CEasySteal"]);
			// the guesses left can be made
			Assert.True(pickers.FindAll(p => !p.wasCaughtOnEasySteal).TrueForAll(p => p.chooseButton.interactable));
		}

		[Fact]
		public void APushDamagesThePlayersIsland()
		{
			string me = Returning((record, players) => record["ActiveIsland"]["Buildings"][House] = 2);
			BuildingBase house = App.model.IslandsModel.PlayerIsland.BuildingBases[House];
			Assert.False(house.IsDamaged);

			Server.Instance.AttackPlayer(Rex, me, House);

			Assert.True(Engine.RunUntil(() => house.IsDamaged, 100), "house damaged");
			Assert.Equal(2, house.CurrentActiveBuildingNumber);
			// the bottom message tells who did it
			LowerMessageBoxPopUp box = App.hudManager.popUpsHandler.BottomMessageBox;
			Assert.True(Engine.RunUntil(() => box.gameObject.activeInHierarchy, 100), "message");
			Assert.Contains("Captain Rex", box.messageTxt.text);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void AShieldTakesTheShotInsteadOfTheBuilding()
		{
			string me = Returning((record, players) => players[Rex]["UserResources"]["Shields"] = 1);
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
			Returning((record, players) => record["Revenges"] = new JObject
			{
				{ Bo, Revenge(Bo, false) },
				{ Mia, Revenge(Mia, true) },
				{ Salty, Revenge(Salty, false) },
			});
			WinAttack();
			// the attack screen's list of targets
			AttackSocialList list = App.hudManager.popUpsHandler.attackSocialList;
			Tap(list.revengeButton.gameObject);
			Assert.True(Engine.RunUntil(() => !list.loadingGroup.activeSelf, 100), "revenge list");
			Assert.True(list.userListPanel.activeInHierarchy);

			List<AttackSocialHUDHandler> rows = new List<AttackSocialHUDHandler>(list.revengeScroll.content.GetComponentsInChildren<AttackSocialHUDHandler>());
			Assert.Equal(new List<string> { Mia, Bo, Salty }, rows.ConvertAll(row => row.UserId));

			// the revenge on Mia: her island up, a shot, its message confirmed
			Tap(rows[0].btnChoose.gameObject);
			Assert.True(Engine.RunUntil(() => App.model.IslandsModel.AttackIsland.OwnerId == Mia, 300), "Mia's island");
			BuildingBase target = null;
			Assert.True(Engine.RunUntil(() => (target = App.model.IslandsModel.AttackIsland.BuildingBases.Find(b => b.ButtonPosition.activeInHierarchy)) && !App.hudManager.interactionManager.touchBlocker.activeInHierarchy, 600), "attack buttons");
			Tap(target.ButtonPosition);
			ConfirmTheMessage();
			Assert.Empty(Engine.Exceptions);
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
			App.InGamePlayNotify("roulette.Stopped", App.model.RouletteModel.rouletteReference.GetSliceByName("Attack"));
			BuildingBase house = null;
			Assert.True(Engine.RunUntil(() =>
			{
				house = App.model.IslandsModel.AttackIsland.BuildingBases.Find(b => b.Buildings[0].BuildingType == BuildingType.House);
				return house.ButtonPosition.activeInHierarchy && !App.hudManager.interactionManager.touchBlocker.activeInHierarchy;
			}, 600), "attack screen");
			return house;
		}

		// the wheel stops on Steal; answers the three islands' pickers once they can be chosen (the steal screen
		// offers its power-up last)
		static List<CashKingIsland> WinSteal()
		{
			App.InGamePlayNotify("roulette.Stopped", App.model.RouletteModel.rouletteReference.GetSliceByName("Steal"));
			List<CashKingIsland> pickers = App.hudManager.screenNavigationHandler.cashKingHUDHandler.cashKingIslands;
			Assert.True(Engine.RunUntil(() => Get<bool>(App.hudManager.powerUpHud, "showing") && pickers.TrueForAll(p => p.chooseButton.gameObject.activeInHierarchy && p.chooseButton.interactable) && pickers.Exists(p => p.isCashKing) && !App.hudManager.interactionManager.touchBlocker.activeInHierarchy, 600), "steal screen");
			return pickers;
		}

		// the result's message slides in at the bottom; its confirm button goes back to the wheel
		static void ConfirmTheMessage()
		{
			LowerMessageBoxPopUp box = App.hudManager.popUpsHandler.BottomMessageBox;
			Assert.True(Engine.RunUntil(() => box.gameObject.activeInHierarchy && !Get<bool>(box.uiMovementAnimator, "isAnimating") && box.messageTxt.text != "", 300), "message");
			Tap(box.confirmButton.gameObject);
			Assert.True(Engine.RunUntil(() => FlowManager.CurrentScreen == FlowManager.screen.Roulette.ToString(), 300), FlowManager.CurrentScreen);
		}

		// the player taps a button
		static void Tap(GameObject button)
		{
			button.GetComponent<Button>().onClick.Invoke();
		}

		// a player who finished the tutorial, started again to the wheel (edit changes the stored players,
		// given the player's record and all the players by id); answers the player's id
		static string Returning(Action<JObject, JObject> edit)
		{
			NewPlayer();
			Continue(edit);
			return Me;
		}
	}
}
