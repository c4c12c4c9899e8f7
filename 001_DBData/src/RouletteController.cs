using System;
using System.Collections;
using UnityEngine;
using DBData;
using Spine;

/// <summary>
/// Runs the prize wheel: builds it from the server configuration, spends the spins bet on each
/// spin, pays the stopped slice, refills spins by waves, opens the out-of-spins popup and upgrades
/// the gold slices.
/// </summary>
public class RouletteController : InGamePlayNotifiable
{
	public int controllerPriorityOrder;

	/// <summary>
	/// The bets in order, as RouletteView's "press_xA to xB" animations and GameStatus name them.
	/// </summary>
	static readonly int[] multipliers = { 1, 2, 3, 5 };

	Coroutine spinsTimerRoutine;

	public override void MVCStart()
	{
		// Stopping the earlier countdown first keeps a restart from running two of them.
		if (spinsTimerRoutine != null)
		{
			StopCoroutine(spinsTimerRoutine);
		}
		spinsTimerRoutine = StartCoroutine(Co_SpinsTimer());
	}

	public override void OnInGamePlayNotification(string action, UnityEngine.Object target, params object[] data)
	{
		switch (action)
		{
			case "start.one":
				ConfigJsonReady(app.serverJsonManager);
				break;

			case "start.two":
				// The player's record is loaded by now: the slices are built before the main scene
				// sets their sprites and values, and the pending wave comes from the server.
				app.model.RouletteModel.rouletteReference.InitiateRoulette();
				app.model.RouletteModel.nextWaveCompletionDate = DBUtils.DateTimeFromMilliseconds(app.model.UserModel.PlayerStatus.NextSpinEarned);
				break;

			case "end.one":
				break;

			case "end.two":
				break;

			case "roulette.spin":
				// A spin costs one spin per bet step, so x3 needs 3 spins.
				if (app.model.RouletteModel.SpinsLeft >= app.model.RouletteModel.currentMultiplier)
				{
					StartSpin();
				}
				else
				{
					CheckOutOfSpins();
				}
				break;

			// data[0] is the slice picked; the wheel turns until the server has taken the bet.
			case "roulette.waiting":
				SpendSpin((SliceComponent)data[0]);
				break;

			case "roulette.Decelerating":
				break;

			// target is the slice the wheel stopped on.
			case "roulette.Stopped":
				PaySlice((SliceComponent)target);
				break;

			// RouletteView has set maxMultiplier for the player's island before notifying.
			case "roulette.toggle":
				ToggleMultiplier();
				break;

			// data[0] is the spins the waves gave (int), data[1] whether to show them (bool).
			case "send.spins.to.server":
				SendSpinsToServer((int)data[0], (bool)data[1]);
				break;

			case "Spins.Fill":
				CheckSpinsStatus((bool)data[0]);
				break;

			case "upgrade.Roulette":
				UpgradeRoulette();
				break;

			default:
				break;
		}
	}

	void ConfigJsonReady(JSONManager _jsonObject)
	{
		RouletteUtils.app = app;

		app.model.RouletteModel.wheelSliceChances = _jsonObject.GetDictionaryOfIntList("Wheel_SliceChance");
		app.model.RouletteModel.wheelSliceValues = _jsonObject.GetDictionaryOfIntList("Wheel_SliceValues");
		app.model.RouletteModel.wheelUpgradeOrder = _jsonObject.GetIntList("Wheel_UpgradeOrder");
	}

	#region Spins

	/// <summary>
	/// Grants the waves of spins that are due (showing them when showFX is set), starts the next
	/// wave, schedules the spins notification and refreshes the countdown.
	/// </summary>
	public void CheckSpinsStatus(bool showFX)
	{
		RouletteUtils.CalculateWavesPassed(showFX);
		RouletteUtils.SetLocalNotification();
		app.view.rouletteView.UpdateRouletteTimer((float)app.model.RouletteModel.secondsPassed);
	}

	/// <summary>
	/// Opens the out-of-spins popup, delay seconds later, when the spins left cannot pay the
	/// current bet; onClose runs when the popup closes. The spins notification is scheduled then
	/// too, once the spin's result is shown.
	/// </summary>
	public void CheckOutOfSpins(Action onClose = null, float delay = 0)
	{
		this.ExecuteDelayed(() =>
		{
			RouletteUtils.SetLocalNotification();
			InventoryManager.instance.GetResource(UserResourcesKey.Spins, (spins) =>
			{
				// An auto-spin and the result feedback can both ask at once; the popup opens once.
				if (spins < app.model.RouletteModel.currentMultiplier && !app.hudManager.popUpsHandler.outOfSpinsContextualHUD.gameObject.activeSelf)
				{
					app.hudManager.popUpsHandler.outOfSpinsContextualHUD.Open(onClose);
				}
			}, true);
		}, delay);
	}

	/// <summary>
	/// Returns the spins of a bet that paid nothing, such as shields beyond the full shield bar.
	/// </summary>
	public void GiveSpinsBack(int spins)
	{
		InventoryManager.instance.AddResource(UserResourcesKey.Spins, spins, () =>
		{
			app.view.rouletteView.ShowEarnSpinsFromRoulette(spins);
			app.view.rouletteView.UpdateSpinsValueHUD();
		});
	}

	/// <summary>
	/// Plays the icon animation on the wheel's icons Spine, over the slice's icon when a slice is
	/// given; iconCB runs when the animation completes.
	/// </summary>
	public void PlayIconAnimation(string iconName, SliceComponent slice = null, Spine.AnimationState.TrackEntryDelegate iconCB = null)
	{
		var _iconsSpine = app.view.rouletteView.IconsSpine;

		if (slice != null)
		{
			_iconsSpine.transform.position = slice.sliceInnerImageRect.position;
		}

		TrackEntry _iconEntry = _iconsSpine.AnimationState.SetAnimation(0, iconName, false);

		if (iconCB != null)
		{
			_iconEntry.Complete += iconCB;
		}
	}

	/// <summary>
	/// Tells the server the spins the waves gave and the next wave's date. Spins given while the
	/// startup queue runs are kept in tmpSpins and shown when it ends.
	/// </summary>
	void SendSpinsToServer(int spins, bool showFX)
	{
		if (app.StartupRunning)
		{
			app.model.RouletteModel.tmpSpins += spins;
		}

		InventoryManager.instance.AddSpins(spins, app.model.RouletteModel.nextWaveCompletionDate, (spinsAmount) =>
		{
			if (showFX && !app.StartupRunning)
			{
				app.view.rouletteView.UpdateSpinsHUDByTime(spins);
			}
			app.view.rouletteView.UpdateSpinsValueHUD();
		});
	}

	/// <summary>
	/// Each second: a due wave is granted, otherwise the countdown moves on.
	/// </summary>
	IEnumerator Co_SpinsTimer()
	{
		while (true)
		{
			yield return new WaitForSeconds(1f);

			if (app.model.RouletteModel.nextWaveCompletionDate.Year != 1970 && app.serverTime >= app.model.RouletteModel.nextWaveCompletionDate)
			{
				CheckSpinsStatus(true);
			}
			else
			{
				RouletteUtils.CalculateSecondsPassed(app.serverTime);
				app.view.rouletteView.UpdateRouletteTimer((float)app.model.RouletteModel.secondsPassed);
			}
		}
	}

	#endregion

	#region Spin

	void StartSpin()
	{
		// Buttons stay usable so the spin button can be released and held for auto-spin; the
		// result feedback gives the touches back.
		if (app.gameStatus >= GameStatus.GAMEPLAY_DEFAULT)
		{
			app.hudManager.interactionManager.DisableTouchesButButtons();
		}

		app.view.rouletteView.PlaySpinFX();
		SoundManager.instance.PlaySoundEffect(AudioNames.Play_WheelLoop.ToString());

		app.model.RouletteModel.rouletteReference.Spin();
	}

	/// <summary>
	/// The server takes the bet (currentMultiplier spins) and pays the slice's value in its
	/// resource; only then may the wheel slow down onto the slice.
	/// </summary>
	void SpendSpin(SliceComponent slice)
	{
		string _sliceName = slice.GetSliceName();
		// Attack and steal pay nothing here: their reward comes from the attack or steal.
		double _value = (_sliceName == "Attack" || _sliceName == "Steal") ? 0 : slice.GetSliceIntValue();

		InventoryManager.instance.UpdateResourceWithSpins(GetSliceResource(_sliceName), _value, app.model.RouletteModel.currentMultiplier, this.addAction<UserResources>((resources) =>
		{
			app.model.RouletteModel.SpinsLeft = (int)resources[UserResourcesKey.Spins];

			// Spending can take the spins below the maximum, which starts a wave. The top bar is
			// left to the slice's effect, which shows what the slice paid.
			RouletteUtils.CalculateWavesPassed(false);
			app.view.rouletteView.UpdateSpinsValueHUD();
			InventoryManager.instance.CheckSpinsEvent();

			app.model.RouletteModel.rouletteReference.RouletteDecelerateCommand();
		}));
	}

	UserResourcesKey GetSliceResource(string sliceName)
	{
		switch (sliceName)
		{
			case "MoreSpins":
				return UserResourcesKey.Spins;
			case "Shield":
				return UserResourcesKey.Shields;
			default:
				return UserResourcesKey.Cash;
		}
	}

	/// <summary>
	/// Shows what the stopped slice paid (the server already added it when the bet was taken), or
	/// starts the attack or steal that the slice won.
	/// </summary>
	void PaySlice(SliceComponent slice)
	{
		int _amount = slice.GetSliceIntValue() * app.model.RouletteModel.currentMultiplier;

		switch (slice.GetSliceName())
		{
			case "Attack":
				SoundManager.instance.PlaySoundEffect(AudioNames.Play_WinAttack.ToString());
				app.view.rouletteView.ResetSpinButton();
				if (app.gameStatus == GameStatus.GAMEPLAY_DEFAULT)
				{
					app.gameStatus = GetMultipliedStatus(GameStatus.GAMEPLAY_ATTACK);
				}
				app.controller.IslandController.GenerateIslandToAttack(app.gameStatus, () =>
				{
					app.model.RouletteModel.rouletteReference.isSpinning = false;
					app.InGamePlayNotify("Attack.Result", slice);
				});
				break;

			case "Steal":
				app.view.rouletteView.ResetSpinButton();
				if (app.gameStatus == GameStatus.GAMEPLAY_DEFAULT)
				{
					app.gameStatus = GetMultipliedStatus(GameStatus.GAMEPLAY_STEAL);
				}
				app.controller.IslandController.GenerateIslandsToSteal(app.gameStatus, () =>
				{
					app.model.RouletteModel.rouletteReference.isSpinning = false;
					app.InGamePlayNotify("Steal.Result", slice);
				});
				break;

			// One shield per bet step; PlayShieldEndEffect gives the wheel back when they are shown.
			case "Shield":
				SoundManager.instance.PlaySoundEffect(AudioNames.Play_WinShield.ToString());
				PlayIconAnimation("shield", slice, app.view.rouletteView.PlayShieldEndEffect);
				break;

			case "MoreSpins":
				PlayIconAnimation("spins", slice);
				app.view.rouletteView.ShowEarnSpinsFromRoulette(_amount);
				app.view.rouletteView.UpdateSpinsValueHUD();
				app.view.rouletteView.ResultFeedback(RouletteView.FeedbackReferences.SpinsResultTiers, _amount, 0f);
				break;

			// Gold1 to Gold6: coins.
			default:
				float _feedbackDelay = 0f;
				if (app.model.RouletteModel.currentMultiplier > 1)
				{
					app.view.rouletteView.ShowMultiplierAnimation(slice);
					// The coins feedback waits as long as the multiplier animation stays shown.
					_feedbackDelay = app.view.rouletteView.multiplierAnimator.GetCurrentAnimatorStateInfo(0).length * 2;
				}
				app.view.rouletteView.ResultFeedback(RouletteView.FeedbackReferences.CashResultTiers, _amount, _feedbackDelay);
				break;
		}
	}

	/// <summary>
	/// The bet's variant of an attack or steal status: x2 adds 1, x3 adds 2 and x5 adds 3, e.g.
	/// GAMEPLAY_ATTACK with x5 gives GAMEPLAY_ATTACK5 (21003).
	/// </summary>
	GameStatus GetMultipliedStatus(GameStatus status)
	{
		switch (app.model.RouletteModel.currentMultiplier)
		{
			case 2:
				return status + 1;
			case 3:
				return status + 2;
			case 5:
				return status + 3;
			default:
				return status;
		}
	}

	/// <summary>
	/// Moves to the next bet up to maxMultiplier, and from the highest back to x1. With a cap of 3:
	/// x1, x2, x3, x1.
	/// </summary>
	void ToggleMultiplier()
	{
		int _nextMultiplier = multipliers[0];

		for (int i = 0; i < multipliers.Length; i++)
		{
			if (multipliers[i] > app.model.RouletteModel.currentMultiplier && multipliers[i] <= app.model.RouletteModel.maxMultiplier)
			{
				_nextMultiplier = multipliers[i];
				break;
			}
		}

		app.model.RouletteModel.currentMultiplier = _nextMultiplier;
	}

	#endregion

	#region Upgrade

	/// <summary>
	/// Spends one CRouletteUpgrade on the server, which raises the wheel's upgrade level; the wheel
	/// then turns to the upgraded gold slice and shows its new value.
	/// </summary>
	void UpgradeRoulette()
	{
		// The slice of the level being left, as wheelUpgradeOrder lists them.
		SliceComponent _sliceToUpgrade = app.model.RouletteModel.GetNextSliceToUpgrade();

		app.view.rouletteView.sliceUpgradeButton.interactable = false;

		UserDB.UpdateRouletteUpgradeNumber(UserResourcesKey.CRouletteUpgrade, (resources, playerStatus, rouletteInfo) =>
		{
			InventoryManager.instance.UpdateAllLocalResources(resources);
			app.model.UserModel.PlayerStatus = playerStatus;
			app.model.UserModel.RouletteType = rouletteInfo.RouletteType;

			// Clamped like the level read at startup.
			app.model.RouletteModel.rouletteUpgradeLevel = Mathf.Min(rouletteInfo.RouletteUpgradeNumber, app.model.RouletteModel.wheelUpgradeOrder.Count - 1);

			app.hudManager.screenNavigationHandler.rouletteHUDHandler.ToggleUpgradeButton(false);
			app.view.rouletteView.StartUpgradeAnimation(_sliceToUpgrade);

			// Offers the next upgrade if one is left; otherwise the touches come back and the
			// check's pending callback runs, such as the island-complete sequence's end.
			app.view.rouletteView.UpdateSliceUpgradeButtonValue(() =>
			{
				app.hudManager.interactionManager.EnableAllTouches();
				app.view.rouletteView.CheckIfUpgradable(false, false);
			});
		});
	}

	#endregion
}
