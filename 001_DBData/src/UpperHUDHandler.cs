/*
 * Keeps the top bar in step with the player's inventory. Gold, gems, stars and shields are read
 * from InventoryManager through callbacks, and while the bar is active, gold and gems count up
 * from the displayed number with a coroutine. Shield slots are filled up to the VIP or regular
 * maximum, and slots beyond that maximum are greyed out. showingShields carries the current count
 * between UpdateShields and ShowNextShield. The bar also opens the store pages and toggles the
 * shop buttons.
 */
using System.Collections;
using System.Collections.Generic;
using GameSparks.Core;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UpperHUDHandler : MVCElement 
{
	public GameObject attackSelectionPanel;
	public List<Image> shieldsImage;
	public Sprite shieldFilledImage;
	public Sprite shieldEmptyImage;
    int showingShields = 0;

    public TextMeshProUGUI money;
	public TextMeshProUGUI stars;
	public TextMeshProUGUI gems;
	Coroutine m_goldRoutine;
	Coroutine m_gemRoutine;

	public Button[] shopButtons;
	
	public GameObject starEndPosition;

	public void SetupFakeValues(int cashValue, int gemsValue, int starsValue) {
        money.text = NumberFormatter.ToFormattedString(cashValue);
		gems.text = NumberFormatter.ToFormattedString(gemsValue);
		stars.text = NumberFormatter.ToFormattedString(starsValue);
	}

	public void UpdateSpins()
	{
		app.view.rouletteView.UpdateSpinsValueHUD(false);
	}

	public void UpdateShield(bool isLosing=false)
	{
		InventoryManager.instance.GetResource(DBData.UserResourcesKey.Shields, DActionExtension.addAction<double>(this, (shieldsValue)=> 
		{
			UpdateShields((int)shieldsValue, delay:0, isLosing:isLosing);
		}), true);	
	}

	public void UpdateStars(int value = 0)
	{
		// Positive values are written as given. Zero, the default, reads Exp from the inventory
		// instead.
		if(value > 0) {
			stars.text = value.ToString();
		} else {
			InventoryManager.instance.GetResource(DBData.UserResourcesKey.Exp, DActionExtension.addAction<double>(this, (starsValue) =>
			{
				stars.text = ((int)starsValue).ToString();
			}), true);
		}
	}


	public void UpdateMainTexts()
	{
		UpdateGold();
		UpdateSpins();
		UpdateStars();
		UpdateShield();
		UpdateGems();
	}

	public void UpdateGold(double cashValue, float delay = 0)
	{
		// The delayed lambda calls the one-argument overload, so cashValue arrives there as
		// cashAmount: an amount added to the displayed gold, not a total.
		this.ExecuteDelayed((cachedCashValue) => UpdateGold(cachedCashValue), cashValue, delay);
	}

    public void UpdateGold(double cashAmount = 0)
    {
        InventoryManager.instance.GetResource(DBData.UserResourcesKey.Cash, DActionExtension.addAction<double>(this, (cashValue) =>
        {
			if(isActiveAndEnabled)
			{
				// The start point is parsed back from the text on screen, and any running gold
				// count is stopped first. With cashAmount 250 over a shown 1000, the target is
				// 1250; with no amount, the target is the inventory value.
				double formerValue = NumberFormatter.FromFormattedString(money.text);

				if( m_goldRoutine != null)
					StopCoroutine(m_goldRoutine);
				if(cashAmount > 0)
					cashValue = formerValue + cashAmount;  

				m_goldRoutine = StartCoroutine(ValueIncreaser(money, formerValue, (int)cashValue));
			}
			else
			{
            // While the bar is inactive no coroutine can run, so the value is written directly.
            money.text = NumberFormatter.ToFormattedString(cashValue);
			}
            app.controller.IslandController.CheckIfHaveEnoughFunds();
        }), true);
    }

    public void UpdateGems(double gemsAmount = 0)
    {
        InventoryManager.instance.GetResource(DBData.UserResourcesKey.Gems, DActionExtension.addAction<double>(this, (gemsValue) =>
        {
			if(isActiveAndEnabled)
			{
				double formerValue = NumberFormatter.FromFormattedString(gems.text);

				if( m_gemRoutine != null)
					StopCoroutine(m_gemRoutine);
				if(gemsAmount > 0)
					gemsValue = formerValue + gemsAmount;

				m_gemRoutine = StartCoroutine(ValueIncreaser(gems, formerValue, (int)gemsValue));
			}
			else
			{
            	gems.text = NumberFormatter.ToFormattedString(gemsValue);	
			}
        }), true);
    }

	public void MoveAttackHUD()
	{
		attackSelectionPanel.GetComponent<UIMovementAnimator>().StartUIMovement();
	}

	private void UpdateShields(int amount, float delay = 0, bool isLosing=false) 
	{	
		int totalShields = app.controller.subscriptionController.IsVIP ? 
			Constants.MaxValues.ShieldsVIP : Constants.MaxValues.Shields;
        // VIP raises the cap. For example, 5 shields against a cap of 3 shows 3. Filled sprites
        // are set after the delay, and empty ones are set at once.
        showingShields = Mathf.Min(amount, totalShields);
        for (int i = 0; i < shieldsImage.Count; i++)
        {
			if(i < totalShields)
			{
				shieldsImage[i].color = Color.white;
				if (i < showingShields)
					this.ExecuteDelayed(SetShieldFilledSprite, shieldsImage[i], delay);
				else
					shieldsImage[i].sprite = shieldEmptyImage;
			}
			else
			{
				shieldsImage[i].color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
			}
        }
		if(isLosing)
		{
			// The key names the count one above what is now shown, so dropping to 2 plays
			// LoseShield3.
			string shieldFXKey = "LoseShield" + (showingShields + 1).ToString();
			app.hudManager.sceneFXManager.PlayFXOnScene(shieldFXKey);
		}
	}

    // - Adds a shield to the showing ones, if it is not full yet.
    public bool ShowNextShield() {
        int totalShields = app.controller.subscriptionController.IsVIP ?
            Constants.MaxValues.ShieldsVIP : Constants.MaxValues.Shields;

        // This depends on showingShields from the last UpdateShields. For example, 2 shown under a
        // cap of 3 fills slot index 2 and plays GainShield3.
        if (showingShields < totalShields)
        {
            showingShields++;
            shieldsImage[showingShields - 1].sprite = shieldFilledImage;
            app.hudManager.upperHUDHandler.PlayShieldFXDueAmount(showingShields);
            return true;
        }
        app.hudManager.sceneFXManager.PlayFX("ShieldFull");
        return false;
    }

    public void DisableShieldImages() {
		foreach (var shield in shieldsImage)
		{
			shield.gameObject.Deactivate();
		}
	}

	public void EnableShieldImages() {
		int totalShields = app.controller.subscriptionController.IsVIP ?
				Constants.MaxValues.ShieldsVIP : Constants.MaxValues.Shields;

		for(int i = 0; i < shieldsImage.Count; i++)
		{
			shieldsImage[i].gameObject.Activate();
			if(i < totalShields) {
				shieldsImage[i].color = Color.white;
			}
			else {
				shieldsImage[i].color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
			}
		}
	}
    private void SetShieldFilledSprite(Image shieldImage) {
        shieldImage.sprite = shieldFilledImage;
    }

	public void PlayShieldFXDueAmount(int shield) {
		app.hudManager.sceneFXManager.PlayFXOnScene("GainShield" + shield.ToString());
	}

    void OnDestroy()
    {
        StopAllCoroutines();
    }

	public IEnumerator ValueIncreaser(TextMeshProUGUI textsToUpdate, double initialValue, double endValue) 
	{
		double _intervalValue = endValue - initialValue;
		if(_intervalValue == 0)
			yield break;

		// deltaTime is sampled once and used for every step. Lerp clamps its t to 0..1, so the
		// text reaches endValue after about one second of those steps, while the loop may run on
		// until the time limit. That limit goes from 0.5 s to 2.5 s as the interval times
		// deltaTime goes from 0 to 1. For example, an interval of 20 with 0.02 s frames gives 0.5
		// + 2 × 0.4 = 1.3 s.
		float deltaTime = Time.deltaTime;
		float _timer = 0f;

		double _timeLimit = Mathf.Lerp(0.5f, 2.5f, (float) (_intervalValue / (1f/deltaTime)));
		float _increasingValuePerFrame = Mathf.Floor((float) (_intervalValue / (1f/deltaTime)));

		while(_timer < _timeLimit) {
			_timer += deltaTime;
			textsToUpdate.text = NumberFormatter.ToFormattedString(Mathf.FloorToInt(Mathf.Lerp(
				(float) initialValue, (float) endValue, _timer)));
			yield return null;
		}

		textsToUpdate.text = NumberFormatter.ToFormattedString(endValue);
	}

	public void OpenShopGems() {
		app.hudManager.popUpsHandler.storePopup.OpenGems();
	}

	public void OpenShopGold() {
		app.hudManager.popUpsHandler.storePopup.OpenItems();
	}

	public void SetShopButtonsActive(bool active){
		for(int i = 0 ; i < shopButtons.Length; i ++){
			shopButtons[i].interactable = active;
		}
	}


}
