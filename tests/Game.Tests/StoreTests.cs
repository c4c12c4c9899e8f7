using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
	// the store, its tiered offers and the VIP pass, driven through the main scene as the host builds
	// it, for a returning player past the tutorial.
	public class StoreTests : MainScene
	{
		public StoreTests() : base("store")
		{
		}

		public override void Dispose()
		{
			StoreStandIn.PayNextPurchase = false;
			base.Dispose();
		}

		// a returning player past the tutorial (MainScene.Returning)
		static MVCApplication BootReturning(Action<JObject> change)
		{
			Returning(change);
			return App;
		}

		static double Resource(string key)
		{
			return (double)Stored["UserResources"][key];
		}

		// the game's own copy of a resource (the inventory's cache)
		static double Held(DBData.UserResourcesKey key)
		{
			double held = -1;
			InventoryManager.instance.GetResources((DBData.UserResources resources) => held = resources[key], true, false);
			return held;
		}

		// the store opened on its items tab (the items bought with gems) or its gems tab (the packs bought for
		// money); returns the tab's tile of the item
		static ShopItemHUD OpenItemsTab(MVCApplication app, ShopData.ItemKind kind, string itemId)
		{
			StoreHUDHandler store = app.hudManager.popUpsHandler.storePopup;
			if (kind == ShopData.ItemKind.IAI)
				store.OpenItems();
			else
				store.OpenGems();
			Engine.Run(2);
			return (kind == ShopData.ItemKind.IAI ? store.m_itemsGroup : store.m_gemsGroup).GetComponentsInChildren<ShopItemHUD>(true).Single(tile => tile.ShopItem.ID == itemId);
		}

		// the confirmation popup's buy button
		static void Confirm(MVCApplication app)
		{
			StoreConfirmationHUDHandler confirmation = app.hudManager.storeConfirmationHUDHandler;
			Assert.True(Engine.RunUntil(() => confirmation.gameObject.activeInHierarchy && confirmation.m_Button.gameObject.activeSelf, 60));
			confirmation.m_Button.onClick.Invoke();
		}

		// a money item's tile: bought through the billing stand-in; returns once the store's loading is dismissed
		static void BuyForMoney(MVCApplication app, string itemId)
		{
			StoreHUDHandler store = app.hudManager.popUpsHandler.storePopup;
			ShopItemHUD tile = OpenItemsTab(app, ShopData.ItemKind.IAP, itemId);
			tile.OpenConfirmation();
			Confirm(app);
			Assert.True(store.m_loading.activeSelf);
			Assert.True(Engine.RunUntil(() => !store.m_loading.activeSelf, 60));
			Engine.Run(30);
		}

		// what a purchase would change in the stored record
		static JObject Wallet()
		{
			return new JObject { { "UserResources", Stored["UserResources"].DeepClone() }, { "PurchasesInfo", Stored["PurchasesInfo"].DeepClone() }, { "PurchasesTotal", Stored["Analytics"]["PurchasesTotal"] } };
		}

		[Fact]
		public void CoinsBoughtWithGemsMoveBothBalances()
		{
			MVCApplication app = BootReturning(record =>
			{
				record["UserResources"]["Cash"] = 1000;
				record["UserResources"]["Gems"] = 25;
			});

			// "kingboom_g_coins_1": 100000 coins for 10 gems
			ShopItemHUD tile = OpenItemsTab(app, ShopData.ItemKind.IAI, "kingboom_g_coins_1");
			tile.OpenConfirmation();
			Confirm(app);

			Assert.True(Engine.RunUntil(() => Resource("Cash") == 101000 && Resource("Gems") == 15, 300), Resource("Cash") + " / " + Resource("Gems"));
			// the game's copy follows the server's answer
			Assert.True(Engine.RunUntil(() => Held(DBData.UserResourcesKey.Cash) == 101000 && Held(DBData.UserResourcesKey.Gems) == 15, 60));

			// the effects end with the back arrow, which closes the confirmation back to the store
			StoreConfirmationHUDHandler confirmation = app.hudManager.storeConfirmationHUDHandler;
			Assert.True(Engine.RunUntil(() => confirmation.m_backButton.activeSelf, 60));
			confirmation.Close();
			Assert.True(app.hudManager.popUpsHandler.storePopup.gameObject.activeSelf);
			Assert.True(Engine.Exceptions.Count == 0, string.Join("\n", Engine.Exceptions));
		}

		[Fact]
		public void GemsBoughtForMoneyFailUnpaidAndChangeNothing()
		{
			MVCApplication app = BootReturning(record => record["UserResources"]["Gems"] = 25);
			JObject before = Wallet();

			BuyForMoney(app, "kingboom_gems_1");

			Assert.True(JToken.DeepEquals(before, Wallet()), Wallet().ToString());
			Assert.Equal(25, Held(DBData.UserResourcesKey.Gems));
			Assert.True(Engine.Exceptions.Count == 0, string.Join("\n", Engine.Exceptions));
		}

		// Confirming hides the back arrow while the purchase runs; an unpaid purchase leaves it hidden, and the
		// next confirmation shows it again.
		[Fact]
		public void AConfirmationAfterAnUnpaidPurchaseCanBeClosed()
		{
			MVCApplication app = BootReturning(record => { });
			BuyForMoney(app, "kingboom_gems_1");

			OpenItemsTab(app, ShopData.ItemKind.IAP, "kingboom_gems_2").OpenConfirmation();
			StoreConfirmationHUDHandler confirmation = app.hudManager.storeConfirmationHUDHandler;
			Assert.True(confirmation.gameObject.activeInHierarchy);
			Assert.True(confirmation.m_backButton.activeSelf, "back arrow hidden");
			// the back arrow closes the confirmation back to the store
			confirmation.Close();
			Assert.False(confirmation.gameObject.activeSelf);
			Assert.True(app.hudManager.popUpsHandler.storePopup.gameObject.activeSelf);
			Assert.True(Engine.Exceptions.Count == 0, string.Join("\n", Engine.Exceptions));
		}

		// The billing stand-in's switch makes its store pay and hand the game a receipt (ProcessPurchase), but
		// the game's receipt check refuses every receipt (no store key here), so the item is not paid out.
		[Fact]
		public void APaidPurchaseReachesTheReceiptCheckWhichRefusesIt()
		{
			MVCApplication app = BootReturning(record => record["UserResources"]["Gems"] = 25);
			JObject before = Wallet();

			StoreStandIn.PayNextPurchase = true;
			BuyForMoney(app, "kingboom_gems_1");

			Assert.False(StoreStandIn.PayNextPurchase);
			Product product = null;
			InAppPlugin.Instance.GetProduct("kingboom_gems_1", p => product = p);
			Assert.True(Engine.RunUntil(() => product != null, 10));
			Assert.True(product.hasReceipt);
			Assert.True(JToken.DeepEquals(before, Wallet()), Wallet().ToString());
			Assert.Equal(25, Held(DBData.UserResourcesKey.Gems));
			Assert.True(Engine.Exceptions.Count == 0, string.Join("\n", Engine.Exceptions));
		}

		// the tiered offer that the store shows among its daily offers
		static TieredBundleItemView TieredOffer(StoreHUDHandler store)
		{
			store.OpenItems();
			Engine.Run(2);
			return store.m_bundleParent.GetComponentsInChildren<TieredBundleItemView>(true).Single();
		}

		[Fact]
		public void ATierBoughtAdvancesTheTier()
		{
			MVCApplication app = BootReturning(record => record["UserResources"]["Gems"] = 100);
			StoreHUDHandler store = app.hudManager.popUpsHandler.storePopup;

			// "tiered_powerups": first "offer_powerups_1" (2 power shots, 2 easy steals for 20 gems), then
			// "offer_powerups_2"
			TieredBundleItemView offer = TieredOffer(store);
			Assert.Equal("offer_powerups_1", offer.BundleItem.Id);
			offer.OpenConfirmation();
			Confirm(app);

			Assert.True(Engine.RunUntil(() => Stored["PurchasesInfo"]["ItemsPurchased"]["tiered_powerups"] != null, 300));
			JToken tier = Stored["PurchasesInfo"]["ItemsPurchased"]["tiered_powerups"];
			Assert.Equal(1, (int)tier["CurrentIndex"]);
			Assert.Equal(0, (int)tier["AmountPurchased"]);
			Assert.Equal(new double[] { 80, 2, 2 }, new double[] { Resource("Gems"), Resource("CPowerShot"), Resource("CEasySteal") });

			// the confirmation closes after its effects; the store opened again offers the next tier
			StoreConfirmationHUDHandler confirmation = app.hudManager.storeConfirmationHUDHandler;
			Assert.True(Engine.RunUntil(() => confirmation.m_backButton.activeSelf && app.model.UserModel.PurchasesInfo.ItemsPurchased.ContainsKey("tiered_powerups"), 60));
			confirmation.Close();
			store.Close();
			Assert.Equal("offer_powerups_2", TieredOffer(store).BundleItem.Id);
			Assert.True(Engine.Exceptions.Count == 0, string.Join("\n", Engine.Exceptions));
		}

		[Fact]
		public void TheVipPassBoughtThenExpired()
		{
			MVCApplication app = BootReturning(record => record["UserResources"]["Shields"] = 5);
			SubscriptionController subscriptions = app.controller.subscriptionController;
			StoreHUDHandler store = app.hudManager.popUpsHandler.storePopup;

			// the store's VIP tile sells the pass
			store.OpenItems();
			Assert.Equal("kingboom_vip_2", store.VIPItemHUD.ShopItem.ID);
			Assert.False(subscriptions.IsVIP);
			Assert.False(store.vipPassHUDItem.gameObject.activeSelf);

			// paid for: the pass handed to the subscription controller, as the shop does after the payment
			subscriptions.PurchaseSubscription(ShopData.SubscriptionShopItem.LoadSubscriptionItem("kingboom_vip_2"));
			Assert.True(Engine.RunUntil(() => subscriptions.IsVIP, 60));
			double expires = (double)Stored["PurchasesInfo"]["Subscriptions"]["VIP"]["ExpirationDate"];
			Assert.InRange(expires - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), TimeSpan.FromDays(7).TotalMilliseconds - 60000, TimeSpan.FromDays(7).TotalMilliseconds);
			Assert.True(store.vipPassHUDItem.gameObject.activeSelf);

			// eight days on (the server's time as the game holds it), the check that the game makes on start
			// ends the pass, and the shields go back to the ordinary cap
			app.serverTime = app.serverTime.AddDays(8);
			subscriptions.CheckSubscriptionStatus();
			Assert.True(Engine.RunUntil(() => !subscriptions.IsVIP && Resource("Shields") == 3, 120), Stored["PurchasesInfo"].ToString());
			Assert.Null(Stored["PurchasesInfo"]["Subscriptions"]["VIP"]);
			store.Close();
			store.OpenItems();
			Assert.False(store.vipPassHUDItem.gameObject.activeSelf);
			Assert.True(Engine.Exceptions.Count == 0, string.Join("\n", Engine.Exceptions));
		}

		[Fact]
		public void AMissingResourceIsBoughtWithGems()
		{
			MVCApplication app = BootReturning(record => record["UserResources"]["Gems"] = 25);
			ContextualOfferHUD offer = app.hudManager.popUpsHandler.contextualOfferPopup;

			// 150000 coins short: at the store's rate (10 gems for 100000 coins) that is 15 gems, rounded up
			int paid = -1;
			offer.Open(150000, DBData.UserResourcesKey.Cash, app.addAction<int>(gems => paid = gems));
			Assert.True(offer.gameObject.activeSelf);
			Assert.Equal(NumberFormatter.ToFormattedString(15d), offer.m_priceText.text);
			offer.Purchse();

			Assert.True(Engine.RunUntil(() => paid == 15, 60));
			Assert.Equal(10, Resource("Gems"));
			Assert.False(offer.gameObject.activeSelf);
			Assert.True(Engine.Exceptions.Count == 0, string.Join("\n", Engine.Exceptions));
		}

		// Tiers go in the offer's order, each after its amount of purchases, and the last one stays.
		[Fact]
		public void TiersFollowTheirOrderAndTheLastStays()
		{
			MVCApplication app = BootReturning(record => { });
			ShopController shop = app.controller.shopController;
			string[] offered = new string[4];
			for (int i = 0; i < offered.Length; i++)
			{
				shop.GetCurrentTierItem("tiered_powerups", id => offered[i] = id);
				DBData.ItemPurchased moved = null;
				shop.MoveIndex("tiered_powerups", purchased => moved = purchased);
				Assert.NotNull(moved);
				// recorded as the tiered offer's view records it
				app.model.UserModel.PurchasesInfo.ItemsPurchased["tiered_powerups"] = moved;
			}

			Assert.Equal(new string[] { "offer_powerups_1", "offer_powerups_2", "offer_powerups_2", "offer_powerups_2" }, offered);
			DBData.ItemPurchased last = app.model.UserModel.PurchasesInfo.ItemsPurchased["tiered_powerups"];
			Assert.Equal(new double[] { 1, 3, 40 }, new double[] { last.CurrentIndex, last.AmountPurchased, last.PurchaseValue });
		}

		// Spending counts toward a chest: one for each whole threshold (300000 plus 300000 an island) reached,
		// and none before the tutorial is over.
		[Fact]
		public void ChestsFromSpendingFollowTheIslandsThreshold()
		{
			MVCApplication app = BootReturning(record => record["ActiveIsland"]["Id"] = 1);
			TreasuresModel treasures = app.model.TreasuresModel;
			treasures.MoneySpentCache = 0;

			Assert.Equal(0, ShopController.CheckIfWillWinChests(599999));
			Assert.Equal(1, ShopController.CheckIfWillWinChests(1));
			// the chest's opening is to follow: the back button waits for it
			Assert.True(app.hudManager.interactionManager.BlockBackButton);
			Assert.Equal(2, ShopController.CheckIfWillWinChests(700000));
			Assert.Equal(1300000, treasures.MoneySpentCache);

			app.gameStatus = GameStatus.TUTORIAL_BUILD_SEQUENCE;
			Assert.Equal(0, ShopController.CheckIfWillWinChests(1000000));
			Assert.Equal(2300000, treasures.MoneySpentCache);
		}
	}
}
