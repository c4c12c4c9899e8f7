/*
 * Holds scene objects, sprites and lookup tables assigned in the inspector. It resolves resource,
 * subscription and card-rarity keys to their display data by searching the matching array from the
 * start.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Spine.Unity;

[System.Serializable]
public class InGameObjectReferences : MVCElement {
	public GameObject expStar;
	public GameObject builders;
	public GameObject island;
	public GameObject cardBackgroundFXs, consumeCardFX; 		// Contains Rarity FX's objects
	public KeyMovementBehaviour key;
	public GameObject easyStealSpine;
	public Sprite houseAttackIcon;
	public Sprite sceneryAttackIcon;
	public Sprite mascotAttackIcon;
	public Sprite vehicleAttackIcon;
	public Sprite statueAttackIcon;
	public Sprite defaultProfilePicture;
	public Sprite repairIcon, attackIcon, stealIcon;
	public MissionConditions[] missionConditions;
	public MissionObjectives[] missionObjectives;
	public ResourceImgColor[] resourcesReferences;
	public SubscriptionImgColor[] subscriptionsReferences;
	public CardRarityColor[] cardRarityColor;
	public Sprite[] cardIcons;
	public GameObject boatCollider, powerShotText, easyStealText, repairAllTextPrefab, petsButtonReference;
	public GameObject multiplierWarningPrefab;
	public Sprite[] completedIslandSprites;		//[0] BlueIsland, [1]GreenIsland, [2]RedIsland,[3]YellowIsland
	public Material disabledImageMaterial;
	public List<BundlesImages> bundleImages;
	public List<RewardImages> rewardImages;
	public ChestReference[] chestReference;
	public Sprite EmptyChestSprite;
	public SkeletonAnimation timedShieldSpine;
	public List<LeaderboardDivision> leaderboardDivisions;

	/// <summary>
	/// Returns the first entry whose resource matches, so among duplicate entries the lowest index
	/// wins. It returns null when none matches, which callers must check before using the result.
	/// </summary>
	public ResourceImgColor GetImageColor(DBData.UserResourcesKey userResources){
		for (int i = 0; i < resourcesReferences.Length; i++) {
			if (this.resourcesReferences [i].resource == userResources) {
				return resourcesReferences [i];
			}
		}
		return null;
	}

	/// <summary>
	/// Runs the same first-match scan over subscriptionsReferences, keyed by subscription type, and
	/// returns null when the array has no entry for it.
	/// </summary>
	public SubscriptionImgColor GetImageColor(DBData.SubscriptionTypes subscriptionType){
		for (int i = 0; i < subscriptionsReferences.Length; i++) {
			if (this.subscriptionsReferences [i].subscription == subscriptionType) {
				return subscriptionsReferences [i];
			}
		}
		return null;
	}

	public Color GetRarityColor(CardRarity rarity){
		for (int i = 0; i < cardRarityColor.Length; i++) {
			if (this.cardRarityColor [i].rarity == rarity) {
				return cardRarityColor [i].color;
			}
		}
		// Unlike the image lookups, a missing rarity yields a usable color, black, instead of
		// null.
		return Color.black;
	}
}
