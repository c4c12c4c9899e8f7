/*
 * Drives the idle-workers screen, with island paging, worker panels and the piggy bank of gold the
 * workers earn. StartIdleScreen builds the scroll and then, in its callback, sets the flow screen,
 * may start the tutorial, opens the worker panel and fills the piggy texts, button and gold
 * sprite. Paging goes through idleScrollManager and rebuilds the worker panel in a timed sequence.
 * Claiming sets isRescuing, which freezes piggy updates until the reset coroutine has slid the
 * gold sprite down and cleared the flag. Whenever the idle feature counts as locked, the piggy
 * texts are left empty and the claim button is disabled.
 */
using I2.Loc;
using Spine.Unity;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class WorkersHUDHandler : MVCElement
{
    public TextMeshProUGUI piggyText;
    public Slider piggyValueSlider;
    public GameObject workersPanel;
    public GameObject bottomHUDs;

    public Image lockerImage;
    public Button claimButton;

    public UnityEngine.UI.Extensions.HorizontalScrollSnap horizontalScroll;

    public IdleWorkersHUDHandler idleWorkersHandler;
    public TextMeshProUGUI piggyMaxValueText;
    public TextMeshProUGUI piggyDailyTotalValueText;
    public SkeletonGraphic moneyCatSpine;
    /// <summary>
    /// Number of the player's island as read from IslandsModel. ResetAfterRescue compares the
    /// scroll page against it.
    /// </summary>
    [SerializeField] public int currentUnlockedIslandNumber;

    public RectTransform goldImage;
    public GameObject goldScale;
    private float goldFinalPosition = -310f; // I tried finding this number some other way, but everything that uses the anchor becomes a decimal value, which massively affects the position of the sprite. So instead I'm just hard-coding it. :(
    /// <summary>
    /// While true, UpdateIdlePiggyValue ignores new values. RescuePiggyBank sets it and
    /// Co_ResetSliders clears it, so the gold sprite is not moved during the slide-down animation.
    /// </summary>
    public bool isRescuing = false;
    public ParticleSystem coinParticles;

    public IdleScrollManager idleScrollManager;

    public bool isEnabled;
    public Animator workersPanelAnimator;

    [HideInInspector]public bool fromIslandComplete = false;
    /// <summary>
    /// Set after the idle tutorial first runs, so it starts at most once per instance.
    /// </summary>
    [HideInInspector]public bool watchedTutorial = false;

    public void StartIdleScreen(Action startCB, bool resetStartingScreen = true)
    {
        fromIslandComplete = false;
        isRescuing = false;
        currentUnlockedIslandNumber = app.model.IslandsModel.PlayerIsland.IslandNumber;

        // Everything in the callback waits for the scroll to be ready. Touches are enabled only
        // there, and startCB runs last.
        idleScrollManager.StartScroll(resetStartingScreen, () =>
        {
            FlowManager.SetScreen(FlowManager.screen.Idle);
            app.hudManager.interactionManager.EnableAllTouches();
            if (moneyCatSpine.gameObject.activeInHierarchy)
            {
                this.ExecuteDelayed<string>(SoundManager.instance.PlaySoundEffect, "Play_Cat_Idle", 1f);
            }
            SoundManager.instance.TransitionAudioSnapshots("My Islands", SoundManager.instance.shortSnapshotTransitionTime);

            // The tutorial starts only when the island meets the idle-workers requirement, no gold
            // is generated yet, the game is in default gameplay, and the tutorial has not run yet.
            // fromIslandComplete was reset above, so it is false here unless the scroll callback
            // runs after something sets it.
            if(app.model.IslandsModel.PlayerIsland.IslandNumber >= Constants.UnlockIslandRequirement.IdleWorkers &&
                IslandsIdleUtils.GetTotalGoldGeneratedPerSecond() <= 0 && 
                app.gameStatus == GameStatus.GAMEPLAY_DEFAULT &&
                !fromIslandComplete && !watchedTutorial) // this is how the default message to disable the gestures is triggered
            {
                SetupIdleTutorial();
                app.hudManager.interactionManager.DisableGestures();
                watchedTutorial = true;
            }

            // A fresh start opens the panel for the player's own island. Otherwise it reopens
            // whichever page the scroll is showing.
            if (resetStartingScreen)
            {
                idleWorkersHandler.OpenIdleWorkerPanel(currentUnlockedIslandNumber);
            }
            else
            {
                idleWorkersHandler.OpenIdleWorkerPanel(idleScrollManager.GetCurrentSliderPage());
            }
            
            InitiateButtonsAndTexts();

            startCB?.Invoke();
        });
    }

    public void ShowWorkersHUD()
    {
        workersPanel.Activate();

    }


    public void HideWorkersHUD()
    {
        piggyText.gameObject.Deactivate();
        workersPanel.Deactivate();
    }


    public void MoveNext()
    {
        // Nothing happens unless the scroll manager reports that it moved, so paging past either
        // end plays no animation or sound.
        if (idleScrollManager.MoveNext())
        {
            IdleIsland idleIsland = idleScrollManager.GetCurrentIdleIsland();
            ActivateWorkersHUD(idleIsland);
            workersPanelAnimator.SetTrigger("MoveNext");

            SoundManager.instance.PlaySoundEffect("Play_TransitionIslands_toRight");
        }
    }

    public void MovePrevious()
    {
        if (idleScrollManager.MovePrevious())
        {
            IdleIsland idleIsland = idleScrollManager.GetCurrentIdleIsland();
            ActivateWorkersHUD(idleIsland);
            workersPanelAnimator.SetTrigger("MovePrevious");

            SoundManager.instance.PlaySoundEffect("Play_TransitionIslands_toLeft");
        }
    }

    /// <summary>
    /// Queues the panel change in a MethodSequencer. A coming-soon island only gets its name text.
    /// For other islands the workers are closed first, then the panel for the page is reopened with
    /// a 0.5 delay.
    /// </summary>
    void ActivateWorkersHUD(IdleIsland idleIsland)
    {
        MethodSequencer ms = new MethodSequencer();
        if (idleIsland.isComingSoon)
        {
            ms.AddToQueue<string>(idleWorkersHandler.SetIslandNameText, "islandNames_comingSoon", 0.4f);
        }
        else
        {
            int i = idleScrollManager.GetCurrentSliderPage();
            ms.AddToQueue(idleWorkersHandler.CloseWorkers, 0);
                    
            // An unlocked island that is not the current one gets its stored worker count. Locked
            // islands and the current island get -1 instead.
            if (!idleIsland.isLocked && !idleIsland.isCurrentIsland)
            {
                int workersNumberOfIsland = app.model.IslandsIdleModel.WorkersPerIslands[i];
                ms.AddToQueue<int, int>(idleWorkersHandler.OpenIdleWorkerPanel, i, workersNumberOfIsland, delay: 0.5f);
            }
            else
            {
                ms.AddToQueue<int, int>(idleWorkersHandler.OpenIdleWorkerPanel, i, -1, delay: 0.5f);
            }
        }

        ms.StartSequence(this);
    }

    public void UpdateIdlePiggyValue(double value)
    {
        if (!isRescuing)
        {
            if (!IsIdleLocked())
            {
                // Text, gold position and claim button are refreshed together, so they always
                // match the same amount.
                piggyText.text = value.ToFormattedString();
                SetGoldPosition();
                CheckButtonActive();
            }
            else
            {
                piggyText.text = String.Empty;
            }
        }
    }

    public int GetCurrentActiveWorkersOnIsland()
    {
        int currentIsland = idleScrollManager.GetCurrentSliderPage();
        // The slider page is used directly as the index into WorkersPerIslands.
        return app.model.IslandsIdleModel.WorkersPerIslands[currentIsland];
    }

    public void WorkerBought()
    {
        int nWorkers = GetCurrentActiveWorkersOnIsland();
        idleWorkersHandler.ActivateHUD(nWorkers);
        foreach (IdleWorker w in idleWorkersHandler.workers)
        {
            w.EnableCoinFX(true);
        }

        // spawn buy star

        this.ExecuteDelayed(idleWorkersHandler.buyWorkersHUDHandler.SpawnStar, 0.75f);

        this.ExecuteDelayed(SoundManager.instance.PlaySoundEffect, "Build_SpawnStar", 0.7f);
        idleWorkersHandler.SpawnWorkerFX(nWorkers);

    }
    

    public void SetPiggyMaxValueText()
    {

        if (!IsIdleLocked())
        {
            string value = app.model.IslandsIdleModel.GetTotalPiggyBankLimit().ToFormattedString();
            piggyMaxValueText.text = Localization.Instance.GetText("map_max") + value;
        }
        else
        {
            piggyMaxValueText.text = string.Empty;
        }
        
    }

    public void SetPiggyDailyTotalValueText()
    {
        if (!IsIdleLocked())
        {
            string value = IslandsIdleUtils.GetTotalGoldGeneratedPerDay().ToFormattedString();
            piggyDailyTotalValueText.text = value + "/" + Localization.Instance.GetText("map_day");
        }
        else
        {
            piggyDailyTotalValueText.text = string.Empty;
        }
        
    }

    public void RescuePiggyBank()
    {

        // Sends the collect notification, then disables the claim button so it can't be pressed
        // again. It becomes usable only after the coroutine clears isRescuing and a later
        // UpdateIdlePiggyValue runs CheckButtonActive.
        app.Notify("collect.piggy.bank");
        isRescuing = true;
        claimButton.interactable = false;


        moneyCatSpine.Initialize(false); // this is to fix an animation/blink bug - it only activates after the claim button is clicked.
        moneyCatSpine.AnimationState.SetAnimation(0, "activate", false);
        moneyCatSpine.AnimationState.AddAnimation(0, "idle", true, 0f);

        SoundManager.instance.PlaySoundEffect("Play_Claim_Gold");
    }


    public void ResetAfterRescue()
    {
        int i = idleScrollManager.GetCurrentSliderPage();
        // Worker slots are refilled only for pages below the player's island number. The gold
        // reset coroutine starts in either case.
        if(i < currentUnlockedIslandNumber)
        {
            int workersNumberOfIsland = app.model.IslandsIdleModel.WorkersPerIslands[i];
            idleWorkersHandler.PopulateHUDSlots(workersNumberOfIsland);
        }

        StartCoroutine(Co_ResetSliders());
    }

    public void HideHUDSOnComplete()
    {

        idleWorkersHandler.gameObject.Deactivate();
        moneyCatSpine.gameObject.Deactivate();
        bottomHUDs.Deactivate();
        goldScale.gameObject.Deactivate();
        this.goldImage.transform.parent.gameObject.Deactivate();
    }

    public void RestoreHUDSAfterComplete()
    {
        bottomHUDs.Activate();
        idleWorkersHandler.gameObject.Activate();
        moneyCatSpine.gameObject.Activate();
        // The gold scale stays hidden here, as in HideHUDSOnComplete; the gold sprite's panel is shown again.
        goldScale.gameObject.Deactivate();
        this.goldImage.transform.parent.gameObject.Activate();
        idleScrollManager.DestroyScroll();
      
        lockerImage.gameObject.Deactivate();
    }


    /// <summary>
    /// The island number is re-read after the scroll manager moves on, and the name text is set 0.8
    /// later using that new number.
    /// </summary>
    public void ActivateNextIsland()
    {
        idleScrollManager.ActivateNextIsland();
        currentUnlockedIslandNumber = app.model.IslandsModel.PlayerIsland.IslandNumber;
        this.ExecuteDelayed<int>(idleWorkersHandler.SetIslandNameText, currentUnlockedIslandNumber, 0.8f);

    }

    /// <summary>
    /// Maps the fill fraction onto the sprite's height, where 0 puts it at goldFinalPosition and 1
    /// at 0. For example, 2500 gold out of a limit of 10000 gives 0.25, so y = -310 + 0.25 × 310 =
    /// -232.5.
    /// </summary>
    public void SetGoldPosition()
    {
        float currentFraction = GetPiggyBankCurrentFraction();
        float goldPosition = Mathf.Lerp(this.goldFinalPosition, 0f, currentFraction);

        this.goldImage.transform.localPosition = Vector3.up * goldPosition;
    }

    #region Private Methods

    void InitiateButtonsAndTexts()
    {
        this.UpdateIdlePiggyValue(app.model.IslandsIdleModel.PiggyBankAmount);
        this.SetPiggyMaxValueText();
        this.SetPiggyDailyTotalValueText();

        CheckButtonActive();
        this.SetGoldPosition();

        idleWorkersHandler.CloseWorkers();

    }


    void CheckButtonActive()
    {

        if(!IsIdleLocked())
        {
            piggyText.transform.parent.gameObject.Activate();

            var piggyBankAmount = app.model.IslandsIdleModel.PiggyBankAmount;
            // The button is enabled only for more than 100 gold, so exactly 100 still cannot be
            // claimed.
            var canClaim = piggyBankAmount > 100d;
            claimButton.interactable = canClaim;
        }
        else
        {
            claimButton.interactable = false;
            lockerImage.gameObject.Activate();
            piggyText.transform.parent.gameObject.Deactivate();
        }
        
    }

    /// <summary>
    /// When unlocked, sets the slider's maximum to the piggy limit. When locked, it fills the
    /// slider to its current maximum and shows the lock image.
    /// </summary>
    void InitiateSlider()
    {
        if (!IsIdleLocked())
        {
            float maxValue = app.model.IslandsIdleModel.GetTotalPiggyBankLimit();
            piggyValueSlider.maxValue = maxValue;
        }
        else
        {
            piggyValueSlider.value = piggyValueSlider.maxValue;
            lockerImage.gameObject.SetActive(true);
        }
        
    }

    IEnumerator Co_ResetSliders()
    {
        float _timer = 0f;
        float _totalTime = 1f;

        float _sliderCurrentValue = piggyValueSlider.value;
        float _speed = 1.5f;

        // A fuller piggy makes the timer grow more slowly, since the rate is 1.5 minus the
        // fraction. A full piggy (1.0) slides for about 2 seconds, and an empty one for about
        // 0.67.
        float _fraction = GetPiggyBankCurrentFraction();

        float _goldCurrentPosition = Mathf.Lerp(this.goldFinalPosition, 0f, _fraction);

        coinParticles.Play();
        while (_timer < _totalTime)
        {
            _timer += Time.deltaTime * (_speed - _fraction);

            // The sprite moves from its current height down to goldFinalPosition. For example, at
            // a fraction of 0.5 it starts at -155 and the timer rises by 1.0 per second, so the
            // slide takes about one second.
            float _newYPos = Mathf.Lerp(_goldCurrentPosition, this.goldFinalPosition, _timer);

            this.goldImage.transform.localPosition = Vector3.up * _newYPos;

            yield return null;


        }

        coinParticles.Stop();
        // Clearing the flag here lets UpdateIdlePiggyValue move the sprite and refresh the button
        // again.
        isRescuing = false;
        
        yield return null;

    }

    float GetPiggyBankCurrentFraction()
    {
        float value = (float)app.model.IslandsIdleModel.PiggyBankAmount;
        float maxValue = app.model.IslandsIdleModel.GetTotalPiggyBankLimit();

        // InverseLerp clamps the result to 0..1, so an amount above the limit still gives 1. A
        // limit of 0 gives 0.
        float fraction = Mathf.InverseLerp(0f, maxValue, value);

        return fraction;
    }

    void SetupIdleTutorial()
    {
        IdleTutorialManager tutorialAsset = Asset.Load<IdleTutorialManager>("Tutorial/pnlIdleTutorialMessages");
        IdleTutorialManager tutorialManager = Instantiate(tutorialAsset, this.gameObject.transform, false);
        tutorialManager.StartIdleTutorial();
    }

    private bool IsIdleLocked()
    {
        // The feature counts as locked only when the island is below the requirement and also
        // generates no gold. An island below the requirement that already earns gold is treated as
        // unlocked.
        return app.model.IslandsModel.PlayerIsland.IslandNumber < Constants.UnlockIslandRequirement.IdleWorkers && IslandsIdleUtils.GetTotalGoldGeneratedPerSecond() <= 0;
    }
    #endregion
}
