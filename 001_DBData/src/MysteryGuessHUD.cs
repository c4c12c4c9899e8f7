/*
 * Shows the mystery-chest guessing row. StartMysteryHUD sets the chest to the island's reward
 * chest and marks each earlier try as wrong, then WrongGuess and RightGuess each mark the next
 * slot. A right guess also queues the evolve animation, the effect and the skin change that turns
 * the chest into the next Chest value. currentSlot is the shared cursor into slots; only
 * DeactivateHUD rewinds it, so DeactivateHUD must run between uses.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MysteryGuessHUD : MVCElement
{
	public List<Image> slots;
	public Sprite emptyGuess;
	public Sprite rightGuess;
	public Sprite wrongGuess;
	public TextMeshProUGUI findMystery;
	public TextMeshProUGUI mysteryFound;
	public TextMeshProUGUI mysteryNotFound;
	public Spine.Unity.SkeletonAnimation chestSpine;

	private int currentSlot = 0;


	public void StartMysteryHUD() {
		mysteryFound.gameObject.Deactivate();
		mysteryNotFound.gameObject.Deactivate();
		findMystery.gameObject.Activate();

		SetInitialChestSpineSkin();
		chestSpine.gameObject.Activate();

		gameObject.Activate();
		PopulateMysteryHUD();
	}

	private void OnEnable() {
		
	}

	private void OnDisable() {
		mysteryFound.gameObject.Deactivate();
		mysteryNotFound.gameObject.Deactivate();
		findMystery.gameObject.Deactivate();
		chestSpine.gameObject.Deactivate();
	}

	public void WrongGuess()
	{
		slots[currentSlot].sprite = wrongGuess;
		SoundManager.instance.PlaySoundEffect("Play_ChoiceError");
		currentSlot ++;		
	}

	public void RightGuess()
	{
		SoundManager.instance.PlaySoundEffect("Play_ChoiceCorrect"); 

		MethodSequencer methodSequencer = new MethodSequencer();
		methodSequencer.AddToQueue(SetAnimationEvolve, 0f);
		methodSequencer.AddToQueue(PlayEvolveFX, 0f);
		// 1.56 seconds is also how far EvolveChestSkin advances the restarted evolve_full
		// animation, so the new skin appears at that point of the animation.
		methodSequencer.AddToQueue(EvolveChestSkin, 1.56f);
		methodSequencer.AddToQueue(()=> {SoundManager.instance.PlaySoundEffect("Play_ChestUpgrade");}, 0f);
		methodSequencer.StartSequence(MVCApplication.instance);

		findMystery.gameObject.Deactivate();
		mysteryFound.gameObject.Activate();

		slots[currentSlot].sprite = rightGuess;
		currentSlot ++;
	}

	private void SetAnimationEvolve() {
		chestSpine.AnimationState.SetAnimation(0, "evolve_full", false);
	}

	public void DeactivateHUD()
	{
		for (int i = 0; i < slots.Count; i++)
		{
			slots[i].sprite = emptyGuess;
		}
		currentSlot = 0;
	}
	
	public void SetInitialChestSpineSkin() {
		Chest initialChestType = (Chest)app.model.IslandsModel.IslandChestReward[app.model.IslandsModel.PlayerIsland.IslandNumber];
		SetChestSkin(initialChestType);
	}

	public void EvolveChestSkin() {
		// The evolved chest is the next enum value after the island's reward. For example, a
		// reward stored as 2 becomes Chest 3.
		Chest evolvedChestType = (Chest)app.model.IslandsModel.IslandChestReward[app.model.IslandsModel.PlayerIsland.IslandNumber]+1;
		GetChestUtils.SetChestSkin(new RegularChest(evolvedChestType), chestSpine);
		chestSpine.AnimationState.SetAnimation(0, "evolve_full", false);
		chestSpine.Update(1.56f);
	}
	
	public void SetChestSkin(Chest chestType)
	{
		chestSpine.Initialize(false);
		GetChestUtils.SetChestSkin(new RegularChest(chestType), chestSpine);
		chestSpine.AnimationState.SetAnimation(0, "openable", true);
		chestSpine.Update(0f);
	}

	private void PlayEvolveFX() {
		string assetString = "FX/Cards/Resources/Fx_ChestEvolve";
		GameObject evolveFX = Asset.Load<GameObject>(assetString);
		GameObject clone = UnityEngine.Object.Instantiate(evolveFX, chestSpine.transform);
		clone.Activate();
	}

	private void PopulateMysteryHUD() {
		int lastIndex = app.model.IslandsModel.IslandCompleteGuessTries;
		// Each earlier try fills one slot as wrong. The stored try count plus later guesses must
		// not exceed slots.Count, or the indexing throws.
		for(int i = 0; i < lastIndex; i++) {
			slots[i].sprite = wrongGuess;
			currentSlot ++;
		}
	}
}
