using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// pets, pet missions, the daily reward and rewarded videos, driven through the main scene as the
	// host builds it, for a returning player on island 1 past the tutorials.
	public class PetDailyTests : MainScene
	{
		public PetDailyTests() : base("petdaily")
		{
		}

		// a returning player past the tutorials (MainScene.Returning) on island 1, the Pig unlocked, the record
		// changed by change
		static MVCApplication BootReturning(Action<JObject> change)
		{
			return Returning(record =>
			{
				record["ActiveIsland"]["Id"] = 1;
				record["Pets"]["Pig"]["Level"] = 1;
				change(record);
			});
		}

		static DBData.Pet Pet(MVCApplication app, PetType type)
		{
			return app.model.UserModel.pets.Find(p => p.PetType == type);
		}

		// a pet's mission slot as the record stores it: the quest's id (empty: no quest), easy, nothing done yet
		static JObject Quest(string id)
		{
			return new JObject { { "Id", id }, { "Difficulty", 0 }, { "Progression", 0 }, { "ReloadTimer", 0 } };
		}

		[Fact]
		public void SelectAPetThenLevelOneUpWithItsTokens()
		{
			MVCApplication app = BootReturning(record =>
			{
				record["Pets"]["Pig"]["Level"] = 2;
				record["Pets"]["Wolf"]["Level"] = 1;
				record["UserResources"]["PPigBronze"] = 25;
				record["UserResources"]["PPigSilver"] = 5;
			});
			PetHUDHandler room = app.hudManager.popUpsHandler.petPopup;

			// the pet list (its cards in the server's order: Pig, Wolf...), the Wolf's card, then its Select button
			PetListHUDHandler list = app.hudManager.popUpsHandler.petListPopup;
			list.Open();
			Assert.True(Engine.RunUntil(() => list.m_pnlContent.activeSelf, 60));
			list.m_scrollRect.content.GetComponentsInChildren<PetListItem>()[1].OpenPanel();
			Assert.True(Engine.RunUntil(() => room.gameObject.activeSelf, 10));
			room.SelectPet();
			Assert.True(Engine.RunUntil(() => (string)Stored["PlayerStatus"]["ActivePet"] == "Wolf", 30));
			Engine.Run(5);
			Assert.Equal(PetType.Wolf, app.model.UserModel.activePet);

			// back to the list, the Pig's card, then Level Up: level 3 costs 20 bronze and 5 silver Pig tokens and
			// gives a star
			double stars = (double)Stored["UserResources"]["Exp"];
			room.Close();
			list.m_scrollRect.content.GetComponentsInChildren<PetListItem>()[0].OpenPanel();
			room.LevelUpPet();
			Assert.True(Engine.RunUntil(() => Pet(app, PetType.Pig).Level == 3, 30));
			Assert.Equal(3, (int)Stored["Pets"]["Pig"]["Level"]);
			Assert.Equal(5, (int)Stored["UserResources"]["PPigBronze"]);
			Assert.Equal(0, (int)Stored["UserResources"]["PPigSilver"]);
			Assert.Equal(stars + 1, (double)Stored["UserResources"]["Exp"]);

			// the level-up plays on the room's animator, the room shows level 3, then it ends: the unlocks' popups
			// closed (the pet chest's counting up from level 2's 3 cards to level 3's 5), the room's touch blocker
			// off and its Level Up button usable again
			Assert.True(Engine.RunUntil(() => Get<TMPro.TextMeshProUGUI>(room, "m_levelText").text == "3", 300));
			FeatureUnlockedHUDHandler unlock = app.hudManager.popUpsHandler.featureUnlockPopup;
			string chestCards = null;
			for (int popup = 0; popup < 5 && Engine.RunUntil(() => unlock.gameObject.activeSelf || room.m_levelUpButton.interactable, 150) && unlock.gameObject.activeSelf; popup++)
			{
				PetChestUnlockedContent chest = unlock.m_contentParent.GetComponentInChildren<PetChestUnlockedContent>();
				if (chest)
				{
					Engine.Run(200);
					chestCards = Get<TMPro.TextMeshProUGUI>(chest, "m_textMeshCardNumbers").text;
				}
				unlock.Close();
				Engine.Run(20);
			}
			Assert.Equal("5", chestCards);
			Assert.True(room.m_levelUpButton.interactable);
			Assert.False(Get<GameObject>(room, "m_petRoomTouchBlocker").activeSelf);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void AMissionReachesItsGoalAndItsClaimPaysAPetChest()
		{
			MVCApplication app = BootReturning(record =>
				record["UserQuests"]["PetQuestList"] = new JObject { { "Pig", Quest("quest_spin_wheel") } });
			QuestHUDManager missions = app.hudManager.popUpsHandler.petQuestsPopup;
			IQuest mission = app.model.QuestsModel.QuestList.Find(q => q.Id == "quest_spin_wheel");
			Assert.Equal(PetType.Pig, mission.GetPetType());

			// five spins of the wheel at x1 (the Pig is the active pet): the easy goal of "spin the wheel" is 5
			for (int spin = 0; spin < 5; spin++)
				InventoryManager.instance.CheckSpinsEvent();
			Assert.True(Engine.RunUntil(() => mission.QuestState == QuestStates.Completed, 30));
			Assert.Equal(5, (int)Stored["UserQuests"]["PetQuestList"]["Pig"]["Progression"]);

			// the missions panel, then the Pig's Claim button
			missions.Open();
			PetQuestItem pigSlot = missions.GetComponentsInChildren<PetQuestItem>(true)[0];
			Assert.True(Engine.RunUntil(() => pigSlot.isActiveAndEnabled, 90));
			pigSlot.ClaimChest();
			Assert.True(Engine.RunUntil(() => app.model.UserModel.UserQuests.PetQuestList[PetType.Pig].Id == "", 30));

			// the slot is empty and cooling down for the configuration's MissionCooldown (3600 s), and shows so
			Assert.DoesNotContain(mission, app.model.QuestsModel.QuestList);
			JObject slot = (JObject)Stored["UserQuests"]["PetQuestList"]["Pig"];
			Assert.Equal("", (string)slot["Id"]);
			Assert.InRange((double)slot["ReloadTimer"], Now + 3590000, Now + 3600000);
			Assert.True(Engine.RunUntil(() => Get<TMPro.TextMeshProUGUI>(pigSlot, "m_timerText").text == "0:59:59", 30));
			Assert.True(Get<GameObject>(pigSlot, "m_coolDownObject").activeSelf);
			Assert.False(Get<GameObject>(pigSlot, "m_buttonClaim").activeSelf);
			// the chest popup holds the Pig's chest of its level 1 (the first of its chest levels)
			PetChest chest = Assert.IsType<PetChest>(app.hudManager.popUpsHandler.chestPopUp.GetCurrentChest());
			Assert.Equal(PetType.Pig, chest.petType);
			Assert.Equal(0, chest.level);
		}

		[Fact]
		public void AnEmptyMissionSlotGetsOneMissionOnlyOnceItsCooldownHasPassed()
		{
			MVCApplication app = BootReturning(record =>
			{
				record["Pets"]["Wolf"]["Level"] = 1;
				JObject pig = Quest(""), wolf = Quest("");
				pig["ReloadTimer"] = Now - 1000;
				wolf["ReloadTimer"] = Now + 600000;
				record["UserQuests"]["PetQuestList"] = new JObject { { "Pig", pig }, { "Wolf", wolf } };
			});

			// the Pig's cooldown had passed: one mission drawn for it; the Wolf's has ten minutes to go
			Assert.True(Engine.RunUntil(() => app.model.QuestsModel.QuestList.Count > 0, 30));
			Engine.Run(30);
			IQuest mission = Assert.Single(app.model.QuestsModel.QuestList, quest => !quest.IsEmptyQuest());
			Assert.Equal((string)Stored["UserQuests"]["PetQuestList"]["Pig"]["Id"], mission.Id);
			Assert.Equal(PetType.Pig, mission.GetPetType());
			Assert.Equal("", (string)Stored["UserQuests"]["PetQuestList"]["Wolf"]["Id"]);
		}

		[Fact]
		public void EveryUnlockedPetWithNoMissionSlotGetsOne()
		{
			BootReturning(record =>
			{
				record["Pets"]["Wolf"]["Level"] = 1;
				record["UserQuests"]["PetQuestList"] = new JObject();
			});

			// the start gives the Pig a slot, and the Wolf one too
			Assert.True(Engine.RunUntil(() => ((JObject)Stored["UserQuests"]["PetQuestList"]).Count == 2, 30));
		}

		[Fact]
		public void ClaimingTodaysDailyRewardPaysItAndCountsTheStreak()
		{
			MVCApplication app = BootReturning(record =>
			{
				JObject daily = (JObject)record["Rewards"]["Daily"];
				daily["CurrentStreak"] = 2;
				daily["TotalStreak"] = 2;
				daily["RewardsIds"] = new JArray("daily_1", "daily_2");
				daily["RedeemDate"] = Now - 21 * 3600 * 1000;
				record["UserResources"]["Keys"] = 1;
			});
			DailyController daily = app.controller.dailyController;
			Assert.True(daily.CanClaim());

			// the daily rewards' tiles, day 3's Claim button, then the confirmation popup's close
			StoreConfirmationHUDHandler confirmation = app.hudManager.storeConfirmationHUDHandler;
			app.hudManager.dailyRewardHUDHandler.StartDailyRewards(true);
			DailyRewardItemView[] tiles = app.hudManager.dailyRewardHUDHandler.prefabsContainer.GetComponentsInChildren<DailyRewardItemView>();
			Assert.Equal(7, tiles.Length);
			// each tile shows its own day's reward: day 3's 2 keys, day 7's 20 gems and 50 spins
			Assert.Equal("x2", tiles[2].itemValuesText[0].text);
			Assert.Equal(new[] { "x20", "x50" }, tiles[6].itemValuesText.ConvertAll(text => text.text));
			tiles[2].ClaimTodayReward();
			Assert.True(Engine.RunUntil(() => FlowManager.CurrentScreen == "StoreConfirmation", 30));
			Assert.Equal(3, (int)Stored["Rewards"]["Daily"]["CurrentStreak"]);
			Assert.Equal(3, (int)Stored["UserResources"]["Keys"]);
			// the confirmation shows the reward and plays its effect, then its back arrow closes it
			Assert.Equal("<size=-8>x</size>2", confirmation.m_rewardItemView.m_valueItems[0].text);
			Assert.True(Engine.RunUntil(() => confirmation.m_backButton.activeSelf, 60));
			Engine.Run(30);
			Assert.True(Engine.Exceptions.Count == 0, string.Join("\n", Engine.Exceptions));
			confirmation.Close();

			DBData.DailyRewards streak = app.model.UserModel.Rewards.DailyRewards;
			Assert.Equal(3, streak.CurrentStreak);
			Assert.Equal(3, streak.TotalStreak);
			Assert.Equal(new List<string> { "daily_1", "daily_2", "daily_3" }, streak.UserRewardList);
			Assert.False(daily.CanClaim());
		}

		[Fact]
		public void ARewardedVideoOnTheWheelPaysItsResource()
		{
			MVCApplication app = BootReturning(record => record["UserResources"]["Spins"] = 3);
			RewardVideoView mascot = app.view.rewardVideoView;

			// down to the wheel, where the mascot comes down with an offer once a video has loaded and the offer's
			// cooldown has passed
			app.hudManager.screenNavigationHandler.GoToLowerScreensByButton();
			Assert.True(Engine.RunUntil(() => mascot.bunnySpine.gameObject.activeSelf, 2500));
			ResourcesAdsInfo offer = AdsUtils.GetCurrentResource();
			double before = (double)Stored["UserResources"][offer.type.ToString()];

			// its button and the video to the end (one more watched of this offer), then the reward popup's Claim
			mascot.WatchVideoAction();
			Assert.True(Engine.RunUntil(() => offer.videosPerRefreshWatched == 1, 30));
			mascot.btnClaim.onClick.Invoke();
			Assert.True(Engine.RunUntil(() => (double)Stored["UserResources"][offer.type.ToString()] == before + offer.valuePerVideo, 30));
			Assert.Equal(1, (int)Stored["AdsInfo"][offer.type.ToString()]["WatchedTimes"]);
		}

		[Fact]
		public void AMissionIsDrawnFromEveryQuestThatIsNeitherRecentNorHeld()
		{
			MVCApplication app = BootReturning(record =>
			{
				record["Pets"]["Wolf"]["Level"] = 1;
				record["UserQuests"]["PetQuestList"] = new JObject
				{
					{ "Pig", Quest("quest_build_house") }, { "Wolf", Quest("quest_build_statue") },
				};
			});
			QuestController quests = app.controller.questController;
			HashSet<string> drawn = new HashSet<string>();
			for (int draw = 0; draw < 100; draw++)
			{
				List<string> excluded = quests.GetLastQuests();
				foreach (DBData.PetQuest held in app.model.UserModel.UserQuests.PetQuestList.Values)
					excluded.Add(held.Id);
				bool done = false;
				quests.ShuffleNewPetQuest(PetType.Pig, false, () => done = true);
				Assert.True(Engine.RunUntil(() => done, 30));
				string id = app.model.UserModel.UserQuests.PetQuestList[PetType.Pig].Id;
				Assert.DoesNotContain(id, excluded);
				drawn.Add(id);
			}
			// the first quest of Pet_Quests comes up too
			Assert.Contains("quest_spin_wheel", drawn);
			Assert.Equal("quest_build_statue", app.model.UserModel.UserQuests.PetQuestList[PetType.Wolf].Id);
		}

		[Fact]
		public void OnAHigherIslandEachPetDrawsAMissionOfItsOwnThatSpinsProgress()
		{
			// island 5, the six pets unlocked, their slots empty and cooled down: the start draws six missions at once
			MVCApplication app = BootReturning(record =>
			{
				record["ActiveIsland"]["Id"] = 5;
				record["UserQuests"]["PetQuestList"] = new JObject();
				foreach (PetType pet in Enum.GetValues(typeof(PetType)))
				{
					record["Pets"][pet.ToString()]["Level"] = 1;
					record["UserQuests"]["PetQuestList"][pet.ToString()] = Quest("");
				}
			});
			RouletteModel wheel = app.model.RouletteModel;
			for (int draw = 0; draw < 4; draw++)
			{
				// then all six drawn again in one frame, each mission a quest that no other pet holds
				if (draw > 0)
					foreach (PetType pet in Enum.GetValues(typeof(PetType)))
						app.controller.questController.ShuffleNewPetQuest(pet, false);
				Engine.Run(30);
				Assert.Equal(6, app.model.UserModel.UserQuests.PetQuestList.Values.Select(quest => quest.Id).Distinct().Count());

				// a spin onto a coins slice: each mission counts on its own pet's record, as the server holds it
				wheel.rouletteReference.rouletteSlicesList.ForEach(slice => slice.sliceData.sliceChance = 0);
				wheel.rouletteReference.GetSliceByName("Gold4").sliceData.sliceChance = 9000;
				app.view.rouletteView.SpinRoulette(false);
				Assert.True(Engine.RunUntil(() => !wheel.rouletteReference.isSpinning, 900));
				Engine.Run(90);
				Assert.Equal(6, app.model.QuestsModel.QuestList.Count);
				foreach (IQuest mission in app.model.QuestsModel.QuestList)
					Assert.Equal((int)Stored["UserQuests"]["PetQuestList"][mission.GetPetType().ToString()]["Progression"], mission.GetPetQuest().Progression);
			}
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void EachMissionTakesItsEventFromAListOfEvents()
		{
			MVCApplication app = BootReturning(record =>
			{
				record["Pets"]["Wolf"]["Level"] = 1;
				record["UserQuests"]["PetQuestList"] = new JObject
				{
					{ "Pig", Quest("quest_build_house") }, { "Wolf", Quest("quest_build_statue") },
				};
			});

			// events reported together, as a hit of an attack reports its building's (the easy goals are 1)
			app.controller.questController.EventProgress(new List<QuestProgress>
			{
				new QuestProgress(QuestType.BuildAction, QuestSources.Any, "Statue", 1),
				new QuestProgress(QuestType.BuildAction, QuestSources.Any, "House", 1),
			});
			Assert.True(Engine.RunUntil(() => app.model.QuestsModel.QuestList.TrueForAll(q => q.QuestState == QuestStates.Completed), 30));
			Assert.Equal(1, (int)Stored["UserQuests"]["PetQuestList"]["Pig"]["Progression"]);
			Assert.Equal(1, (int)Stored["UserQuests"]["PetQuestList"]["Wolf"]["Progression"]);
		}

		[Fact]
		public void TheDailyStreakStartsOverAfterTheLastDayAndWaitsTwentyHours()
		{
			MVCApplication app = BootReturning(record =>
			{
				JObject daily = (JObject)record["Rewards"]["Daily"];
				daily["CurrentStreak"] = 6;
				daily["TotalStreak"] = 13;
				daily["RewardsIds"] = new JArray("daily_1", "daily_2", "daily_3", "daily_4", "daily_5", "daily_6");
				daily["RedeemDate"] = Now - 19 * 3600 * 1000;
			});
			DailyController daily = app.controller.dailyController;
			DBData.DailyRewards streak = app.model.UserModel.Rewards.DailyRewards;
			// 19 hours after the last claim: not yet; an hour later it can be claimed
			Assert.False(daily.CanClaim());
			streak.RedeemDate = streak.RedeemDate.AddHours(-1);
			Assert.True(daily.CanClaim());

			// the seventh and last day's tile
			app.hudManager.dailyRewardHUDHandler.StartDailyRewards(true);
			app.hudManager.dailyRewardHUDHandler.prefabsContainer.GetComponentsInChildren<DailyRewardItemView>()[6].ClaimTodayReward();
			Assert.True(Engine.RunUntil(() => FlowManager.CurrentScreen == "StoreConfirmation", 30));
			app.hudManager.storeConfirmationHUDHandler.Close();

			Assert.Equal(0, streak.CurrentStreak);
			Assert.Empty(streak.UserRewardList);
			Assert.Equal(14, streak.TotalStreak);
			Assert.Equal(0, (int)Stored["Rewards"]["Daily"]["CurrentStreak"]);
			Assert.False(daily.CanClaim());
		}
	}
}
