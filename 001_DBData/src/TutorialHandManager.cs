/*
 * Drives the tutorial's pointing hand: a Spine graphic whose fingertip transform is moved onto a
 * target, plus an EventTrigger button that takes the tap. Callers set _currentHandAction, choose a
 * tap or swipe gesture, place the hand and enable it. A pointer-down, or a swipe in the chosen
 * direction, hides the hand and runs the action. While the game status is below GAMEPLAY_DEFAULT,
 * each such tap also advances the TutorialManager's step count and asks it for the next action. It
 * also walks the TutorialManager's building buy sequence, switching between an item in the build
 * popup and the build button.
 */
using System;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;

public partial class TutorialHandManager : MVCElement
{
    public SkeletonGraphic handSpine;
    public RectTransform handSpineFingerTip;
    public RectTransform handSpineMask;

    public Action _currentHandAction;
    public Action _currentHandRouletteAction;
    public EventTrigger _button;

    private TutorialManager _tutorialManager;

    /// <summary>
    /// Resolved lazily from the current scene, which is cast to MVCMainScene. While the scene has
    /// no tutorialManager object it stays null and is looked up again on the next access.
    /// </summary>
    private TutorialManager tutorialManager
    {
        get
        {
            if (_tutorialManager == null)
            {
                MVCMainScene _mainScene = (MVCMainScene)app.curScene;
                if (_mainScene.tutorialManager)
                    _tutorialManager = _mainScene.tutorialManager.GetComponent<TutorialManager>();
            }
            return _tutorialManager;
        }
    }

    public void InitiateActions()
    {
        tutorialManager.GetNextHandAction();
    }

    public void InitiateRouletteActions()
    {
        
    }

    void Touchedhand()
    {
        PostClickActions();
    }

    void TouchedRouletteHand()
    {
        PostRouletteClickActions();
    }

    bool HasTouchedhand(int layer)
    {
        // Any layer other than UIBuyWorker counts as touching the hand.
        if (LayerMask.LayerToName(layer) != "UIBuyWorker")
            return true;
        return false;
    }

    void PostClickActions()
    {
        handSpine.gameObject.Deactivate();

        if (handSpineMask != null)
            handSpineMask.gameObject.Deactivate();
        // The hand is hidden before the action runs, so an action that sets up the next tap, as
        // BuyBuildingFromSequence does, can show it again. A null action throws here.
        _currentHandAction();
        // The step counter and next action advance only while the game status is ordered before
        // GAMEPLAY_DEFAULT.
        if (app.gameStatus < GameStatus.GAMEPLAY_DEFAULT)
        {
            tutorialManager.tutorialSteps++;
            tutorialManager.GetNextHandAction();
        }
    }

    void PostRouletteClickActions()
    {
        handSpine.gameObject.Deactivate();
        // Unlike the plain tap, the roulette path always asks for the next action, whatever the
        // game status.
        _currentHandRouletteAction();
        tutorialManager.GetNextHandAction();

        app.view.rouletteView.SpinRoulette(false);
    }

    public void SetHandSpineAnimation(String animation, float delay = 0.0f)
    {
        handSpine.Initialize(false);
        handSpine.AnimationState.SetAnimation(0, animation, true);

        // The hand is shown after delay seconds, still through ExecuteDelayed when the delay is
        // zero.
        this.ExecuteDelayed(EnableHand, delay);
    }

    public void EnableHand()
    {
        // Update(0) applies the current animation pose before the object is shown, so the first
        // visible frame is not a stale pose.
        handSpine.Update(0);
        handSpine.gameObject.SetActive(true);
        _button.gameObject.SetActive(true);

        if (handSpineMask != null)
            handSpineMask.gameObject.Activate();
    }

    public void DisableHand()
    {
        handSpine.gameObject.SetActive(false);
        _button.gameObject.SetActive(false);

        if (handSpineMask != null)
            handSpineMask.gameObject.Deactivate();
    }

    void AddListenerToHand(Action handAction)
    {
        EventTrigger.Entry entry = new EventTrigger.Entry();
        // Fires on pointer-down, not release, and ignores the event data.
        entry.eventID = EventTriggerType.PointerDown;
        entry.callback.AddListener(data =>
            {
                handAction();
            });
        _button.triggers.Add(entry);
    }

    public void SetHandTapGesture()
    {
        handSpine.raycastTarget = true;
        // Triggers are cleared first, so exactly one listener is attached whatever gesture was set
        // before.
        _button.triggers.Clear();
        AddListenerToHand(Touchedhand);
    }

    public void SetHandTapRouletteGesture()
    {
        handSpine.raycastTarget = true;
        _button.triggers.Clear();
        AddListenerToHand(TouchedRouletteHand);
    }

    public void SetHandSwipe(Direction direction)
    {
        // The graphic ignores raycasts for swipes. A tap on the button still counts, and it
        // unsubscribes the swipe handler first so the action cannot run twice.
        handSpine.raycastTarget = false;
        _button.triggers.Clear();
        AddListenerToHand(() =>
            {
                app.hudManager.interactionManager.OnSwipeEvent -= Swipedhand;
                Touchedhand();
            });
        // swipeDirection is state shared with Swipedhand until a matching swipe arrives.
        swipeDirection = direction;
        app.hudManager.interactionManager.OnSwipeEvent += Swipedhand;
    }

    Direction swipeDirection;

    void Swipedhand(Direction direction)
    {
        // Swipes in other directions are ignored and the subscription stays.
        if (swipeDirection == direction )
        {
            PostClickActions();
            app.hudManager.interactionManager.OnSwipeEvent -= Swipedhand;
        }
    }

    public void StartBuySequence()
    {
        // An empty sequence ends the build sequence at once, without showing a hand.
        if (tutorialManager.buildingBuySequence.Count > 0)
            SetTapWithOverlay(tutorialManager.buildingBuySequence[0].transform.position, BuyBuildingFromSequence);
        else
        {
            tutorialManager.BuildSequenceEnded();
        }
    }

    public void SetTap(Vector3 position, Action handAtion)
    {
        SetHandTapGesture();
        _currentHandAction = handAtion;

        // HACK: force update before enable so no initial gap is visible between frames.
        this.ExecuteDelayed(() =>
            {
                handSpineFingerTip.transform.position = position;

                // Without a tutorialManager only the hand is placed. SetTap hides the masked
                // overlay, while SetTapWithOverlay shows it with its mask on the target.
                if (tutorialManager)
                {
                    tutorialManager.overlayWithMask.gameObject.Deactivate();
                }
                handSpine.gameObject.Activate();
            },  0.01f);
    }

    public void SetTapWithOverlay(Vector3 position, Action handAtion)
    {
        SetHandTapGesture();
        _currentHandAction = handAtion;
        // HACK: force update before enable so no initial gap is visible between frames.
        this.ExecuteDelayed(() =>
            {
                handSpineFingerTip.transform.position = position;
                // The overlay's mask is centred on the same point as the fingertip; this path has
                // no null check and needs a tutorialManager.
                tutorialManager.overlayMask.transform.position = position;

                tutorialManager.overlayWithMask.Activate();
                handSpine.gameObject.Activate();
            },  0.01f);
    }

    /// <summary>
    /// Buys the first building of the tutorial's buy sequence, as its build popup button would, and
    /// takes it off the list. The purchase closes the build popup, so the hand then points at the
    /// build button, whose tap reopens the popup on the next building (BuyFromListHandAction).
    /// After the last one the tutorial moves on to the gem build.
    /// </summary>
    void BuyBuildingFromSequence()
    {
        BuildPopUpItem item = tutorialManager.buildingBuySequence[0];
        // The item is taken off the list before TryToUpgrade, so the Count check below already
        // leaves it out.
        tutorialManager.buildingBuySequence.RemoveAt(0);
        item.TryToUpgrade();

        if (tutorialManager.buildingBuySequence.Count > 0)
            SetTap(app.hudManager.screenNavigationHandler.constructionHUDManager.buttonRect.position, BuyFromListHandAction);
        else
            tutorialManager.BuildSequenceEnded();
    }

    void BuyFromListHandAction()
    {
        // The next tap buys the new head of the list. The list is non-empty here, because
        // BuyBuildingFromSequence only routes here when items remain.
        _currentHandAction = BuyBuildingFromSequence;
        handSpine.gameObject.Deactivate();
        app.hudManager.OpenBuildPopUp();

        // HACK: force update before enable so no initial gap is visible between frames.
        this.ExecuteDelayed(() =>
            {
                // Positions are read inside the delay, after the build popup has opened.
                handSpineFingerTip.transform.position = tutorialManager.buildingBuySequence[0].transform.position;
                tutorialManager.overlayMask.transform.position = tutorialManager.buildingBuySequence[0].transform.position;

                tutorialManager.overlayWithMask.Activate();
                handSpine.gameObject.Activate();
            },  0.01f);
    }

    public void SetHandPosition(Vector3 pos)
    {
        // World-space placement; SetHandLocalPosition works in the parent's space.
        handSpineFingerTip.transform.position = pos;
    }

    public void SetHandLocalPosition(Vector3 pos)
    {
        handSpineFingerTip.transform.localPosition = pos;
    }

    public void SetHandRotation(Vector3 rot)
    {
        // Local Euler angles that persist on the fingertip until set again.
        handSpineFingerTip.transform.localEulerAngles = rot;
    }

    public void DisableHandTapGesture()
    {
        // Clears raycasting and every listener without changing whether the hand is shown.
        handSpine.raycastTarget = false;
        _button.triggers.Clear();
    }
}
