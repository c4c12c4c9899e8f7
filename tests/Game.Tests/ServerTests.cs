using System;
using System.Collections.Generic;
using DBData;
using GameServer;
using Host;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// the game's own server calls (UserDB through GamesparksPlugin) against the server stand-in, for
	// a player signed in as the boot signs in a new one, with its own data folder.
	public class ServerTests : MainScene
	{
		public ServerTests() : base("server")
		{
			NewPlayer();
			Assert.Equal("tutorial message", Boot.Reached);
		}

		const int Mascot = (int)BuildingType.Mascot;

		[Fact]
		public void APurchaseChangesWhatTheNextDataReadReturns()
		{
			int island = (int)Stored["ActiveIsland"]["Id"];
			double cash = (double)Stored["UserResources"]["Cash"];
			double price = (double)Server.Instance.Config["Island_BuildCosts"][island][Mascot][0];
			Assert.Equal(-1, (int)Stored["ActiveIsland"]["Buildings"][Mascot]);

			ActiveIsland bought = null;
			UserDB.PurchaseIslandBuilding(island, Mascot, price, price, (resources, treasures, activeIsland, division) => bought = activeIsland, error => Assert.Fail(error));
			Assert.True(Engine.RunUntil(() => bought != null, 100), "purchase reply");
			Assert.Equal(0, bought.Buildings[Mascot]);

			// the next read of the player's data (GetUserDataArray) holds the purchase
			UserResources readResources = null;
			ActiveIsland readIsland = null;
			UserDB.GetPlayerIsland((resources, activeIsland) => { readResources = resources; readIsland = activeIsland; }, error => Assert.Fail(error));
			Assert.True(Engine.RunUntil(() => readIsland != null, 100), "data reply");
			Assert.Equal(0, readIsland.Buildings[Mascot]);
			Assert.Equal(cash - price, readResources[UserResourcesKey.Cash]);
		}

		[Fact]
		public void ARefusedPurchaseReachesTheErrorCallbackAndChangesNothing()
		{
			int island = (int)Stored["ActiveIsland"]["Id"];
			double cash = (double)Stored["UserResources"]["Cash"];

			bool replied = false;
			string error = null;
			UserDB.PurchaseIslandBuilding(island, Mascot, cash + 1, cash + 1, (resources, treasures, activeIsland, division) => replied = true, message => error = message);
			Assert.True(Engine.RunUntil(() => error != null, 100), "error reply");

			Assert.False(replied);
			Assert.Equal("NOT_ENOUGH", (string)JObject.Parse(error)["UserResources.Cash"]);
			Assert.Equal(cash, (double)Stored["UserResources"]["Cash"]);
			Assert.Equal(-1, (int)Stored["ActiveIsland"]["Buildings"][Mascot]);

			// the refusal ends the request's timer: past its 5 seconds the loading overlay stays hidden
			System.Threading.Thread.Sleep(5100);
			Engine.Run(210);
			Assert.False(Get<GameObject>(App.scenesManager.loadingOverlay, "m_loadingOverlay").activeSelf, "loading overlay shown");
			Assert.Empty(Get<List<Coroutine>>(GamesparksPlugin.Instance, "m_requestRoutines"));
			Assert.Empty(Engine.Exceptions);
		}

		// the promotions of data/promotions.json in force (the starter offer always is; the other one,
		// bought, is not offered): the startup offers it, the store shows it with its timer, its popup counts down
		[Fact]
		public void APromotionInForceShowsInTheStoreAndItsOfferPopupWithItsTimer()
		{
			Continue((record, players) => record["PurchasesInfo"]["ItemsPurchased"]["kingboom_offer_spinscoins_1"] = new JObject { { "AmountPurchased", 1 } });
			Assert.True(PlayerPrefs.HasKey("lastSeen_kingboom_offer_starter1"), "the startup offered it");

			StoreHUDHandler store = App.hudManager.popUpsHandler.storePopup;
			store.Open();
			Engine.Run(10);
			BundleItemView offer = Assert.Single(Get<List<BundleItemView>>(store, "m_promotionItems"));
			Assert.Equal("kingboom_offer_starter1", offer.BundleItem.Id);
			// an offer for a later build (1.0.0.1, one part more than this build's 1.0.0) is not for this one
			Assert.False(VersionManager.StringVersionCheck("1.0.0.1"));
			Assert.Matches(@"^\d Days, \d\d Hours", Get<TMPro.TextMeshProUGUI>(offer, "m_dailyOfferTime").text);
			store.Close();

			PlayerPrefs.DeleteKey("lastSeen_kingboom_offer_starter1");
			ContextualPopupHUDHandler popup = App.hudManager.popUpsHandler.contextualPopup;
			App.controller.contextualPopupController.ShowPopup(PopupTypes.Bundle);
			Assert.True(Engine.RunUntil(() => popup.gameObject.activeSelf, 60));
			Assert.Equal("Starter Pack", Get<TMPro.TextMeshProUGUI>(popup, "m_title").text);
			string timer = Get<TMPro.TextMeshProUGUI>(popup, "m_subTitle").text;
			Assert.StartsWith("Offer ends in ", timer);
			// the countdown goes by the clock
			System.Threading.Thread.Sleep(1100);
			Engine.Run(45);
			Assert.NotEqual(timer, Get<TMPro.TextMeshProUGUI>(popup, "m_subTitle").text);
		}

		// a build counts its price towards the next chest and may move the player in their league room:
		// past Chest_IndexValue (300000) a chest drops; past a room mate's stars (Mia Coral's 32, division 1) the
		// rank banner shows, and she hears of her loss
		[Fact]
		public void ABuildPastChestIndexValueDropsAChestAndPastARoomMateShowsTheRankBanner()
		{
			const string Mia = "5c1a00000000000000000003";
			long season = (long)Math.Floor((Now - 1704067200000) / 604800000);
			Continue((record, players) =>
			{
				record["UserResources"]["Cash"] = 1000000;
				record["UserResources"]["Exp"] = 32;
				record["Pets"]["Pig"]["Level"] = 1;
				record["Treasures"]["MoneySpent"] = 299999;
				record["Leaderboards"]["ActiveRooms"] = new JArray(new JObject { { "Name", "Global" }, { "Id", "Global-1-" + season }, { "Division", 1 }, { "EndSeasonDate", 1704067200000 + (season + 1) * 604800000 } });
			});
			double price = (double)Server.Instance.Config["Island_BuildCosts"][0][0][0];
			List<string> pushes = new List<string>();
			Action<string, string> listen = (id, message) => pushes.Add(id + " " + JObject.Parse(message)["data"]["data"]["code"]);
			Server.MessageSent += listen;
			try
			{
				GameObject item = new GameObject("buildItem");
				item.transform.SetParent(App.hudManager.popUpsHandler.buildPopUp.transform, false);
				item.AddComponent<UnityEngine.UI.Image>();
				item.AddComponent<UnityEngine.UI.Button>();
				item.AddComponent<BuildPopUpItem>().buildingBaseReference = App.model.IslandsModel.PlayerIsland.BuildingBases[0];
				item.GetComponent<BuildPopUpItem>().TryToUpgrade();

				ChestPopupHandler chest = App.hudManager.popUpsHandler.chestPopUp;
				Assert.True(Engine.RunUntil(() => chest.gameObject.activeInHierarchy, 300), "no chest");
				Assert.Equal(Chest.Wood, chest.GetCurrentChest().chestType);
				Assert.Equal(price - 1, (double)Stored["Treasures"]["MoneySpent"]);

				ChangeRankUpMsgHUD banner = null;
				Assert.True(Engine.RunUntil(() => (banner = UnityEngine.Object.FindObjectOfType<ChangeRankUpMsgHUD>()) != null, 300), "no rank banner");
				Assert.Equal("You moved up in the ranking! 2 3", Get<TMPro.TextMeshProUGUI>(banner, "m_message").text + " " + Get<TMPro.TextMeshProUGUI>(banner, "m_rankText").text + " " + Get<TMPro.TextMeshProUGUI>(banner, "m_PreviousRankText").text);
				Assert.Equal(new[] { Me + " 201", Mia + " 202" }, pushes.ToArray());
			}
			finally
			{
				Server.MessageSent -= listen;
			}
		}

		// an immunity lasts the time that data/config.json holds for its type (none for another key of
		// it); a steal on an immune player is refused
		[Fact]
		public void AnImmunityLastsItsTypesTimeAndRefusesSteals()
		{
			const string Rex = "5c1a00000000000000000001";
			Func<string, double> immunity = type =>
			{
				PlayerStatus status = null;
				UserDB.SetImmunity(type, reply => status = reply, error => Assert.Fail(error));
				Assert.True(Engine.RunUntil(() => status != null, 100), "immunity reply");
				return status.Immunity - Now;
			};
			Stored["UserResources"]["Cash"] = 100000;
			Assert.True(immunity("Chest_IndexValue") < 0);
			Assert.Equal(1000, Server.Instance.RobPlayer(Rex, Me, 1000));

			Assert.InRange(immunity(InGamePlayDBNotifType.StealImmunityOnOpenOldChest.ToString()), 7190000, 7200000);
			Assert.Equal(0, Server.Instance.RobPlayer(Rex, Me, 1000));
			Assert.Equal(99000, (double)Stored["UserResources"]["Cash"]);
			Assert.InRange(immunity("StealImmunityOnPurchase"), 86390000, 86400000);
		}
	}
}
