/*
 * Static helpers for the chest-reward screens. They tween chest and earn-icon objects with iTween,
 * switch Spine animations and skins on a chest's SkeletonAnimation, and read per-type, per-level
 * loot tables from the TreasuresModel to lay out and reveal card icons. The animation helpers call
 * Initialize(false) before setting track 0 and call Update(0) after it, so the new pose is applied
 * at once. The tween helpers report completion by message name to an object the caller supplies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public static class GetChestUtils
{
	/// <summary>
	/// Starts a 0.5 s rise tween and plays the one-shot "receive_rise" animation at the same time.
	/// When the tween ends, iTween sends the onComplete message to gameObject.
	/// </summary>
	public static void MoveChestToFirstPosition (SkeletonAnimation chestSpine, RectTransform chestFirstPosition, GameObject gameObject, string onComplete)
	{
		iTween.MoveTo (chestSpine.gameObject, iTween.Hash ("position", chestFirstPosition.position, "time", 0.5f, "easeType", iTween.EaseType.easeOutSine, 
			"oncompletetarget", gameObject, "oncomplete", onComplete));
		chestSpine.Initialize (false);
		chestSpine.AnimationState.SetAnimation (0, "receive_rise", false);
		chestSpine.Update (0);
	}

	/// <summary>
	/// Sets the "receive_fall" pose before starting a short 0.2 s move, so the chest already shows
	/// the fall animation as it travels. No completion callback is attached.
	/// </summary>
	public static void MoveChestToCenter (SkeletonAnimation chestSpine, RectTransform centerOfScreen)
	{
		chestSpine.Initialize (false);
		chestSpine.AnimationState.SetAnimation (0, "receive_fall", false);
		chestSpine.Update (0);
		iTween.MoveTo (chestSpine.gameObject, iTween.Hash ("position", centerOfScreen.position, "time", 0.2f, "easeType", iTween.EaseType.easeInSine));
	}

	/// <summary>
	/// islocal makes targetPosition a local position. On arrival, "DisableSpinEarnIcon" is sent to
	/// gameObject.
	/// </summary>
	public static void MoveEarnIcon (Vector3 targetPosition, GameObject earnImage, GameObject gameObject)
	{
		iTween.MoveTo (earnImage.gameObject, iTween.Hash
		               ("position", targetPosition, "islocal", true, "time", 0.5f
		                , "easeType", iTween.EaseType.easeInSine, "oncompletetarget", gameObject, "oncomplete", "DisableSpinEarnIcon"));
	}

	/// <summary>
	/// Shrinks the chest to a tenth of its size while moving it, both over 0.5 s. Only the scale
	/// tween carries the callback, so onComplete fires once. The param is passed as
	/// oncompleteparams only when it is non-null.
	/// </summary>
	public static void MoveChestToInventory (GameObject chestObject, Vector3 targetPosition, GameObject gameObject, string onComplete = "OnChestDecisionMade", object param = null)
	{
		Hashtable doGiveUpHash = iTween.Hash ("scale", Vector3.one * 0.1f, "time", 0.5f, "easeType", iTween.EaseType.easeInSine, 
			                        "oncompletetarget", gameObject, "oncomplete", onComplete);

		if (param != null) {
			doGiveUpHash.Add ("oncompleteparams", param);
		}

		iTween.ScaleTo (chestObject, doGiveUpHash);
		iTween.MoveTo (chestObject, iTween.Hash ("position", targetPosition, "time", 0.5f, "easeType", iTween.EaseType.easeOutSine));
	}

	public static void SetChestIdleAnimation (SkeletonAnimation chestSpine)
	{
		chestSpine.Initialize (false);
		chestSpine.AnimationState.SetAnimation (0, "openable", true);
		chestSpine.Update (0);
	}

	public static void SetOpenChestAnimation (SkeletonAnimation chestSpine)
	{
		chestSpine.Initialize (false);
		chestSpine.AnimationState.SetAnimation (0, "open", false);
		chestSpine.Update (0);
		// A delay of 0 queues the looping "idle_open" to start when "open" finishes.
		chestSpine.AnimationState.AddAnimation (0, "idle_open", true, 0);
	}

	/// <summary>
	/// Pet chests hand the callback to AssetsManager. Other chests invoke chestCB only when a
	/// ChestReference matches their chestType, so an unmatched type leaves the skin unchanged and
	/// never calls back.
	/// </summary>
	public static void SetChestSkin (IChest chest, SkeletonAnimation chestSpine, Action chestCB = null)
	{
		chestSpine.Initialize (false);
		chestSpine.gameObject.SetActive (true);

		if (chest is PetChest) {
			AssetsManager.instance.AssignChest (((PetChest)chest).petType, chestSpine, "Normal", chestCB);
		} else {
			ChestReference[] chestReferences = MVCApplication.instance.inGameObjectReferences.chestReference;

			for (int i = 0; i < chestReferences.Length; i++) {
				if (chestReferences [i].ChestType == chest.chestType) {					
					chestSpine.SwitchDataAssetAndReset (chestReferences [i].DataAsset, "Normal");
					if (chestCB != null) { chestCB (); }
					break;
				}
			}
		}
	}

	/// <summary>
	/// Falls back to EmptyChestSprite when no reference matches.
	/// </summary>
	public static Sprite GetChestSprite (Chest chest)
	{
		ChestReference[] chestReferences = MVCApplication.instance.inGameObjectReferences.chestReference;

		for (int i = 0; i < chestReferences.Length; i++) {
			if (chestReferences [i].ChestType == chest) {
				return chestReferences [i].ChestSprite;
			}
		}

		return MVCApplication.instance.inGameObjectReferences.EmptyChestSprite;
	}



	public static void SetChestName (TextMeshProUGUI chestName_bot, TextMeshProUGUI chestName_top, IChest chest)
	{
		chestName_bot.text = Localization.Instance.GetText (chest.GetChestTitleKey ());
		chestName_top.text = Localization.Instance.GetText (chest.GetChestTitleKey ());
	}

	public static void SetChestNameVisual (TextMeshProUGUI chestTitle_bot, TextMeshProUGUI chestTitle_top, IChest chestType)
	{
		// The material arrays are indexed by the chestType enum value, so their order must follow
		// the enum.
		chestTitle_bot.fontMaterial = MVCApplication.instance.model.TreasuresModel.ChestMaterials_bot [(int)(chestType.chestType)];
		chestTitle_top.fontMaterial = MVCApplication.instance.model.TreasuresModel.ChestMaterials_top [(int)(chestType.chestType)];
	}

	/// <summary>
	/// Fixed cap of 4.
	/// </summary>
	public static int GetMaxAmountChest ()
	{
		return 4;
	}

	/// <summary>
	/// The earnImage must hold its text as child 0 and its image as child 1. It is reset to local
	/// zero before moving, so each call animates from the same start point.
	/// </summary>
	public static void ShowEarnIcon (Card card, Vector3 targetPosition, GameObject earnImage, GameObject gameObject)
	{		
		TextMeshProUGUI earnText = earnImage.transform.GetChild (0).GetComponent<TextMeshProUGUI> ();
		Image earnSprite = earnImage.transform.GetChild (1).GetComponent<Image> ();

		ResourceImgColor resourceColor = null;

		resourceColor = MVCApplication.instance.inGameObjectReferences.GetImageColor (card.GetResource ());

		earnSprite.sprite = resourceColor.sprite;
		earnText.color = resourceColor.textColor;

		earnImage.gameObject.SetActive (true);
		earnImage.transform.localPosition = Vector3.zero;

		earnImage.GetComponentInChildren<TextMeshProUGUI> ().text = "+ " + NumberFormatter.ToFormattedString (card.value);

		MoveEarnIcon (targetPosition, earnImage, gameObject);
	}

	/// <summary>
	/// Icons are filled from the last child backwards. List position i picks cardIcons[i], so
	/// cardIcons must follow the same order as the list: rarities from the last enum value to the
	/// first, then one entry for the remainder. Example with mins [1,2], a remainder of 3 and 8
	/// children: child 7 gets icon 0, children 6–5 get icon 1, children 4–2 get icon 2, and
	/// children 1–0 are cleared and deactivated. The holder needs at least TotalCards children.
	/// </summary>
	public static void SortMiniCards (this Transform trans, IChest chest, TextMeshProUGUI text)
	{		
		List<float> listWithMinCards = GetListWithMinCardsInChest (chest);
		int childCount = trans.childCount;
		float totalMinCardsInChest;
		int childCountIndex;

		totalMinCardsInChest = MVCApplication.instance.model.TreasuresModel.ChestLoot [chest.chestType]
			[chest.level]["TotalCards"];	
		
		childCountIndex = childCount - 1;
		for (int i = 0; i < listWithMinCards.Count; i++) {			
			for (int j = 0; j < listWithMinCards [i]; j++) {
				GameObject child = trans.GetChild (childCountIndex).gameObject;
				
				Image childImage = child.GetComponent<Image> ();
				childImage.sprite = MVCApplication.instance.inGameObjectReferences.cardIcons [i];

				child.Activate ();
				childCountIndex--;
			}
		}

		text.text = totalMinCardsInChest.ToString ();

		for (int i = childCountIndex; i >= 0; i--) {
			GameObject child = trans.GetChild (i).gameObject;

			Image childImage = child.GetComponent<Image> ();
			childImage.sprite = null;
			child.Deactivate ();
		}
	}

	private static List<float> GetListWithMinCardsInChest (IChest chest)
	{
		List<float> listMinCards = new List<float> ();
		List<CardRarity> cardTypesList = new List<CardRarity> ();

		foreach (CardRarity cardType in Enum.GetValues(typeof(CardRarity))) {
			cardTypesList.Add (cardType);
		}			

		float totalMinCardsInChest = 0;
		for (int i = cardTypesList.Count - 1; i >= 0; i--) {			
			float cardsMin = GetMinCardsValueInChest (chest, cardTypesList [i]);

			listMinCards.Add (cardsMin);
			totalMinCardsInChest += cardsMin;
		}

		// The remainder is TotalCards minus the sum of all the per-rarity minimums.
		float totalRemainingCards = MVCApplication.instance.model.TreasuresModel.ChestLoot [chest.chestType][chest.level]["TotalCards"] - totalMinCardsInChest;
		listMinCards.Add (totalRemainingCards);

		return listMinCards;
	}



	/// <summary>
	/// The key is the rarity's enum name plus "_Min". A missing key yields 0. The Max and Chance
	/// variants below follow the same rule.
	/// </summary>
	public static float GetMinCardsValueInChest (IChest iChest, CardRarity cardType)
	{			
		Dictionary<string, float> dict = MVCApplication.instance.model.TreasuresModel.ChestLoot [iChest.chestType][iChest.level];
		if (dict.ContainsKey (cardType + "_Min")) {
			return dict [cardType + "_Min"];
		}
		else {
			return 0;
		}
	}

	public static float GetMaxCardsValueInChest (IChest iChest, CardRarity cardType)
	{
		Dictionary<string, float> dict = MVCApplication.instance.model.TreasuresModel.ChestLoot [iChest.chestType][iChest.level];
		if (dict.ContainsKey (cardType + "_Max")) {
			return dict [cardType + "_Max"];
		}
		else {
			return 0;
		}
	}

	public static float GetChanceCardsValueInChest (IChest ichest, CardRarity cardType)
	{
		var dict = MVCApplication.instance.model.TreasuresModel.ChestLoot [ichest.chestType][ichest.level];
		if (dict.ContainsKey (cardType + "_Chance")) {
			return dict [cardType + "_Chance"];
		} 
		else {
			return 0;
		}
	}

	/// <summary>
	/// Activates children from the last one backwards, waiting 0.25 s before each. With 10 children
	/// and totalCards 3, indices 9, 8 and 7 are shown, and the text, when given, counts 1 to 3.
	/// </summary>
	public static IEnumerator ShowCards (float totalCards, Transform cardsHolder, Text text = null)
	{
		int count = 1;
		for (int x = cardsHolder.childCount - 1; x >= cardsHolder.childCount - totalCards; x--) {
			yield return new WaitForSeconds (0.25f);
			GameObject child = cardsHolder.GetChild (x).gameObject;
			child.Activate ();
			if (text != null) {
				text.text = count.ToString ();
				count++;
			}
		}
	}

	/// <summary>
	/// Takes the first card of the first non-empty rarity in enum order and mutates the dictionary.
	/// A rarity's key is removed once its list empties. Returns null when nothing is left.
	/// </summary>
	public static Card GetNextCard (Dictionary<CardRarity, List<Card>> cardsToReceive)
	{
		Card card = null;
		foreach (CardRarity cardType in Enum.GetValues(typeof(CardRarity))) {
			if (cardsToReceive.ContainsKey (cardType) && cardsToReceive [cardType].Count > 0) {
				card = cardsToReceive [cardType] [0];			
				cardsToReceive [cardType].RemoveAt (0);

				if (cardsToReceive [cardType].Count == 0) { cardsToReceive.Remove (cardType); }

				break;
			}
		}
		return card;
	}
	#region ITween easeType methods

	/// <summary>
	/// Normalises time to t/d and evaluates a fixed polynomial in it, scaled by c and offset by b.
	/// This is the custom easing-curve signature.
	/// </summary>
	public static float OutBackCubic (float t, float b, float c, float d)
	{
		float w = t / d;
		t = w;
		float num = w * t;
		float num2 = num * t;
		return b + c * (-32.3425f * num2 * num + 93.4825f * num * num - 92.785f * num2 + 33.395f * num + -0.75f * t);
	}





	/// <summary>
	/// Same form as OutBackCubic, with a different polynomial.
	/// </summary>
	public static float OutCubic (float t, float b, float c, float d)
	{
		float num = t / d;
		t = num;
		float num2 = num * t;
		float num3 = num2 * t;
		return b + c * (2.8975f * num3 * num2 - 6.7925f * num2 * num2 + 7.8949f * num3 - 9 * num2 + 6 * num);
	}

	#endregion
}
