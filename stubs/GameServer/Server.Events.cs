// Part of the game-server stand-in (in-process, see Server.cs): the dispatcher, from each event key that the
// game sends (LogEventRequest "eventKey") to its handler, grouped by area.
namespace GameServer
{
	public partial class Server
	{
		private void RegisterEvents()
		{
			// users and resources (Server.Users.cs)
			On("UpdateUser", UpdateUser);
			On("UpdateLastLogin", UpdateLastLogin);
			On("GetUserData", GetUserData);
			On("GetUserDataArray", GetUserDataArray);
			On("SetUserJsonData", SetUserJsonData);
			On("SetUserNumberData", SetUserNumberData);
			On("SetUserStringData", SetUserStringData);
			On("IncrementUserData", IncrementUserData);
			On("IncrementUserDataWithSpin", IncrementUserDataWithSpin);
			On("IncrementUserJsonData", IncrementUserJsonData);
			On("SendUserJsonArrayData", SendUserJsonArrayData);
			On("IncrementUserResources", IncrementUserResources);
			On("AddSpins", AddSpins);
			On("GetSpins", GetSpins);
			On("ConsumeResourcesSetStatus", ConsumeResourcesSetStatus);
			On("SetImmunity", SetImmunity);
			On("UpgradeRoulette", UpgradeRoulette);
			On("SwitchToSpecialRoulette", SwitchToSpecialRoulette);
			On("WatchAd", WatchAd);
			On("SetAnalytics", SetAnalytics);
			On("GetUsersInfo", GetUsersInfo);
			On("GetRandomPlayers", GetRandomPlayers);

			// islands, attacks and steals (Server.Islands.cs)
			On("PurchaseIslandBuilding", PurchaseIslandBuilding);
			On("PurchaseWorker", PurchaseWorker);
			On("GuessSecret", GuessSecret);
			On("CompleteActiveIsland", CompleteActiveIsland);
			On("GetWorkersBank", GetWorkersBank);
			On("UpdateWorkersBank", UpdateWorkersBank);
			On("RepairBuildings", RepairBuildings);
			On("GetAttackTarget", GetAttackTarget);
			On("AttackTarget", call => AttackTarget(call, 1));
			On("PowerShot", call => AttackTarget(call, 2));
			On("AttackDummyRevenge", AttackDummyRevenge);
			On("GetRevenges", GetRevenges);
			On("GetCashKing", GetCashKing);
			On("GetStealTargets", GetStealTargets);
			On("StealTarget", StealTarget);

			// treasures, keys and chests (Server.Treasures.cs)
			On("UpdateKeys", UpdateKeys);
			On("UpdateRegularChests", UpdateRegularChests);
			On("MoveOldChestsToRegularChest", MoveOldChestsToRegularChest);
			On("SwapRegularChest", SwapRegularChest);
			On("DiscardRegularChest", DiscardRegularChest);
			On("OpenChest", OpenChest);
			On("OpenRegularChest", OpenRegularChest);

			// friends, invites and referrals (Server.Social.cs)
			On("UpdateFriends", UpdateFriends);
			On("SetFriendRequest", SetFriendRequest);
			On("AnswerFriendRequest", AnswerFriendRequest);
			On("RemoveFriend", RemoveFriend);
			On("SendEnergy", SendEnergy);
			On("CollectEnergy", CollectEnergy);
			On("AcceptInvite", AcceptInvite);
			On("UpdateInvites", UpdateInvites);
			On("ReceivedInviteReward", ReceivedInviteReward);
			On("ReceiveReferralRewards", ReceiveReferralRewards);
			On("VerifyReferral", VerifyReferral);
			On("GetFriendCode", GetFriendCode);

			// news, feed, popups and promotions (Server.News.cs)
			On("GetNews", GetNews);
			On("GetNewsFeed", GetNewsFeed);
			On("GetContextualPopups", GetContextualPopups);
			On("GetPromotions", GetPromotions);

			// leagues (Server.Leaderboards.cs; the "stars" leaderboard is LeaderboardData)
			On("UpdateLeaderboardRoom", UpdateLeaderboardRoom);
			On("PromoteLeaderboardDivision", PromoteLeaderboardDivision);
			On("RewardLeaderboardResult", RewardLeaderboardResult);
			On("GetLeaderboardRoom", GetLeaderboardRoom);

			// pets and pet quests (Server.Pets.cs)
			On("LevelUpPet", LevelUpPet);
			On("SelectPet", SelectPet);
			On("SetPetQuest", SetPetQuest);
			On("UpdateUserAds", UpdateUserAds);

			// daily rewards (Server.Daily.cs)
			On("ClaimDailyReward", ClaimDailyReward);

			// shop and subscriptions (Server.Shop.cs)
			On("SetItemPurchased", SetItemPurchased);
			On("SetSubscriptionInfo", SetSubscriptionInfo);

			// meta: configuration, languages, bundles (Server.Meta.cs)
			On("GetMetaJson", GetMetaJson);
			On("GetLanguages", GetLanguages);
			On("GetBundlesVersion", GetBundlesVersion);
		}
	}
}
