/*
 * Drives the roulette wheel's screen: it listens to the static Roulette stop and deceleration
 * events, turns spin-button presses and long holds into spin requests or a locked auto-spin, and
 * keeps the spin counter, refill timer, multiplier and upgrade visuals in step with RouletteModel.
 * Spin requests go out as "roulette.spin" notifications through app.InGamePlayNotify. Results come
 * back through ResultFeedback or PlayShieldEndEffect, which end in EnableRouletteSpin, and that
 * fires SpinRoulette again while the button is locked, closing the auto-spin loop. Tier feedback
 * lists are read from server JSON and kept in static caches shared by every instance.
 * UpdateSliceUpgradeButtonValue sets hasUpgrade and CheckIfUpgradable reads it, so the second only
 * sees what the last finished inventory callback of the first left behind.
 */
using DBData;
using System;
using System.Collections;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class RouletteView : MVCElement
{
      /// <summary>
      /// The member names double as server JSON keys: GetResultTiers passes the value's ToString()
      /// to GetTierFeedbackFromList, so renaming a member changes which list is loaded.
      /// </summary>
      public enum FeedbackReferences
    {
        CashResultTiers,
        SpinsResultTiers
    }
    /// <summary>
    /// The event handlers read the wheel through this field, while most other methods go through
    /// app.model.RouletteModel.
    /// </summary>
    public RouletteModel rouletteModel;

    public AnimationCurve sliceChangeEasing;

    public FXManager rouletteFX;
    public SkeletonGraphic IconsSpine;

    // Spin variables
    public Slider spinCounterSlider;
    public SkeletonGraphic spinCounterSpine;

    public TextMeshProUGUI rouletteSpinTimer, rouletteSpinToEarnOnTimer;
    public GameObject rouletteSpinGroup;
    public Image rouletteSpinTimerBG;
    public RouletteTimerBGColors rouletteTimerBGColors;

    public ResourceEffect earnSpinsImage;

    public CashKingSocialHUD cashKingSocialHUD;

    public Animator skyAnimator;
    public Image spinCounterFrame;
    public Image spinCounterCenter;
    public Image cashKingFrame;
    public SpriteGradientData spriteGradientData;

    // Upgrade
    public Transform parentUpgradeEffect;
    public GameObject upgradeEffectPrefab;
    public GameObject wheelLevelUpText;
    public Animator multiplierAnimator;
    public TextMeshProUGUI sliceMultipliedValue_bot, sliceMultipliedValue_top, sliceMultiplier_bot, sliceMultiplier_top;

    // Spin Counter variables
    public TextMeshProUGUI spins;

    public Button sliceUpgradeButton;
    public GameObject upgradeButtonFrame;

    // New spin button variables
    public bool LockSpins;
    /// <summary>
    /// Seconds the button must stay held after the auto-spin activation animation starts before the
    /// lock engages; the full hold is 0.3 s plus this value.
    /// </summary>
    [HideInInspector] public float holdingMaxTimer;
    /// <summary>
    /// Set on press and cleared on release or reset; HoldingTimerToLock reads it after 0.3 s to
    /// decide whether the press has become a hold.
    /// </summary>
    private bool isHoldingSpinButton = false;
    /// <summary>
    /// While true the button is in auto-spin mode: UnpressSpinButton ignores releases and
    /// EnableRouletteSpin starts the next spin by itself.
    /// </summary>
    [HideInInspector] public bool isSpinButtonLocked = false;
    /// <summary>
    /// True only when the press landed on a stopped wheel, so UnpressSpinButton still plays the
    /// release animation even though that press has since set the wheel spinning.
    /// </summary>
    [HideInInspector] public bool hasPressedSpin;
    private Coroutine holdingRoutine;
    /// <summary>
    /// Callback handed to CheckIfUpgradable; it is kept across calls while an upgrade is pending
    /// and cleared as soon as it runs, so it fires at most once.
    /// </summary>
    private Action wheelUpgradeCB;
    /// <summary>
    /// Written only by UpdateSliceUpgradeButtonValue's inventory callback and read by
    /// CheckIfUpgradable.
    /// </summary>
    private bool hasUpgrade = false;

    /// <summary>
    /// Static, so every RouletteView shares one loaded copy of each tier list until the cache lets
    /// it go.
    /// </summary>
    private static CachableData<System.Collections.Generic.List<TierFeedback>> m_cashTiers = new CachableData<System.Collections.Generic.List<TierFeedback>>();
    private static CachableData<System.Collections.Generic.List<TierFeedback>> m_spinsTiers = new CachableData<System.Collections.Generic.List<TierFeedback>>();

    /// <summary>
    /// The middle-deceleration handler removes itself after firing once; RouletteEndDecelerating
    /// adds it back so it fires again on the next spin.
    /// </summary>
    void OnEnable()
    {
        Roulette.OnRouletteStop += RouletteHasStopped;
        Roulette.OnRouletteStartDeceleration += RouletteIsDecelerating;
        Roulette.OnRouletteWaitForServer += RouletteWaitingServerResponse;
        Roulette.OnRouletteEndDeceleration += RouletteEndDecelerating;
        Roulette.OnRouletteMiddleDeceleration += RouletteMiddleDecelerating;
    }

    void OnDisable()
    {
        Roulette.OnRouletteStop -= RouletteHasStopped;
        Roulette.OnRouletteStartDeceleration -= RouletteIsDecelerating;
        Roulette.OnRouletteWaitForServer -= RouletteWaitingServerResponse;
        Roulette.OnRouletteEndDeceleration -= RouletteEndDecelerating;
        Roulette.OnRouletteMiddleDeceleration -= RouletteMiddleDecelerating;
    }

    public void PlaySkyMovementAnimation()
    {
         skyAnimator.SetTrigger("moveSky");
    }

    public void StartSkyLoopAnimation()
    {
         skyAnimator.SetTrigger("moveSkyLoopStart");
    }

    public void StopSkyLoopAnimation()
    {
         skyAnimator.SetTrigger("moveSkyLoopEnd");
    }

    /// <summary>
    /// Clearing isRouletteAcelerating re-arms RouletteIsDecelerating for the next spin.
    /// </summary>
    private void RouletteHasStopped()
    {
        app.InGamePlayNotify("roulette.Stopped", rouletteModel.rouletteReference.currentSliceComponent);
        rouletteModel.isRouletteAcelerating = false;
    }

    private void RouletteWaitingServerResponse()
    {
        // Unlike the stop notification, the slice goes in the third argument here, with null in
        // the second.
        app.InGamePlayNotify("roulette.waiting", null, rouletteModel.rouletteReference.currentSliceComponent);
    }

    /// <summary>
    /// Checks unlocks from the highest level down and sets maxMultiplier to the best one reached
    /// (5, 3 or 2). The "roulette.toggle" handler runs between reading previousMultiplier and
    /// reading currentMultiplier, so the press animation is named from the before and after values,
    /// e.g. "press_x2 to x3".
    /// </summary>
    public void ToggleMultiplier()
    {
        // Each unlocked branch also needs an idle wheel and no touch blocker; if either fails,
        // control falls through to the fail branch at any island level.
        if (!app.model.RouletteModel.rouletteReference.isSpinning && !app.hudManager.interactionManager.touchBlocker.activeSelf && app.model.IslandsModel.PlayerIsland.IslandNumber >= Constants.UnlockIslandRequirement.Multiplier5)
        {
            int previousMultiplier = app.model.RouletteModel.currentMultiplier;
            app.model.RouletteModel.maxMultiplier = 5;
            app.InGamePlayNotify("roulette.toggle", this);
            app.view.deckView.SetMultiplierAnimation(0, string.Format("press_x{0} to x{1}", previousMultiplier, app.model.RouletteModel.currentMultiplier), false);            
            app.view.deckView.AddMultiplierAnimation(0, string.Format("idle_x{0}", app.model.RouletteModel.currentMultiplier), false, 0f);
        }
        else if (!app.model.RouletteModel.rouletteReference.isSpinning && !app.hudManager.interactionManager.touchBlocker.activeSelf && app.model.IslandsModel.PlayerIsland.IslandNumber >= Constants.UnlockIslandRequirement.Multiplier3)
        {
            int previousMultiplier = app.model.RouletteModel.currentMultiplier;
            app.model.RouletteModel.maxMultiplier = 3;
            app.InGamePlayNotify("roulette.toggle", this);
            app.view.deckView.SetMultiplierAnimation(0, string.Format(  "press_x{0} to x{1}", previousMultiplier, app.model.RouletteModel.currentMultiplier), false);
            app.view.deckView.AddMultiplierAnimation(0, string.Format("idle_x{0}", app.model.RouletteModel.currentMultiplier), false, 0f);
        }
        else if (!app.model.RouletteModel.rouletteReference.isSpinning && !app.hudManager.interactionManager.touchBlocker.activeSelf && app.model.IslandsModel.PlayerIsland.IslandNumber >= Constants.UnlockIslandRequirement.Multiplier2)
        {
            int previousMultiplier = app.model.RouletteModel.currentMultiplier;
            app.model.RouletteModel.maxMultiplier = 2;
            app.InGamePlayNotify("roulette.toggle", this);
            app.view.deckView.SetMultiplierAnimation(0, string.Format("press_x{0} to x{1}", previousMultiplier, app.model.RouletteModel.currentMultiplier), false);
            app.view.deckView.AddMultiplierAnimation(0, string.Format("idle_x{0}", app.model.RouletteModel.currentMultiplier), false, 0f);
        }
        else
        {
            // Reached when the wheel is spinning, touches are blocked or the island is below the
            // Multiplier2 unlock; the cap drops to 1 and only the fail animation plays, with no
            // toggle notification.
            app.model.RouletteModel.maxMultiplier = 1;            
            app.view.deckView.SetMultiplierAnimation(0, string.Format("press_x{0} fail", app.model.RouletteModel.currentMultiplier), false);
            app.view.deckView.AddMultiplierAnimation(0, string.Format("idle_x{0}", app.model.RouletteModel.currentMultiplier), false, 0f);
        }
        // The warning shows only for a locked feature, not when the toggle was refused because the
        // wheel was busy.
        if (app.model.IslandsModel.PlayerIsland.IslandNumber < Constants.UnlockIslandRequirement.Multiplier2)
        {
            app.view.deckView.ShowMultiplierWarning();
        }

        // The click sound plays only while the multiplier spine is visible, whichever branch ran.
        if (app.view.deckView.multiplierSpine.gameObject.activeSelf)
            SoundManager.instance.PlaySoundEffect(AudioNames.Play_ButtonPressGeneric.ToString());
    }

    /// <summary>
    /// Lazily loads each tier list the first time the cache holds no list and serves the cached
    /// list after that. Any other enum value returns the cash cache as it stands, without loading
    /// it.
    /// </summary>
    public List<DBData.TierFeedback> GetResultTiers(FeedbackReferences resultFeedback)
    {
        switch (resultFeedback)
        {
            case FeedbackReferences.CashResultTiers:

                if (m_cashTiers.Item == null)
                {
                    m_cashTiers.Cache(ExpireTime.TenMinutes, GetTierFeedbackFromList(resultFeedback.ToString()));
                }
                return m_cashTiers.Item;
            case FeedbackReferences.SpinsResultTiers:

                if (m_spinsTiers.Item == null)
                {
                    m_spinsTiers.Cache(ExpireTime.TenMinutes, GetTierFeedbackFromList(resultFeedback.ToString()));
                }
                return m_spinsTiers.Item;
            default:
                return m_cashTiers.Item;
        }
        
    }

    /// <summary>
    /// Builds one TierFeedback per key of the server JSON object, appended in the order the
    /// dictionary's keys enumerate; no sorting happens here.
    /// </summary>
    private List<TierFeedback> GetTierFeedbackFromList(string tiersRef)
    {
        List<TierFeedback> _resultTiers = new List<TierFeedback>();
        Dictionary<string, JSONObject> _resultObjects = app.serverJsonManager.GetDicionaryOfJSONObject(tiersRef);
        foreach (string _key in _resultObjects.Keys)
        {
            TierFeedback _result = TierFeedback.FromJson(_resultObjects[_key].ToString());
            _resultTiers.Add(_result);
        }
        return _resultTiers;
    }

    /// <summary>
    /// Picks the last tier, in list order, whose TierValue is at or below value: with tiers 0, 100
    /// and 1000 and a value of 250, the loop ends on the 100 tier. If no tier matches, a freshly
    /// constructed TierFeedback is used. Its OtherFX play at once, while ResultFX and the pet
    /// animation wait delayAnimation seconds.
    /// </summary>
    public void ResultFeedback(FeedbackReferences tiersRef, int value, float delayAnimation)
    {        
        List<TierFeedback> resultTiers = GetResultTiers(tiersRef);
        DBData.TierFeedback currentTier = new DBData.TierFeedback();
        for (int i = 0; i < resultTiers.Count; i++)
        {
            if (value >= resultTiers[i].TierValue)
                currentTier = resultTiers[i];
        }

        if (currentTier.OtherFX.Count > 0)
        {
            for (int i = 0; i < currentTier.OtherFX.Count; i++)
            {
                app.view.rouletteView.rouletteFX.PlayFX(currentTier.OtherFX[i]);
            }
        }

        if (!string.IsNullOrEmpty(currentTier.ResultFX))
        {
            this.ExecuteDelayed(() =>
            {
                FeedbackExecute(currentTier.ResultFX, currentTier.AudioName);
            }, delayAnimation);
        }

        if (!string.IsNullOrEmpty(currentTier.PetAnimation))
        {
            this.ExecuteDelayed(() =>
            {
                app.view.petView.SetPetAnimation(currentTier.PetAnimation, 0);
            }, delayAnimation);
        }
    }

    /// <summary>
    /// Plays the tier's FX and sound and refreshes the gold display. In gameplay, touches and the
    /// spin button come back after 2 s, the same delay given to CheckOutOfSpins. In earlier states
    /// the spin is re-enabled at once and touches are left as they are.
    /// </summary>
    private void FeedbackExecute(string fx, string audio)
    {
        app.view.rouletteView.PlayFX(fx);
        SoundManager.instance.PlaySoundEffect(audio);
        app.hudManager.upperHUDHandler.UpdateGold(0, 0.55f);

        if (app.gameStatus >= GameStatus.GAMEPLAY_DEFAULT)
        {
            this.ExecuteDelayed(() =>
            {
                app.hudManager.interactionManager.EnableAllTouches();
                app.view.rouletteView.EnableRouletteSpin();
            }, 2);
            app.controller.rouletteController.CheckOutOfSpins(null, 2f);
        }
        else
        {
            app.view.rouletteView.EnableRouletteSpin();
        }
    }
    #region New Spin button
    /// <summary>
    /// Resets the hold flags before anything else so a new hold starts clean. The hold timer starts
    /// only on an idle wheel, but SpinRoulette is always called, so a press on a busy wheel takes
    /// its push-fail path.
    /// </summary>
    public void PressSpinButton()
    {
        if (app.hudManager.interactionManager.touchBlocker.activeSelf == false)
        {
            isHoldingSpinButton = true;
            isSpinButtonLocked = false;
            hasPressedSpin = false;
            app.view.deckView.ToggleHoldText(false);
            app.view.deckView.SetDeckAnimation(0, "spinButton_idle_to_pressed", false);
            if (!app.model.RouletteModel.rouletteReference.isSpinning)
            {                
                holdingRoutine = StartCoroutine(HoldingTimerToLock());
                hasPressedSpin = true;
            }

            SpinRoulette(true);
        }
    }

    /// <summary>
    /// A locked button ignores releases entirely. Stopping holdingRoutine before it locks is what
    /// cancels an auto-spin that was still charging.
    /// </summary>
    public void UnpressSpinButton()
    {
        if (!isSpinButtonLocked && app.hudManager.interactionManager.touchBlocker.activeSelf == false)
        {
            SoundManager.instance.StopLoopingFX("Play_AutoSpinLoop");
            isHoldingSpinButton = false;
            if (holdingRoutine != null)
            {
                StopCoroutine(holdingRoutine);
                SoundManager.instance.StopSFX("Play_AutoSpinActivation");
            }
            if (!app.model.RouletteModel.rouletteReference.isSpinning || hasPressedSpin)
            {
                this.ExecuteDelayed(app.view.deckView.ToggleHoldText, true, 0.2f);
                app.view.deckView.SetDeckAnimation(0, "spinButton_pressed_to_unpressed", false);
                SoundManager.instance.PlaySoundEffect("Play_SpinButtonPressUp");
            }
        }
    }

    /// <summary>
    /// Hold-to-lock timeline, only in GAMEPLAY_DEFAULT with AutoSpin unlocked: at 0.3 s the
    /// activation animation starts if the button is still held, the lock engages holdingMaxTimer
    /// seconds later, and the looping auto animation follows 0.2 s after that. With holdingMaxTimer
    /// = 1 the lock engages 1.3 s after the press. A release before then stops this routine from
    /// UnpressSpinButton.
    /// </summary>
    private IEnumerator HoldingTimerToLock()
    {
        if (app.gameStatus == GameStatus.GAMEPLAY_DEFAULT && app.model.IslandsModel.PlayerIsland.IslandNumber >= Constants.UnlockIslandRequirement.AutoSpin)
        {
            yield return new WaitForSeconds(0.3f);
            if (isHoldingSpinButton)
            {
                SoundManager.instance.PlaySoundEffect("Play_AutoSpinActivation");
                app.view.deckView.SetDeckAnimation(0, "spinButton_pressed_to_auto", false);
                yield return new WaitForSeconds(holdingMaxTimer);
                isSpinButtonLocked = true;
                yield return new WaitForSeconds(.2f);
                app.view.deckView.SetDeckAnimation(0, "spinButton_auto", true);
                SoundManager.instance.PlaySoundEffect("Play_AutoSpinLoop");
            }
        }
    }

    /// <summary>
    /// Stops any pending hold timer first, so a half-finished hold cannot lock the button after the
    /// reset.
    /// </summary>
    public void ResetSpinButton()
    {
        if (holdingRoutine != null)
        {
            StopCoroutine(holdingRoutine);
        }

        // When touches are free, a locked button gets one more press. PressSpinButton clears the
        // lock and sends a further spin request, and any hold timer it starts finds
        // isHoldingSpinButton false at 0.3 s and ends without locking.
        if (isSpinButtonLocked)
        {
            PressSpinButton();
        }

        isSpinButtonLocked = false;
        isHoldingSpinButton = false;

        SoundManager.instance.StopLoopingFX("Play_AutoSpinLoop");
    }
    #endregion

    public void SpinRoulette(bool checkTouch)
    {
        // Only an idle wheel, at or below GAMEPLAY_DEFAULT, can start a spin. A press while it is
        // busy and touches are free plays the push-fail animation instead.
        if (app.model.RouletteModel.rouletteReference.isSpinning == false && app.gameStatus <= GameStatus.GAMEPLAY_DEFAULT)
        {
            // checkTouch false lets the auto-spin restart from EnableRouletteSpin go through
            // without checking the touch blocker.
            if (checkTouch == false || (checkTouch && app.hudManager.interactionManager.touchBlocker.activeSelf == false))
            {
                SoundManager.instance.PlaySoundEffect(AudioNames.Play_SpinButtonPressDown.ToString());
                app.InGamePlayNotify("roulette.spin", this);
                app.view.deckView.deckFX.PlayFXOnScene("SpinButtonPress");

                // In auto-spin the press plays the activation animation, then settles back into
                // the looping auto state.
                if (isSpinButtonLocked == true)
                {
                    app.view.deckView.SetDeckAnimation(0, "spinButton_auto_activated", false);
                    app.view.deckView.AddDeckAnimation(0, "spinButton_auto", true, 0f);
                }
            }
        }
        else if (app.hudManager.interactionManager.touchBlocker.activeSelf == false)
        {
            // The busy-wheel branch plays the push-fail animation and restores the hold hint text
            // after 0.2 s.
            this.ExecuteDelayed(app.view.deckView.ToggleHoldText, true, 0.2f);
            SoundManager.instance.PlaySoundEffect(AudioNames.Play_ButtonPressGeneric.ToString());
            app.view.deckView.SetDeckAnimation(0, "spinButton_pushFail", false);
            app.view.deckView.AddDeckAnimation(0, "spinButton_idle", true, 0f);
        }
    }

    /// <summary>
    /// isRouletteAcelerating works here as a "deceleration already handled" guard. It is set here
    /// and cleared in RouletteHasStopped, so the notification and the particle kill happen once per
    /// spin.
    /// </summary>
    public void RouletteIsDecelerating()
    {
        if (rouletteModel.isRouletteAcelerating == false)
        {
            app.InGamePlayNotify("roulette.Decelerating", rouletteModel.rouletteReference.currentSliceComponent);

            rouletteModel.isRouletteAcelerating = true;
            FX spinWheelFX = rouletteFX.GetFXByName("SpinWheel");
            // The SpinWheel entry's parent is pointed at its scene instance before
            // KillParentParticles, which is handed that entry.
            spinWheelFX.parent = spinWheelFX.particleOnScene;
            rouletteFX.KillParentParticles(spinWheelFX);
        }
    }
    
    public void RouletteEndDecelerating()
    {
        Roulette.OnRouletteMiddleDeceleration += RouletteMiddleDecelerating;
    }

    public void RouletteMiddleDecelerating()
    {
        SoundManager.instance.StopLoopingFX(AudioNames.Play_WheelLoop.ToString());
        SoundManager.instance.PlaySoundEffect("Play_WheelSlowDown");
        Roulette.OnRouletteMiddleDeceleration -= RouletteMiddleDecelerating;
    }

    /// <summary>
    /// GoToSlice is given InstantiateRouletteUpgradeFX as its callback, which reads
    /// currentSliceComponent, so the effect lands on whatever slice the wheel stops at.
    /// </summary>
    public void StartUpgradeAnimation(SliceComponent sliceToUpgrade)
    {
        // Go to upgrade slice
        app.model.RouletteModel.rouletteReference.GoToSlice(sliceToUpgrade, InstantiateRouletteUpgradeFX);

    }

    /// <summary>
    /// Show this way only multiplier animation
    /// </summary>
    public void ShowMultiplierAnimation(SliceComponent slice)
    {
        SoundManager.instance.PlaySoundEffect("Play_2xGold");
        multiplierAnimator.gameObject.Activate();
        // Passes the slice label's character count to the animator.
        multiplierAnimator.SetInteger("characters", slice.sliceTextComponent.text.Length);
        // Top and bottom texts carry the same product, e.g. a 500 slice at x3 shows 1500 and "x3".
        sliceMultipliedValue_bot.text = NumberFormatter.ToFormattedString(slice.GetSliceIntValue() * app.model.RouletteModel.currentMultiplier, true);
        sliceMultipliedValue_top.text = NumberFormatter.ToFormattedString(slice.GetSliceIntValue() * app.model.RouletteModel.currentMultiplier, true);
        sliceMultiplier_bot.text = string.Format("<size=26>x</size>{0}", app.model.RouletteModel.currentMultiplier);
        sliceMultiplier_top.text = string.Format("<size=26>x</size>{0}", app.model.RouletteModel.currentMultiplier);
        multiplierAnimator.SetTrigger("multiply");
        slice.sliceAnimator.SetTrigger("multiply");
        // The hide delay is twice the length of the animator's current layer-0 state at the moment
        // of the call.
        this.ExecuteDelayed(() =>
        {
            multiplierAnimator.gameObject.Deactivate();
        }, multiplierAnimator.GetCurrentAnimatorStateInfo(0).length * 2);
    }
	
    /// <summary>
    /// Spawns the upgrade effect under the slice text, lifts it 1.05 world units, refreshes slice
    /// values 2.25 s later and destroys the effect after 10 s.
    /// </summary>
    public void InstantiateRouletteUpgradeFX()
    {
            SliceComponent sliceToUpgrade = app.model.RouletteModel.rouletteReference.currentSliceComponent;

            GameObject upgradeEffect = GameObject.Instantiate(Asset.Load<GameObject>("UpgradeSpineFX"), sliceToUpgrade.sliceTextRect.transform, false);
            upgradeEffect.transform.position += Vector3.up * 1.05f;
            this.ExecuteDelayed(ChangeUpgradedSliceValue, sliceToUpgrade, 2.25f);
            Destroy(upgradeEffect, 10);
    }

    void ChangeUpgradedSliceValue(SliceComponent sliceToUpgrade)
    {
        app.model.RouletteModel.FillRouletteSliceValue();
    }

    #region Spin Spine

    /// <summary>
    /// The slider maximum is set before the values so the tween in SmoothSliderValueChange targets
    /// the right range.
    /// </summary>
    public void SetUpSpinCounterSlider()
    {
        spinCounterSlider.maxValue = app.model.RouletteModel.rouletteMaxSpins;
		UpdateSpinsValueHUD();
    }

    /// <summary>
    /// The spin count arrives through an inventory callback. Outside startup and island-complete,
    /// it is taken as is and tmpSpins is reset. Otherwise tmpSpins is subtracted: 12 in inventory
    /// with 2 held back gives 10. The label is capped at the maximum, so 60 spins with a maximum of
    /// 50 reads "50/50".
    /// </summary>
    public void UpdateSpinsValueHUD(bool isUnlocking = false)
    {
        if (isUnlocking)
        {
            LockSpins = false;
        }
        InventoryManager.instance.GetResource(UserResourcesKey.Spins, DActionExtension.addAction<double>(this, spinsValue =>
        {
            if (!app.StartupRunning && app.gameStatus != GameStatus.ISLAND_COMPLETE)
            {
                app.model.RouletteModel.SpinsLeft = (int)spinsValue;
                app.model.RouletteModel.tmpSpins = 0;
            }
            else
            {
                app.model.RouletteModel.SpinsLeft = (int)spinsValue - app.model.RouletteModel.tmpSpins;
            }
            spins.text = (Math.Min(app.model.RouletteModel.SpinsLeft, app.model.RouletteModel.rouletteMaxSpins)) + "/" + app.model.RouletteModel.rouletteMaxSpins;
            app.view.rouletteView.UpdateRouletteTimer((float)app.model.RouletteModel.secondsPassed);
            UpdateSpinCounterValue();
        }), true);
    }

    /// <summary>
    /// VIP players see the refill as two equal integer halves, the second 2 s after the first: 6
    /// spins show as 3 and then 3.
    /// </summary>
    public void UpdateSpinsHUDByTime(int spinsToFill)
    {
        if (spinsToFill > 0)
        {
            if(app.controller.subscriptionController.IsVIP)
            {
                app.view.rouletteView.ShowEarnSpinsFromRoulette(spinsToFill / 2);
                this.ExecuteDelayed(ShowEarnSpinsFromRoulette, spinsToFill / 2, 2.0f);
            }
            else
                app.view.rouletteView.ShowEarnSpinsFromRoulette(spinsToFill);
        }
    }

    /// <summary>
    /// LockSpins stays true for the 2.2 s animation, so UpdateRouletteTimer leaves the timer alone
    /// until the delayed UpdateSpinsValueHUD(true) clears it.
    /// </summary>
    public void FillSpins(int amount)
    {
        // 1. mostrar a fatia
        float animationTime = 2.2f;

        app.view.rouletteView.LockSpins = true;

        Roulette roulette = app.model.RouletteModel.rouletteReference;

        roulette.SetToSlice(roulette.GetSliceByName("MoreSpins"));

        app.controller.rouletteController.PlayIconAnimation("spins");

        //2. spin fx
        rouletteFX.PlayFX("EarnSpins");
        SoundManager.instance.PlaySoundEffect(AudioNames.Play_SpinsFill.ToString());
        this.ExecuteDelayed(app.view.rouletteView.ShowEarnSpinsFromRoulette, amount, animationTime);

        //3. atualiza texto e timer
        this.ExecuteDelayed(app.hudManager.upperHUDHandler.UpdateMainTexts, animationTime);
        this.ExecuteDelayed(app.view.rouletteView.UpdateSpinsValueHUD, true, animationTime);
    }

    /// <summary>
    /// Each call starts its own slider tween toward SpinsLeft and replays the counter spine.
    /// </summary>
    public void UpdateSpinCounterValue()
    {
        StartCoroutine(SmoothSliderValueChange(app.model.RouletteModel.SpinsLeft));
        AnimateSpinCounter();
    }

    /// <summary>
    /// Lerps from the slider's value at start toward newValue, with time running at 1.5x speed, so
    /// the tween lasts about 0.67 s. The final assignment lands exactly on newValue, whatever the
    /// last frame's step was.
    /// </summary>
    IEnumerator SmoothSliderValueChange(float newValue)
    {
        float _currentValue = spinCounterSlider.value;
        float _time = 0;
        while (_time < 1.0f)
        {
            float _crescentValue = Mathf.Lerp(_currentValue, newValue, _time);
            _time += Time.deltaTime * 1.5f;
            spinCounterSlider.value = _crescentValue;
            yield return null;
        }
        spinCounterSlider.value = newValue;
    }

    #endregion

    /// <summary>
    /// Shows one shield per multiplier level. The first appears at once; for x3, two more "shield"
    /// animations are queued, the spine speeding up by 0.5 per step until the last one resets it to
    /// 1 and finishes. Each ShowNextShield that returns false adds one spin to give back.
    /// </summary>
    public void PlayShieldEndEffect(TrackEntry entry)
    {
        int _amount = (app.model.RouletteModel.currentMultiplier - 1);
        int _amountReturned = 0;
        SoundManager.instance.PlaySoundEffect(AudioNames.Play_ShieldHUD.ToString());
        _amountReturned += app.hudManager.upperHUDHandler.ShowNextShield() == true ? 0 : 1;

        if (_amount > 0)
        {
            IconsSpine.timeScale += 0.5f;
            IconsSpine.AnimationState.ClearTracks();

            for (int i = 0; i < _amount; i++)
            {
                // Copying i gives each completion callback its own index, so only the last one
                // finishes the effect.
                int _tempI = i;
                IconsSpine.AnimationState.AddAnimation(0, "shield", false, 0).Complete += delegate (TrackEntry track)
                {
                    SoundManager.instance.PlaySoundEffect(AudioNames.Play_ShieldHUD.ToString());
                    _amountReturned += app.hudManager.upperHUDHandler.ShowNextShield() == true ? 0 : 1;
                    if (_tempI < _amount - 1)
                        IconsSpine.timeScale += 0.5f;
                    else
                    {
                        IconsSpine.timeScale = 1f;
                        FinishShieldEffect(_amountReturned);
                    }
                };
            }
        }
        else
            FinishShieldEffect(_amountReturned);
    }

    /// <summary>
    /// Re-enables touches only in gameplay, then frees the wheel and either returns the counted
    /// spins or checks whether the player has run out.
    /// </summary>
    private void FinishShieldEffect(int spinsBack)
    {
        if (app.gameStatus >= GameStatus.GAMEPLAY_DEFAULT)
            app.hudManager.interactionManager.EnableAllTouches();
        EnableRouletteSpin();
        if (spinsBack > 0)
        {
            app.controller.rouletteController.GiveSpinsBack(spinsBack);
        }
        else
            app.controller.rouletteController.CheckOutOfSpins();
    }

    /// <summary>
    /// isSpinning is cleared first because SpinRoulette refuses to start while it is true; a locked
    /// button then chains straight into the next spin.
    /// </summary>
    public void EnableRouletteSpin()
    {
        app.model.RouletteModel.rouletteReference.isSpinning = false;
        
        if (app.view.rouletteView.isSpinButtonLocked)
        {
            SpinRoulette(false);
        }
        else
            this.ExecuteDelayed(app.view.deckView.ToggleHoldText, true, 0.2f);
    }

    public void AnimateSpinCounter()
    {
        // The spine is re-initialised before setting tracks, so "movement" plays from the start
        // and then settles into "idle".
        spinCounterSpine.Initialize(false);
        spinCounterSpine.AnimationState.SetAnimation(0, "movement", false);
        spinCounterSpine.AnimationState.AddAnimation(0, "idle", false, 0f);
        app.hudManager.sceneFXManager.PlayFXOnScene("SpinFluidFX");
    }

    public void PlayFX(string fxName)
    {
        rouletteFX.PlayFX(fxName);
    }

    public void PlaySpinFX()
    {
        PlayFX("SpinWheel");
    }
    /// <summary>
    /// Updating the roulette timer.
    /// </summary>
    /// <param name="value"></param>
    public void UpdateRouletteTimer(float value)
    {
        // Three cases once in gameplay. Below the maximum, the countdown shows as minutes and
        // seconds: 125 s gives "02:05", and since minutes come from TotalMinutes, 3700 s gives
        // "61:40". Alongside it shows the per-refill gain, doubled for VIP. At the maximum it
        // shows the localised full text. Above it, only the count over the maximum shows: maximum
        // 50 with 53 left shows "3". While LockSpins is true in gameplay, nothing is changed.
        if (app.gameStatus < GameStatus.GAMEPLAY_DEFAULT)
        {
            // Before GAMEPLAY_DEFAULT the whole timer group is hidden, whatever LockSpins is.
            rouletteSpinToEarnOnTimer.gameObject.Deactivate();
            rouletteSpinGroup.Deactivate();    
            rouletteSpinTimer.gameObject.Deactivate();
        }
        else if(LockSpins == false)
        {
            if (app.model.RouletteModel.SpinsLeft < app.model.RouletteModel.rouletteMaxSpins)
            {
                rouletteSpinToEarnOnTimer.gameObject.Activate();
                rouletteSpinGroup.Activate();
                rouletteSpinTimer.gameObject.Activate();
                TimeSpan _timerSpan = TimeSpan.FromSeconds(value);
                string _timer = string.Format("{0:D2}:{1:D2}", (int)_timerSpan.TotalMinutes, _timerSpan.Seconds);
                rouletteSpinTimer.text = _timer;
                rouletteSpinToEarnOnTimer.text = "+" + app.model.RouletteModel.rouletteWinsPerSlice * (app.controller.subscriptionController.IsVIP == true ? 2 : 1);
            }
            else if (app.model.RouletteModel.SpinsLeft == app.model.RouletteModel.rouletteMaxSpins)
            {
                rouletteSpinTimer.text = Localization.Instance.GetText("wheel_spinsFull");
                rouletteSpinToEarnOnTimer.gameObject.Deactivate();   
                rouletteSpinGroup.Deactivate();
                rouletteSpinTimer.gameObject.Activate();
            }
            else
            {
                rouletteSpinTimer.gameObject.Deactivate();
                rouletteSpinGroup.Activate();
                rouletteSpinToEarnOnTimer.gameObject.Activate();
                rouletteSpinToEarnOnTimer.text = Mathf.Abs((app.model.RouletteModel.rouletteMaxSpins - app.model.RouletteModel.SpinsLeft)).ToString();
            }
        }
    }


    public void SetTimerBGColor()
    {
        // One colour per world, indexed like the "world" + IslandNumber sprite bundles.
        rouletteSpinTimerBG.color = rouletteTimerBGColors.GetCurrentColor(app.model.IslandsModel.PlayerIsland.IslandNumber);
    }

    public void GetCashKing()
    {
        // The live leaderboard king is fetched only after the tutorial steal step. Before that,
        // GetDummyCashKing supplies a tutorial one.
        if (app.gameStatus > GameStatus.TUTORIAL_SLICE_STEAL)
            SocialManager.instance.GetCashKing(FillCashKingSocialInfo, true);
    }

    /// <summary>
    /// Acts only in tutorial states, the complement of GetCashKing's condition, so at most one of
    /// the two fills the HUD for a given status.
    /// </summary>
    public void GetDummyCashKing(SocialUser socialUser)
    {
        if (app.gameStatus <= GameStatus.TUTORIAL_SLICE_STEAL)
        {
            var tempCashKing = SocialManager.instance.GetTutorialCashKing(socialUser);
            FillCashKingSocialInfo(tempCashKing);
        }
    }


    public void FillCashKingSocialInfo(CashKing cashKing)
    {
        // Vincular os dados que virao do server ao proximo cashking
        cashKingSocialHUD.SetupNextCashKing(cashKing);
    }

    /// <summary>
    /// The earned-spins icon is created with the spin counter's centre as its target.
    /// </summary>
    public void ShowEarnSpinsFromRoulette(int amount)
    {
        earnSpinsImage.CreateAndShowEarnResourceIcon(UserResourcesKey.Spins, amount, app.view.rouletteView.spinCounterCenter.transform, new Vector3(13, 1, 90));
    }

    /// <summary>
    /// Loads the "world" + island bundle on app's coroutine runner rather than this component's.
    /// Null entries are skipped, the two slice sprites are collected and the cash king frame is
    /// replaced. The callback runs only after the sprites and gradient are applied.
    /// </summary>
    public void SetRouletteSpritePerWorld(Action callback = null)
    {
        var _playingIsland = app.model.IslandsModel.PlayerIsland.IslandNumber;
        app.StartCoroutine(AssetsManager.instance.GetAllSpritesFromBundle("world" + (_playingIsland), _rouletteSprites =>
         {
             var _sliceSprites = new List<Sprite>();
             for (int i = 0; i < _rouletteSprites.Length; i++)
             {
                 if (_rouletteSprites[i])
                 {
                     if (_rouletteSprites[i].name == "slice_a" || _rouletteSprites[i].name == "slice_b")
                     {
                         _sliceSprites.Add(_rouletteSprites[i]);
                     }
                     else if (_rouletteSprites[i].name == "cashkingFrame")
                     {
                         cashKingFrame.sprite = _rouletteSprites[i];
                     }
                 }

             }

             SetRouletteSliceSprites(_sliceSprites);
             spriteGradientData.SetMaterialData(1);

             if (callback != null)
                 callback();


         }));
    }

    /// <summary>
    /// Even-indexed slices get the first collected sprite and odd ones the second, in whatever
    /// order the bundle returned them, so both must have been found.
    /// </summary>
    void SetRouletteSliceSprites(List<Sprite> sliceSprites)
    {
        var rouletteSlices = app.model.RouletteModel.rouletteReference.rouletteSlicesList;
        for (int i = 0; i < rouletteSlices.Count; i++)
        {
            if (i % 2 == 0)
                rouletteSlices[i].ChangeSliceBodyImage(sliceSprites[0]);
            else
                rouletteSlices[i].ChangeSliceBodyImage(sliceSprites[1]);
        }
    }

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so forceCheck alone is enough; otherwise it needs
    /// gameplay, the roulette screen open, and either no queue or a startup call. With an upgrade
    /// pending, touches are blocked and the button shows after 1.5 s while the callback is kept.
    /// Without one, the callback runs once and is cleared. Outside these conditions it runs right
    /// away.
    /// </summary>
    public void CheckIfUpgradable(bool isStartup = false, bool forceCheck = false, Action upgradeCB = null)
    {

        if (upgradeCB != null)
            wheelUpgradeCB = upgradeCB;

        if (forceCheck || app.gameStatus == GameStatus.GAMEPLAY_DEFAULT && FlowManager.CurrentOpenedScreen == FlowManager.screen.Roulette.ToString() && (!app.HasQueue || isStartup))
        {
            if (hasUpgrade)
            {
                app.hudManager.interactionManager.DisableAllTouches();
                sliceUpgradeButton.interactable = true;

                this.ExecuteDelayed(() => { app.hudManager.screenNavigationHandler.rouletteHUDHandler.ToggleUpgradeButton(hasUpgrade); }, 1.5f);
            }
            else
            {
                if (wheelUpgradeCB != null)
                {
                    wheelUpgradeCB();
                    wheelUpgradeCB = null;
                };
                app.hudManager.screenNavigationHandler.rouletteHUDHandler.ToggleUpgradeButton(hasUpgrade);
            }
        }
        else if (wheelUpgradeCB != null)
        {
            wheelUpgradeCB();
            wheelUpgradeCB = null;
        }
    }

    /// <summary>
    /// hasUpgrade is true only on the roulette screen, with at least one upgrade owned and a
    /// further level in wheelUpgradeOrder. With 5 entries, level 3 passes (4 &lt; 5) and level 4
    /// does not. updateCB runs after hasUpgrade is set, so a CheckIfUpgradable chained there sees
    /// the fresh value.
    /// </summary>
    public void UpdateSliceUpgradeButtonValue(System.Action updateCB = null)
    {
        InventoryManager.instance.GetResource(UserResourcesKey.CRouletteUpgrade, value =>
        {
            var _value = value.ToString();
            sliceUpgradeButton.SetButtonText(_value);

            if (FlowManager.CurrentOpenedScreen == FlowManager.screen.Roulette.ToString())
            {
                if (value > 0 && app.model.RouletteModel.rouletteUpgradeLevel + 1 < app.model.RouletteModel.wheelUpgradeOrder.Count)
                {
                    hasUpgrade = true;
                }
                else
                    hasUpgrade = false;
            } else
                hasUpgrade = false;

            if (updateCB != null)
            {
                updateCB();
            }
        });
    }
}
