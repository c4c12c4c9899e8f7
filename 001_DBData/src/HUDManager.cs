/*
 * Acts as the hub for the HUD handlers and canvases, and forwards button presses to the roulette,
 * deck, pet and popup views reached through app. It refreshes the upper HUD texts when
 * app.mvcStart fires. Startup tutorials are chained through callbacks: first the pet level-up
 * tutorial, then the missions tutorial if needed, then the next startup step and the caller's
 * callback.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Spine.Unity;

public class HUDManager : MVCElement 
{
	public List<NotifiableHUD> notifiableHUDList;
	public Canvas canvas;
	public Canvas upperHudCanvas;
	public Canvas idleCanvas;
	public InteractionManager interactionManager;
	public ScreenNavigationHandler screenNavigationHandler;
	public Button rouletteButton;
	public SkeletonGraphic cannonBallSpine;
	public PopUpsHandler popUpsHandler;
	public UpperHUDHandler upperHUDHandler;
	public UpperMessagesHUD upperMessageHUDHandler;
	public MysteryGuessHUD mysteryGuessHUD;
	public TreasuresHUDHandler treasureHUDHandler;
	public DailyRewardHUDHandler dailyRewardHUDHandler;
	public StoreConfirmationHUDHandler storeConfirmationHUDHandler;
	public PowerUpHud powerUpHud;
	public MultipleActionsIndicator multipleActionsIndicator;
	public GameObject bgOverlayGameplay, bgOverlayTooltip;
	public GameObject rouletteIslandBottonHUD;
	public GameObject tutorialContainer;
	public FXManager sceneFXManager;

	/// <summary>
	/// The handler is subscribed only while the component is enabled, and OnDisable removes the
	/// same handler, so enabling it again does not register it twice.
	/// </summary>
	void OnEnable(){
		app.mvcStart += MVCStart;
	}
	
	void OnDisable(){
		app.mvcStart -= MVCStart;
	}

	void MVCStart(){
		InitiateHUDS();
	}

	public void InitiateHUDS(){
		upperHUDHandler.UpdateMainTexts();
	}
	
	public void NotifyHUDChange( string HUDNotification, int value ){
		switch(HUDNotification){
		default:
			break;
		}
	}


	// Set Event camera for UI elements
	public void SetCanvasCamera(){
		// Camera.main is read when this is called, so calling it before a camera tagged MainCamera
		// exists leaves worldCamera null.
		app.view.canvas.GetComponent<Canvas>().worldCamera = Camera.main;
	}

	public void PressSpinButton(){
		app.view.rouletteView.PressSpinButton();
	}

	public void UnpressSpinButton(){
		app.view.rouletteView.UnpressSpinButton();
	}

	public void ToggleMultiplier(){
		app.view.rouletteView.ToggleMultiplier();
	}

	public void OpenBuildPopUp(){
		// Track 0 gets the one-shot push animation, then the looping idle animation is added after
		// it with zero delay.
		app.view.deckView.SetDeckBaloonAnimation (0, "buildButton_push", false);
		app.view.deckView.AddDeckBaloonAnimation (0, "buildButton_idle", true, 0f);
		SoundManager.instance.PlaySoundEffect ("Play_BuildButton");
		app.hudManager.interactionManager.DisableGestures();
		popUpsHandler.buildPopUp.SetUnlockedAndCurrentBuy ();
	}

	public void BackFromAttack(){
		app.InGamePlayNotify ("back.attack");
	}

	public void DeactivateMainHUDElements(){
		app.model.RouletteModel.rouletteReference.gameObject.Deactivate();
		app.view.deckView.ShowDeck (false);
		app.view.petView.DeactivatePet ();
		screenNavigationHandler.constructionHUDManager.gameObjectReference.Deactivate ();
		screenNavigationHandler.mainOptionsHUDHandler.panelRect.gameObject.Deactivate ();
		screenNavigationHandler.questHUDManager.ForceHidePanel();
	}
	
	/// <summary>
	/// Only the roulette and the deck come back here; the pet, construction HUD, options panel and
	/// quest panel hidden by DeactivateMainHUDElements stay hidden.
	/// </summary>
	public void ActivateMainHUDElements(){
		app.model.RouletteModel.rouletteReference.gameObject.Activate();
		app.view.deckView.ShowDeck (true);
	}

	public void CheckStartupTutorials(bool isStartup = false, System.Action checkCB = null){
		if (app.gameStatus == GameStatus.GAMEPLAY_DEFAULT) 
		{
			app.hudManager.popUpsHandler.petPopup.CheckAndSetupLevelUpTutorial (() => {
				// When canNotify[5] is false, the missions tutorial runs first and the same
				// finishing steps run inside its callback; otherwise they run right away.
				if (!app.model.InGameplayModel.canNotify [5]) {
					app.hudManager.popUpsHandler.petQuestsPopup.CheckAndSetupMissionsTutorial (() => {
						if (isStartup)
							app.NextStartupStep ();
						if (checkCB != null)
							checkCB ();
					});
				} else {
					if (isStartup)
						app.NextStartupStep ();
					if (checkCB != null)
						checkCB ();
				}
			});
		} else {
			// Outside GAMEPLAY_DEFAULT no tutorial runs, and NextStartupStep is not called even
			// when isStartup is true; only checkCB is invoked.
			if (checkCB != null)
				checkCB ();
		}
	}
}
