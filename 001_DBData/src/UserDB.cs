/*
 * Static gateway between the game client and the server scripts it calls through
 * GamesparksPlugin.Instance, with no state of its own. Each method packs its arguments into a
 * GSRequestData or passes them as plain values, sends them under a named event, and in the
 * response callback rebuilds typed model objects from named response keys before calling the
 * caller's callback. Results arrive only in those callbacks, so callers must use the data there
 * and not right after the call returns. A few methods also change MVCApplication or SocialManager
 * state or write Firebase Analytics events and user properties.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DBData;
using System.Linq;
using Mopsicus.InfiniteScroll;

/// <summary>
/// Every member is a public or private static method, so nothing is shared between calls except the
/// singletons they reach (GamesparksPlugin.Instance, MVCApplication.instance,
/// SocialManager.instance).
/// </summary>
public class UserDB
{

	/// <summary>
	/// Sends the player's social info, game version, language, root flag and install attribution to
	/// the "UpdateUser" script. It then rebuilds a full User from the response, one section per
	/// key, and passes it to userCB with the server time in milliseconds, or 0 when the response
	/// has none. Before userCB runs it also sets several Firebase user properties and may log one
	/// event.
	/// </summary>
	public static void UpdateUser(SocialInfo info, int gameVersion, int language, Action<User, double> userCB, Action<string> errorCB = null)
	{
		var socialInfo = GameSparksSerializer.ObjectToGSData(info);
		var data = new GameSparks.Core.GSRequestData();
		data.AddObject("SocialInfo", socialInfo);
		data.AddNumber("GameVersion", gameVersion);
		data.AddNumber("Language", language);
        // RootUtils.IsRoot() is checked on each call, so the flag always reflects the device state
        // at the moment of this request.
        data.AddBoolean("Root", RootUtils.IsRoot());

        // These attribution values are read from AnalyticsPlugin when the request is built. The
        // Firebase user properties set further down come from the Analytics section of the
        // server's response instead.
        data.AddString("LinkMediaSource", AnalyticsPlugin.LinkMediaSource);
        data.AddString("LinkCampaign", AnalyticsPlugin.LinkCampaign);
        data.AddString("LinkAdset", AnalyticsPlugin.LinkAdset);
        data.AddString("LinkFriendCode", AnalyticsPlugin.LinkFriendCode);
        data.AddNumber("UserCost", AnalyticsPlugin.UserCost);

		GamesparksPlugin.Instance.SendJsonTODB("UpdateUser", data, (response)=>
        {
            // Both checks are needed: the key may be absent, or present with a null number. In
            // either case serverTime stays 0, and callers receive that 0.
            double serverTime = 0;
            if(response.ScriptData != null && response.ScriptData.ContainsKey("ServerTime"))
            {
                if(response.ScriptData.GetNumber("ServerTime") != null)
                {
                    serverTime = response.ScriptData.GetNumber("ServerTime").Value;
                }//if 
            }//if 

            // Each section is parsed from its own response key, either by the type's FromJson or
            // by a DBUtils helper, so the sections are independent of one another.
            User user = new User();
            user.UserResources = DBUtils.UserResourcesFromGSData(response.GetGSData("UserResources"));
            user.ActiveIsland = ActiveIsland.FromJson(response.GetJson("ActiveIsland"));
            user.Treasures = Treasures.FromJson(response.GetJson("Treasures"));
            user.WorkersBank = WorkersBank.FromJson(response.GetJson("WorkersBank"));
            // CompletedIsland arrives as an object whose child objects are each one island. The
            // list follows the order in which BaseData enumerates its keys, and it stays empty
            // when the section is missing or null.
            var completedIslandData = new List<CompletedIsland>();
            if(response.ScriptData != null && response.ScriptData.ContainsKey("CompletedIsland") && response.ScriptData.GetGSData("CompletedIsland") != null)
            {
                var gsData = response.ScriptData.GetGSData("CompletedIsland");
                foreach(string key in gsData.BaseData.Keys)
                {
                    completedIslandData.Add(CompletedIsland.FromJson(gsData.GetGSData(key).JSON));
                }//foreach 
            }//if completed islands exist
            user.CompletedIsland = completedIslandData;

            user.CashKing = CashKing.FromJson(response.GetJson("CashKing"));
            user.PlayerStatus = PlayerStatus.FromJson(response.GetJson("PlayerStatus"));
            user.RouletteInfo = RouletteInfo.FromJson(response.GetJson("RouletteInfo"));
            user.AdsInfo = DBUtils.AdsInfoFromGSData(response.GetGSData("AdsInfo"));
            user.InviteInfo = InviteInfo.FromJson(response.GetJson("InviteInfo"));
            user.Rewards = Rewards.FromJson(response.GetJson("Rewards"));
            var FriendsData = new List<Friend>();
            // Friends are parsed only when the response has no errors. Any other case gives an
            // empty list rather than null, so user.Friends can always be enumerated.
            if(!response.HasErrors && response.ScriptData != null && response.ScriptData.ContainsKey("Friends"))
            {
                var gsData = response.ScriptData.GetGSData("Friends");
                foreach (string key in gsData.BaseData.Keys)
				{
                    FriendsData.Add(Friend.FromJson(gsData.GetGSData(key).JSON));
				}//foreach 
            }//if friends data
            user.Friends = FriendsData;

            // The value is 0 when the key is absent. When the key is present, GetDouble's nullable
            // result is unwrapped with .Value.
            user.FriendsMoneySpent = (response.ScriptData != null && response.ScriptData.ContainsKey("FriendsMoneySpent"))
				? response.ScriptData.GetDouble("FriendsMoneySpent").Value : 0;
            user.Pets = DBUtils.PetsFromGSData(response.GetGSData("Pets"));
            user.Stats = DBUtils.StatsFromGSData(response.GetGSData("Stats"));
            user.SocialInfo = SocialInfo.FromJson(response.GetJson("SocialInfo"));
            user.UserQuests = UserQuests.FromJson(response.GetJson("UserQuests"));
            user.PurchasesInfo = PurchasesInfo.FromJson(response.GetJson("PurchasesInfo"));
            //Set DaysSinceInstallation
            if(response.ScriptData != null)
            {
                if (response.ScriptData.GetDouble("CreationDate") != null)
                {
                    // Both timestamps are milliseconds turned into DateTime, and the int cast
                    // truncates the day count. For example, server 950,400,000 ms minus creation 0
                    // ms is 11 days, while a gap of 1.9 days becomes 1.
                    var daysSinceInstallation = (int)(DBUtils.DateTimeFromMilliseconds(serverTime) - DBUtils.DateTimeFromMilliseconds(response.ScriptData.GetDouble("CreationDate").Value)).TotalDays;
					Firebase.Analytics.FirebaseAnalytics.SetUserProperty("DaysSinceInstallation", daysSinceInstallation.ToString());
                }//if
            }//if
            
            var analytics = Analytics.FromJson(response.GetJson("Analytics"));
			user.Analytics = analytics;

			// The spend event is logged only for a positive StolenGoldToLog. It uses currency name
			// "Coins" and item name "Stolen", with the amount as the value.
			if (analytics.StolenGoldToLog > 0)
            {
                Firebase.Analytics.FirebaseAnalytics.LogEvent(
					Firebase.Analytics.FirebaseAnalytics.EventSpendVirtualCurrency,
					new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterVirtualCurrencyName, "Coins"),
					new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterValue, analytics.StolenGoldToLog),
					new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterItemName, "Stolen"));
            }//if
            // The attribution properties come from the server's Analytics copy. UserCost is sent
            // as a string because Firebase user properties are strings.
            Firebase.Analytics.FirebaseAnalytics.SetUserProperty("LinkMediaSource", analytics.LinkMediaSource);
            Firebase.Analytics.FirebaseAnalytics.SetUserProperty("LinkCampaign", analytics.LinkCampaign);
            Firebase.Analytics.FirebaseAnalytics.SetUserProperty("LinkAdset", analytics.LinkAdset);
            Firebase.Analytics.FirebaseAnalytics.SetUserProperty("LinkFriendCode", analytics.LinkFriendCode);
            Firebase.Analytics.FirebaseAnalytics.SetUserProperty("UserCost", analytics.UserCost.ToString());
            user.Leaderboards = Leaderboards.FromJson(response.GetJson("Leaderboards"));
            // userCB runs last, so every analytics side effect above has already happened when the
            // caller receives the user.
            userCB(user, serverTime);
		}, errorCB);
	}//UpdateUser


    /// <summary>
    /// Writes the whole serialized SocialInfo object through the generic "SetUserJsonData" script.
    /// updateCB is optional and gets no data back.
    /// </summary>
    public static void UpdateSocialInfo(SocialInfo socialInfo, Action updateCB= null, Action<string> errorCB = null)
    {
        GameSparks.Core.GSRequestData data = new GameSparks.Core.GSRequestData();
        data.AddObject("SocialInfo", GameSparksSerializer.ObjectToGSData(socialInfo));

		GamesparksPlugin.Instance.SendJsonTODB("SetUserJsonData", data, (result) =>
		{
            if(updateCB != null)
            {
                updateCB();
            }//if 
		}, errorCB);
	}//UpdateSocialInfo

	/// <summary>
	/// Flattens UserResources into a request object keyed by each resource key's name, then writes
	/// it whole under "UserResources". The success callback is empty, so the caller only hears
	/// about failures through errorCB.
	/// </summary>
	public static void SetResources(UserResources resources, Action<string> errorCB = null)
    {
        GameSparks.Core.GSRequestData dataUserResources = new GameSparks.Core.GSRequestData();

        foreach(var value in resources)
        {
            dataUserResources.AddNumber(value.Key.ToString(), value.Value);
        }//foreach
        
        var data = new GameSparks.Core.GSRequestData();
        data.AddObject("UserResources", dataUserResources);

		GamesparksPlugin.Instance.SendJsonTODB("SetUserJsonData", data, (result) =>
		{
		}, errorCB);
	}//SetResources

    /// <summary>
    /// Overwrites one resource addressed by the dotted path "UserResources.&lt;key name&gt;"
    /// through "SetUserNumberData". resourceCB then receives the full resource set the server
    /// returns.
    /// </summary>
    public static void SetResource(UserResourcesKey resource, double amount, Action<UserResources> resourceCB, Action<string> errorCB = null)
    {
        GamesparksPlugin.Instance.SendNumToDB("SetUserNumberData", "UserResources." + resource.ToString(), amount, (response)=>
        {
            var resources = DBUtils.UserResourcesFromGSData(response.GetGSData("UserResources"));
            resourceCB(resources);
        }, errorCB);
    }//SetResource 


    /// <summary>
    /// Uses the same dotted path as SetResource but calls "IncrementUserData", so amount is added
    /// to the stored value rather than replacing it. The callback gets the updated resources,
    /// player status and roulette info.
    /// </summary>
    public static void UpdateResources(UserResourcesKey resource, double amount, Action<UserResources, PlayerStatus, RouletteInfo> resourceCB, Action<string> errorCB = null)
	{
		GamesparksPlugin.Instance.SendNumToDB("IncrementUserData", "UserResources." + resource.ToString(), amount, (response) =>
		{
            var resources = DBUtils.UserResourcesFromGSData(response.GetGSData("UserResources"));
            var state = PlayerStatus.FromJson(response.GetJson("PlayerStatus"));
            var rouletteInfo = RouletteInfo.FromJson(response.GetJson("RouletteInfo"));
			resourceCB(resources, state, rouletteInfo);
		}, errorCB);
	}//UpdateResources

    /// <summary>
    /// Sends the resource path as a string together with value and multiplier to
    /// "IncrementUserDataWithSpin". The response is read exactly as in UpdateResources.
    /// </summary>
    public static void UpdateResourcesWithSpins(UserResourcesKey resource, double amount, int multiplier, Action<UserResources, PlayerStatus, RouletteInfo> resourceCB, Action<string> errorCB = null)
    {
        var data = new GameSparks.Core.GSRequestData();
        data.AddString("resource", "UserResources." + resource.ToString());
        data.AddNumber("value", amount);
        data.AddNumber("multiplier", multiplier);
        
        GamesparksPlugin.Instance.SendJsonTODB("IncrementUserDataWithSpin", data, (response) =>
        {
            var resources = DBUtils.UserResourcesFromGSData(response.GetGSData("UserResources"));
            var state = PlayerStatus.FromJson(response.GetJson("PlayerStatus"));
            var rouletteInfo = RouletteInfo.FromJson(response.GetJson("RouletteInfo"));
            resourceCB(resources, state, rouletteInfo);
        }, errorCB);
    }//UpdateResourcesWithSpins

    /// <summary>
    /// Fetches spins together with resources, player status and purchase info. The DateTime passed
    /// to spinsAvailable is the server's CurrentTime when present.
    /// </summary>
    public static void GetSpins(Action<UserResources, DateTime, PlayerStatus, PurchasesInfo> spinsAvailable, Action<string> errorCB = null)
	{
		GamesparksPlugin.Instance.SendRequest("GetSpins", (response) =>
		{
            var resourcesData = DBUtils.UserResourcesFromGSData(response.GetGSData("UserResources"));
            var statusData = PlayerStatus.FromJson(response.GetJson("PlayerStatus"));
            var purchaseInfo = PurchasesInfo.FromJson(response.GetJson("PurchasesInfo"));
            // Falls back to the device's local time, not UTC or server time, when ScriptData or
            // CurrentTime is missing.
            DateTime dataTime = DateTime.Now;
            if (response.ScriptData != null)
            {
                if (response.ScriptData.GetDouble("CurrentTime") != null)
                {
                    dataTime = DBUtils.DateTimeFromMilliseconds(response.ScriptData.GetDouble("CurrentTime").Value);
                }//if
            }//if
			spinsAvailable(resourcesData, dataTime, statusData, purchaseInfo);
		}, errorCB);
	}//GetSpins

    /// <summary>
    /// nextSpin is sent as milliseconds since 1970 through DBUtils.MillisecondsFrom1970, the same
    /// unit DateTimeFromMilliseconds reads back elsewhere in this class.
    /// </summary>
    public static void AddSpins(int spins, DateTime nextSpin, Action<UserResources> resourcesCB, Action<string> errorCB = null)
    {
        var data = new GameSparks.Core.GSRequestData();
        data.AddNumber("Spins", spins);
        data.AddNumber("NextSpinEarned", DBUtils.MillisecondsFrom1970(nextSpin));
        GamesparksPlugin.Instance.SendJsonTODB("AddSpins", data, (response) =>
        {
            var resources = DBUtils.UserResourcesFromGSData(response.GetGSData("UserResources"));
            resourcesCB(resources);
        }, errorCB);
    }//AddSpins

	/// <summary>
	/// Sends the chest slots as an ordered list of chest type names, along with the remaining money
	/// spent and the progress index. The callback receives the server's refreshed Treasures.
	/// </summary>
	public static void UpdateRegularChests(double remainingMoneySpent, List<IChest> chests, int currentIndex, Action<Treasures> treasuresCB, Action<string> errorCB = null)
	{
		var data = new GameSparks.Core.GSRequestData();
		data.AddStringList("ChestSlots", chests.ConvertAll(c => c.chestType.ToString()));
		data.AddNumber("MoneySpent", remainingMoneySpent);
        data.AddNumber("IndexProgress", currentIndex);
		GamesparksPlugin.Instance.SendJsonTODB("UpdateRegularChests", data, (response) =>
		{
			var treasures = Treasures.FromJson(response.GetJson("Treasures"));
			treasuresCB(treasures);
		}, errorCB);
    }//UpdateRegularChests

    public static void MoveOldChestsToRegularChest(List<IChest> chests, Action<Treasures> treasuresCB, Action<string> errorCB = null)
    {
        var data = new GameSparks.Core.GSRequestData();

        // Holds one counter per chest type and is indexed by the int value of chestType, so that
        // value must be between 0 and 3 or the indexer throws. Each chest subtracts one from its
        // type's slot; for example, chests of types 1, 1 and 3 give [0, -2, 0, -1].
        var oldChests = new List<int>() { 0,0,0,0};
        foreach(var ch in chests)
        {
            oldChests[(int)ch.chestType] = oldChests[(int)ch.chestType] - 1;
        }//foreach 
        data.AddNumberList("OldChests", oldChests);
		// The same chests are also sent by type name, so the server gets both the per-type
		// decrement counts and the list of regular chests to add.
		data.AddStringList("RegularChests", chests.ConvertAll(c => c.chestType.ToString()));
		GamesparksPlugin.Instance.SendJsonTODB("MoveOldChestsToRegularChest", data, (response) =>
		{
			var treasures = Treasures.FromJson(response.GetJson("Treasures"));
            treasuresCB(treasures);
		}, errorCB);
    }//MoveOldChestsToRegularChest 

    /// <summary>
    /// Both chests are identified only by int values, which are passed through unchanged.
    /// </summary>
    public static void SwapRegularChest(int oldChest, int newChest, Action<Treasures> treasuresCB, Action<string> errorCB = null)
    {
        var data = new GameSparks.Core.GSRequestData();
        data.AddNumber("OldChest", oldChest);
        data.AddNumber("NewChest", newChest);

		GamesparksPlugin.Instance.SendJsonTODB("SwapRegularChest", data, (response) =>
		{
            var treasures = Treasures.FromJson(response.GetJson("Treasures"));
			treasuresCB(treasures);
		}, errorCB);
	}//SwapRegularChest

    /// <summary>
    /// Sends the full resource set, the number of keys spent and a four-slot change list with -1 at
    /// the opened chest's type index. For example, an opened chest of type 2 gives [0, 0, -1, 0].
    /// </summary>
    public static void OpenChest(UserResources resources, IChest oldChest, int keysSpent, Action<UserResources> resourceCB, Action<string> errorCB = null)
	{
		GameSparks.Core.GSRequestData dataUserResources = new GameSparks.Core.GSRequestData();

		foreach (var value in resources)
		{
            dataUserResources.AddNumber(value.Key.ToString(), value.Value);
		}//foreach

        // Built the same way as in MoveOldChestsToRegularChest, so chestType must again be between
        // 0 and 3.
        var oldChests = new List<int>() { 0,0,0,0};
        oldChests[(int)oldChest.chestType] = oldChests[(int)oldChest.chestType] - 1;
        
		var data = new GameSparks.Core.GSRequestData();
		data.AddObject("UserResources", dataUserResources);
		data.AddNumber("Keys", keysSpent);
        data.AddNumberList("Chests", oldChests);

        GamesparksPlugin.Instance.SendJsonTODB("OpenChest", data, (response) =>
		{
			var resources = DBUtils.UserResourcesFromGSData(response.GetGSData("UserResources"));
			resourceCB(resources);
		}, errorCB);
    }//OpenChest

    /// <summary>
    /// Flattens resources the same way as SetResources and names the chest by its type name. The
    /// callback receives both the updated resources and the updated Treasures.
    /// </summary>
    public static void OpenRegularChest(UserResources resources, RegularChest chest, Action<UserResources, Treasures> resourceCB, Action<string> errorCB = null)
	{
		GameSparks.Core.GSRequestData dataUserResources = new GameSparks.Core.GSRequestData();

		foreach (var value in resources)
		{
			dataUserResources.AddNumber(value.Key.ToString(), value.Value);
		}//foreach 

		var data = new GameSparks.Core.GSRequestData();
        data.AddObject("UserResources", dataUserResources);
		data.AddString("Chest", chest.chestType.ToString());

		GamesparksPlugin.Instance.SendJsonTODB("OpenRegularChest", data, (response) =>
		{
			var resources = DBUtils.UserResourcesFromGSData(response.GetGSData("UserResources"));
			var treasures = Treasures.FromJson(response.GetJson("Treasures"));
			resourceCB(resources, treasures);
		}, errorCB);
	}//OpenRegularChest

    /// <summary>
    /// Only the chest type's name is sent, so the server decides which matching regular chest to
    /// remove.
    /// </summary>
    public static void DiscardRegularChest(Chest chestType, Action<Treasures> resourceCB, Action<string> errorCB = null)
    {
		var data = new GameSparks.Core.GSRequestData();
		data.AddString("Chest", chestType.ToString());

		GamesparksPlugin.Instance.SendJsonTODB("DiscardRegularChest", data, (response) =>
		{
			var treasures = Treasures.FromJson(response.GetJson("Treasures"));
			resourceCB(treasures);
		}, errorCB);
	}//DiscardRegular chest

	/// <summary>
	/// The key is a dotted path that includes the island's Id, for example "CompletedIsland.3" for
	/// Id 3, so only that island's entry is written. There is no success callback.
	/// </summary>
	public static void UpdateCompletedIsland(CompletedIsland island, Action<string> errorCB = null)
	{
        GameSparks.Core.GSRequestData data = new GameSparks.Core.GSRequestData();
        data.AddObject("CompletedIsland." + island.Id.ToString(), GameSparksSerializer.ObjectToGSData(island));
		GamesparksPlugin.Instance.SendJsonTODB("SetUserJsonData", data, (result) =>
		{
		}, errorCB);
    }//UpdateCompletedIsland

	/// <summary>
	/// One "GetUserDataArray" request names both keys, so resources and analytics come back
	/// together in a single response.
	/// </summary>
	public static void GetUserResources(Action<UserResources, Analytics> userResourcesCB, Action<string> errorCB = null)
	{
		GameSparks.Core.GSRequestData data = new GameSparks.Core.GSRequestData();
        data.AddStringList("keys", new List<string>{"UserResources","Analytics"});
		GamesparksPlugin.Instance.SendJsonTODB("GetUserDataArray", data, (response) =>
		{

			var resourceData = DBUtils.UserResourcesFromGSData(response.GetGSData("UserResources"));
			var analytics = Analytics.FromJson(response.GetJson("Analytics"));
            userResourcesCB(resourceData, analytics);
		}, errorCB);
    }//GetUserResources

	/// <summary>
	/// Same pattern as GetUserResources, asking for "UserResources" and "ActiveIsland" in one
	/// request.
	/// </summary>
	public static void GetPlayerIsland(Action<UserResources, ActiveIsland> userIslandCB, Action<string> errorCB = null)
	{
		GameSparks.Core.GSRequestData data = new GameSparks.Core.GSRequestData();
        data.AddStringList("keys", new List<string>{"UserResources","ActiveIsland"});
		GamesparksPlugin.Instance.SendJsonTODB("GetUserDataArray", data, (response) =>
		{

			var resourceData = DBUtils.UserResourcesFromGSData(response.GetGSData("UserResources"));
			var islandData = ActiveIsland.FromJson(response.GetJson("ActiveIsland"));
			userIslandCB(resourceData, islandData);
		}, errorCB);
    }//GetPlayerIsland

	/// <summary>
	/// Sends island, building, paid price and full price, then hands the callback resources,
	/// treasures, the island state and any division promotion parsed from the response.
	/// </summary>
	public static void PurchaseIslandBuilding(int islandNumber, int buildingId, double price, double fullPrice, Action<UserResources, Treasures, ActiveIsland, DivisionPromoted> purchaseCB, Action<string> errorCB = null)
	{
		GameSparks.Core.GSRequestData data = new GameSparks.Core.GSRequestData();
		data.AddNumber("IslandId", islandNumber);
		data.AddNumber("BuildingId", buildingId);
		data.AddNumber("Price", price);
        data.AddNumber("FullPrice", fullPrice);
		// Quest progress is reported locally before the request is sent and does not depend on its
		// outcome. The price is truncated to int, so 1499.9 counts as 1499.
		MVCApplication.instance.controller.questController.EventProgress(QuestType.SpendResource, QuestSources.Any, "Any", (int)price);
        GamesparksPlugin.Instance.SendJsonTODB("PurchaseIslandBuilding", data, (response) =>
        {
            var resourceData = DBUtils.UserResourcesFromGSData(response.GetGSData("UserResources"));
            var treasures = Treasures.FromJson(response.GetJson("Treasures"));
            var islandData = ActiveIsland.FromJson(response.GetJson("ActiveIsland"));
            var division = DivisionPromoted.FromJson(response.GetJson("DivisionPromoted"));
            purchaseCB(resourceData, treasures, islandData, division);
		}, errorCB);
	}//PurchaseIslandBuilding

    /// <summary>
    /// Returns the completed islands, parsed the same way as in UpdateUser, together with
    /// resources, treasures, analytics and any division promotion.
    /// </summary>
    public static void PurchaseWorker(int islandNumber, double price, double fullPrice, Action<UserResources, List<CompletedIsland>, Treasures, Analytics, DivisionPromoted> purchaseCB, Action<string> errorCB = null)
	{
		GameSparks.Core.GSRequestData data = new GameSparks.Core.GSRequestData();
		data.AddNumber("IslandId", islandNumber);
        data.AddNumber("Price", price);
        data.AddNumber("FullPrice", fullPrice);
		GamesparksPlugin.Instance.SendJsonTODB("PurchaseWorker", data, (response) =>
		{

			var resourceData = DBUtils.UserResourcesFromGSData(response.GetGSData("UserResources"));
            var completedIslandData = new List<CompletedIsland>();
            if(response.ScriptData != null && response.ScriptData.ContainsKey("CompletedIsland") && response.ScriptData.GetGSData("CompletedIsland") != null)
            {
                var gsData = response.ScriptData.GetGSData("CompletedIsland");
                foreach(string key in gsData.BaseData.Keys)
                {
                    completedIslandData.Add(CompletedIsland.FromJson(gsData.GetGSData(key).JSON));
                }//foreach 
            }//if completed islands exist
            Treasures treasures = Treasures.FromJson(response.GetJson("Treasures"));
            var analytics = Analytics.FromJson(response.GetJson("Analytics"));
            var division = DivisionPromoted.FromJson(response.GetJson("DivisionPromoted"));
            purchaseCB(resourceData, completedIslandData, treasures, analytics, division);
		}, errorCB);
    }//PurchaseWorker 

    /// <summary>
    /// Sends only a building id and returns the island state the server sends back.
    /// </summary>
    public static void GuessSecret(int buildindId, Action<ActiveIsland> activeIslandCB, Action<string> errorCB = null)
    {
		GameSparks.Core.GSRequestData data = new GameSparks.Core.GSRequestData();
		data.AddNumber("buildingId", buildindId);
		GamesparksPlugin.Instance.SendJsonTODB("GuessSecret", data, (response) =>
        {
            var activeIsland = ActiveIsland.FromJson(response.GetJson("ActiveIsland"));
            activeIslandCB(activeIsland);
        }, errorCB);
    }//GuessSecret

    /// <summary>
    /// Uses the SendRequest overload that takes the island id as a plain argument instead of a
    /// GSRequestData.
    /// </summary>
    public static void CompleteActiveIsland(int islandId, Action<Analytics> responseCB, Action<string> errorCB = null)
    {
        GamesparksPlugin.Instance.SendRequest("CompleteActiveIsland", islandId, (response)=> 
        { 
            responseCB(Analytics.FromJson(response.GetJson("Analytics")));
		}, errorCB);
	}//CompleteActiveIsland

	/// <summary>
	/// The long amount is sent as the single number field "Amount". Nothing is read back on
	/// success.
	/// </summary>
	public static void UpdateWorkersBank(long amount, Action<string> errorCB = null)
	{
        GamesparksPlugin.Instance.SendNumToDB("UpdateWorkersBank", "Amount", amount, (result) =>
		{
		}, errorCB);
    }//UpdateWorkersBank

    /// <summary>
    /// Parses completed islands and reads ServerTime with the same fallbacks as UpdateUser, so
    /// serverTime is 0 and the list is empty when the data is missing.
    /// </summary>
    public static void GetWorkersBank(Action<WorkersBank, List<CompletedIsland>, double> workersBankCB, Action<string> errorCB = null)
    {
		GamesparksPlugin.Instance.SendRequest("GetWorkersBank", (response) =>
		{
			List<CompletedIsland> completedIslandData = new List<CompletedIsland>();
			if (response.ScriptData != null && response.ScriptData.ContainsKey("CompletedIsland") && response.ScriptData.GetGSData("CompletedIsland") != null)
			{
				var gsData = response.ScriptData.GetGSData("CompletedIsland");
				foreach (string key in gsData.BaseData.Keys)
				{
					completedIslandData.Add(CompletedIsland.FromJson(gsData.GetGSData(key).JSON));
				}//foreach 
			}//if completed islands exist
            WorkersBank workersBank = WorkersBank.FromJson(response.GetJson("WorkersBank"));
			double serverTime = 0;
			if (response.ScriptData != null && response.ScriptData.ContainsKey("ServerTime"))
			{
				if (response.ScriptData.GetNumber("ServerTime") != null)
				{
					serverTime = response.ScriptData.GetNumber("ServerTime").Value;
				}//if 
			}//if 
            workersBankCB(workersBank, completedIslandData, serverTime);
		}, errorCB);

	}//GetWorkersBank

	/// <summary>
	/// Increments the dotted field "Stats.&lt;stat name&gt;" by amountToAdd through the same
	/// "IncrementUserData" script as UpdateResources.
	/// </summary>
	public static void UpdateStats(Stats stat, int amountToAdd, Action<string> errorCB = null)
    {
		GamesparksPlugin.Instance.SendNumToDB("IncrementUserData", "Stats." + stat.ToString(), amountToAdd, (result) =>
		{
		}, errorCB);
    }//UpdateStats

	/// <summary>
	/// Writes the string directly to the dotted path "SocialInfo.DisplayName". Nothing is read
	/// back.
	/// </summary>
	public static void ChangeDisplayName(string displayName, Action<string> errorCB = null)
	{
		GamesparksPlugin.Instance.SendStrToDB("SetUserStringData", "SocialInfo.DisplayName", displayName, (response) =>
		{
		}, errorCB);
    }//ChangeDisplayName

	/// <summary>
	/// Returns the player status and the server time in milliseconds, which is 0 when the response
	/// has none.
	/// </summary>
	public static void UpdateLastLogin(Action<PlayerStatus, double> lastLoginCB, Action<string> errorCB = null)
	{
		GamesparksPlugin.Instance.SendRequest("UpdateLastLogin", (response) =>
		{
			PlayerStatus playerStatusData = PlayerStatus.FromJson(response.GetJson("PlayerStatus"));
			double serverTime = 0;
			if (response.ScriptData != null && response.ScriptData.ContainsKey("ServerTime"))
			{
				if (response.ScriptData.GetNumber("ServerTime") != null)
				{
					serverTime = response.ScriptData.GetNumber("ServerTime").Value;
				}//if 
			}//if 
			lastLoginCB(playerStatusData, serverTime);
		}, errorCB);
    }//UpdateLastLogin

    /// <summary>
    /// GetFromDB requests a single top-level key. DBUtils.StatsFromGSData turns that section into a
    /// dictionary keyed by the Stats enum.
    /// </summary>
    public static void GetStats(Action<Dictionary<Stats, double>> statsCB, Action<string> errorCB = null)
    {
		GamesparksPlugin.Instance.GetFromDB("GetUserData", "Stats", (response) =>
		{
			var statsData = DBUtils.StatsFromGSData(response.GetGSData("Stats"));
			statsCB(statsData);
		}, errorCB);
    }//GetStats

    /// <summary>
    /// Convenience overload that forwards an empty string as the target id.
    /// </summary>
    public static void GetAttackTarget(GameStatus gameStatus, Action<UserIsland, double> targetCB, Action<string> errorCB = null)
    {
        GetAttackTarget(string.Empty, gameStatus, targetCB, errorCB);
    }//GetAttackTarget 

    /// <summary>
    /// Sends the target id, which may be empty, and the game status as its int value. It then
    /// builds a UserIsland from the target's resources, social info, island and purchases.
    /// </summary>
    public static void GetAttackTarget(string userId, GameStatus gameStatus, Action<UserIsland, double> targetCB, Action<string> errorCB = null)
    {
        var data = new GameSparks.Core.GSRequestData();
        data.AddString("target", userId);
        data.AddNumber("gameStatus", (int)gameStatus);

		GamesparksPlugin.Instance.SendJsonTODB("GetAttackTarget", data, (response) =>
		{

            double serverTime = 0;
            if (response.ScriptData != null && response.ScriptData.ContainsKey("ServerTime"))
            {
                if (response.ScriptData.GetNumber("ServerTime") != null)
                {
                    serverTime = response.ScriptData.GetNumber("ServerTime").Value;
                }//if 
            }//if 

            var resourcesData = DBUtils.UserResourcesFromGSData(response.GetGSData("UserResources"));
            var socialInfo = SocialInfo.FromJson(response.GetJson("SocialInfo"));
            var island = ActiveIsland.FromJson(response.GetJson("ActiveIsland"));
            var purchaseInfo = PurchasesInfo.FromJson(response.GetJson("PurchasesInfo"));
            // The id stays empty when the response has no "Id" key.
            string id = string.Empty;
            if(response.ScriptData.ContainsKey("Id"))
            {
                id = response.ScriptData.GetString("Id");
            }//if 
            UserIsland userIsland = new UserIsland(id, island, socialInfo, resourcesData, purchaseInfo);
			targetCB(userIsland, serverTime);
		}, errorCB);
    }//GetAttackTarget


	/// <summary>
	/// Reports an attack's result (target, island, building, cash, destroyed count and next game
	/// status) without reading the response. Only errors reach the caller.
	/// </summary>
	public static void AttackTarget(string targetId, int islandId, int buildingId, double cash, int destroyed, GameStatus nextStatus, Action<string> errorCB = null)
    {
		var data = new GameSparks.Core.GSRequestData();
		data.AddString("Target", targetId);
		data.AddNumber("IslandId", islandId);
		data.AddNumber("BuildingId", buildingId);
		data.AddNumber("Cash", cash);
		data.AddNumber("Destroyed", destroyed);
        data.AddNumber("GameStatus", (int)nextStatus);
        GamesparksPlugin.Instance.SendJsonTODB("AttackTarget", data, (response) =>
		{
		}, errorCB);
	}//AttackTarget

    /// <summary>
    /// Same payload as AttackTarget, sent to the "PowerShot" script instead.
    /// </summary>
    public static void PowerShot(string targetId, int islandId, int buildingId, double cash, int destroyed, GameStatus nextStatus, Action<string> errorCB = null)
    {
		var data = new GameSparks.Core.GSRequestData();
		data.AddString("Target", targetId);
		data.AddNumber("IslandId", islandId);
		data.AddNumber("BuildingId", buildingId);
		data.AddNumber("Cash", cash);
		data.AddNumber("Destroyed", destroyed);
        data.AddNumber("GameStatus", (int)nextStatus);
        GamesparksPlugin.Instance.SendJsonTODB("PowerShot", data, (response) =>
		{
		}, errorCB);
    }//PowerShot

	/// <summary>
	/// Reports a revenge attack and refreshes the revenge list from the response. successCB is
	/// optional and runs after the list update.
	/// </summary>
	public static void AttackDummyRevenge(string targetId, bool hasBuildings, Action successCB = null, Action<string> errorCB = null)
    {
		var data = new GameSparks.Core.GSRequestData();
		data.AddString("Target", targetId);
		data.AddBoolean("HasBuildings", hasBuildings);
        GamesparksPlugin.Instance.SendJsonTODB("AttackDummyRevenge", data, (response) =>
        {
            var revengeData = new List<Revenge>();
            if (response.ScriptData.ContainsKey("Revenges"))
            {
				var gsData = response.ScriptData.GetGSData("Revenges");
				foreach (string key in gsData.BaseData.Keys)
				{
					revengeData.Add(Revenge.FromJson(gsData.GetGSData(key).JSON));
				}//foreach 
				// Compares b to a, so revenges are sorted in descending LastInteraction order,
				// most recent first.
				revengeData.Sort((Revenge a, Revenge b) =>
				{
					return b.LastInteraction.CompareTo(a.LastInteraction);
				});
            }//if revenges exist

			// SocialManager is updated only for a non-empty list, so an empty or missing
			// "Revenges" section leaves the current list as it is.
			if (revengeData.Count > 0)
			{
				SocialManager.instance.UpdateRevengeList(revengeData);
			}//if 
            
            if(successCB != null)
            {
                successCB();
            }//successCd
        }, errorCB);
    }//AttackDummyRevenge

    /// <summary>
    /// min and max are passed as plain request arguments, and the response's CashKing is parsed for
    /// the callback.
    /// </summary>
    public static void GetCashKing(int min, int max, Action<CashKing> cashKingCB, Action<string> errorCB = null)
    {
        GamesparksPlugin.Instance.SendRequest("GetCashKing", min, max, (response) => 
        {
            cashKingCB(CashKing.FromJson(response.GetJson("CashKing")));
        }, errorCB);
    }//GetCashKing

    /// <summary>
    /// Builds the steal target list with the cash king first, flagged true, followed by the other
    /// players, flagged false. If the response has no "CashKing" key the callback gets an empty
    /// list, even when "Others" exists.
    /// </summary>
    public static void GetStealTargets(GameStatus gameStatus, Action<List<StealIsland>> stealtargetsCB, Action<string> errorCB = null)
    {
        var data = new GameSparks.Core.GSRequestData().AddNumber("gameStatus", (int)gameStatus);

        GamesparksPlugin.Instance.SendJsonTODB("GetStealTargets", data, (response) =>
		{

			var stealationsData = new List<StealIsland>();
			if (response.ScriptData != null && response.ScriptData.ContainsKey("CashKing"))
			{
                var cashKing = CashKing.FromJson(response.GetJson("CashKing"));
                // The cash king's resources are reduced to a single Cash entry taken from its Cash
                // value.
                stealationsData.Add(new StealIsland(cashKing.Id, true, cashKing.Island, cashKing.SocialInfo, new UserResources { { UserResourcesKey.Cash, cashKing.Cash } }, cashKing.PurchasesInfo));
                var OthersData = response.ScriptData.GetGSDataList("Others");

                if(OthersData != null)
                {
                    foreach (var other in OthersData)
                    {
                        // The player id is read from the nested "_id" object's "$oid" string.
                        string Id = other.GetGSData("_id").GetString("$oid");
                        UserResources UserResources = DBUtils.UserResourcesFromGSData(other.GetGSData("UserResources"));
                        // A missing or null SocialInfo section is passed to FromJson as an empty
                        // string. PurchasesInfo below is handled the same way.
                        string socialInfoString = string.Empty;
                        if(other.ContainsKey("SocialInfo") && other.GetGSData("SocialInfo") != null)
                        {
                            socialInfoString = other.GetGSData("SocialInfo").JSON;
                        }//if 
                        SocialInfo SocialInfo = SocialInfo.FromJson(socialInfoString);
                        // ActiveIsland has no such guard, so it is read directly as a nested
                        // object.
                        ActiveIsland Island = ActiveIsland.FromJson(other.GetGSData("ActiveIsland").JSON);
                        string purchasesInfoString = string.Empty;
                        if(other.ContainsKey("PurchasesInfo") && other.GetGSData("PurchasesInfo") != null)
                        {
                            purchasesInfoString = other.GetGSData("PurchasesInfo").JSON;
                        }//if 
                        PurchasesInfo purchasesInfo = PurchasesInfo.FromJson(purchasesInfoString);
                        stealationsData.Add(new StealIsland(Id, false, Island, SocialInfo, UserResources, purchasesInfo));
                    }//foreach 
                }//if others

            }//if steal targets exist
			stealtargetsCB(stealationsData);
		}, errorCB);
	}//GetStealTargets


    /// <summary>
    /// The server's "result" is read as a long and cast to double for cashCB.
    /// </summary>
    public static void StealTarget(string target, int amount, bool foundCashKing, GameStatus nextStatus, Action<double> cashCB, Action<string> errorCB = null)
    {
        var data = new GameSparks.Core.GSRequestData();
        data.AddString("Target", target);
        data.AddNumber("Cash", amount);
        data.AddBoolean("FoundCashKing", foundCashKing);
        data.AddNumber("GameStatus", (int)nextStatus);
        GamesparksPlugin.Instance.SendJsonTODB("StealTarget", data, (response) =>
        {
            cashCB((double)response.ScriptData.GetLong("result").Value);
		}, errorCB);
    }//StealTarget

    /// <summary>
    /// keys and keySeconds are passed as plain request arguments. Nothing is read back.
    /// </summary>
    public static void UpdateKeys(int keys, int keySeconds, Action<string> errorCB = null)
	{
		GamesparksPlugin.Instance.SendRequest("UpdateKeys", keys, keySeconds, (response) =>
		 {
		 }, errorCB);
	}//UpdateKeys

    /// <summary>
    /// Unless updateLocalStatus is false, the local game status changes at once, before the request
    /// and whatever its result. The status is stored on the server as its int value in
    /// "PlayerStatus.GameStatus".
    /// </summary>
    public static void UpdateGameplayStatus(GameStatus status, Action<string> errorCB = null, bool updateLocalStatus = true)
    {
        if(updateLocalStatus)
            MVCApplication.instance.gameStatus = status;
        GamesparksPlugin.Instance.SendNumToDB("SetUserNumberData", "PlayerStatus.GameStatus", (int)status, (response) =>
        {

		}, errorCB);

    }//UpdateGameplayStatus

    /// <summary>
    /// The local model's RouletteType is set at once, then the enum's name is written as a string
    /// to "PlayerStatus.RouletteType".
    /// </summary>
    public static void UpdateRouletteType(RouletteType rouletteType, Action<string> errorCB = null)
    {
        MVCApplication.instance.model.UserModel.RouletteType = rouletteType;
        GamesparksPlugin.Instance.SendStrToDB("SetUserStringData", "PlayerStatus.RouletteType", rouletteType.ToString(), (response) => 
        {

        }, errorCB);
    }//UpdateRouletteType

    /// <summary>
    /// Sends no arguments and returns the RouletteInfo from the response.
    /// </summary>
    public static void SwitchToSpecialRoulette(Action<RouletteInfo> rouletteInfoCB, Action<string> errorCB = null)
    {
        GamesparksPlugin.Instance.SendRequest("SwitchToSpecialRoulette", (response) => 
        {
            rouletteInfoCB(RouletteInfo.FromJson(response.GetJson("RouletteInfo")));
        }, errorCB);
    }//SwitchToSpecialRoulette

    /// <summary>
    /// The immunity type goes in as a free string under "type", and the callback receives the
    /// updated PlayerStatus.
    /// </summary>
    public static void SetImmunity(string type, Action<PlayerStatus> playerStatusCB, Action<string> errorCB = null)
    {
        var data = new GameSparks.Core.GSRequestData();
        data.Add("type", type);
        GamesparksPlugin.Instance.SendJsonTODB("SetImmunity", data, (response) => 
        {
            playerStatusCB(PlayerStatus.FromJson(response.GetJson("PlayerStatus")));
        }, errorCB);
    }//SetImmunity

    /// <summary>
    /// Sends the resource, the time-update flag, the watch count and the reward amount. The call
    /// has no error callback, so only a successful response reaches adsInfoCB.
    /// </summary>
    public static void SetWatchAds(UserResourcesKey resource, bool canUpdateTime, int watchedTimes, int amount, Action<List<AdsInfo>, UserResources> adsInfoCB)
    {
        var data = new GameSparks.Core.GSRequestData();
        data.Add("adsResource", resource);
        data.Add("canUpdateTime", canUpdateTime);
        data.Add("watchedTimes", watchedTimes);
        data.Add("resourceAmount", amount);
        GamesparksPlugin.Instance.SendJsonTODB("WatchAd", data, (response) => 
        {
            var adInfo = DBUtils.AdsInfoFromGSData(response.GetGSData("AdsInfo"));
			var resources = DBUtils.UserResourcesFromGSData(response.GetGSData("UserResources"));
            adsInfoCB(adInfo, resources);
		});
    }//SetWatchAds

    /// <summary>
    /// Sends the invite count and returns invite info, the server time as a DateTime and the
    /// invited friends.
    /// </summary>
    public static void UpdateInvites(int amountInvited, Action<InviteInfo, DateTime, List<Friend>> inviteInfoCB, Action<string> errorCB = null)
    {
        var data = new GameSparks.Core.GSRequestData();
        data.Add("amountInvited", amountInvited);
        GamesparksPlugin.Instance.SendJsonTODB("UpdateInvites", data, (response) => 
        {
            // Unlike GetSpins, the fallback here is 1970-01-01, not the device clock, when
            // ServerTime is missing.
            DateTime dataTime = new DateTime(1970, 1, 1, 0, 0, 0);
            if (response.ScriptData != null && response.ScriptData.ContainsKey("ServerTime"))
            {
                if (response.ScriptData.GetNumber("ServerTime") != null)
                {
                    dataTime = DBUtils.DateTimeFromMilliseconds(response.ScriptData.GetNumber("ServerTime").Value);
                }//if 
            }//if 

            var inviteFriends = new List<Friend>();
            // Friends are parsed only when the section's JSON is non-empty. Otherwise the list
            // stays empty.
            if (response.ScriptData != null && response.ScriptData.ContainsKey("Friends") && !string.IsNullOrEmpty(response.ScriptData.GetGSData("Friends").JSON))
            {
                var gsData = response.ScriptData.GetGSData("Friends");
                foreach (string key in gsData.BaseData.Keys)
                {
                    Friend friend = Friend.FromJson(gsData.GetGSData(key).JSON);
                    inviteFriends.Add(friend);
                }//foreach 
            }//if friends data

            var inviteInfo = InviteInfo.FromJson(response.GetJson("InviteInfo"));
            inviteInfoCB(inviteInfo, dataTime, inviteFriends);
        }, errorCB);
    }//UpdateInvites

    /// <summary>
    /// Sends the invite count and delivers the new resources and InviteInfo through rewardsCB.Run.
    /// No error callback is given.
    /// </summary>
    public static void ReceivedInviteReward(int invites, DisposableAction<UserResources, InviteInfo> rewardsCB)
    {
        var data = new GameSparks.Core.GSRequestData();
        data.AddNumber("Invites", invites);
        GamesparksPlugin.Instance.SendJsonTODB("ReceivedInviteReward", data, (response) =>
        {
            var resources = DBUtils.UserResourcesFromGSData(response.GetGSData("UserResources"));
            var info = InviteInfo.FromJson(response.GetJson("InviteInfo"));
            rewardsCB.Run(resources, info);
        });
    }//ReceivedInviteReward

    /// <summary>
    /// Appends the tutorial's int value to the array field "PlayerStatus.InGamePlayTutorials"
    /// through "SendUserJsonArrayData". There are no callbacks.
    /// </summary>
    public static void UpdateInGameTutorial(InGamePlayTutorial inGamePlayTutorial)
    {
        var data = new GameSparks.Core.GSRequestData();
        data.Add("Field", "PlayerStatus.InGamePlayTutorials");
        data.Add("Value", (int)inGamePlayTutorial);
		GamesparksPlugin.Instance.SendJsonTODB("SendUserJsonArrayData", data, (response) =>
		{
		});
    }//UpdateInGameTutorial

    /// <summary>
    /// Same array append as UpdateInGameTutorial, on "PlayerStatus.SingleTimeChests", with a
    /// callback that runs on success.
    /// </summary>
    public static void UpdateSingleTimeChest(SingleTimeChest singleTimeChest, Action singleTimechestCB)
    {
        var data = new GameSparks.Core.GSRequestData();
        data.Add("Field", "PlayerStatus.SingleTimeChests");
        data.Add("Value", (int)singleTimeChest);
        GamesparksPlugin.Instance.SendJsonTODB("SendUserJsonArrayData", data, (response) =>
		{
            singleTimechestCB();
		});
    }//UpdateSingleTimeChest

    /// <summary>
    /// Parses resources first, but calls upgradeCB only when ScriptData is present. Otherwise a
    /// successful response reaches no callback.
    /// </summary>
    public static void UpdateRouletteUpgradeNumber(UserResourcesKey resource, Action<UserResources, PlayerStatus, RouletteInfo> upgradeCB, Action<string> errorCB = null)
    {
        var data = new GameSparks.Core.GSRequestData();
        data.Add("Resource", resource);
        GamesparksPlugin.Instance.SendJsonTODB("UpgradeRoulette", data, (response) =>
        {
            var resources = DBUtils.UserResourcesFromGSData(response.GetGSData("UserResources"));
            if(response.ScriptData != null)
            {
                var status = PlayerStatus.FromJson(response.GetJson("PlayerStatus"));
                // The type is namespace-qualified because the local variable has the same name as
                // the type.
                var RouletteInfo = DBData.RouletteInfo.FromJson(response.GetJson("RouletteInfo"));
                upgradeCB(resources, status, RouletteInfo);
            }//if gsdata exists 
        }, errorCB);
    }//UpdateRouletteUpgradeNumber

    /// <summary>
    /// Sends the resources to consume and the next game status. responseCB gets the server's
    /// boolean "result", or false when ScriptData or the boolean is missing, and always gets the
    /// parsed resources.
    /// </summary>
    public static void ConsumeResourcesSetStatus(UserResources resources, GameStatus gameStatus, Action<bool, UserResources> responseCB, Action<string> errorCB = null)
    {
        var data = new GameSparks.Core.GSRequestData();
        data.Add("UserResources", resources.ToGSRequestData());
        data.Add("GameStatus", (int)gameStatus);
        GamesparksPlugin.Instance.SendJsonTODB("ConsumeResourcesSetStatus", data, (response) =>
        {
            var resourcesData = DBUtils.UserResourcesFromGSData(response.GetGSData("UserResources"));
            //default behaviour returns an object with a boolean named result in the response if success
            if(response.ScriptData != null)
            {
                if(response.ScriptData.GetBoolean("result") != null)
                {
					responseCB(response.ScriptData.GetBoolean("result").Value, resourcesData);
                }else
                {
                    responseCB(false, resourcesData);
                }//else 
            }else
            {
				responseCB(false, resourcesData);
            }//else 
        }, errorCB);
    }//ConsumeResourcesSetStatus


    /// <summary>
    /// Reads the "Pets" key with GetFromDB, and DBUtils.PetsFromGSData turns it into a list.
    /// </summary>
    public static void GetPets(Action<List<Pet>> petsCB, Action<string> errorCB = null)
    {
        GamesparksPlugin.Instance.GetFromDB("GetUserData", "Pets", (response)=> 
        {
            var petsData = DBUtils.PetsFromGSData(response.GetGSData("Pets"));
            petsCB(petsData);
        }, errorCB);
    }//GetPets

    /// <summary>
    /// The pet type is sent by name. The callback receives the updated pets, resources and any
    /// division promotion.
    /// </summary>
    public static void LevelUpPet(PetType petType, Action<List<Pet>, UserResources, DivisionPromoted> levelUpCB, Action<string> errorCB = null)
    {
        var data = new GameSparks.Core.GSRequestData();
        data.Add("PetType", petType.ToString());
        GamesparksPlugin.Instance.SendJsonTODB("LevelUpPet", data, (response) =>
        {
            var pets = DBUtils.PetsFromGSData(response.GetGSData("Pets"));
            var resources = DBUtils.UserResourcesFromGSData(response.GetGSData("UserResources"));
            var promotion = DivisionPromoted.FromJson(response.GetJson("DivisionPromoted"));
            levelUpCB(pets, resources, promotion);
        }, errorCB);
    }//LevelUpPet 

    /// <summary>
    /// The pet type is sent by name, and the updated PlayerStatus comes back.
    /// </summary>
    public static void SelectPet(PetType petType, Action<PlayerStatus> selectPetCB, Action<string> errorCB = null)
    {
        var data = new GameSparks.Core.GSRequestData();
        data.Add("PetType", petType.ToString());
        GamesparksPlugin.Instance.SendJsonTODB("SelectPet", data, (response) => 
        {
            var playerStatus = PlayerStatus.FromJson(response.GetJson("PlayerStatus"));
            selectPetCB(playerStatus);
        }, errorCB);
    }//SelectPet

    /// <summary>
    /// Passes the offer id to the private IncrementUserResources, so the server receives it as
    /// DailyOfferId.
    /// </summary>
    public static void BuyDailyOffer(string dailyOfferId, UserResources userResources, Action<UserResources, double> resourcesCB, Action<string> errorCB = null)
    {
		IncrementUserResources(userResources, resourcesCB, dailyOfferId, errorCB);
	}//BuyDailyOffer

    /// <summary>
    /// Calls the private overload with an empty offer id, so no DailyOfferId field is sent. The
    /// lambda only forwards both values to resourcesCB.
    /// </summary>
    public static void IncrementUserResources(UserResources userResources, Action<UserResources, double> resourcesCB, Action<string> errorCB = null)
    {
        IncrementUserResources(userResources, (usrResources, serverTime) => {resourcesCB(usrResources, serverTime);}, string.Empty, errorCB);
    }//IncrementUserResources

    /// <summary>
    /// Sends resources as an object to add under "UserResources" and returns the updated set plus
    /// the server time in milliseconds, or 0 when it is missing.
    /// </summary>
    private static void IncrementUserResources(UserResources userResources, Action<UserResources, double> resourcesCB, string daiLyOfferId, Action<string> errorCB = null)
    {
        var data = new GameSparks.Core.GSRequestData();
        data.AddObject("UserResources", userResources.ToGSRequestData());
        // A null or empty offer id leaves the field out. One specific offer id is sent as
        // "StarterPack" instead of its own value.
        if(!string.IsNullOrEmpty(daiLyOfferId))
        {
            //temporary patch
            data.AddString("DailyOfferId", daiLyOfferId.Equals("kingboom_offer_starter1") ? "StarterPack" : daiLyOfferId);
        }//if 

        GamesparksPlugin.Instance.SendJsonTODB("IncrementUserResources", data, (response) =>
        {
            var resources = DBUtils.UserResourcesFromGSData(response.GetGSData("UserResources"));
            double serverTime = 0;
            if (response.ScriptData != null)
            {
                if (response.ScriptData.GetDouble("ServerTime") != null)
                {
                    serverTime = response.ScriptData.GetDouble("ServerTime").Value;
                }
            }
            resourcesCB(resources, serverTime);
        }, errorCB);
    }//IncrementUserResources 

    /// <summary>
    /// Sends two number maps as the separate objects "SetFields" and "IncFields", keyed by field
    /// name, and returns the server's Analytics. Empty dictionaries give empty objects; a null one
    /// throws when its Keys are read.
    /// </summary>
    public static void SetAnalytics(Dictionary<string, double> setFields, Dictionary<string, double> incFields,  Action<Analytics> responseCB, Action<string> errorCB = null)
    {
        var data = new GameSparks.Core.GSRequestData();
        var setFieldsGs = new GameSparks.Core.GSRequestData();
        foreach(var field in setFields.Keys)
        {
            setFieldsGs.AddNumber(field, setFields[field]);
        }//foreach 
        var incFieldsGs = new GameSparks.Core.GSRequestData();
		foreach (var field in incFields.Keys)
		{
			incFieldsGs.AddNumber(field, incFields[field]);
		}//foreach 
        data.AddObject("SetFields", setFieldsGs);
        data.AddObject("IncFields", incFieldsGs);
        
        GamesparksPlugin.Instance.SendJsonTODB("SetAnalytics", data, (response)=> 
        {
            var analytics = Analytics.FromJson(response.GetJson("Analytics"));
            responseCB(analytics);
        }, errorCB);

    }//SetAnalytics 

	/// <summary>
	/// String overload: only a "SetFields" object is sent, with string values, and no "IncFields".
	/// </summary>
	public static void SetAnalytics(Dictionary<string, string> setFields, Action<Analytics> responseCB, Action<string> errorCB = null)
	{
		var data = new GameSparks.Core.GSRequestData();
		var setFieldsGs = new GameSparks.Core.GSRequestData();
		foreach (var field in setFields.Keys)
        {
            setFieldsGs.AddString(field, setFields[field]);
		}//foreach 
		data.AddObject("SetFields", setFieldsGs);

		GamesparksPlugin.Instance.SendJsonTODB("SetAnalytics", data, (response) =>
		{
            var analytics = Analytics.FromJson(response.GetJson("Analytics"));
            responseCB(analytics);
		}, errorCB);
	}//SetAnalytics 

    /// <summary>
    /// Sends the pet type name, the serialized quest and the ads-skipped flag, and returns the
    /// updated UserQuests.
    /// </summary>
    public static void SetPetQuest(PetType petType, PetQuest quest, bool adsSkipped, Action<UserQuests> responseCB, Action<string> errorCB = null)
    {
        var data = new GameSparks.Core.GSRequestData();
        data.AddString("PetType", petType.ToString());
        data.AddObject("PetQuest", GameSparksSerializer.ObjectToGSData(quest));
        data.Add("AdsSkipped", adsSkipped);

        GamesparksPlugin.Instance.SendJsonTODB("SetPetQuest", data, (response) => {
            var userquest = UserQuests.FromJson(response.GetJson("UserQuests"));
            responseCB(userquest);
        }, errorCB);
    }//SetPetQuest 

    /// <summary>
    /// When the response has no "UserQuests", the callback gets the UserQuests already cached in
    /// the local model, so it always receives a value.
    /// </summary>
    public static void UpdateUserAds(Action<UserQuests> responseCB, Action<string> errorCB = null)
    {
        GamesparksPlugin.Instance.SendRequest("UpdateUserAds", (response) => {

            if(response != null && response.ScriptData.ContainsKey("UserQuests"))
            {
                var userquest = UserQuests.FromJson(response.GetJson("UserQuests"));
                responseCB(userquest);
            }
            else
            {
                responseCB(MVCApplication.instance.model.UserModel.UserQuests);
            }
        }, errorCB);
    }

    /// <summary>
    /// Writes one number at the dotted path "UserQuests.PetQuestList.&lt;pet type
    /// name&gt;.Progression". The concatenation uses the enum's name.
    /// </summary>
    public static void SetPetQuestProgression(PetType petType, double value, Action responseCB, Action<string> errorCB = null)
    {
        GamesparksPlugin.Instance.SendNumToDB("SetUserNumberData", "UserQuests.PetQuestList." + petType + ".Progression", value, (response)=> 
        {
            responseCB();
        }, errorCB);

    }//SetPetQuestProgression 


	/// <summary>
	/// Reads only the "PurchasesInfo" key through GetFromDB.
	/// </summary>
	public static void GetPurchaseInfo(Action<PurchasesInfo> purchaseInfoCB, Action<string> errorCB = null)
	{
		GamesparksPlugin.Instance.GetFromDB("GetUserData", "PurchasesInfo", (response) =>
		{
            var purchasesInfoData = PurchasesInfo.FromJson(response.GetJson("PurchasesInfo"));
            purchaseInfoCB(purchasesInfoData);
        }, errorCB);

    }//GetPurchaseInfo 


	/// <summary>
	/// Stores the serialized purchase under the given item id and returns the refreshed
	/// PurchasesInfo.
	/// </summary>
	public static void SetItemPurchased(string itemId, ItemPurchased purchased, Action<PurchasesInfo> purchaseInfoCB, Action<string> errorCB = null)
    {
        var data = new GameSparks.Core.GSRequestData();
        data.AddString("ItemId", itemId);
        data.AddObject("ItemPurchased", GameSparksSerializer.ObjectToGSData(purchased));

        GamesparksPlugin.Instance.SendJsonTODB("SetItemPurchased", data, (response) =>
        {

            var purchasesInfoData = PurchasesInfo.FromJson(response.GetJson("PurchasesInfo"));
            purchaseInfoCB(purchasesInfoData);
		}, errorCB);
    }//SetItemPurchased 

    /// <summary>
    /// Sends the subscription type name and the days purchased, and returns PurchasesInfo with the
    /// server time, which falls back to 0 as elsewhere.
    /// </summary>
    public static void SetSubscription(SubscriptionTypes type, int daysPurchased, Action<PurchasesInfo, double> purchaseInfoCB, Action<string> errorCB = null)
    {
        var data = new GameSparks.Core.GSRequestData();
        data.AddNumber("daysPurchased", daysPurchased);
        data.AddString("subscriptionType", type.ToString());
        GamesparksPlugin.Instance.SendJsonTODB("SetSubscriptionInfo", data, (response) =>
        {
            var purchasesInfoData = PurchasesInfo.FromJson(response.GetJson("PurchasesInfo"));
			double serverTime = 0;
			if (response.ScriptData != null && response.ScriptData.ContainsKey("ServerTime"))
			{
				if (response.ScriptData.GetNumber("ServerTime") != null)
				{
					serverTime = response.ScriptData.GetNumber("ServerTime").Value;
				}//if 
            }//if 
			purchaseInfoCB(purchasesInfoData, serverTime);
		}, errorCB);
    }//SetSubscription 

    /// <summary>
    /// Despite the name, the price is added to "PurchasesInfo.MoneySpent" through
    /// "IncrementUserJsonData" rather than stored as its new value.
    /// </summary>
    public static void SetMoneySpent(double price, Action<string> errorCB = null)
    {
		var data = new GameSparks.Core.GSRequestData();
		data.Add("Field", "PurchasesInfo.MoneySpent");
		data.Add("Value", price);
		GamesparksPlugin.Instance.SendJsonTODB("IncrementUserJsonData", data, (result) =>
		{
		}, errorCB);
    }//SetMoneySpent

    /// <summary>
    /// Asks "GetRandomPlayers" for up to amount Facebook-only players, excluding ignoreIds and
    /// returning only their SocialInfo field. The callback gets an empty list when ScriptData is
    /// null, and no error callback is given.
    /// </summary>
    public static void GetRandomSocialUsers(string[] ignoreIds, int amount, Action<List<SocialUser>> socialInfosCB)
    {
        var data = new GameSparks.Core.GSRequestData();
        data.Add("limit", amount);
        data.Add("facebookOnly", true);
        data.Add("fields", new string[]{ "SocialInfo"});
        data.Add("ignoreIds", ignoreIds);

        GamesparksPlugin.Instance.GetRawFromDB("GetRandomPlayers", data, (response) =>
        {
            var socialInfos = new List<SocialUser>();
			if (response.ScriptData != null)
			{
                var list = response.ScriptData.GetGSDataList("result");
                foreach(GameSparks.Core.GSData insideData in list)
                {
                    // Each player's id comes from the "_id.$oid" pair, and a missing SocialInfo is
                    // passed to FromJson as an empty string.
                    string id = insideData.GetGSData("_id").GetString("$oid");
                    string socialInfo = string.Empty;
                    if(insideData.ContainsKey("SocialInfo"))
                    {
                        socialInfo = insideData.GetGSData("SocialInfo").JSON;
                    }//if
                    socialInfos.Add(new SocialUser(id, SocialInfo.FromJson(socialInfo)));
                }//insideData
			}//if gsdata exists 
		socialInfosCB(socialInfos);
        });
    }//GetRandomSocialUsers

    /// <summary>
    /// Sends the money spent and the resources to apply, and returns the repaired island, resources
    /// and treasures. No error callback is given.
    /// </summary>
    public static void RepairBuildings(double moneySpent, UserResources resources, Action<ActiveIsland, UserResources, Treasures> repairBuildingsCB)
    {
        var data = new GameSparks.Core.GSRequestData();
        data.Add("MoneySpent", moneySpent);
        data.AddObject("UserResources", resources.ToGSRequestData());

		GamesparksPlugin.Instance.SendJsonTODB("RepairBuildings", data, (response) =>
		{
            var island = ActiveIsland.FromJson(response.GetJson("ActiveIsland"));
            var resourcesData = DBUtils.UserResourcesFromGSData(response.GetGSData("UserResources"));
            var treasures = Treasures.FromJson(response.GetJson("Treasures"));

            repairBuildingsCB(island, resourcesData, treasures);
		});
    }//RepairBuildings
}//UserDB
