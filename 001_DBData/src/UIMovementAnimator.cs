/*
 * Slides a UI panel onto or off the screen over animationDuration, shaped by movementEasing.
 * StartUIMovement picks an enter or exit coroutine; each gets an off-screen point from direction,
 * moves toward its target every frame, then flips animationType so the no-argument call alternates
 * between entering and leaving. Starting while a move runs, or disabling the object, stops the
 * coroutines and snaps back to the resting position taken in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIMovementAnimator : MonoBehaviour
{
    public Canvas canvas;

    /// <summary>
    /// Target of the running coroutine: the resting position when entering, the off-screen point
    /// when leaving.
    /// </summary>
    private Vector3 positionToComeBack;
    /// <summary>
    /// Interrupts, disables and finished exits all return the panel here.
    /// </summary>
    private Vector3 defaultPosition;
    private bool isAnimating = false;

    /// <summary>
    /// Where object should go after leaving.
    /// </summary>
    public Direction direction;

    /// <summary>
    /// How object should behave in animation.
    /// </summary>
    public UIAnimationType animationType;

    /// <summary>
    /// Easing to customize UI movement.
    /// </summary>
    public AnimationCurve movementEasing;

    /// <summary>
    /// Animation's movement duration.
    /// </summary>
    public float animationDuration;

    private void Awake()
    {
        defaultPosition = GetComponent<RectTransform>().localPosition;
    }

    /// <summary>
    /// Disabling mid-move leaves the panel at rest instead of partway across.
    /// </summary>
    private void OnDisable()
    {
        OnInterruptOrDisableActions();
    }

    private void OnInterruptOrDisableActions()
    {
        RectTransform _objRect = GetComponent<RectTransform>();

        StopAllCoroutines();

        _objRect.localPosition = defaultPosition;

        isAnimating = false;
    }

    /// <summary>
    /// Start UI movement using SerializeField animationType of class;
    /// </summary>
    [ContextMenu("StartUIMovement")]
    public void StartUIMovement()
    {
        StartUIMovement(animationType);
    }

    public void StartUIMovement(UIAnimationType type, System.Action finished = null)
    {
        // A running move is cancelled first, so two coroutines never write localPosition together
        // and the new move starts from rest.
        if (isAnimating)
        {
            OnInterruptOrDisableActions();
        }

        // Every type other than EnterScreen is treated as an exit.
        if (type == UIAnimationType.EnterScreen)
        {
            StartEnterMovement(finished);
        }
        else
        {
            StartExitMovement(finished);
        }
    }

    private void StartEnterMovement(System.Action finished = null)
    {
        // Activated first, since a coroutine cannot be started on an inactive object.
        gameObject.SetActive(true);
        StartCoroutine(MoveHUDIn(finished));
    }

    private void StartExitMovement(System.Action finished = null)
    {
        StartCoroutine(MoveHUDOut(finished));
    }

    /// <summary>
    /// Left and Right offset the object's screen-space x by its width; Up and Down use the canvas
    /// width plus 1.2 × the object's height, so width 1080 and height 200 give y = ±1320. Any other
    /// direction returns (0, 0).
    /// </summary>
    private Vector2 GetOutOfScreenPosition()
    {
        RectTransform _objRect = GetComponent<RectTransform>();
        float _deltaY;
        float _deltaX;
        Vector2 _position = Vector2.zero;

        float _canvasWidth = canvas.GetComponent<RectTransform>().rect.width;
        Vector3 viewPos = Camera.main.WorldToScreenPoint(_objRect.position);

        if (direction == Direction.Right) {
            _deltaX = _objRect.rect.width;
            _position = new Vector2(viewPos.x + _deltaX, _objRect.localPosition.y);
        } else if (direction == Direction.Left) {
            _deltaX = _objRect.rect.width;
            _position = new Vector2(-viewPos.x - _deltaX, _objRect.localPosition.y);
        } else if (direction == Direction.Up) { 
            _deltaY = _canvasWidth + (_objRect.rect.height * 1.2f);
            _position = new Vector2(_objRect.localPosition.x, _deltaY);
        } else if (direction == Direction.Down) {
             _deltaY = _canvasWidth + (_objRect.rect.height * 1.2f);
            _position = new Vector2(_objRect.localPosition.x, -_deltaY);
        }

        return _position; 
    }

    private IEnumerator MoveHUDIn(System.Action finished = null)
    {
        RectTransform objRect = this.GetComponent<RectTransform>();
        
		float _timer = 0f;
        float _elapsedTime = animationDuration;
        float acceleration = movementEasing.Evaluate(_timer / _elapsedTime);

        // Uses the stored resting position, because the panel may already be off screen.
        positionToComeBack = defaultPosition;
        // Jumps off screen before the loop, so the enter always slides in from the chosen side.
        objRect.localPosition = GetOutOfScreenPosition();

        isAnimating = true;

        // With animationDuration 0 the loop never runs, and an enter leaves the panel off screen.
        while (_timer < _elapsedTime)
        {
            _timer += Time.deltaTime;
            acceleration = movementEasing.Evaluate(_timer / _elapsedTime);
            // Each frame blends from the current position by the eased factor, so progress
            // compounds; if the curve ends at 1, the last frame lands on the target. Assigning the
            // Vector2 result sets z to 0.
            objRect.localPosition = Vector2.Lerp(objRect.localPosition, positionToComeBack, acceleration);
            yield return null;
        }

        isAnimating = false;

        // Flipped so the next no-argument StartUIMovement sends the panel back out.
        animationType = UIAnimationType.ExitScreen;

        if (finished != null) {
            finished();
        }
    }

    private IEnumerator MoveHUDOut(System.Action finished = null)
    {
        RectTransform objRect = this.GetComponent<RectTransform>();
        float _timer = 0f;
        float _elapsedTime = animationDuration;
        float acceleration = movementEasing.Evaluate(_timer / _elapsedTime);
        positionToComeBack = GetOutOfScreenPosition();

        isAnimating = true;

        while (_timer < _elapsedTime)
        {
            _timer += Time.deltaTime;
            acceleration = movementEasing.Evaluate(_timer / _elapsedTime);
            objRect.localPosition = Vector2.Lerp(objRect.localPosition, positionToComeBack, acceleration);
            yield return null;
        }

        // Hidden first, then reset, so the panel is already at rest when it is next enabled.
        this.gameObject.SetActive(false);

		objRect.localPosition = defaultPosition;

        isAnimating = false;

        animationType = UIAnimationType.EnterScreen;
        
        if(finished != null) {
            finished();
        }
    }

    /// <summary>
    /// Moves instantly, without a coroutine or touching isAnimating, for example to hide the panel
    /// before its first entrance.
    /// </summary>
    public void PlaceOutOfScreen()
    {
        RectTransform objRect = this.GetComponent<RectTransform>();

        objRect.localPosition = GetOutOfScreenPosition();
    }
}
