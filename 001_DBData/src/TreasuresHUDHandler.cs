/*
 * Drives the treasure room screen, showing owned keys, claimable keys against their cap, the time
 * to the next key, the chest slots and a Spine turtle. The turtle's animation and looping sounds
 * follow one test: whether KeysAvailable equals MaxKeysToClaimBase. Open sets the flow screen,
 * disables gestures and places overlays at skeleton bones, and Close undoes these steps and stops
 * the turtle's loops. Counts come from app.model.TreasuresModel, while owned keys are read through
 * InventoryManager callbacks. While the object is enabled, the back button is routed to Close.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Spine.Unity;
using Spine;

public class TreasuresHUDHandler : MVCElement 
{
	/// <summary>
	/// Set in the Inspector; the keyTimer, nextKey and keysFull texts are shown or hidden through
	/// their parent objects, not themselves.
	/// </summary>
	[SerializeField] private TextMeshProUGUI keyTimer;
	public TextMeshProUGUI KeyTimer
	{
		get { return keyTimer; }
		set { keyTimer = value; }
	}

	[SerializeField] private TextMeshProUGUI nextKey;
	public TextMeshProUGUI NextKey
	{
		get { return nextKey; }
		set { nextKey = value; }
	}

	[SerializeField] private TextMeshProUGUI keysFull;
	public TextMeshProUGUI KeysFull
	{
		get { return keysFull; }
		set { keysFull = value; }
	}

	[SerializeField] private TextMeshProUGUI keyCount;
	public TextMeshProUGUI KeyCount
	{
		get { return keyCount; }
		set { keyCount = value; }
	}
	
	[SerializeField] private TextMeshProUGUI keyToClaimCount;

	[SerializeField] private SkeletonGraphic turtleSkeleton;
	public SkeletonGraphic TurtleSkeleton
    {
		get { return turtleSkeleton;}    
		set { turtleSkeleton = value;}    
    }

    /// <summary>
    /// One view per chest slot; views past the end of the model's chest list are shown empty.
    /// </summary>
    [SerializeField] private List<ChestSlotView> chestSlotsView;

    [SerializeField] public RectTransform keyClaimButton;
    public RectTransform KeyClaimButton
    {
		get { return keyClaimButton;}    
		set { keyClaimButton = value;}    
    }
    public Transform groupSpineFollow;
    public Transform GroupSpineFollow
    {
		get { return groupSpineFollow;}    
		set { groupSpineFollow = value;}    
    }

    public GameObject claimKeyFX;
    public GameObject keysReadyFX;
    public GameObject keySparks;

    /// <summary>
    /// When true on Open, the tutorial is spawned and the flag cleared, so it runs once.
    /// </summary>
    [HideInInspector] public bool isFirstTime;

    /// <summary>
    /// Registers BackButton only while active; OnDisable removes the same delegate, so registration
    /// follows the GameObject's active state.
    /// </summary>
    public void OnEnable()
    {
        app.hudManager.interactionManager.AddBackButtonPriority(BackButton);
    }
    public void OnDisable()
    {
        app.hudManager.interactionManager.RemoveBackButtonPriority(BackButton);
    }

    public void BackButton()
    {
        Close();
    }

    public void Open()
    {
		FlowManager.SetScreen(FlowManager.screen.Treasure);
		SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");
        gameObject.SetActive(true);

        if (isFirstTime)
        {
            SetupTreasureTutorial();
            app.hudManager.interactionManager.DisableGestures();
            isFirstTime = false;
        }

        // Refreshes counts, timer and chests before the animation state is chosen.
        UpdateAllTexts();
        app.hudManager.screenNavigationHandler.ResetLateralMenus(true);
        app.hudManager.screenNavigationHandler.mainOptionsHUDHandler.pnlMain.Deactivate();
        app.hudManager.interactionManager.DisableGestures();

		// "Working" is the default on track 0; with the keys full (e.g. 3 of 3) the branch
		// replaces it with "Resting", stops the working loops and swaps the timer for the
		// keys-full label, while 2 of 3 keeps "Working".
		TurtleSkeleton.AnimationState.SetAnimation(0, "Working", true);
		SoundManager.instance.TransitionAudioSnapshots("Treasure Room", SoundManager.instance.shortSnapshotTransitionTime);
		SoundManager.instance.PlaySoundEffect("Play_PopUpOpen");

		if (app.model.TreasuresModel.KeysAvailable == app.model.TreasuresModel.MaxKeysToClaimBase)
		{
			TurtleSkeleton.AnimationState.SetAnimation(0, "Resting", true);
			SoundManager.instance.PlaySoundEffect("Play_Turtle_Sleeping");
			SoundManager.instance.PlaySoundEffect("Treasure_RestingAnimation");
			SoundManager.instance.StopLoopingFX("Treasure_WorkingAnimation");
			SoundManager.instance.StopLoopingFX("Treasure_WorkingAnimationDelayed");
			SoundManager.instance.StopLoopingFX("Treasure_WorkingAnimationDelayed2");
			this.keysReadyFX.Activate();
			this.keyTimer.gameObject.transform.parent.gameObject.Deactivate();
			this.nextKey.gameObject.transform.parent.gameObject.Deactivate();
			this.keysFull.gameObject.transform.parent.gameObject.Activate();
		}
		else
		{
			SoundManager.instance.PlaySoundEffect("Treasure_WorkingAnimation");
		}

        // Runs after the animation is set, so the overlays are placed from the current skeleton's
        // bone positions.
        GetBarrelBone();
        GetSparkBone();
    }

    /// <summary>
    /// Stops the turtle's loops, then restarts the animation and sound matching the same full-keys
    /// test that Open uses.
    /// </summary>
    public void ResetAnimationSound()
	{
		SoundManager.instance.StopLoopingFX("Treasure_WorkingAnimation");
		SoundManager.instance.StopLoopingFX("Play_Turtle_Sleeping");
		SoundManager.instance.StopLoopingFX("Treasure_RestingAnimation");
		SoundManager.instance.StopLoopingFX("Treasure_WorkingAnimationDelayed");
		SoundManager.instance.StopLoopingFX("Treasure_WorkingAnimationDelayed2");

		if (app.model.TreasuresModel.KeysAvailable == app.model.TreasuresModel.MaxKeysToClaimBase)
		{
			TurtleSkeleton.AnimationState.SetAnimation(0, "Resting", true);
			SoundManager.instance.PlaySoundEffect("Treasure_RestingAnimation");
			SoundManager.instance.PlaySoundEffect("Play_Turtle_Sleeping");
		}
		else 
		{
			TurtleSkeleton.AnimationState.SetAnimation(0, "Working", true);
			SoundManager.instance.PlaySoundEffect("Treasure_WorkingAnimation");
		}
	} 

    /// <summary>
    /// Moves keySparks to the "b_light" bone, multiplying its local position by 100, e.g. (0.2,
    /// 1.5) becomes (20, 150, 0).
    /// </summary>
    private void GetSparkBone()
    {
        Bone bone = TurtleSkeleton.Skeleton.FindBone("b_light");
        Vector2 position = bone.GetLocalPosition();
        keySparks.transform.localPosition = new Vector3(position.x * 100, position.y * 100, 0);
    }

    /// <summary>
    /// Reverses Open: stops the loops and ready effect, hides the screen, restores the main panel
    /// and gestures, destroys key routines through the treasure controller and returns FlowManager
    /// to the previous screen.
    /// </summary>
    public void Close()
    {
		SoundManager.instance.StopLoopingFX("Treasure_WorkingAnimation");
		SoundManager.instance.StopLoopingFX("Play_Turtle_Sleeping");
		SoundManager.instance.StopLoopingFX("Treasure_RestingAnimation");
        SoundManager.instance.StopLoopingFX("Treasure_WorkingAnimationDelayed");
        SoundManager.instance.StopLoopingFX("Treasure_WorkingAnimationDelayed2");
        keysReadyFX.Deactivate();

        gameObject.SetActive(false);

        app.hudManager.screenNavigationHandler.mainOptionsHUDHandler.pnlMain.Activate();
        app.hudManager.screenNavigationHandler.CheckPowerUp();
        
        SoundManager.instance.TransitionBackSnapshot(SoundManager.instance.shortSnapshotTransitionTime);
        SoundManager.instance.PlaySoundEffect("Play_PopUpClose");

        app.hudManager.upperHUDHandler.UpdateMainTexts();
        app.hudManager.interactionManager.EnableGestures();
        app.controller.treasureController.DestroyKeysRoutines();

        FlowManager.BackPreviousScreen();
    }

    /// <summary>
    /// Reads the owned Keys resource through a callback and writes it truncated to int after the
    /// "x" prefix, e.g. 12.0 becomes "&lt;size=30&gt;x&lt;/size&gt;12".
    /// </summary>
    public void UpdateKeyCountText()
    {
        InventoryManager.instance.GetResource(DBData.UserResourcesKey.Keys, delegate (double amount)
        {
            KeyCount.text = "<size=30>x</size>" + (int)amount;
        });
    }

    /// <summary>
    /// Adjusts the shown count without asking the inventory: it strips the 17-character prefix
    /// "&lt;size=30&gt;x&lt;/size&gt;", parses the rest and adds n, e.g. 7 with n = -2 gives 5. The
    /// text must hold that exact prefix followed by an integer, otherwise Remove or Convert.ToInt32
    /// throws.
    /// </summary>
    public void UpdateKeyCountText(int n)
    {
        string value = KeyCount.text;
        value = value.Remove(0, 17);
        
        int amount = Convert.ToInt32(value) + n;

        KeyCount.text = "<size=30>x</size>" + amount.ToString();
    }

    public void UpdateKeyToClaimCountText()
    {
        // E.g. "2 / 3" for two claimable keys out of three.
        keyToClaimCount.text = app.model.TreasuresModel.KeysAvailable + " / " + app.model.TreasuresModel.MaxKeysToClaimBase;
    }

    public void UpdateKeyTimerText()
    {
        // When TotalSecondsLimit is at most SecondsToKey, switches to the keys-full layout and
        // zeroes the timer. Otherwise it formats SecondsToNextKey with unpadded hours and
        // two-digit minutes and seconds, e.g. 3725 seconds gives "1:02:05".
        if (app.model.TreasuresModel.TotalSecondsLimit <= app.model.TreasuresModel.SecondsToKey)
        {
            keyTimer.gameObject.transform.parent.gameObject.Deactivate();
            nextKey.gameObject.transform.parent.gameObject.Deactivate();
            keysFull.gameObject.transform.parent.gameObject.Activate();
            keyTimer.text = "0:00:00";
        }
        else
        {
            double value = app.model.TreasuresModel.SecondsToNextKey;
            TimeSpan timeSpan = TimeSpan.FromSeconds(value);
            keyTimer.text = string.Format("{0:D1}:{1:D2}:{2:D2}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
        }
    }

    /// <summary>
    /// Inverse of the keys-full layout: shows the timer and next-key groups and hides keys-full.
    /// </summary>
    public void ShowTimer()
    {
        keyTimer.gameObject.transform.parent.gameObject.Activate();
        nextKey.gameObject.transform.parent.gameObject.Activate();
        keysFull.gameObject.transform.parent.gameObject.Deactivate();
    }

    public void UpdateAllTexts()
    {
        UpdateKeyCountText();
        UpdateKeyToClaimCountText();
        UpdateKeyTimerText();
        UpdateChestsStatus();
    }

    public void UpdateChestsStatus()
    {
        // Fetches the key count once and passes it to every view, pairing each with a RegularChest
        // built from the model chest at the same index; with 4 views and 3 chests, view 3 is
        // emptied.
        InventoryManager.instance.GetResource(DBData.UserResourcesKey.Keys, delegate (double keys)
        {
            List<Chest> chestsList = app.model.TreasuresModel.ChestSlots;

            for (int i = 0; i < this.chestSlotsView.Count; i++)
            {
                if (i < chestsList.Count)
                {
                    this.chestSlotsView[i].SetupChest(new RegularChest(chestsList[i]), keys);
                }
                else
                {
                    this.chestSlotsView[i].EmptyChest();
                }
            }
        });                
    }

    public void ClaimKeys()
    {
		// The test uses the model state at entry, before "collect.key" is notified. When full, the
		// turtle plays "End_Rest" once and then loops "Working", and the timer layout returns.
		if (app.model.TreasuresModel.KeysAvailable == app.model.TreasuresModel.MaxKeysToClaimBase)
        {
            keysReadyFX.Deactivate();
			SoundManager.instance.StopLoopingFX("Treasure_RestingAnimation");
			SoundManager.instance.StopLoopingFX("Play_Turtle_Sleeping");
			turtleSkeleton.AnimationState.SetAnimation(0, "End_Rest", false);
			turtleSkeleton.AnimationState.AddAnimation(0, "Working",  true, 0);
			SoundManager.instance.PlaySoundEffect("Play_Turtle_Working");
			this.ExecuteDelayed(SoundManager.instance.PlaySoundEffect, "Treasure_WorkingAnimation", 1.567f);
			this.keyTimer.gameObject.transform.parent.gameObject.Activate();
			this.nextKey.gameObject.transform.parent.gameObject.Activate();
			this.keysFull.gameObject.transform.parent.gameObject.Deactivate();
        }
        
        app.InGamePlayNotify("collect.key");
        UpdateKeyToClaimCountText();
        UpdateChestsStatus();
    }

    /// <summary>
    /// Enables the Button found on the claim button's object or a parent and shows the ready
    /// effect; DeactivateClaimKeyButton undoes both.
    /// </summary>
    public void ActivateClaimKeyButton()
    {
        KeyClaimButton.gameObject.GetComponentInParent<Button>().interactable = true;
        keysReadyFX.Activate();
    }

    public void DeactivateClaimKeyButton()
    {
        KeyClaimButton.gameObject.GetComponentInParent<Button>().interactable = false;
        keysReadyFX.Deactivate();
    }

    public void OpenChestTreasure(int slot)
    {
        // Builds a RegularChest from the slot view's chest type and passes its GetKeysPerChest
        // price to CanBuy; the callback, wrapped by DActionExtension.addAction, sends that chest
        // in a "win.chest.from.treasure.screen" notification.
        RegularChest regChest = new RegularChest(chestSlotsView[slot].ChestType);
        InventoryManager.instance.CanBuy(DBData.UserResourcesKey.Keys, (double)app.model.TreasuresModel.GetKeysPerChest(regChest), DActionExtension.addAction<bool>(this, delegate (bool canbuy)
        {
            app.InGamePlayNotify("win.chest.from.treasure.screen", null, new List<IChest> { regChest });
        }));
    }

    public void GetBarrelBone()
    {
        // Places GroupSpineFollow at the "b_keyText" bone, scaled by 100 and lowered by 125 on y,
        // e.g. bone (0.5, 2) gives (50, 75, 0).
        Bone keyTextBone = TurtleSkeleton.Skeleton.FindBone("b_keyText");
        Vector2 position = keyTextBone.GetLocalPosition();
        RectTransform spineFollowRect = GroupSpineFollow.GetComponent<RectTransform>();
        spineFollowRect.localPosition = new Vector3(position.x * 100, position.y * 100 - 125, 0);
    }

    public void PlayTurtleLastKeyDone()
    {
		// Plays once with nothing queued after it, unlike PlayTurtleKeyDone.
		turtleSkeleton.AnimationState.SetAnimation(0, "Last_Key_Done", false);
		SoundManager.instance.PlaySoundEffect("Treasure_LastKeyDoneAnimation");
    }

	internal void PlayTurtleKeyDone()
	{
		// Stops the working loop, plays "Key_Done" once and queues "Working" to loop after it; the
		// working sound restarts after 4.73 seconds and an owl idle sound plays after 1.2 seconds.
		SoundManager.instance.StopLoopingFX("Treasure_WorkingAnimation");
		turtleSkeleton.AnimationState.SetAnimation(0, "Key_Done",  false);
		SoundManager.instance.PlaySoundEffect("Treasure_KeyDoneAnimation");
		turtleSkeleton.AnimationState.AddAnimation(0, "Working",   true, 0);
		this.ExecuteDelayed(SoundManager.instance.PlaySoundEffect, "Treasure_WorkingAnimation", 4.73f);
		this.ExecuteDelayed(SoundManager.instance.PlaySoundEffect, "Play_Owl_Idle", 1.2f);
	}

    void SetupTreasureTutorial()
    {
        // Loads the tutorial prefab through Asset.Load, instantiates it under this screen keeping
        // local placement, and starts it.
        TreasureTutorialManager treasureTutorialPrefab = Asset.Load<TreasureTutorialManager>("Tutorial/pnlTreasureTutorial");
        TreasureTutorialManager treasureTutorial = Instantiate(treasureTutorialPrefab, this.gameObject.transform, false);
        treasureTutorial.StartTreasureTutorial();
    }
}
