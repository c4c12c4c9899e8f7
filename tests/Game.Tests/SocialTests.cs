using System;
using System.Collections.Generic;
using GameServer;
using Host;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// friends, invites and referrals, the profile, the news feed and leagues, driven through the main
	// scene as the host builds it, for a returning player past the tutorials, with the other players of data/.
	public class SocialTests : MainScene
	{
		const string Rex = "5c1a00000000000000000001";
		const string Luna = "5c1a00000000000000000002";
		const string Mia = "5c1a00000000000000000003";

		public SocialTests() : base("social")
		{
		}

		// a returning player past the tutorials (MainScene.Returning)
		static MVCApplication BootReturning(Action<JObject> change)
		{
			Returning(change);
			return App;
		}

		static void Run(Func<bool> condition, string what)
		{
			Assert.True(Engine.RunUntil(condition, 300), what + "\n" + string.Join("\n", Engine.Exceptions));
			Assert.True(Engine.Exceptions.Count == 0, string.Join("\n", Engine.Exceptions));
			// an exception in a server answer's callback closes the connection with the server error popup
			Assert.False(GamesparksPlugin.Instance.ShowingError, "the game closed its connection");
		}

		[Fact]
		public void AnInviteAnsweredMakesAFriend()
		{
			MVCApplication app = BootReturning(record => { });

			// Luna invites the player: the server's message brings the invite into the player's invites
			Server.Instance.InvitePlayer(Luna, Me);
			Run(() => app.model.UserModel.InviteInfo.FriendInvites.ContainsKey(Luna), "the invite did not arrive");

			// the friends list shows the invite's row; the player accepts it
			app.hudManager.popUpsHandler.socialPopup.OpenSocial();
			Run(() => UnityEngine.Object.FindObjectOfType<FriendRequestHUDHandler>() != null, "no invite row");
			UnityEngine.Object.FindObjectOfType<FriendRequestHUDHandler>().AnswerFriendRequest(true);

			Run(() => app.model.UserModel.InviteInfo.FriendInvites.Count == 0 && SocialManager.GetKingboomFriends() == 1, "the invite was not answered");
			Assert.NotNull(Stored["Friends"][Luna]);
			Assert.NotNull(Server.Instance.GetPlayer(Luna)["Friends"][Me]);
		}

		[Fact]
		public void AGiftCollectedAddsASpin()
		{
			MVCApplication app = BootReturning(record => Befriend(record, Luna, 0, true));
			double spins = (double)Stored["UserResources"]["Spins"];

			// the friends list shows Luna's gift; the player taps its button
			app.hudManager.popUpsHandler.socialPopup.OpenSocial();
			Run(() => GiftRow(Luna) != null, "no row for Luna");
			GiftRow(Luna).spinButton.onClick.Invoke();

			Run(() => (double)Stored["UserResources"]["Spins"] == spins + 1, "the gift was not collected");
			Run(() => app.model.RouletteModel.spinsLeft == (int)spins + 1 && !GiftRow(Luna).hasEnergy, "the spins shown were not updated");
			Assert.Equal(1, (int)Stored["PlayerStatus"]["TotalSpinsCollected"]);
			Assert.False((bool)Stored["Friends"][Luna]["HasEnergy"]);

			// the back key closes the friends list
			app.hudManager.interactionManager.BackButton();
			Assert.False(Boot.IsOpen(app.hudManager.popUpsHandler.socialPopup));
			Assert.Equal("Roulette", FlowManager.CurrentScreen);
		}

		[Fact]
		public void TheReferralsTabMarksTheTiersReached()
		{
			// the player brought 3 players: the tiers of 1 and 3 referrals are reached, those of 5 and 10 not
			MVCApplication app = BootReturning(record => record["InviteInfo"]["TotalReferrals"] = 3);
			SocialPopup social = app.hudManager.popUpsHandler.socialPopup;
			social.OpenSocial();
			social.OpenSocialRewards();

			Run(() => social.m_friendList.m_sliderText.text == "3/10", "the referrals tab did not open");
			List<string> thresholds = new List<string>(), values = new List<string>();
			List<bool> claimed = new List<bool>();
			foreach (FriendListHUDHandler.RewardItemView tier in social.m_friendList.m_rewardList)
			{
				thresholds.Add(tier.rewardThreshold.text);
				values.Add(tier.rewardValue.text);
				claimed.Add(tier.claimedReward.activeSelf);
			}
			Assert.Equal(new[] { "1", "3", "5", "10" }, thresholds);
			Assert.Equal(new[] { "20x", "10x", "100000x", "50x" }, values);
			Assert.Equal(new[] { true, true, false, false }, claimed);
		}

		[Fact]
		public void ANameChangeIsStored()
		{
			MVCApplication app = BootReturning(record => { });
			SocialMenuHUDManager profile = app.hudManager.screenNavigationHandler.mainOptionsHUDHandler.socialPanel;

			// the profile's edit button opens the name popup; the player types a name and confirms
			profile.ChangeName();
			ChangeDisplayNameHUDHandler popup = app.hudManager.popUpsHandler.changeDisplayNamePopup;
			Assert.True(popup.gameObject.activeSelf);
			popup.m_inputfield.text = "Captain Nemo";
			popup.ChangeName();

			Run(() => (string)Stored["SocialInfo"]["DisplayName"] == "Captain Nemo", "the name was not stored");
			Assert.Equal("Captain Nemo", app.model.UserModel.SocialInfo.DisplayName);
			Assert.Equal("Captain Nemo", profile.m_displayName.text);
			Assert.False(popup.gameObject.activeSelf);
		}

		[Fact]
		public void TheNewsFeedListsAnAttack()
		{
			// Rex attacked the player's island while the game was loading; the player opens the news
			MVCApplication app = BootReturning(record => Server.Instance.AttackPlayer(Rex, Me, 0));
			app.hudManager.popUpsHandler.newsfeedPopup.Open();

			Run(() => NewsRows().Count == 1, "the attack is not listed");
			// "{0} attacked your {1}!" unless a shield took the hit
			string message = Get<TMPro.TextMeshProUGUI>(NewsRows()[0], "m_msg").text;
			Assert.StartsWith("Captain Rex ", message);
			Assert.Equal("AttackNews", (string)Stored["News"][0]["type"]);

			// the back key closes the feed
			app.hudManager.interactionManager.BackButton();
			Assert.False(Boot.IsOpen(app.hudManager.popUpsHandler.newsfeedPopup));
		}

		[Fact]
		public void TheLeagueShowsThePlayersRank()
		{
			// the player (30 stars, and what the start adds) is in division 1 (25 stars and more) with Luna (35)
			// and Mia (32)
			MVCApplication app = BootReturning(record =>
			{
				record["UserResources"]["Exp"] = 30;
				JoinRoom(record, 1);
			});

			app.hudManager.popUpsHandler.FriendsLeaderboardPopup.Open();

			Run(() => LeaderboardRows().Exists(row => RankOf(row) == "3"), "the league was not shown");
			List<FriendLeadeboardItem> rows = LeaderboardRows();
			string stars = ((double)Stored["UserResources"]["Exp"]).ToString();
			Assert.Equal(new[] { "35", "32", stars }, new[] { StarsOf(rows, "1"), StarsOf(rows, "2"), StarsOf(rows, "3") });
			Assert.Equal((string)Stored["SocialInfo"]["DisplayName"], NameOf(rows, "3"));
		}

		[Fact]
		public void APromotionPaysItsReward()
		{
			// the player's 30 stars earn division 1 while they are in division 0's room
			MVCApplication app = BootReturning(record =>
			{
				record["UserResources"]["Exp"] = 30;
				JoinRoom(record, 0);
			});
			double spins = (double)Stored["UserResources"]["Spins"], gems = (double)Stored["UserResources"]["Gems"];

			app.hudManager.popUpsHandler.FriendsLeaderboardPopup.Open();
			Run(() => UnityEngine.Object.FindObjectOfType<LeaderboardPromotionHUDHandler>() != null, "no promotion popup");
			LeaderboardPromotionHUDHandler popup = UnityEngine.Object.FindObjectOfType<LeaderboardPromotionHUDHandler>();
			// its two rewards shown, its third slot hidden
			Assert.Equal(new[] { "<size=-8>x</size>20", "<size=-8>x</size>10" }, new[] { popup.m_valueItems[0].text, popup.m_valueItems[1].text });
			Assert.False(popup.m_items[2].gameObjects[0].activeSelf);
			popup.Claim();

			// reward_division_1: 20 spins and 10 gems
			Run(() => (double)Stored["UserResources"]["Gems"] == gems + 10, "the reward was not paid");
			Assert.Equal(spins + 20, (double)Stored["UserResources"]["Spins"]);
			Assert.Equal(1, (int)Stored["Leaderboards"]["ActiveRooms"][0]["Division"]);
			Run(() => UnityEngine.Object.FindObjectOfType<LeaderboardPromotionHUDHandler>() == null, "the promotion popup stayed");
		}

		[Fact]
		public void TheSeasonResultsListTheRoomAndPayItsReward()
		{
			// the season before ended while the player was away, in division 1's room (rank 1: 50 gems, 100 spins)
			Start();
			for (int i = 0; i < 600 && string.IsNullOrEmpty(Me); i++)
				Boot.Run(1, true);
			Stored["PlayerStatus"]["GameStatus"] = (int)GameStatus.GAMEPLAY_DEFAULT;
			Stored["PlayerStatus"]["InGamePlayTutorials"] = new JArray(0, 1, 2, 3);
			Stored["UserResources"]["Exp"] = 30;
			JoinRoom(Stored, 1, 1);
			double gems = (double)Stored["UserResources"]["Gems"];
			LeaderboardResultsHUDHandler results = null;
			for (int i = 0; i < 600 && !results; i++)
			{
				Boot.Run(1, true);
				results = UnityEngine.Object.FindObjectOfType<LeaderboardResultsHUDHandler>();
			}
			Assert.True(results, "no results popup");

			// the startup's results popup lists the room (the player alone) and the player claims
			Run(() => results.GetComponentsInChildren<FriendLeadeboardItem>().Length == 1, "the room is not listed");
			results.ClaimReward();
			Run(() => (double)Stored["UserResources"]["Gems"] == gems + 50, "the reward was not paid");
			Assert.True((bool)Stored["Leaderboards"]["ActiveRooms"][0]["EndRewardReceived"]);
		}

		[Fact]
		public void AnInviteLinkMakesAFriendOnce()
		{
			MVCApplication app = BootReturning(record => { });
			// the AppsFlyer SDK tells the scene's callback object about a link that opened the game
			GameObject callbacks = GameObject.Find("AppsFlyerTrackerCallbacks");
			string link = "{\"link\":\"https://invites.example/share?af_app_invites=MIA00003\"}";

			callbacks.SendMessage("onAppOpenAttribution", link, SendMessageOptions.RequireReceiver);
			Run(() => SocialManager.GetKingboomFriends() == 1, "the link's invite was not answered");
			Assert.NotNull(Stored["Friends"][Mia]);
			Assert.Single((JArray)Server.Instance.GetPlayer(Mia)["News"]);

			// the same link again: Mia is a friend already, so nothing is sent
			callbacks.SendMessage("onAppOpenAttribution", link, SendMessageOptions.RequireReceiver);
			Engine.Run(30);
			Assert.Single((JArray)Server.Instance.GetPlayer(Mia)["News"]);
			Assert.Equal(string.Empty, AnalyticsPlugin.LinkFriendCode);

			// a code that no player has: the game's answer in the bottom box
			callbacks.SendMessage("onAppOpenAttribution", "{\"link\":\"https://invites.example/share?af_app_invites=ZZZZ9999\"}", SendMessageOptions.RequireReceiver);
			Run(() => app.hudManager.popUpsHandler.BottomMessageBox.messageTxt.text == "No player found with this code.", "the wrong code was not answered");
		}

		[Fact]
		public void AStartFromAnInviteLinkNamesTheReferee()
		{
			// a new player opens the game from Luna's invite link (the host's GAME_OPEN_LINK): the tutorial's start
			// answers its code as a referral
			Start();
			AppsFlyer.OpenLink = "https://invites.example/share?af_app_invites=LUNA0002";
			Assert.True(Boot.Run(Boot.FrameLimit, true), Boot.Reached);
			MVCApplication app = App;

			Run(() => app.model.UserModel.InviteInfo.Referee != null && app.model.UserModel.InviteInfo.Referee.Id == Luna, "the referral was not answered");
			DBData.Referee referee = app.model.UserModel.InviteInfo.Referee;
			Assert.Equal(Luna, referee.Id);
			Assert.Equal("Luna Pearl", referee.SocialInfo.DisplayName);
			Assert.False(referee.HasSent);
			Assert.NotNull(Server.Instance.GetPlayer(Luna)["InviteInfo"]["PendingReferrals"][Me]);
		}

		// ---- the rules

		[Fact]
		public void ASpinCanBeSentTwentyHoursAfterTheLastAndSendingToAllRestartsOnlyThoseSent()
		{
			// the player sent Luna a spin 10 hours ago and Mia one 21 hours ago
			MVCApplication app = BootReturning(record =>
			{
				Befriend(record, Luna, 10, false);
				Befriend(record, Mia, 21, false);
			});
			double lunaSent = (double)Stored["Friends"][Luna]["LastTimeSent"], miaSent = (double)Stored["Friends"][Mia]["LastTimeSent"];
			SocialPopup social = app.hudManager.popUpsHandler.socialPopup;
			social.OpenSocial();
			Run(() => GiftRow(Luna) != null && GiftRow(Mia) != null, "no rows");
			Assert.False(GiftRow(Luna).canSendEnergy);
			Assert.True(GiftRow(Mia).canSendEnergy);

			social.m_friendList.CollectSendAll();
			Run(() => (double)Stored["Friends"][Mia]["LastTimeSent"] > miaSent, "no spin was sent to Mia");
			Assert.True((bool)Server.Instance.GetPlayer(Mia)["Friends"][Me]["HasEnergy"]);
			Assert.Equal(lunaSent, (double)Stored["Friends"][Luna]["LastTimeSent"]);
			Assert.False((bool)Server.Instance.GetPlayer(Luna)["Friends"][Me]["HasEnergy"]);
			// the game's own copy keeps Luna's cooldown where it was
			List<DBData.Friend> friends = null;
			SocialManager.instance.GetFriends(list => friends = list, null, false);
			Assert.Equal(lunaSent, friends.Find(f => f.Id == Luna).LastTimeSent);
			Assert.False(GiftRow(Mia).canSendEnergy);
		}

		[Fact]
		public void NoGiftIsCollectedPastTheDaysCap()
		{
			// the player collected the day's 30 spins an hour ago; Luna's gift waits
			MVCApplication app = BootReturning(record =>
			{
				record["PlayerStatus"]["TotalSpinsCollected"] = 30;
				record["PlayerStatus"]["SpinsCollectedTime"] = DateTimeOffset.UtcNow.AddHours(-1).ToUnixTimeMilliseconds();
				Befriend(record, Luna, 0, true);
			});
			double spins = (double)Stored["UserResources"]["Spins"];

			app.hudManager.popUpsHandler.socialPopup.OpenSocial();
			Run(() => GiftRow(Luna) != null, "no row for Luna");
			Assert.False(SocialManager.CanCollectSpins());
			Assert.False(GiftRow(Luna).spinButton.interactable);

			// the server holds to the cap too
			GiftRow(Luna).CollectEnergy();
			Run(() => (int)Stored["PlayerStatus"]["TotalSpinsCollected"] == 30 && !GiftRow(Luna).hasEnergy, "the collect was not answered");
			Assert.Equal(spins, (double)Stored["UserResources"]["Spins"]);
			Assert.True((bool)Stored["Friends"][Luna]["HasEnergy"]);
		}

		[Fact]
		public void TheFriendsTabRanksThePlayerAmongFriendsByStars()
		{
			// Rex has 63 stars, Luna 35, Mia 32; the player 33
			MVCApplication app = BootReturning(record =>
			{
				record["UserResources"]["Exp"] = 33;
				Befriend(record, Rex, 0, false);
				Befriend(record, Luna, 0, false);
				Befriend(record, Mia, 0, false);
			});
			FriendsLeaderboard leaderboard = app.hudManager.popUpsHandler.FriendsLeaderboardPopup;
			leaderboard.Open();
			Run(() => leaderboard.m_friendToggle.interactable, "the league tab did not load");

			leaderboard.FillLeaderboard();
			Run(() => LeaderboardRows().Exists(row => RankOf(row) == "4"), "the friends were not shown");
			List<FriendLeadeboardItem> rows = LeaderboardRows();
			string stars = ((double)Stored["UserResources"]["Exp"]).ToString();
			Assert.Equal(new[] { "63", "35", stars, "32" }, new[] { StarsOf(rows, "1"), StarsOf(rows, "2"), StarsOf(rows, "3"), StarsOf(rows, "4") });
			Assert.Equal((string)Stored["SocialInfo"]["DisplayName"], NameOf(rows, "3"));
		}

		// ---- the jobs' helpers

		// makes the player and another stored player friends: the player sent them a spin sentHoursAgo hours ago
		// (0: never), and their gift waits when hasEnergy
		static void Befriend(JObject record, string friendId, double sentHoursAgo, bool hasEnergy)
		{
			double sent = sentHoursAgo > 0 ? DateTimeOffset.UtcNow.AddHours(-sentHoursAgo).ToUnixTimeMilliseconds() : 0;
			record["Friends"][friendId] = new JObject { { "Id", friendId }, { "LastTimeSent", sent }, { "HasEnergy", hasEnergy }, { "KingBoomFriend", true } };
			Server.Instance.GetPlayer(friendId)["Friends"] = new JObject { { Me, new JObject { { "Id", Me }, { "LastTimeSent", 0 }, { "HasEnergy", false }, { "KingBoomFriend", true } } } };
		}

		// puts the player into the room of a division of the "Global" league of data/players.json, of the running
		// season or of one that ended seasonsAgo seasons ago
		static void JoinRoom(JObject record, int division, int seasonsAgo = 0)
		{
			DateTime seasonStart = DateTimeOffset.FromUnixTimeMilliseconds(1704067200000).UtcDateTime;
			int season = (int)Math.Floor((DateTime.UtcNow - seasonStart).TotalDays / 7) - seasonsAgo;
			record["Leaderboards"] = new JObject { { "ActiveRooms", new JArray(new JObject
			{
				{ "Name", "Global" }, { "Id", "Global-" + division + "-" + season }, { "Division", division },
				{ "EndSeasonDate", new DateTimeOffset(seasonStart.AddDays(7 * (season + 1))).ToUnixTimeMilliseconds() }, { "EndRewardReceived", false },
			}) } };
		}

		static FriendGiftHUDHandler GiftRow(string friendId)
		{
			foreach (FriendGiftHUDHandler row in UnityEngine.Object.FindObjectsOfType<FriendGiftHUDHandler>())
				if (row.id == friendId)
					return row;
			return null;
		}

		static List<NewsHUDHandler> NewsRows()
		{
			List<NewsHUDHandler> rows = new List<NewsHUDHandler>();
			foreach (NewsHUDHandler row in UnityEngine.Object.FindObjectsOfType<NewsHUDHandler>())
				if (row.gameObject.activeInHierarchy)
					rows.Add(row);
			return rows;
		}

		static List<FriendLeadeboardItem> LeaderboardRows()
		{
			List<FriendLeadeboardItem> rows = new List<FriendLeadeboardItem>();
			foreach (FriendLeadeboardItem row in UnityEngine.Object.FindObjectsOfType<FriendLeadeboardItem>())
				if (row.gameObject.activeInHierarchy)
					rows.Add(row);
			return rows;
		}

		static string RankOf(FriendLeadeboardItem row)
		{
			return Get<TMPro.TextMeshProUGUI>(row, "m_rankNumber").text;
		}

		static string StarsOf(List<FriendLeadeboardItem> rows, string rank)
		{
			return Get<TMPro.TextMeshProUGUI>(rows.Find(row => RankOf(row) == rank), "m_starText").text;
		}

		static string NameOf(List<FriendLeadeboardItem> rows, string rank)
		{
			return Get<TMPro.TextMeshProUGUI>(rows.Find(row => RankOf(row) == rank), "m_displayName").text;
		}
	}
}
