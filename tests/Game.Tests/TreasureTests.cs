using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	// the treasure room, its keys, chests and cards, driven through the main scene as the host builds
	// it, for a returning player past the tutorials.
	public class TreasureTests : MainScene
	{
		public TreasureTests() : base("treasure")
		{
		}

		static List<string> StoredSlots
		{
			get { return Stored["Treasures"]["ChestSlots"].ToObject<List<string>>(); }
		}

		// Hears the game's in-play notifications as a scene controller does: the cards that a chest holds and
		// the cards that the popup shows.
		class CardsHeard : InGamePlayNotifiable
		{
			public readonly List<Card> cards = new List<Card>();
			public readonly List<Card> shown = new List<Card>();

			public override void MVCStart()
			{
			}

			public override void OnInGamePlayNotification(string action, UnityEngine.Object target, params object[] data)
			{
				if (action == "get.chest.content")
					foreach (List<Card> rarity in ((Dictionary<CardRarity, List<Card>>)data[0]).Values)
						cards.AddRange(rarity);
				if (action == "win.card")
					shown.Add((Card)data[0]);
			}
		}

		static void AssertPaid(JObject before, IEnumerable<Card> cards)
		{
			Dictionary<string, double> paid = new Dictionary<string, double>();
			foreach (Card card in cards)
			{
				string key = card.GetResource().ToString();
				paid[key] = (paid.ContainsKey(key) ? paid[key] : 0) + card.value;
			}
			foreach (KeyValuePair<string, double> pay in paid)
				Assert.Equal((double)before[pay.Key] + pay.Value, (double)Stored["UserResources"][pay.Key]);
		}

		[Fact]
		public void KeysAccrueWhileAwayAndTheClaimPutsThemInTheWallet()
		{
			// the key counter was last told the time 2.5 hours ago: a key takes Key_SecondsToCraft (3600 s)
			MVCApplication app = Returning(record =>
			{
				record["Treasures"]["KeySeconds"] = 0;
				record["Treasures"]["LastInteraction"] = Now - 9000 * 1000;
				record["UserResources"]["Keys"] = 1;
			});
			TreasuresModel keys = app.model.TreasuresModel;
			Assert.Equal(2, keys.KeysAvailable);

			// the room's door, then its Claim button
			TreasuresHUDHandler room = app.hudManager.treasureHUDHandler;
			room.Open();
			Assert.True(Engine.RunUntil(() => room.KeyCount.text == "<size=30>x</size>1", 30), room.KeyCount.text);
			room.ClaimKeys();
			Assert.True(Engine.RunUntil(() => (int)Stored["UserResources"]["Keys"] == 3, 60));

			// two keys moved to the wallet; the half key's time stays on the counter, here and on the server
			Assert.Equal(0, keys.KeysAvailable);
			Assert.InRange(keys.SecondsToKey, 1800, 1860);
			Assert.InRange((double)Stored["Treasures"]["KeySeconds"], 1800, 1860);
			// the flying keys land on the room's counter
			Assert.True(Engine.RunUntil(() => room.KeyCount.text == "<size=30>x</size>3", 120), room.KeyCount.text);
			Assert.Equal(3, Held(DBData.UserResourcesKey.Keys));

			// the room's back button returns to the wheel
			room.BackButton();
			Assert.False(room.gameObject.activeSelf);
			Assert.Equal("Roulette", FlowManager.CurrentScreen);
		}

		[Fact]
		public void TheTreasureTutorialClaimsAFullCounterOfKeys()
		{
			// every in-play tutorial seen but the treasure room's
			MVCApplication app = Returning(record =>
			{
				record["PlayerStatus"]["InGamePlayTutorials"] = new JArray(0, 2, 3);
				record["UserResources"]["Keys"] = 1;
			});
			// the room's door: the turtle's three messages, tapped through (a tap while one is typed shows it whole)
			TreasuresHUDHandler room = app.hudManager.treasureHUDHandler;
			room.Open();
			TreasureTutorialManager tutorial = room.GetComponentInChildren<TreasureTutorialManager>();
			TutorialMessageHUD message = tutorial.treasureTutorialMessageHUD;
			Button messageButton = message.GetComponent<Button>();
			for (int taps = 0; taps < 30 && message.gameObject.activeSelf; taps++)
			{
				Engine.Run(10);
				if (messageButton.interactable)
					message.CheckForTextOver();
			}
			Assert.False(message.gameObject.activeSelf);

			// the hand on the claim button: its tap claims the full counter (Key_MaxToClaim_Base, 5 keys)
			tutorial.treasureTutorialHandManager._button.triggers[0].callback.Invoke(new PointerEventData(EventSystem.current));
			Assert.True(Engine.RunUntil(() => Stored["PlayerStatus"]["InGamePlayTutorials"].ToObject<List<int>>().Contains((int)DBData.InGamePlayTutorial.TreasureScreen), 60));
			Assert.True(Engine.RunUntil(() => (int)Stored["UserResources"]["Keys"] == 6, 60));
			Assert.False(tutorial);
			Assert.False(room.isFirstTime);
		}

		[Fact]
		public void AChestOpenedWithKeysPaysItsCards()
		{
			MVCApplication app = Returning(record =>
			{
				record["Treasures"]["ChestSlots"] = new JArray("Silver");
				record["UserResources"]["Keys"] = 5;
			});
			JObject before = (JObject)Stored["UserResources"].DeepClone();
			CardsHeard heard = new GameObject("CardsHeard").AddComponent<CardsHeard>();
			ChestPopupHandler popup = app.hudManager.popUpsHandler.chestPopUp;

			// the room's door, its Silver chest in the first slot, then the popup's Open button (2 keys)
			TreasuresHUDHandler room = app.hudManager.treasureHUDHandler;
			room.Open();
			Engine.Run(5);
			room.OpenChestTreasure(0);
			Assert.True(Engine.RunUntil(() => popup.openNowButton.gameObject.activeInHierarchy, 60));
			Assert.True(popup.isTreasureScreen);
			popup.OpenChestAction();
			Assert.True(Engine.RunUntil(() => StoredSlots.Count == 0, 60));

			// a Silver chest holds Chest_Loot_Silver's TotalCards (5); the server holds what they pay, less the keys
			Assert.Equal(5, heard.cards.Count);
			AssertPaid(before, heard.cards);
			Assert.Equal(3, (int)Stored["UserResources"]["Keys"]);
			Assert.True(Engine.RunUntil(() => Held(DBData.UserResourcesKey.Keys) == 3, 30));
			Assert.Empty(app.model.TreasuresModel.ChestSlots);

			// the five cards show one after the other, then the extra card is offered for a video
			Assert.True(Engine.RunUntil(() => popup.extraCardObj.activeInHierarchy, 2400));
			Assert.Equal(heard.cards, heard.shown);
			JObject beforeExtra = (JObject)Stored["UserResources"].DeepClone();
			popup.GetExtraCard();
			Assert.True(Engine.RunUntil(() => heard.shown.Count == 6, 60));
			Assert.Equal(CardRarity.Rare, heard.shown[5].rarity);
			Assert.True(Engine.RunUntil(() => !JToken.DeepEquals(beforeExtra, Stored["UserResources"]), 60));
			AssertPaid(beforeExtra, new Card[] { heard.shown[5] });

			// once the extra card is taken the popup closes back to the room
			Assert.True(Engine.RunUntil(() => !popup.gameObject.activeSelf, 600));
			Assert.True(room.gameObject.activeInHierarchy);
		}

		[Fact]
		public void AChestEarnedBySpendingIsSwappedIntoASlotAndTheOtherDiscarded()
		{
			// four chests stored, and spending has reached Chest_IndexValue (300000): the next chest of the drop
			// cycle after index 1 is its third, a Silver one
			MVCApplication app = Returning(record =>
			{
				record["Treasures"]["ChestSlots"] = new JArray("Wood", "Wood", "Gold", "Wood");
				record["Treasures"]["MoneySpent"] = 300000;
				record["Treasures"]["IndexProgress"] = 1;
			});
			ChestPopupHandler popup = app.hudManager.popUpsHandler.chestPopUp;

			// a purchase tells the treasures the funds went down
			app.InGamePlayNotify("remove.funds");
			Assert.True(Engine.RunUntil(() => popup.swapButton.gameObject.activeInHierarchy, 60));
			Assert.Equal(new List<string> { "Wood", "Wood", "Gold", "Wood", "Silver" }, StoredSlots);
			Assert.Equal(0, (int)Stored["Treasures"]["MoneySpent"]);
			Assert.Equal(Chest.Silver, popup.GetCurrentChest().chestType);

			// Swap, then the Gold chest's slot: the Silver chest takes the slot, the Gold one is in hand
			popup.ShowSlotsToSwap();
			popup.Swap(popup.chestSlot[2]);
			Assert.True(Engine.RunUntil(() => StoredSlots[2] == "Silver", 30));
			Assert.Equal(new List<string> { "Wood", "Wood", "Silver", "Wood", "Gold" }, StoredSlots);
			Assert.True(Engine.RunUntil(() => popup.swapButton.gameObject.activeInHierarchy, 60));
			Assert.Equal(Chest.Gold, popup.GetCurrentChest().chestType);

			// Open Later with the slots full offers the discard, then Discard breaks the Gold chest
			popup.CheckDiscardChest();
			Assert.True(popup.discardOption.activeSelf);
			popup.BreakChest();
			Assert.True(Engine.RunUntil(() => app.model.TreasuresModel.ChestSlots.Count == 4, 60));
			Assert.Equal(new List<string> { "Wood", "Wood", "Silver", "Wood" }, StoredSlots);
			Assert.Equal(new List<Chest> { Chest.Wood, Chest.Wood, Chest.Silver, Chest.Wood }, app.model.TreasuresModel.ChestSlots);
			Assert.True(Engine.RunUntil(() => !popup.gameObject.activeSelf, 150));
		}

		[Fact]
		public void OldChestsMoveIntoTheFreeSlotsAtTheStart()
		{
			// a Wood and a Gold chest kept from the old inventory (a count per chest type), one slot taken
			MVCApplication app = Returning(record =>
			{
				record["Treasures"]["Chests"] = new JArray(1, 0, 1, 0);
				record["Treasures"]["ChestSlots"] = new JArray("Silver");
			});
			Assert.Equal(new List<string> { "Silver", "Wood", "Gold" }, StoredSlots);
			Assert.Equal(new List<int> { 0, 0, 0, 0 }, Stored["Treasures"]["Chests"].ToObject<List<int>>());
			Assert.Equal(new List<Chest> { Chest.Silver, Chest.Wood, Chest.Gold }, app.model.TreasuresModel.ChestSlots);
		}

		[Fact]
		public void CardsUnlockedAtAnIslandAreShownInTheUnlockPopup()
		{
			MVCApplication app = Returning(record => { });
			FeatureUnlockedHUDHandler unlock = app.hudManager.popUpsHandler.featureUnlockPopup;

			// the player's island 0 opens every card of Cards that asks for island 0; the popup shows five
			List<Card> unlocked = CardUtils.GetUnlockedCards(app.model.IslandsModel.PlayerIsland.IslandNumber);
			Assert.Equal(12, unlocked.Count);
			bool closed = false;
			unlock.SetupToShowCards(unlocked);
			unlock.ShowQueuePopup(() => closed = true);
			CardsUnlockedContent shown = unlock.m_contentParent.GetComponentInChildren<CardsUnlockedContent>();
			Assert.True(Engine.RunUntil(() => shown.m_cardsParent.GetComponentsInChildren<CardView>().Length == 5, 60));
			Assert.Equal("FeatureUnlock", FlowManager.CurrentScreen);

			// its Close button: nothing else is queued, so the unlock ends and the screen before it is back
			unlock.Close();
			Assert.True(Engine.RunUntil(() => closed, 60));
			Assert.False(unlock.gameObject.activeSelf);
			Assert.False(shown);
			Assert.Equal("Roulette", FlowManager.CurrentScreen);
		}

		[Fact]
		public void KeysStopAccruingAtTheClaimLimit()
		{
			// ten days away, with Key_MaxToClaim_Base 5 keys of 3600 s each
			MVCApplication app = Returning(record =>
			{
				record["Treasures"]["KeySeconds"] = 1000;
				record["Treasures"]["LastInteraction"] = Now - 10 * 24 * 3600 * 1000d;
			});
			TreasuresModel keys = app.model.TreasuresModel;
			Assert.Equal(5, keys.MaxKeysToClaimBase);
			Assert.Equal(5, keys.KeysAvailable);
			Assert.Equal(5 * 3600, keys.SecondsToKey);

			// the room shows the counter full: no timer to the next key
			TreasuresHUDHandler room = app.hudManager.treasureHUDHandler;
			room.Open();
			Engine.Run(60);
			Assert.Equal(5, keys.KeysAvailable);
			Assert.True(room.KeysFull.transform.parent.gameObject.activeSelf);
			Assert.False(room.KeyTimer.transform.parent.gameObject.activeSelf);
			Assert.Equal("0:00:00", room.KeyTimer.text);
		}

		[Fact]
		public void ChestCardsAreDrawnByTheLootTableAndTheRaritysChances()
		{
			Returning(record => { });
			UnityEngine.Random.InitState(13);

			// Chest_Loot_Silver: 5 cards, 1 or 2 Rare (a 0.3 chance of the second), 0 or 1 Epic (0.1), the rest Common
			int chests = 400, twoRares = 0, epics = 0, commons = 0, commonCash = 0;
			for (int i = 0; i < chests; i++)
			{
				Dictionary<CardRarity, List<Card>> cards = CardUtils.PickupCards(new RegularChest(Chest.Silver));
				int rare = cards[CardRarity.Rare].Count, epic = cards.ContainsKey(CardRarity.Epic) ? cards[CardRarity.Epic].Count : 0;
				Assert.InRange(rare, 1, 2);
				Assert.InRange(epic, 0, 1);
				Assert.Equal(5 - rare - epic, cards[CardRarity.Common].Count);
				Assert.False(cards.ContainsKey(CardRarity.Legendary));
				foreach (Card card in cards[CardRarity.Common])
				{
					Assert.Equal(CardRarity.Common, card.rarity);
					if (card.subType == "Cash")
						commonCash++;
				}
				twoRares += rare - 1;
				epics += epic;
				commons += cards[CardRarity.Common].Count;
			}
			// a roll of 0..99 at or under chance × 100 wins, so 31 % and 11 %
			Assert.InRange(twoRares / (double)chests, 0.25, 0.37);
			Assert.InRange(epics / (double)chests, 0.07, 0.15);
			// Card_Chance_Rarity's Common: Cash 70, spins 30
			Assert.InRange(commonCash / (double)commons, 0.65, 0.75);
		}

		[Fact]
		public void ARarityWithNoCardOpenToTheIslandGivesNoCard()
		{
			Returning(record => { });
			// every Legendary kind is made to need island 99
			Dictionary<string, CardUtils.CardAvailability> legendary = CardUtils.CardsChance[CardRarity.Legendary];
			Dictionary<string, CardUtils.CardAvailability> kept = new Dictionary<string, CardUtils.CardAvailability>(legendary);
			try
			{
				foreach (string kind in kept.Keys)
					legendary[kind] = new CardUtils.CardAvailability { chance = kept[kind].chance, requiredIsland = 99 };
				Assert.Null(CardUtils.GetExtraCard(new RegularChest(Chest.Royal)));
			}
			finally
			{
				foreach (string kind in kept.Keys)
					legendary[kind] = kept[kind];
			}
		}
	}
}
