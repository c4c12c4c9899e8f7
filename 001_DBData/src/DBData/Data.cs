/*
 * Holds the player's server-side records as plain data classes: revenge targets, treasures,
 * status, roulette, social identity, ads, invites, pets, quests, rewards, purchases, subscriptions
 * and languages. Most classes have a static FromJson that first builds an instance with default
 * values, then overwrites only the fields whose keys are present, reading them through the static
 * JMng._JMng helpers. A nested record is read as its own JSON text and passed to that record's
 * FromJson, for example Revenge to SocialInfo, UserQuests to PetQuest and PurchasesInfo to
 * ItemPurchased. SocialUser and its subclasses have no parser and are filled only through their
 * constructors.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameSparks.Core;
using GameSparks.Api.Messages;

namespace DBData {
  /* My Revenge */
  public class Revenge {
    public string Id = string.Empty;
    public SocialInfo SocialInfo;
    public int Attacks;
    public int CashStolen;
    public bool MayAttack;
    public int Exp;
    public bool HasBuildings;
    public double LastInteraction;
    public bool IsVIP;

    /// <summary>
    /// Sets every field to its zero value. SocialInfo is built by parsing an empty string, which
    /// returns a SocialInfo whose four strings are empty rather than a null reference, so
    /// DisplayName can be read on a fresh Revenge.
    /// </summary>
    public Revenge () {
      this.Id = string.Empty;
      this.Attacks = 0;
      this.CashStolen = 0;
      this.MayAttack = false;
      this.SocialInfo = SocialInfo.FromJson(string.Empty);
      this.Exp = 0;
      this.HasBuildings = false;
      this.LastInteraction = 0;
      this.IsVIP = false;
    
    }

    /// <summary>
    /// Starts from the constructor's defaults and copies only the keys the object has. A partial
    /// document such as {"Attacks":3} gives Attacks 3, an empty Id and an empty SocialInfo. A null
    /// or empty string skips parsing and returns the defaults unchanged.
    /// </summary>
    public static Revenge FromJson (string json) {
      Revenge myData = new Revenge();
      if (!string.IsNullOrEmpty(json)) {
        JSONObject j = JSONObject.Create(json);
        if (JMng._JMng.HasField("Id", j)) {
          myData.Id = JMng._JMng.GetStringField("Id", j);
        }

        if (JMng._JMng.HasField("Attacks", j)) {
          myData.Attacks = JMng._JMng.GetIntField("Attacks", j);
        }

        if (JMng._JMng.HasField("CashStolen", j)) {
          myData.CashStolen = JMng._JMng.GetIntField("CashStolen", j);
        }

        if (JMng._JMng.HasField("MayAttack", j)) {
          myData.MayAttack = JMng._JMng.GetBoolField("MayAttack", j);
        }

        if (JMng._JMng.HasField("SocialInfo", j)) {
          // The nested object is fetched as JSON text and parsed by SocialInfo.FromJson, so
          // missing inner keys also fall back to empty strings.
          myData.SocialInfo = SocialInfo.FromJson(JMng._JMng.GetJSONString("SocialInfo", j));
        }

        if (JMng._JMng.HasField("Exp", j)) {
          myData.Exp = JMng._JMng.GetIntField("Exp", j);
        }
        if (JMng._JMng.HasField("HasBuildings", j)) {
          myData.HasBuildings = JMng._JMng.GetBoolField("HasBuildings", j);
        }
        if(JMng._JMng.HasField("LastInteraction", j)) {
          // Read as a double, so it can hold the large numeric timestamps stored for this record.
          myData.LastInteraction = JMng._JMng.GetDoubleField("LastInteraction", j);
        }
        if(JMng._JMng.HasField("IsVIP", j)) {
          myData.IsVIP = JMng._JMng.GetBoolField("IsVIP", j);
        }
      }

      return myData;
    }
  }


  /* USER TREASURES */
  public class Treasures {
    public double KeySeconds = 0;
    /// <summary>
    /// Four zero counts by default, one per index.
    /// </summary>
    public List<int> Chests = new List<int>() { 0, 0, 0, 0 };
    public int MoneySpent = 0;
    public int IndexProgress = 0;
    public double LastInteraction;
    public List<Chest> ChestSlots = new List<Chest>() { };

    public Treasures() {
      this.KeySeconds = 0;
      this.Chests = new List<int>() { 0, 0, 0, 0 };
      this.MoneySpent = 0;
      this.IndexProgress = 0;
      this.LastInteraction = 0;
      this.ChestSlots = new List<Chest>() { };
    }

    public static Treasures FromJson(string json) {
      // Same overlay pattern as Revenge: defaults first, then each key present overwrites its
      // field.
      Treasures treasuresData = new Treasures();
      if (!string.IsNullOrEmpty(json)) {
        JSONObject j = JSONObject.Create(json);
        if (JMng._JMng.HasField("KeySeconds", j)) {
          treasuresData.KeySeconds = JMng._JMng.GetDoubleField("KeySeconds", j);
        }

        if (JMng._JMng.HasField("Chests", j)) {
          // When present, the stored array replaces the default list whole, so its length follows
          // the stored data and is not fixed at four.
          treasuresData.Chests = JMng._JMng.GetIntList("Chests", j);
        }

        if (JMng._JMng.HasField("MoneySpent", j)) {
          treasuresData.MoneySpent = JMng._JMng.GetIntField("MoneySpent", j);
        }

        if(JMng._JMng.HasField("IndexProgress", j)) {
          treasuresData.IndexProgress = JMng._JMng.GetIntField("IndexProgress", j);
        }
        if (JMng._JMng.HasField("LastInteraction", j)) {
          treasuresData.LastInteraction = JMng._JMng.GetDoubleField("LastInteraction", j);
        }
        if (JMng._JMng.HasField("ChestSlots", j)) {
          // Parsed with the string-based enum list helper, unlike Chests, which is read as plain
          // ints.
          treasuresData.ChestSlots = JMng._JMng.GetStringEnumList<Chest>("ChestSlots", j);
        }
      }

      return treasuresData;
    }
  }


  /* USER */
  public class PlayerStatus {
    public double LastLogin;
    public GameStatus GameStatus;
    public List<InGamePlayTutorial> InGamePlayTutorials = new List<InGamePlayTutorial>();
    public int GameVersion = 0;
    public double Immunity = 0.0f;
    /// <summary>
    /// Defaults to the device language, stored as the int value of Unity's SystemLanguage. A
    /// Language key in the JSON overrides it.
    /// </summary>
    public int Language = (int) Application.systemLanguage;
    public PetType ActivePet = PetType.Pig;
    public double NextSpinEarned = 0;
    public int TotalSpinsCollected = 0;
    public double SpinsCollectedTime = 0;
    public List<SingleTimeChest> SingleTimeChests = new List<SingleTimeChest>();

    /// <summary>
    /// Resets only part of the state; TotalSpinsCollected, SpinsCollectedTime and SingleTimeChests
    /// keep their field initializers of 0, 0 and an empty list.
    /// </summary>
    public PlayerStatus() {
      this.LastLogin = 0;
      this.GameStatus = GameStatus.NOT_STARTED;
      this.InGamePlayTutorials = new List<InGamePlayTutorial>();
      this.GameVersion = 0;
      this.Immunity = 0f;
      this.Language = (int)Application.systemLanguage;
      this.ActivePet = PetType.Pig;
      this.NextSpinEarned = 0;
    }


    public static PlayerStatus FromJson(string json) {
      PlayerStatus userData = new PlayerStatus();
      if (!string.IsNullOrEmpty(json)) {
        JSONObject j = JSONObject.Create(json);
        if (JMng._JMng.HasField("LastLogin", j)) {
          userData.LastLogin = JMng._JMng.GetDoubleField("LastLogin", j);
        }

        if (JMng._JMng.HasField("GameStatus", j)) {
          // The status is stored as an int and passed through ConvertGameStatus before the cast,
          // so small stored values are scaled up first.
          userData.GameStatus =  ConvertGameStatus(JMng._JMng.GetIntField("GameStatus", j));
        }

        if (JMng._JMng.HasField("InGamePlayTutorials", j)) {
          userData.InGamePlayTutorials = JMng._JMng.GetEnumList<InGamePlayTutorial>("InGamePlayTutorials", j);
        }

        if (JMng._JMng.HasField("GameVersion", j)) {
          userData.GameVersion = JMng._JMng.GetIntField("GameVersion", j);
        }

        if (JMng._JMng.HasField("Immunity", j)) {
          userData.Immunity = JMng._JMng.GetDoubleField("Immunity", j);
        }

        if (JMng._JMng.HasField("Language", j)) {
          userData.Language = JMng._JMng.GetIntField("Language", j);
        }

        if (JMng._JMng.HasField("ActivePet", j)) {
          // ActivePet is stored as the enum member's name. Enum.Parse throws ArgumentException for
          // a name that PetType does not define, and that exception ends the whole parse.
          userData.ActivePet = (PetType)Enum.Parse(typeof(PetType), JMng._JMng.GetStringField("ActivePet", j));
        }

        if (JMng._JMng.HasField("SingleTimeChests", j)) {
          userData.SingleTimeChests = JMng._JMng.GetEnumList<SingleTimeChest>("SingleTimeChests", j);
        }

        if (JMng._JMng.HasField("NextSpinEarned", j)) {
          userData.NextSpinEarned = JMng._JMng.GetDoubleField("NextSpinEarned", j);
        }        
        
        if (JMng._JMng.HasField("TotalSpinsCollected", j)) {
          userData.TotalSpinsCollected = JMng._JMng.GetIntField("TotalSpinsCollected", j);
        }     
        
        if (JMng._JMng.HasField("SpinsCollectedTime", j)) {
          userData.SpinsCollectedTime = JMng._JMng.GetDoubleField("SpinsCollectedTime", j);
        }
      }

      return userData;
    }

    /// <summary>
    /// A value below 10000 is multiplied by 100 and any other value is used as it is. Examples: 5
    /// gives 5/10000f = 0.0005, which is below 1, so the result is 500; 9999 gives 999900; 10000
    /// gives exactly 1, which is not below 1, so it stays 10000; 20000 stays 20000. Negative inputs
    /// are also below 1 and are scaled. The result is cast to GameStatus without checking that it
    /// names a member.
    /// </summary>
    public static GameStatus ConvertGameStatus(int intStatus) {
      return (GameStatus)((intStatus / 10000f) < 1 ? (intStatus * 100) : intStatus);
    }
  }

  public class RouletteInfo {
    public int RouletteUpgradeNumber = 0;
    public RouletteType RouletteType = RouletteType.Default;
    public int ConsecutiveSpins = 0;
    public double AmountGoldEarn;

    public RouletteInfo() {
      this.RouletteUpgradeNumber = 0;
      this.RouletteType = RouletteType.Default;
      this.ConsecutiveSpins = 0;
    }

    /// <summary>
    /// Missing keys leave RouletteUpgradeNumber at 0, RouletteType at Default and ConsecutiveSpins
    /// at 0.
    /// </summary>
    public static RouletteInfo FromJson(string json) {
      RouletteInfo rouletteInfo = new RouletteInfo();
      if (!string.IsNullOrEmpty(json)) {
        JSONObject j = JSONObject.Create(json);

        if (JMng._JMng.HasField("RouletteUpgradeNumber", j)) {
          rouletteInfo.RouletteUpgradeNumber = JMng._JMng.GetIntField("RouletteUpgradeNumber", j);
        }

        if (JMng._JMng.HasField("RouletteType", j)) {
          // Stored by name, so Enum.Parse throws if the name is not a RouletteType member.
          rouletteInfo.RouletteType = (RouletteType) Enum.Parse(typeof(RouletteType), JMng._JMng.GetStringField("RouletteType", j));
        }

        if(JMng._JMng.HasField("ConsecutiveSpins", j)) {
          rouletteInfo.ConsecutiveSpins = JMng._JMng.GetIntField("ConsecutiveSpins", j);
        }
      }
      return rouletteInfo;
    }
  }

  /* SocialInfo */
  public class SocialInfo {
    public string FacebookId = string.Empty;
    public string GoogleId = string.Empty;
    public string DisplayName = string.Empty;
    public string FriendCode = string.Empty;

    /// <summary>
    /// All four parameters default to empty strings, so new SocialInfo() has no null fields.
    /// </summary>
    public SocialInfo(string facebookId = "", string googleId = "", string displayName = "", string friendCode = "") {
      this.FacebookId = facebookId;
      this.GoogleId = googleId;
      this.DisplayName = displayName;
      this.FriendCode = friendCode;
    }

    /// <summary>
    /// Each missing key leaves its field as an empty string, and a null or empty input returns four
    /// empty strings.
    /// </summary>
    public static SocialInfo FromJson(string json) {
      SocialInfo socialData = new SocialInfo(string.Empty, string.Empty, string.Empty, string.Empty);
      if (!string.IsNullOrEmpty(json)) {
        JSONObject j = JSONObject.Create(json);
        if (JMng._JMng.HasField("FacebookId", j)) {
          socialData.FacebookId = JMng._JMng.GetStringField("FacebookId", j);
        }

        if (JMng._JMng.HasField("GoogleId", j)) {
          socialData.GoogleId = JMng._JMng.GetStringField("GoogleId", j);
        }

        if (JMng._JMng.HasField("DisplayName", j)) {
          socialData.DisplayName = JMng._JMng.GetStringField("DisplayName", j);
        }

        if (JMng._JMng.HasField("FriendCode", j)) {
          socialData.FriendCode = JMng._JMng.GetStringField("FriendCode", j);
        }
      }

      return socialData;
    }

    /// <summary>
    /// Builds an identity with empty social ids and a generated guest name. The int overload of
    /// Random.Range excludes its upper bound, so the number runs from 0 to 31220982; a draw of 4521
    /// gives "Guest4521". FriendCode keeps its empty default.
    /// </summary>
    public static SocialInfo FromBot() {
      int __random = UnityEngine.Random.Range(0, 31220983);
      return new SocialInfo(string.Empty, string.Empty) {
        DisplayName = string.Format("Guest{0}", __random)
      };
    }
  }

  public class TierFeedback {
    public int TierValue = 0;
    public string AudioName;
    public string PetAnimation;
    public string ResultFX;
    public List<string> OtherFX = new List<string> {};

    /// <summary>
    /// Only TierValue and OtherFX get initial values; AudioName, PetAnimation and ResultFX stay
    /// null when their keys are absent, unlike the empty-string defaults in SocialInfo.
    /// </summary>
    public TierFeedback() { }

    public static TierFeedback FromJson(string json) {
      TierFeedback tierFeedbackinfo = new TierFeedback();

      if (!string.IsNullOrEmpty(json)) {
        JSONObject j = JSONObject.Create(json);
        if (JMng._JMng.HasField("TierValue", j)) {
          tierFeedbackinfo.TierValue = JMng._JMng.GetIntField("TierValue", j);
        }

        if (JMng._JMng.HasField("AudioName", j)) {
          tierFeedbackinfo.AudioName = JMng._JMng.GetStringField("AudioName", j);
        }

        if (JMng._JMng.HasField("PetAnimation", j)) {
          tierFeedbackinfo.PetAnimation = JMng._JMng.GetStringField("PetAnimation", j);
        }

        if (JMng._JMng.HasField("ResultFX", j)) {
          tierFeedbackinfo.ResultFX = JMng._JMng.GetStringField("ResultFX", j);
        }

        if (JMng._JMng.HasField("OtherFX", j)) {
          // Appends each stored entry to the initially empty OtherFX list, in stored order.
          // GetStringList is called again for the loop bound and for each item, so the array is
          // re-read on every pass.
          for (int i=0; i<JMng._JMng.GetStringList("OtherFX", j).Count; i++) {
            tierFeedbackinfo.OtherFX.Add(JMng._JMng.GetStringList("OtherFX", j)[i]);
          }

        }
      }

      return tierFeedbackinfo;
    }
  }

  public class AdsInfo {
    public UserResourcesKey Resource;
    public int LastInteractionDate;
    public int WatchedTimes;

    /// <summary>
    /// Defaults to the Cash resource with no interactions and no views.
    /// </summary>
    public AdsInfo() {
      this.Resource = UserResourcesKey.Cash;
      this.LastInteractionDate = 0;
      this.WatchedTimes = 0;
    }

    public static AdsInfo FromJson(string json) {
      AdsInfo AdsInfo = new AdsInfo();

      if (!string.IsNullOrEmpty(json)) {
        JSONObject j = JSONObject.Create(json);
        if (JMng._JMng.HasField("Resource", j)) {
          // The resource is stored by name, and Enum.Parse throws on a name that UserResourcesKey
          // lacks.
          AdsInfo.Resource = (UserResourcesKey)Enum.Parse(typeof(UserResourcesKey), JMng._JMng.GetStringField("Resource", j));
        }

        if (JMng._JMng.HasField("LastInteractionDate", j)) {
          // Read as an int, unlike the double timestamps used by the other records.
          AdsInfo.LastInteractionDate = JMng._JMng.GetIntField("LastInteractionDate", j);
        }

        if (JMng._JMng.HasField("WatchedTimes", j)) {
          AdsInfo.WatchedTimes = JMng._JMng.GetIntField("WatchedTimes", j);
        }
      }
      return AdsInfo;
    }
  }
  
  public class InviteInfo {
    public int LastTimeInvited;
    public int AmountInvited;
    public int TotalAcceptedInvites;
    public int PendingRewards;
    public int TotalReferrals;
    public Referee Referee;
    public List<String> FriendsAccepted;
    public Dictionary<string, FriendInvite> FriendInvites;
    public Dictionary<string, FriendReferral> PendingReferrals;

    /// <summary>
    /// Every collection and the Referee start non-null, so callers can iterate them even when the
    /// JSON omits those keys.
    /// </summary>
    public InviteInfo() {
      this.LastTimeInvited = 0;
      this.AmountInvited = 0;
      this.TotalAcceptedInvites = 0;
      this.TotalReferrals = 0;
      this.PendingRewards = 0;
      this.Referee = new Referee();
      this.FriendsAccepted = new List<string>();
      this.FriendInvites = new Dictionary<string, FriendInvite>();
      this.PendingReferrals = new Dictionary<string, FriendReferral>();
    }

    public static InviteInfo FromJson(string json) {
      InviteInfo InviteInfo = new InviteInfo();

      if (!string.IsNullOrEmpty(json)) {
        JSONObject j = JSONObject.Create(json);
        if (JMng._JMng.HasField("LastTimeInvited", j)) {
          InviteInfo.LastTimeInvited = JMng._JMng.GetIntField("LastTimeInvited", j);
        }

        if (JMng._JMng.HasField("AmountInvited", j)) {
          InviteInfo.AmountInvited = JMng._JMng.GetIntField("AmountInvited", j);
        }


        if (JMng._JMng.HasField("TotalAcceptedInvites", j)) {
          InviteInfo.TotalAcceptedInvites = JMng._JMng.GetIntField("TotalAcceptedInvites", j);
        }

        if (JMng._JMng.HasField("PendingRewards", j)) {
          InviteInfo.PendingRewards = JMng._JMng.GetIntField("PendingRewards", j);
        }

        if (JMng._JMng.HasField("TotalReferrals", j)) {
          InviteInfo.TotalReferrals = JMng._JMng.GetIntField("TotalReferrals", j);
        }

        if (JMng._JMng.HasField("FriendsAccepted", j)) {
          InviteInfo.FriendsAccepted = JMng._JMng.GetStringList("FriendsAccepted", j);
        }

        if (JMng._JMng.HasField("Referee", j)) {
          // The nested object's JSON text goes to Referee.FromJson and replaces the default
          // Referee.
          InviteInfo.Referee = Referee.FromJson(JMng._JMng.GetJSONString("Referee", j));
        }

        if (JMng._JMng.HasField("FriendInvites", j)) {
          // Each value is a JSON object keyed by id. Adding "" turns it into text through
          // ToString, which FriendInvite.FromJson then parses.
          Dictionary<string, JSONObject> map = JMng._JMng.GetDicionaryOfJSONObject("FriendInvites", j);

          foreach (var id in map.Keys) {
            // Assignment through the indexer, so an id already in the dictionary is overwritten
            // instead of throwing as Add would.
            InviteInfo.FriendInvites[id] = FriendInvite.FromJson(map[id] + "");
          }
        }

        if (JMng._JMng.HasField("PendingReferrals", j)) {
          Dictionary<string, JSONObject> map = JMng._JMng.GetDicionaryOfJSONObject("PendingReferrals", j);

          foreach (var id in map.Keys) {
            // Same conversion and overwrite rule as FriendInvites, with each value parsed by
            // FriendReferral.FromJson.
            InviteInfo.PendingReferrals[id] = FriendReferral.FromJson(map[id] + "");
          }
        }
      }
      return InviteInfo;
    }
  }


  /* USER PET */
  [Serializable]
  public class Pet {
    public PetType PetType;
    public int Level;
    public int Outfit;

    public int ChestLevel;

    /// <summary>
    /// Level, Outfit and ChestLevel start at 0 for the given pet type.
    /// </summary>
    public Pet(PetType petType) {
      this.PetType = petType;
      this.Level = 0;
      this.Outfit = 0;
      this.ChestLevel = 0;
    }

    /// <summary>
    /// The petType argument is only the fallback: a PetType key in the JSON replaces it, and an
    /// unknown name there makes Enum.Parse throw.
    /// </summary>
    public static Pet FromJson(PetType petType, string json) {
      Pet petData = new Pet(petType);

      if (!string.IsNullOrEmpty(json)) {
        JSONObject j = JSONObject.Create(json);
        if (JMng._JMng.HasField("PetType", j)) {
          petData.PetType = (PetType)Enum.Parse(typeof(PetType), JMng._JMng.GetStringField("PetType", j));
        }
        if (JMng._JMng.HasField("Level", j)) {
          petData.Level = JMng._JMng.GetIntField("Level", j);
        }
        if (JMng._JMng.HasField("Outfit", j)) {
          petData.Outfit = JMng._JMng.GetIntField("Outfit", j);
        }
        if (JMng._JMng.HasField("ChestLevel", j)) {
          petData.ChestLevel = JMng._JMng.GetIntField("ChestLevel", j);
        }
      }
      return petData;
    }
  }

  /* USER QUESTS */
  public class UserQuests {
    public double AdsLastTimeWatched = 0;
    public int AdsAmountWatched = 0;
    public Dictionary<PetType, PetQuest> PetQuestList = new Dictionary<PetType, PetQuest>();

    /// <summary>
    /// PetQuestList maps PetType names to quest objects. Enum.IsDefined drops any key that is not a
    /// PetType name before Enum.Parse runs, so an unknown pet is skipped instead of throwing. Both
    /// checks are case-sensitive, so a key that differs only in case is skipped too.
    /// </summary>
    public static UserQuests FromJson(string json) {
      UserQuests userQuestData = new UserQuests();

      if (!string.IsNullOrEmpty(json)) {
        JSONObject j = JSONObject.Create(json);

        // Starts empty so that the loop below does nothing when PetQuestList is absent.
        Dictionary<string, JSONObject> dictionary = new Dictionary<string, JSONObject>();

        if (JMng._JMng.HasField("PetQuestList", j)) {
          dictionary = JMng._JMng.GetDicionaryOfJSONObject("PetQuestList", j);
        }

        foreach (string petType in dictionary.Keys) {
          if(Enum.IsDefined(typeof(PetType), petType )) {
            JSONObject jsonObj = dictionary[petType];

            PetQuest petQuest = PetQuest.FromJson(jsonObj.ToString());
            // Add cannot hit a duplicate here, because the keys come from a single Dictionary and
            // each defined name parses to a distinct PetType.
            userQuestData.PetQuestList.Add((PetType)Enum.Parse(typeof(PetType), petType), petQuest);
          }
        }


        if (JMng._JMng.HasField("AdsLastTimeWatched", j)) {
          userQuestData.AdsLastTimeWatched = JMng._JMng.GetDoubleField("AdsLastTimeWatched", j);
        }

        if (JMng._JMng.HasField("AdsAmountWatched", j)) {
          userQuestData.AdsAmountWatched = JMng._JMng.GetIntField("AdsAmountWatched", j);
        }
      }

      return userQuestData;
    }
  }

  /* REWARDS */
  public class Rewards {
    public DailyRewards DailyRewards = new DailyRewards();

    
    /// <summary>
    /// JSONObject.Create is called on the input directly, with no empty-string branch in front of
    /// it. The Daily key fills DailyRewards; without it the result keeps a new DailyRewards with an
    /// empty list and zero streaks.
    /// </summary>
    public static Rewards FromJson(string json) {
      JSONObject j = JSONObject.Create(json);
      Rewards rewards = new Rewards();

      if (JMng._JMng.HasField("Daily", j)) {
        rewards.DailyRewards = DailyRewards.FromJson(JMng._JMng.GetJSONString("Daily", j));
      }

      return rewards;
    }
  }

  /* DAILY REWARDS */
  public class DailyRewards {
    public List<string> UserRewardList = new List<string>();
    public int CurrentStreak = 0;
    public int TotalStreak = 0;
    /// <summary>
    /// A new DateTime() is DateTime.MinValue, which stays in place until a RedeemDate key is read.
    /// </summary>
    public DateTime RedeemDate = new DateTime();

    public static DailyRewards FromJson(string json) {
      JSONObject j = JSONObject.Create(json);
      DailyRewards dailyRewards = new DailyRewards();
      // The stored key is RewardsIds, while the field is named UserRewardList.
      if (JMng._JMng.HasField("RewardsIds", j)) {
        dailyRewards.UserRewardList = JMng._JMng.GetStringList("RewardsIds", j);
      }
      if (JMng._JMng.HasField("CurrentStreak", j)) {
        dailyRewards.CurrentStreak = JMng._JMng.GetIntField("CurrentStreak", j);
      }
      if (JMng._JMng.HasField("TotalStreak", j)) {
        dailyRewards.TotalStreak = JMng._JMng.GetIntField("TotalStreak", j);
      }
      if (JMng._JMng.HasField("RedeemDate", j)) {
        // The date is stored as a number, read as a double and converted by
        // DBUtils.DateTimeFromMilliseconds.
        dailyRewards.RedeemDate = DBUtils.DateTimeFromMilliseconds( JMng._JMng.GetDoubleField("RedeemDate", j));
      }

      return dailyRewards;
    }
  }

  /* PETS QUESTS */
  public class PetQuest {
    public string Id;
    public QuestDifficulty Difficulty;
    public int Progression;
    public double ReloadTimer;

    public PetQuest() { }

    /// <summary>
    /// Id stays null and the numeric fields stay 0 when their keys are missing, because the
    /// constructor sets nothing.
    /// </summary>
    public static PetQuest FromJson(string json) {
      PetQuest petQuestData = new PetQuest();

      if (!string.IsNullOrEmpty(json)) {
        JSONObject j = JSONObject.Create(json);
        if (JMng._JMng.HasField("Id", j)) {
          petQuestData.Id = JMng._JMng.GetStringField("Id", j);
        }

        if (JMng._JMng.HasField("Difficulty", j)) {
          // Difficulty is cast straight from its stored int, so an int outside QuestDifficulty
          // still becomes a value of that enum type.
          petQuestData.Difficulty = (QuestDifficulty)JMng._JMng.GetIntField("Difficulty", j);
        }

        if (JMng._JMng.HasField("Progression", j)) {
          petQuestData.Progression = JMng._JMng.GetIntField("Progression", j);
        }

        if (JMng._JMng.HasField("ReloadTimer", j)) {
          petQuestData.ReloadTimer = JMng._JMng.GetDoubleField("ReloadTimer", j);
        }
      }
      return petQuestData;
    }

    /// <summary>
    /// Builds the placeholder quest: empty Id, Easy difficulty, no progress, and a reload timer of
    /// 4 hours, which is 4 × 3600 = 14400 seconds.
    /// </summary>
    public static PetQuest GetEmptyQuest() {
      return new PetQuest() {
        Id = string.Empty,
        Difficulty = QuestDifficulty.Easy,
        Progression = 0,
        ReloadTimer = new TimeSpan(4, 0, 0).TotalSeconds
      };
    }
  }

  /* USER PURCHASES */
  public class PurchasesInfo {
    public Dictionary<string, ItemPurchased> ItemsPurchased = new Dictionary<string, ItemPurchased>();
    public Dictionary<SubscriptionTypes, SubscriptionInfo> Subscriptions = new Dictionary<SubscriptionTypes, SubscriptionInfo>();
    public int MoneySpent;

    /// <summary>
    /// Both dictionaries are rebuilt from scratch when the input is not empty. Items keep the key
    /// names they are stored under, while subscription keys must name a SubscriptionTypes member or
    /// they are skipped.
    /// </summary>
    public static PurchasesInfo FromJson(string json) {
      PurchasesInfo myData = new PurchasesInfo();

      if (!string.IsNullOrEmpty(json)) {
        JSONObject j = JSONObject.Create(json);
        myData.ItemsPurchased = new Dictionary<string, ItemPurchased>();
        Dictionary<string, JSONObject> map = new Dictionary<string, JSONObject>();
        if (JMng._JMng.HasField("ItemsPurchased", j)) {
          map = JMng._JMng.GetDicionaryOfJSONObject("ItemsPurchased", j);
        }

        foreach (var itemName in map.Keys) {
          // Each item's JSON object is turned into text by the "" concatenation and parsed by
          // ItemPurchased.FromJson.
          ItemPurchased itemParsed = ItemPurchased.FromJson (map [itemName] + "");
          myData.ItemsPurchased.Add (itemName, itemParsed);
        }
        if (JMng._JMng.HasField("MoneySpent", j)) {
          myData.MoneySpent = JMng._JMng.GetIntField("MoneySpent", j);
        }

        Dictionary<string, JSONObject> dictionary = new Dictionary<string, JSONObject>();
        myData.Subscriptions = new Dictionary<SubscriptionTypes, SubscriptionInfo>();

        if (JMng._JMng.HasField("Subscriptions", j)) {
          dictionary = JMng._JMng.GetDicionaryOfJSONObject("Subscriptions", j);
        }

        foreach (var subscriptionPlan in dictionary.Keys) {
          // Same filter as the pet quests: names that SubscriptionTypes does not define are
          // dropped silently, and only defined names reach Enum.Parse.
          if (Enum.IsDefined(typeof(SubscriptionTypes), subscriptionPlan)) {
            JSONObject jsonObj = dictionary[subscriptionPlan];

            SubscriptionInfo subscriptionInfo = SubscriptionInfo.FromJson(jsonObj.ToString());
            myData.Subscriptions.Add((SubscriptionTypes)Enum.Parse(typeof(SubscriptionTypes), subscriptionPlan), subscriptionInfo);
          }
        }
      }

      return myData;
    }
  }

  /* ITEM OF USER PURCHASES */
  public class ItemPurchased {
    public int CurrentIndex;
    public int AmountPurchased;
    public double TimePurchased;
    public double PurchaseValue;

    public ItemPurchased() {}

    public static ItemPurchased FromJson(string json) {
      ItemPurchased myData = new ItemPurchased();

      if (!string.IsNullOrEmpty(json)) {
        JSONObject j = JSONObject.Create(json);

        if (JMng._JMng.HasField("CurrentIndex", j)) {
          myData.CurrentIndex = JMng._JMng.GetIntField("CurrentIndex", j);
        }

        if (JMng._JMng.HasField("AmountPurchased", j)) {
          myData.AmountPurchased = JMng._JMng.GetIntField("AmountPurchased", j);
        }

        if (JMng._JMng.HasField("TimePurchased", j)) {
          myData.TimePurchased = JMng._JMng.GetDoubleField("TimePurchased", j);
        }

        if (JMng._JMng.HasField("PurchaseValue", j)) {
          myData.PurchaseValue = JMng._JMng.GetDoubleField("PurchaseValue", j);
        }
      }

      return myData;
    }

    /// <summary>
    /// Records a single purchase at index 0. The Kind enum is compared by its int value: only kind
    /// 0 stores the bundle's Price as PurchaseValue, and every other kind stores 0. TimePurchased
    /// is left at 0.
    /// </summary>
    public static ItemPurchased FromBundle(ShopData.BundleItem bundleItem) {
      int __price_type = (int) bundleItem.Kind;
      return new ItemPurchased() {
        CurrentIndex = 0,
        AmountPurchased = 1,
        PurchaseValue = __price_type == 0 ? bundleItem.Price : 0
      };
    }
    /// <summary>
    /// Records a single purchase at index 0 with the shop item's Price; TimePurchased is left at 0
    /// as in FromBundle.
    /// </summary>
    public static ItemPurchased FromShopData(ShopData shopItem) {
      return new ItemPurchased() {
        CurrentIndex =0,
        AmountPurchased =1,
        PurchaseValue = shopItem.Price
      };
    }

  }

  /* USER SUBSCRIPTION */
  public class SubscriptionInfo {
    /// <summary>
    /// Both dates are DateTime.MinValue until the matching keys are read.
    /// </summary>
    public DateTime ExpirationDate = new DateTime();
    public DateTime PurchasedDate = new DateTime();

    public SubscriptionInfo() { }

    public static SubscriptionInfo FromJson(string json) {
      SubscriptionInfo myData = new SubscriptionInfo();

      if (!string.IsNullOrEmpty(json)) {
        JSONObject j = JSONObject.Create(json);

        if (JMng._JMng.HasField("ExpirationDate", j)) {
          // Stored numbers are converted by DBUtils.DateTimeFromMilliseconds, in the same way as
          // DailyRewards.RedeemDate.
          myData.ExpirationDate = DBUtils.DateTimeFromMilliseconds(JMng._JMng.GetDoubleField("ExpirationDate", j));
        }

        if (JMng._JMng.HasField("PurchasedDate", j)) {
          myData.PurchasedDate = DBUtils.DateTimeFromMilliseconds(JMng._JMng.GetDoubleField("PurchasedDate", j));
        }
      }

      return myData;
    }
  }

  /// <summary>
  /// Base for records about another player: an id plus that player's SocialInfo. The subclasses add
  /// island, resource and purchase data.
  /// </summary>
  public class SocialUser {
    public string Id;
    public SocialInfo SocialInfo;

    public SocialUser(string id, SocialInfo socialInfo) {
      this.Id = id;
      this.SocialInfo = socialInfo;
    }
  }

  public class UserIsland : SocialUser {
    public ActiveIsland Island;
    public UserResources UserResources;
    public PurchasesInfo PurchasesInfo;

    /// <summary>
    /// Stores the given references as passed and parses nothing; the id and SocialInfo go to
    /// SocialUser.
    /// </summary>
    public UserIsland(string id, ActiveIsland island, SocialInfo socialInfo, UserResources userResources, PurchasesInfo purchasesInfo) : base(id, socialInfo) {
      this.Island = island;
      this.UserResources = userResources;
      this.PurchasesInfo = purchasesInfo;
    }
  }

  public class StealIsland : UserIsland {
    public bool IsCashKing;

    /// <summary>
    /// Adds only the IsCashKing flag on top of the UserIsland fields.
    /// </summary>
    public StealIsland(string id, bool isCashKing, ActiveIsland island, SocialInfo socialInfo, UserResources userResources, PurchasesInfo purchasesInfo) : base(id, island, socialInfo, userResources, purchasesInfo) {
      this.IsCashKing = isCashKing;
    }
  }

  public class AttackFriend : SocialUser {
    public UserResources UserResources;
    public ActiveIsland Island;
    public PurchasesInfo PurchasesInfo;

    /// <summary>
    /// Carries the same three extra references as UserIsland but derives straight from SocialUser,
    /// so an AttackFriend is not a UserIsland.
    /// </summary>
    public AttackFriend(string id, UserResources resources, ActiveIsland island, SocialInfo socialInfo, PurchasesInfo purchasesInfo) : base(id, socialInfo) {
      this.UserResources = resources;
      this.Island = island;
      this.PurchasesInfo = purchasesInfo;
    }
  }

  public class Language {
    public int _id = 42; // 42 -> system
    public string Name = string.Empty;
    public bool IsAvailable = false;
    public Dictionary<string, string> Texts = new Dictionary<string, string>();

    public Language() {
      this._id = 42;
      this.Name = string.Empty;
      this.IsAvailable = false;
      this.Texts = new Dictionary<string, string>();
    }

    /// <summary>
    /// A missing key keeps the constructor's default: id 42, an empty name, not available, and no
    /// texts.
    /// </summary>
    public static Language FromJson (string json) {
      Language languageData = new Language ();
      if (!string.IsNullOrEmpty(json)) {
        JSONObject j = JSONObject.Create (json);
        if (JMng._JMng.HasField("_id", j)) {
            languageData._id = JMng._JMng.GetIntField("_id", j) ;
        }
        if (JMng._JMng.HasField("Name", j)) {
            // Every backslash is removed from the stored name, so the text a\b becomes ab.
            languageData.Name = JMng._JMng.GetStringField("Name", j).Replace("\\", string.Empty) ;
        }
        if (JMng._JMng.HasField("IsAvailable", j)) {
            languageData.IsAvailable = JMng._JMng.GetBoolField("IsAvailable", j) ;
        }
        if (JMng._JMng.HasField("Texts", j)) {
            // Replaces the default empty map with the stored string-to-string map of texts.
            languageData.Texts = JMng._JMng.GetDictionaryOfString("Texts", j);
        }
      }
      return languageData;
    }
  }
}
