/*
 * Defines the player data model and the parsers that fill it from GameSparks GSData or JSON
 * strings. Each FromJson creates a new object and, through the shared JMng._JMng helper,
 * overwrites only the fields present in the JSON. Missing fields keep their initial values, and an
 * empty string gives an untouched object. DBUtils converts epoch milliseconds and maps server keys
 * onto the Stats and UserResourcesKey enums by exact name, skipping keys it doesn't recognise.
 * UserResources behaves like a dictionary that reads missing keys as zero.
 */
using System;


using System.Collections.Generic;

using GameSparks.Core;

using UnityEngine;



// ---------------------------------------------

// Enums Defines

// ---------------------------------------------

namespace DBData

{
	/// <summary>
	/// StatsFromGSData matches server keys to these member names through Enum.IsDefined. Renaming a
	/// member stops the matching key from loading.
	/// </summary>
	public enum Stats

	{

		Tption,

		CNTbld,

		CNTico,

		CNTwdr,

		TGgld,

		TGtck,

		TGpig,

		CltCsh,

		CltTks,

		CltPgs,

		BlrwAds,

		TtlSpr,

		TtlBld,

		XPilnd,

		PltSlr,

		PltFir,

		PltStn,

		PltWtr,

		PltWnd,

		BstPwr,

		PrcPwr,

		PlgPwr,

		SkPwr,

		TGtp,

		TGlk,

		BntyAmt,

		WthrWn,

		ComebackClm,

		ActIslProtTime,

		Score,

		GroundDest,

		AirDest,

		FriendsHelp,

		Rbws,

		InvGv,

		InvSnd,

		InvAcc,

		TGfg,

		TGslt,

		MnRBwnd,

		StdBwnd,

		RmPwr,

		Wthr,



        RRPurch,

        TRabitAds,

        BnsScr,

        TRouletteWins,

        TRouletteCars,

        SpcPwr,

		HorseRaceTPayout,



		WbMnRBwnd,

		WbStdBwnd,

		WbTRabitAds,

		WbBntyAmt,

		WbInvAcc,

		WbInvSnd,

		SclBnsScr,

		WbFrAgWn,

		WbSltPt,

		WbPgsTt,

		WbWhlPt,

		WbTbnTt,

		WbCndPt,

		WbCndWn,

		SgFrAgWn,

		SgSltPt,

		SgPgsTt,

		SgWhlPt,

		SgCndPt,

		SgCndWn,

		SgTbnTt,

		InWndPwr,

		RobWndPwr,

		AcPwr,

		NitroPwr,

		InWndPwrTurns,

		RobWndPwrTurns,

		AcPwrTurns,

		NitroPwrTurns,

		TimeRabbitPwr,

		TRbCl,

		TRbSp,

		TRbWin,

		TotalSpins

	};



	/// <summary>
	/// Server keys and ShopData resource names are matched to these members exactly and
	/// case-sensitively. That is why "spins" and "Spins" are separate keys.
	/// </summary>
	public enum UserResourcesKey

	{

		Cash,

		Tokens,

		Pigs,

		event_001,

		event_002,

		event_003,

		event_004,

		event_005,

		event_006,

        spins,
        wheelspins,
        Suits,

        consumablePackSale,

        SpaLive,

        FreeGamesCoupons,

        AgentRoyaleCoupons,

		Passport,

		Gems, Keys, Shields, Spins, Exp,

		CEasySteal, CPowerShot, CRepairAllBuildings, CRouletteUpgrade,

		// Pet tokens: "P" + PetType + TokenType, the names ExtensionDBData.GetToken builds.
		PPigBronze, PPigSilver, PPigGold, PWolfBronze, PWolfSilver, PWolfGold,
		PDuckBronze, PDuckSilver, PDuckGold, PElephantBronze, PElephantSilver, PElephantGold,
		PFoxBronze, PFoxSilver, PFoxGold, PParrotBronze, PParrotSilver, PParrotGold

	}



	/// <summary>

	/// Subscription types.

	/// </summary>

	public enum SubscriptionTypes

	{ 

		/// <summary>
		/// ResourcesFromReward parses the ValueResource string of a subscription item into this
		/// enum.
		/// </summary>
		Magnet,

		VIP

	}



    /// <summary>

    /// User resources.

    /// </summary>

    public class UserResources : Dictionary<UserResourcesKey, double>

    {

        /// <summary>
        /// Hides the Dictionary indexer so that a missing key reads as 0 instead of throwing
        /// KeyNotFoundException. This only applies when the object is accessed as UserResources;
        /// through a Dictionary reference the base indexer is used.
        /// </summary>
        public new double this[UserResourcesKey key]

        {

            get

            {

                if (ContainsKey(key))

                    return base[key];

                else

                    return 0;

            }



            set

            {

                // Adds the key if it is absent, otherwise replaces the stored amount.
                base[key] = value;

            }

        }

    }



    /// <summary>

    /// User.

    /// </summary>

    public class User

    {

        public string Id;

        public UserResources UserResources;

        public ActiveIsland ActiveIsland;

        public List<CompletedIsland> CompletedIsland;

        public WorkersBank WorkersBank;

        public Treasures Treasures;

        public CashKing CashKing;

        public PlayerStatus PlayerStatus;

        public List<AdsInfo> AdsInfo;

        public Rewards Rewards;

        public InviteInfo InviteInfo;

        public List<Friend> Friends;

        public List<Pet> Pets;

        /// <summary>
        /// StatsFromGSData builds a dictionary of this shape with every Stats member present.
        /// </summary>
        public Dictionary<Stats, double> Stats;

		public UserQuests UserQuests;

		public Analytics Analytics;

        public RouletteInfo RouletteInfo;

        public PurchasesInfo PurchasesInfo;

		public SocialInfo SocialInfo;

        public Leaderboards Leaderboards;
        public double FriendsMoneySpent;
    }



	/// <summary>

	/// DB utils.

	/// </summary>

	public class DBUtils

	{

		/// <summary>
		/// Subtracting DateTimes ignores DateTimeKind, so the input is treated as if it were UTC.
		/// For example, 1970-01-02 00:00 gives 86,400,000.
		/// </summary>
		public static double MillisecondsFrom1970(DateTime dateTime)

		{

			DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0);

			return (dateTime - unixEpoch).TotalSeconds * 1000.0;

		}



		/// <summary>
		/// The inverse of MillisecondsFrom1970: 86,400,000 gives 1970-01-02 00:00, with
		/// DateTimeKind Unspecified.
		/// </summary>
		public static DateTime DateTimeFromMilliseconds(double milliseconds)

		{

			DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0);

			return unixEpoch.AddMilliseconds(milliseconds);

		}



		/// <summary>
		/// Null data gives an empty UserResources. Keys that are not exact UserResourcesKey names
		/// are skipped. A matched key whose GetDouble result is null throws
		/// InvalidOperationException at .Value.
		/// </summary>
		public static UserResources UserResourcesFromGSData(GameSparks.Core.GSData data)

		{

			UserResources resources = new UserResources();



			if (data != null)

			{

				foreach (string key in data.BaseData.Keys)

				{

					if (Enum.IsDefined(typeof(UserResourcesKey), key))

					{

						UserResourcesKey userResourcesKey = (UserResourcesKey)Enum.Parse(typeof(UserResourcesKey), key);

						resources[userResourcesKey] = data.GetDouble(key).Value;

					}

				}

			}

			return resources;

		}



		/// <summary>
		/// Same mapping as the GSData version, but it reads the numeric field n of each matched
		/// JSON value, and jsonObject must not be null.
		/// </summary>
		public static UserResources UserResourcesFromJson(JSONObject jsonObject)

		{

			UserResources resources = new UserResources();



			foreach (string key in jsonObject.keys)

			{

				if (Enum.IsDefined(typeof(UserResourcesKey), key))

				{

					UserResourcesKey userResourcesKey = (UserResourcesKey)Enum.Parse(typeof(UserResourcesKey), key);

					resources[userResourcesKey] = jsonObject.GetField(key).n;

				}

			}



			return resources;

		}



		/// <summary>
		/// Pre-fills every Stats member with 0 so callers can index any stat. Server values then
		/// overwrite the members they name.
		/// </summary>
		public static Dictionary<Stats, double> StatsFromGSData(GameSparks.Core.GSData data)

		{

			Dictionary<Stats, double> stats = new Dictionary<Stats, double>();

            foreach (Stats resource in Enum.GetValues(typeof(Stats)))

            {

                stats.Add(resource, 0);

            }



			if (data != null)

			{

				foreach (string key in data.BaseData.Keys)

				{

					if (Enum.IsDefined(typeof(Stats), key))

					{

						Stats userResourcesKey = (Stats)Enum.Parse(typeof(Stats), key);

						stats[userResourcesKey] = data.GetDouble(key).Value;

					}

				}

			}

			return stats;

		}



		/// <summary>
		/// Item types other than ShopItem and SubscriptionShopItem fall back to Cash. ValueResource
		/// must name a UserResourcesKey member, or Enum.Parse throws ArgumentException.
		/// </summary>
		public static UserResources UserResourcesFromShopData(ShopData shopData)

		{

			UserResources userResources = new UserResources();

			UserResourcesKey userResourcesKey = UserResourcesKey.Cash;

			if (shopData is ShopData.ShopItem)

				userResourcesKey = (UserResourcesKey)Enum.Parse(typeof(UserResourcesKey), (shopData as ShopData.ShopItem).ValueResource.ToString());

			else if (shopData is ShopData.SubscriptionShopItem)

				userResourcesKey = (UserResourcesKey)Enum.Parse(typeof(UserResourcesKey), (shopData as ShopData.SubscriptionShopItem).ValueResource.ToString());

			userResources[userResourcesKey] = shopData.Value;



			return userResources;

		}

        /// <summary>
        /// Loads each reward entry through ShopData.LoadItem. ShopItems go into the resources and
        /// SubscriptionShopItems into the subscription counts, with values truncated to int (7.9
        /// becomes 7); other types are ignored. Add throws if two items share a resource, so
        /// amounts are not summed. The callback runs synchronously before the method returns.
        /// </summary>
        public static void ResourcesFromReward(ShopData.RewardItem rewardItem, Action<UserResources, Dictionary<SubscriptionTypes, int>> resourcesCB)

		{

			UserResources userResources = new UserResources();



            Dictionary<SubscriptionTypes, int> subscriptionsData = new Dictionary<SubscriptionTypes, int>();



            for (int i = 0; i < rewardItem.Items.Count; i++)

			{

                ShopData shopData = ShopData.LoadItem(rewardItem.Items[i]);

				UserResourcesKey userResourcesKey = UserResourcesKey.Cash;

                SubscriptionTypes subscription = SubscriptionTypes.VIP;

				if (shopData is ShopData.ShopItem)

				{

					userResourcesKey = (UserResourcesKey)Enum.Parse(typeof(UserResourcesKey), (shopData as ShopData.ShopItem).ValueResource.ToString());

					userResources.Add(userResourcesKey, shopData.Value);

				}

                else if (shopData is ShopData.SubscriptionShopItem)

                {

                    subscription = (SubscriptionTypes)Enum.Parse(typeof(SubscriptionTypes), (shopData as ShopData.SubscriptionShopItem).ValueResource.ToString());

                    subscriptionsData.Add(subscription, (int)shopData.Value);

                }

			}



            resourcesCB(userResources, subscriptionsData);

		}



        /// <summary>
        /// Looks for a key named after each UserResourcesKey member, so the list follows enum
        /// declaration order. Keys not named after a resource are ignored.
        /// </summary>
        public static List<AdsInfo> AdsInfoFromGSData(GSData gsData)

		{

			List<AdsInfo> adsInfo = new List<AdsInfo>();



			if (gsData != null)

			{

				foreach (UserResourcesKey key in Enum.GetValues(typeof(UserResourcesKey)))

				{

					if (gsData.ContainsKey(key.ToString()))

					{

						string adJson = gsData.GetGSData(key.ToString()).JSON;

						adsInfo.Add(AdsInfo.FromJson(adJson));

					}

				}

			}



			return adsInfo;

		}



		/// <summary>
		/// Always returns one Pet per PetType, even when gsData is null. Types with no data get
		/// Pet.FromJson(type, "").
		/// </summary>
		public static List<Pet> PetsFromGSData(GSData gsData)

		{

			List<Pet> petList = new List<Pet>();



			foreach (PetType petType in Enum.GetValues(typeof(PetType)))

			{

				string json = string.Empty;

				if (gsData != null)

				{

					if (gsData.ContainsKey(petType.ToString()))

					{

						json = gsData.GetGSData(petType.ToString()).JSON;		

					}

				}

				petList.Add(Pet.FromJson(petType, json));

			}



			return petList;

		}



	}



	/// <summary>

	/// Promotion.

	/// </summary>

	public class Promotion

	{

		public DateTime StartDate;

		public DateTime EndDate;

		public string Image;

		public string Title;

		public string Description;

		public string OfferID;

		public string Version;

		public bool ShowTimer;



		/// <summary>
		/// Version is not set here or in FromJson, so it stays null.
		/// </summary>
		public Promotion()

		{

			StartDate = new DateTime();

			EndDate = new DateTime();

			Image = string.Empty;

			Title = string.Empty;

			Description = string.Empty;

			OfferID = string.Empty;

			ShowTimer = false;

		}



		/// <summary>
		/// Dates arrive as epoch milliseconds. A missing date stays DateTime.MinValue, the value of
		/// new DateTime().
		/// </summary>
		public static Promotion FromJson(string json)

		{

			Promotion promotion = new Promotion();

			if (!string.IsNullOrEmpty(json))

			{

				JSONObject jsonObject = JSONObject.Create(json);



				if (JMng._JMng.HasField("StartDate", jsonObject))

				{

					promotion.StartDate = DBUtils.DateTimeFromMilliseconds(JMng._JMng.GetDoubleField("StartDate", jsonObject));

				}



				if (JMng._JMng.HasField("EndDate", jsonObject))

				{

					promotion.EndDate = DBUtils.DateTimeFromMilliseconds(JMng._JMng.GetDoubleField("EndDate", jsonObject));

				}



				if (JMng._JMng.HasField("Image", jsonObject))

				{

					promotion.Image = JMng._JMng.GetStringField("Image", jsonObject);

				}



				if (JMng._JMng.HasField("Title", jsonObject))

				{

					promotion.Title = JMng._JMng.GetStringField("Title", jsonObject);

				}



				if (JMng._JMng.HasField("OfferID", jsonObject))

				{

					promotion.OfferID = JMng._JMng.GetStringField("OfferID", jsonObject);

				}



				if (JMng._JMng.HasField("Description", jsonObject))

				{

					promotion.Description = JMng._JMng.GetStringField("Description", jsonObject);

				}



				if (JMng._JMng.HasField("ShowTimer", jsonObject))

				{

					promotion.ShowTimer = JMng._JMng.GetBoolField("ShowTimer", jsonObject);

				}

			}

			return promotion;

		}

	}



	/// <summary>

	/// CompletedIsland.

	/// </summary>

	public class CompletedIsland

	{

		public int Id;

		public int Workers;

		public List<string> FriendsWorkers;



		public CompletedIsland()

		{

			Id = 0;

			Workers = 0;

            FriendsWorkers = new List<string>();

		}



		/// <summary>
		/// A present FriendsWorkers field replaces the empty default list entirely.
		/// </summary>
		public static CompletedIsland FromJson(string json)

		{

			CompletedIsland completedIsland = new CompletedIsland();

			if (!string.IsNullOrEmpty(json))

			{

				JSONObject jsonObject = JSONObject.Create(json);



				if (JMng._JMng.HasField("Id", jsonObject))

				{

					completedIsland.Id = JMng._JMng.GetIntField("Id", jsonObject);

				}



				if (JMng._JMng.HasField("Workers", jsonObject))

				{

					completedIsland.Workers = JMng._JMng.GetIntField("Workers", jsonObject);

				}



                if (JMng._JMng.HasField("FriendsWorkers", jsonObject))

				{

                    completedIsland.FriendsWorkers = JMng._JMng.GetStringList("FriendsWorkers", jsonObject);

				}

			}



			return completedIsland;

		}



	}



	/// <summary>

	/// Active island.

	/// </summary>

	public class ActiveIsland

	{

		public int Id;

		public List<int> Buildings;

		public List<bool> Damaged;

        public List<int> Secret;

        public List<double> BuildingProtected;



		/// <summary>
		/// Buildings, Damaged and BuildingProtected start as parallel five-slot lists, and -1 in
		/// Buildings marks a slot with no building.
		/// </summary>
		public ActiveIsland()

		{

			Id = 0;

			Buildings = new List<int>(){-1, -1, -1, -1, -1};

			Damaged = new List<bool>(){false, false, false, false, false};

            Secret = new List<int>();

            BuildingProtected = new List<double>() { 0, 0, 0, 0, 0 };

		}



		/// <summary>
		/// Copies each building base by index and leaves Secret empty. More than five bases throws
		/// ArgumentOutOfRangeException. With fewer bases, the remaining slots keep their defaults.
		/// </summary>
		public static ActiveIsland FromBuildingBase(Island island)

		{

			ActiveIsland activeIsland = new ActiveIsland();

			activeIsland.Id = island.IslandNumber;



			for (int i = 0; i < island.BuildingBases.Count; i++)

			{

				activeIsland.Buildings[i] = island.BuildingBases[i].CurrentActiveBuildingNumber;

				activeIsland.Damaged[i] = island.BuildingBases[i].IsDamaged;
                
                activeIsland.BuildingProtected[i] = island.BuildingBases[i].BuildingProtected;
            }



			return activeIsland;

		}



		public static ActiveIsland FromJson(string json)

		{

			ActiveIsland activeIsland = new ActiveIsland();

			if (!string.IsNullOrEmpty(json))

			{

				JSONObject jsonObject = new JSONObject(json);



				if (JMng._JMng.HasField("Id", jsonObject))

				{

					activeIsland.Id = JMng._JMng.GetIntField("Id", jsonObject);

				}



				// The lists are replaced wholesale, so their lengths follow the JSON rather than
				// the five-slot default.
				if (JMng._JMng.HasField("Buildings", jsonObject))

				{

					activeIsland.Buildings = JMng._JMng.GetIntList("Buildings", jsonObject);

				}



				if (JMng._JMng.HasField("Damaged", jsonObject))

				{

					activeIsland.Damaged = JMng._JMng.GetBoolList("Damaged", jsonObject);

				}

                

                if (JMng._JMng.HasField("Secret", jsonObject))

                {

                    activeIsland.Secret = JMng._JMng.GetIntList("Secret", jsonObject);                    

                }



                if (JMng._JMng.HasField("BuildingProtected", jsonObject))

                {

                    activeIsland.BuildingProtected = JMng._JMng.GetDoubleList("BuildingProtected", jsonObject);

                }

            }



			return activeIsland;

		}



        /// <summary>
        /// True as soon as any slot is above -1. For example, {-1,-1,3,-1,-1} gives true, while an
        /// empty list or all -1 gives false.
        /// </summary>
        public bool HasBuildings

        {

            get

            {

                bool value = false;

                foreach (int i in Buildings)

                {

                    if (i > -1)

                    {

                        value = true;

                        break;

                    }

                }

                return value;

            }

        }

	}



    /// <summary>

    /// Friend.

    /// </summary>

    public class Friend

    {

        public string Id;

        public double LastTimeSent;

        public double LastLogin;

        public bool HasEnergy;

        public SocialInfo SocialInfo;
        public bool IsVIP;

        public bool KingBoomFriend;

		public Friend()

        {

            Id = string.Empty;

            LastTimeSent = 0;

            LastLogin = 0;

            HasEnergy = false;

            // The default profile is four empty strings, so SocialInfo is never null for a Friend.
            SocialInfo = new SocialInfo(string.Empty, string.Empty, string.Empty, string.Empty);
            IsVIP = false;

            KingBoomFriend = false;

        }



        public static Friend FromJson(string json)

        {

            Friend friend = new Friend();

            if (!string.IsNullOrEmpty(json))

            {

                JSONObject jsonObject = new JSONObject(json);



                if (JMng._JMng.HasField("Id", jsonObject))

                {

                    friend.Id = JMng._JMng.GetStringField("Id", jsonObject);

                }



                if (JMng._JMng.HasField("LastTimeSent", jsonObject))

                {

                    friend.LastTimeSent = JMng._JMng.GetDoubleField("LastTimeSent", jsonObject);

                }



                if (JMng._JMng.HasField("LastLogin", jsonObject))

                {

                    friend.LastLogin = JMng._JMng.GetDoubleField("LastLogin", jsonObject);

                }



                if (JMng._JMng.HasField("HasEnergy", jsonObject))

                {

                    friend.HasEnergy = JMng._JMng.GetBoolField("HasEnergy", jsonObject);

                }



                if (JMng._JMng.HasField("SocialInfo", jsonObject))

                {

                    // The nested object is re-serialised to a string and parsed by
                    // SocialInfo.FromJson.
                    friend.SocialInfo = DBData.SocialInfo.FromJson(JMng._JMng.GetJSONString("SocialInfo", jsonObject));

                }
                if (JMng._JMng.HasField("IsVIP", jsonObject))
                {
                    friend.IsVIP = JMng._JMng.GetBoolField("IsVIP", jsonObject);
                }

                if (JMng._JMng.HasField("KingBoomFriend", jsonObject))

                {

                    friend.KingBoomFriend = JMng._JMng.GetBoolField("KingBoomFriend", jsonObject);

                }

            }



            return friend;

        }

    }



	public class FriendInvite

	{

		public enum InviteTypes

		{

			FriendId

			, FriendCode

			, FacebookId

			, GoogleId

		};



		public string Id;

		/// <summary>
		/// A missing "Type" leaves the first member, FriendId.
		/// </summary>
		public InviteTypes Type;

		public double Timestamp;



		public bool IsVIP;

		public SocialInfo SocialInfo = new SocialInfo(string.Empty, string.Empty, string.Empty, string.Empty);



		public static FriendInvite FromJson(string json)

		{

			FriendInvite friendInvite = new FriendInvite();

			if (!string.IsNullOrEmpty(json))

			{

				JSONObject jsonObject = new JSONObject(json);

				if (JMng._JMng.HasField("Id", jsonObject))

				{

					friendInvite.Id = JMng._JMng.GetStringField("Id", jsonObject);

				}



				if (JMng._JMng.HasField("Type", jsonObject))

				{

					// Parsed by exact, case-sensitive name: "FacebookId" gives FacebookId, and an
					// unknown name throws ArgumentException.
					friendInvite.Type = (InviteTypes)Enum.Parse(typeof(InviteTypes), JMng._JMng.GetStringField("Type", jsonObject));

				}



				if (JMng._JMng.HasField("Timestamp", jsonObject))

				{

					friendInvite.Timestamp = JMng._JMng.GetDoubleField("Timestamp", jsonObject);

				}

                if (JMng._JMng.HasField("IsVIP", jsonObject))

                {

                    friendInvite.IsVIP = JMng._JMng.GetBoolField("IsVIP", jsonObject);

                }



				if (JMng._JMng.HasField("SocialInfo", jsonObject))

				{

					friendInvite.SocialInfo = SocialInfo.FromJson(JMng._JMng.GetJSONObject("SocialInfo", jsonObject).ToString());

				}

			}

			return friendInvite;

		}

			



	}



	public class FriendReferral

	{

		public string Id;



		public bool CanClaim;



		public bool IsVIP;



		public SocialInfo SocialInfo = new SocialInfo(string.Empty, string.Empty, string.Empty, string.Empty);



		/// <summary>
		/// Missing fields leave Id null, both flags false and the empty SocialInfo.
		/// </summary>
		public static FriendReferral FromJson(string json)

		{

			FriendReferral friendReferral = new FriendReferral();

			if (!string.IsNullOrEmpty(json))

			{

				JSONObject jsonObject = new JSONObject(json);

				if (JMng._JMng.HasField("Id", jsonObject))

				{

					friendReferral.Id = JMng._JMng.GetStringField("Id", jsonObject);

				}



				if (JMng._JMng.HasField("SocialInfo", jsonObject))

				{

					friendReferral.SocialInfo = SocialInfo.FromJson(JMng._JMng.GetJSONString("SocialInfo", jsonObject));

				}



				if (JMng._JMng.HasField("CanClaim", jsonObject))

				{

					friendReferral.CanClaim = JMng._JMng.GetBoolField("CanClaim", jsonObject);

				}



				if (JMng._JMng.HasField("IsVIP", jsonObject))

				{

					friendReferral.IsVIP = JMng._JMng.GetBoolField("IsVIP", jsonObject);

				}

			}



			return friendReferral;



		}



	}



	public class Referee

	{

        public string Id;
        public bool HasSent;
        public SocialInfo SocialInfo;
        
        public static Referee FromJson(string json)
        {
            Referee referee = new Referee();
            if (!string.IsNullOrEmpty(json))
            {
                JSONObject jsonObject = new JSONObject(json);
                if (JMng._JMng.HasField("Id", jsonObject))
                {
                    referee.Id = JMng._JMng.GetStringField("Id", jsonObject);
                }
                // This class reads the lower-case key "hasSent". SocialInfo has no default here
                // and stays null when absent.
                if (JMng._JMng.HasField("hasSent", jsonObject))
                {
                    referee.HasSent = JMng._JMng.GetBoolField("hasSent", jsonObject);
                }
                if (JMng._JMng.HasField("SocialInfo", jsonObject))
                {
                    referee.SocialInfo = SocialInfo.FromJson(JMng._JMng.GetJSONObject("SocialInfo", jsonObject).ToString());
                }
            }

            return referee;
        }


    }



    public class WorkersBank

    {

        public double Amount;

        public double LastInteraction;



        public WorkersBank()

        {

            Amount = 0;

            LastInteraction = 0;

        }



        /// <summary>
        /// Missing fields keep Amount and LastInteraction at 0.
        /// </summary>
        public static WorkersBank FromJson(string json)

        {

            WorkersBank bank = new WorkersBank();

            if (!string.IsNullOrEmpty(json))

            {

                JSONObject jsonObject = JSONObject.Create(json);



                if (JMng._JMng.HasField("Amount", jsonObject))

                {

                    bank.Amount = JMng._JMng.GetDoubleField("Amount", jsonObject);

                }



                if (JMng._JMng.HasField("LastInteraction", jsonObject))

                {

                    bank.LastInteraction = JMng._JMng.GetDoubleField("LastInteraction", jsonObject);

                }

            }



            return bank;

        }

    }



	public class CashKing

    {

        public string Id;

        public SocialInfo SocialInfo;

		public PurchasesInfo PurchasesInfo;

		public int Cash;

		public ActiveIsland Island;



		/// <summary>
		/// Starts with an empty profile built by SocialInfo.FromJson(""), plus a new PurchasesInfo
		/// and a default five-slot island.
		/// </summary>
		public CashKing()

		{

			Id = string.Empty;

			Cash = 0;

			SocialInfo = DBData.SocialInfo.FromJson(string.Empty);

			PurchasesInfo = new PurchasesInfo();

			Island = new ActiveIsland();

		}



		public static CashKing FromJson(string json)

		{

			CashKing king = new CashKing();

			if (!string.IsNullOrEmpty(json))

			{

				JSONObject jsonObject = JSONObject.Create(json);



				if (JMng._JMng.HasField("Id", jsonObject))

				{

					king.Id = JMng._JMng.GetStringField("Id", jsonObject);

				}



				if (JMng._JMng.HasField("Cash", jsonObject))

				{

					// Cash is read as an int, unlike the double amounts in UserResources.
					king.Cash = JMng._JMng.GetIntField("Cash", jsonObject);

				}



				if (JMng._JMng.HasField("SocialInfo", jsonObject))

				{

					king.SocialInfo = SocialInfo.FromJson(JMng._JMng.GetJSONString("SocialInfo", jsonObject));

				}



				if (JMng._JMng.HasField("PurchasesInfo", jsonObject))

				{

					king.PurchasesInfo = PurchasesInfo.FromJson(JMng._JMng.GetJSONString("PurchasesInfo", jsonObject));

				}



				if (JMng._JMng.HasField("Island", jsonObject))

				{

					// The island is parsed by ActiveIsland.FromJson, so missing island fields keep
					// the five-slot defaults.
					king.Island = ActiveIsland.FromJson(JMng._JMng.GetJSONString("Island", jsonObject));

				}

			}



			return king;

		}

    }



}
