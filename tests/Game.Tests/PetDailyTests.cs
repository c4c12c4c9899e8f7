using System;
using System.Collections.Generic;
using System.IO;
using GameServer;
using Host;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Issue 14: pets, pet missions, the daily reward and rewarded videos, driven through the main scene as the
	// host builds it, for a returning player on island 1 past the tutorials.
	public class PetDailyTests : IDisposable
	{
		readonly string m_folder = Path.Combine(Path.GetTempPath(), "petdaily-" + Guid.NewGuid().ToString("N"));

		public PetDailyTests()
		{
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", m_folder);
		}

		public void Dispose()
		{
			Engine.Reset();
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", null);
			if (Directory.Exists(m_folder))
				Directory.Delete(m_folder, true);
		}

		// Boots the game; once the guest has signed in, its stored record is made a returning player's (island 1,
		// tutorials seen, the Pig unlocked) and changed by `change`, then the main scene loads that record. The
		// boot runs to the wheel screen, or while it stops short of it, until the scene's data has loaded.
		static MVCApplication BootReturning(Action<JObject> change)
		{
			Boot.Start();
			for (int i = 0; i < 600 && string.IsNullOrEmpty(GamesparksPlugin.Instance.UserID); i++)
				Boot.Run(1, true);
			JObject record = Stored;
			record["PlayerStatus"]["GameStatus"] = (int)GameStatus.GAMEPLAY_DEFAULT;
			record["PlayerStatus"]["InGamePlayTutorials"] = new JArray(0, 1, 2, 3);
			record["ActiveIsland"]["Id"] = 1;
			record["Pets"]["Pig"]["Level"] = 1;
			change(record);
			int loadedFor = 0;
			for (int i = 0; i < Boot.FrameLimit && loadedFor < 300; i++)
			{
				if (Boot.Run(1, true))
					break;
				if (MVCApplication.instance && MVCApplication.instance.Start2)
					loadedFor++;
			}
			Assert.True(MVCApplication.instance.Start2, "the main scene's data did not load: " + Boot.Reached);
			return MVCApplication.instance;
		}

		static JObject Stored
		{
			get { return Server.Instance.GetPlayer(GamesparksPlugin.Instance.UserID); }
		}

		static DBData.Pet Pet(MVCApplication app, PetType type)
		{
			return app.model.UserModel.pets.Find(p => p.PetType == type);
		}

		static JObject Quest(string id, int progression)
		{
			return new JObject { { "Id", id }, { "Difficulty", 0 }, { "Progression", progression }, { "ReloadTimer", 0 } };
		}

		static double Now
		{
			get { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }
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

			// the Wolf's card in the pet list, then its Select button
			room.OpenPanel(Pet(app, PetType.Wolf));
			room.SelectPet();
			Assert.True(Engine.RunUntil(() => (string)Stored["PlayerStatus"]["ActivePet"] == "Wolf", 30));
			Engine.Run(5);
			Assert.Equal(PetType.Wolf, app.model.UserModel.activePet);

			// the Pig's card, then Level Up: level 3 costs 20 bronze and 5 silver Pig tokens and gives a star
			double stars = (double)Stored["UserResources"]["Exp"];
			room.OpenPanel(Pet(app, PetType.Pig));
			room.LevelUpPet();
			Assert.True(Engine.RunUntil(() => Pet(app, PetType.Pig).Level == 3, 30));
			Assert.Equal(3, (int)Stored["Pets"]["Pig"]["Level"]);
			Assert.Equal(5, (int)Stored["UserResources"]["PPigBronze"]);
			Assert.Equal(0, (int)Stored["UserResources"]["PPigSilver"]);
			Assert.Equal(stars + 1, (double)Stored["UserResources"]["Exp"]);
		}

		[Fact]
		public void AMissionReachesItsGoalAndItsClaimPaysAPetChest()
		{
			MVCApplication app = BootReturning(record =>
				record["UserQuests"]["PetQuestList"] = new JObject { { "Pig", Quest("quest_spin_wheel", 0) } });
			IQuest mission = app.model.QuestsModel.QuestList.Find(q => q.Id == "quest_spin_wheel");
			Assert.Equal(PetType.Pig, mission.GetPetType());

			// five spins of the wheel at x1 (the Pig is the active pet): the easy goal of "spin the wheel" is 5
			for (int spin = 0; spin < 5; spin++)
				InventoryManager.instance.CheckSpinsEvent();
			Assert.True(Engine.RunUntil(() => mission.QuestState == QuestStates.Completed, 30));
			Assert.Equal(5, (int)Stored["UserQuests"]["PetQuestList"]["Pig"]["Progression"]);

			// the missions panel, then the Pig's Claim button
			QuestHUDManager missions = app.hudManager.popUpsHandler.petQuestsPopup;
			missions.Open();
			PetQuestItem pigSlot = missions.GetComponentsInChildren<PetQuestItem>(true)[0];
			pigSlot.ClaimChest();
			Assert.True(Engine.RunUntil(() => app.model.UserModel.UserQuests.PetQuestList[PetType.Pig].Id == "", 30));

			// the slot is empty and cooling down for the configuration's MissionCooldown (3600 s)
			Assert.DoesNotContain(mission, app.model.QuestsModel.QuestList);
			JObject slot = (JObject)Stored["UserQuests"]["PetQuestList"]["Pig"];
			Assert.Equal("", (string)slot["Id"]);
			Assert.InRange((double)slot["ReloadTimer"], Now + 3590000, Now + 3600000);
			// the chest popup holds the Pig's chest of its level 1 (the first of its chest levels)
			PetChest chest = Assert.IsType<PetChest>(app.hudManager.popUpsHandler.chestPopUp.GetCurrentChest());
			Assert.Equal(PetType.Pig, chest.petType);
			Assert.Equal(0, chest.level);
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

			// day 3's tile, then its Claim button, then the confirmation popup's close
			daily.SendClaimDaily("daily_3");
			Assert.True(Engine.RunUntil(() => (int)Stored["Rewards"]["Daily"]["CurrentStreak"] == 3, 30));
			Assert.Equal(3, (int)Stored["UserResources"]["Keys"]);
			app.hudManager.storeConfirmationHUDHandler.Close();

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

			// the mascot comes down with an offer once a video has loaded and the offer's cooldown has passed
			Assert.True(Engine.RunUntil(() => mascot.bunnySpine.gameObject.activeSelf, 2500));
			ResourcesAdsInfo offer = AdsUtils.GetCurrentResource();
			double before = (double)Stored["UserResources"][offer.type.ToString()];

			// its button, the video to the end, then the reward popup's Claim button
			mascot.WatchVideoAction();
			Assert.True(Engine.RunUntil(() => mascot.btnClaim.interactable, 30));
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
					{ "Pig", Quest("quest_build_house", 0) }, { "Wolf", Quest("quest_build_statue", 0) },
				};
			});
			QuestController quests = app.controller.questController;
			HashSet<string> drawn = new HashSet<string>();
			for (int draw = 0; draw < 30; draw++)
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
			// 19 hours after the last claim: not yet
			Assert.False(daily.CanClaim());
			streak.RedeemDate = streak.RedeemDate.AddHours(-1);
			Assert.True(daily.CanClaim());

			// the seventh and last day
			daily.SendClaimDaily("daily_7");
			Assert.True(Engine.RunUntil(() => (int)Stored["Rewards"]["Daily"]["TotalStreak"] == 14, 30));
			app.hudManager.storeConfirmationHUDHandler.Close();

			Assert.Equal(0, streak.CurrentStreak);
			Assert.Empty(streak.UserRewardList);
			Assert.Equal(14, streak.TotalStreak);
			Assert.Equal(0, (int)Stored["Rewards"]["Daily"]["CurrentStreak"]);
			Assert.False(daily.CanClaim());
		}
	}
}
