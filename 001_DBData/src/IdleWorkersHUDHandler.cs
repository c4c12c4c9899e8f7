/*
 * Drives the idle-workers panel over the island the idle scroll manager currently shows.
 * OpenIdleWorkerPanel shows the panel, and when a worker count is given, ActivateHUD places it at
 * that page's anchor, fills the slot sprites and worker objects, and writes the daily gold text.
 * GoToBuyWorkerHUD and BackFromBuyWorkerHUD switch between this view and the buy-workers panel,
 * turning the workers' coin effects off and on. Disabling this object also closes the buy panel if
 * it is open.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class IdleWorkersHUDHandler : MVCElement
{

	public List<Image> slotsImages;

	public TextMeshProUGUI islandNameText;
	public TextMeshProUGUI dailyValueText;

	public Button openButton;

	public Sprite populatedSlotImage;
	public Sprite emptySlotImage;

	public GameObject amountHUD;
	public GameObject workersPanel;

	public List<IdleWorker> workers;

	public BuyWorkerHUDHandler buyWorkersHUDHandler;

	public List<Vector2> workersAnchor;	

	public void OpenIdleWorkerPanel(int islandNumber, int workersOnIsland=-1) 
	{
		// Before the idle-workers unlock island, and while no gold is generated per second, the
		// count is forced to -1. The panel then opens without the amount HUD and without filling
		// any slots.
		if(app.model.IslandsModel.PlayerIsland.IslandNumber < Constants.UnlockIslandRequirement.IdleWorkers && IslandsIdleUtils.GetTotalGoldGeneratedPerSecond() <= 0)
		{
			workersOnIsland = -1;
		}
		gameObject.Activate();
		amountHUD.Deactivate();

		workersPanel.Activate();
		if(workersOnIsland >= 0) 
		{
			ActivateHUD(workersOnIsland);
		}
		SetIslandNameText(islandNumber);
	}

	void OnDisable() 
	{
		if(buyWorkersHUDHandler.gameObject.activeSelf) {
			buyWorkersHUDHandler.CloseBuyWorkersPanel();
		}
	}

	public void CloseWorkers() 
	{
		foreach (var worker in workers)
		{
			worker.gameObject.Deactivate();
		}
	}

	public void ActivateHUD(int workersOnIsland) 
	{	
		int sliderPage = app.hudManager.screenNavigationHandler.workersHUDHandler.idleScrollManager.GetCurrentSliderPage();

		// Slider pages that have no entry in workersAnchor leave the panel where it was.
		if(sliderPage < workersAnchor.Count) {
			AdjustWorkerPanelPosition(workersAnchor[sliderPage]);
		}

		PopulateHUDSlots(workersOnIsland);
		SetDailyText();
		amountHUD.Activate();
	}

	public void DeactivateHUD()
	{
		amountHUD.Deactivate();
		gameObject.Deactivate();
	}

	public void GoToBuyWorkerHUD() {
		foreach (var worker in workers)
		{
			worker.EnableCoinFX(false);
		}
		amountHUD.Deactivate();
		buyWorkersHUDHandler.InitiateBuyWorkerHUD();
		
		SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");
	}

	private void SetDailyText()
	{
		int currentSliderPage = app.hudManager.screenNavigationHandler.workersHUDHandler.idleScrollManager.GetCurrentSliderPage();
		string dailyValue = NumberFormatter.ToFormattedString(IslandsIdleUtils.GetTotalGoldGeneratedPerDayWithIsland(currentSliderPage));
		dailyValueText.text = dailyValue + "/" + Localization.Instance.GetText("dia");
	}

	public void ActivateWorkersFx() {
		amountHUD.Activate();
		foreach (var worker in workers)
		{
			worker.EnableCoinFX(true);
		}
	}

	public void BackFromBuyWorkerHUD() {
		ActivateWorkersFx();
		buyWorkersHUDHandler.CloseBuyWorkersPanel();
	}

	public void PopulateHUDSlots(int workersOnIsland) { 
		// Slots and workers share the index i, so workers needs at least as many entries as
		// slotsImages. For example, 2 workers over 5 slots fills slots 0 and 1 and hides workers 2
		// to 4.
		var lastIndex = slotsImages.Count;
		for(int i = 0; i < lastIndex; i ++) {
			if(i < workersOnIsland) {
				slotsImages[i].sprite = populatedSlotImage;
				workers[i].index = i;
				workers[i].ActivateWorker();
			} else {
				slotsImages[i].sprite = emptySlotImage; 
				workers[i].gameObject.Deactivate();
			}

		}
	}

	public void SetIslandNameText(int islandNumber)
	{
		string key = "islandNames_" + islandNumber.ToString();
		SetIslandNameText(key);
	}

	public void SetIslandNameText(string _islandNameKey)
	{
		string islandNameValue = Localization.Instance.GetText(_islandNameKey);
		islandNameText.text = islandNameValue;

	}

	public void SpawnWorkerFX(int workerNumber) {
		// workerNumber counts from 1, so 1 plays the effect on workers[0]. That worker needs a
		// child named Fx_WorkerSpawn with a ParticleSystem.
		var ps = workers[workerNumber-1].transform.Find("Fx_WorkerSpawn").GetComponent<ParticleSystem>();
		ps.Play();
	}

	public void AdjustWorkerPanelPosition(Vector3 localPosition)
	{
		int currentSliderPage = app.hudManager.screenNavigationHandler.workersHUDHandler.idleScrollManager.GetCurrentSliderPage();
		IdleIsland newTransform = app.hudManager.screenNavigationHandler.workersHUDHandler.idleScrollManager.scrollItems[currentSliderPage].GetComponent<IdleIsland>();
		
		// The anchor is moved inside the current island first, and the panel then takes that
		// anchor's world position, so the offset follows the island.
		newTransform.workersAnchor.localPosition = localPosition;

		workersPanel.transform.position = newTransform.workersAnchor.position;
	}
}
