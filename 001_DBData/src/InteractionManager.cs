/*
 * Turns per-frame mouse or touch input into taps and four-way swipes and shows a pooled touch
 * effect at each press. The back key goes through a priority stack of actions first and falls back
 * to a general event. Swipes drive screen navigation only when the matching gesture axis is
 * enabled in m_touchState, which also decides which blocker overlay is active. CheckTouchBlocker
 * applies that state to the overlays and announces it through the static OnTouchBlockEvent.
 * SavePreviousState and RestorePreviousState let a caller snapshot the whole state and reapply it
 * later. Gestures start disabled, so something must enable them before swipes navigate.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class InteractionManager : MVCElement
{
    public delegate void OnTouch();
    public delegate void OnBackButton();
    public delegate void OnSwipe(Direction direction);
    public delegate void OnTouchBlock(bool blocked);

    public GameObject touchBlocker;
    public GameObject touchBlockerButButtons;
    public GameObject touchFxPrefab;

    private Vector3 touchStartPosition;
    private Vector3 touchEndPosition;
    /// <summary>
    /// Measured in viewport units, so 0.1 means a tenth of the screen width or height.
    /// </summary>
    private float dragDistance = 0.1f;
    /// <summary>
    /// Pool of at most three touch effects, reused oldest first.
    /// </summary>
    private List<GameObject> touchFXList = new List<GameObject>();

    /// <summary>
    /// Gestures start disabled and both blockers start off. Copy is a memberwise clone, which is a
    /// full copy because every field is a bool.
    /// </summary>
    public class TouchState
    {
        public bool touchBlocker;
        public bool touchButButtons;

        public bool backButtonBlocked;
      
        public bool verticalGesturesDisabled = true;
        public bool horizontalGesturesDisabled = true;

        public TouchState Copy()
        {
            return (TouchState)MemberwiseClone();
        }
    }

    public OnTouch OnTouchEvent;
    public OnSwipe OnSwipeEvent;
    public OnBackButton OnBackButtonEvent;
    /// <summary>
    /// Static, so subscribers hear blocker changes from every InteractionManager.
    /// </summary>
    public static OnTouchBlock OnTouchBlockEvent;

    TouchState m_touchState = new TouchState();
    TouchState m_savedState;


    /// <summary>
    /// Stack de prioridades para el botón de BACK
    /// </summary>
    List<Action> m_backButtonPriorityAction = new List<Action>();

    /// <summary>
    /// Stops only the Escape key handled in Update; calling BackButton directly ignores this flag.
    /// </summary>
    public bool BlockBackButton
    {
        get
        {
            return m_touchState.backButtonBlocked;
        }
        set
        {
            m_touchState.backButtonBlocked = value;
        }
    }

    bool IsEditor()
    {
        return Application.platform == RuntimePlatform.OSXEditor
            || Application.platform == RuntimePlatform.WindowsEditor
            || Application.platform == RuntimePlatform.LinuxEditor;
    }

    /// <summary>
    /// Agrega a la stack de prioridades de BACK la acción pasada por parámetro.
    /// No se agregará la acción si ella ya se encuentra en la lista
    /// </summary>
    /// <param name="action">Action a agregar</param>
    public void AddBackButtonPriority(Action action)
    {
        // Duplicate delegates are ignored, so adding the same action again keeps its original
        // position in the stack.
        if (!m_backButtonPriorityAction.Contains(action))
        {
            m_backButtonPriorityAction.Add(action);
        }
    }

    /// <summary>
    /// Remueve la acción pasada por parámetro de la stack de prioridades
    /// para Back
    /// </summary>
    /// <param name="action"></param>
    public void RemoveBackButtonPriority(Action action)
    {
        if (m_backButtonPriorityAction.Contains(action))
        {
            m_backButtonPriorityAction.Remove(action);
        }
    }

    /// <summary>
    /// Resetea la cantidad de distancia involucrada en las mediciones de swipe
    /// </summary>
    void ResetSwipe()
    {
        // With both ends at the current pointer position, an End without a fresh Start measures
        // zero distance and counts as a tap.
        touchStartPosition = GetPosition();
        touchEndPosition = GetPosition();
    }

    /// <summary>
    /// Converts the pointer's screen position into a world point on the island and roulette canvas,
    /// placed at z 90. Once three effects exist, the oldest is moved, restarted by switching it off
    /// and on, and sent to the back of the list.
    /// </summary>
    void TouchFX()
    {
        // OBTENGO LA POSICION % RESPECTO AL CANVAS
        Canvas canvas = app.hudManager.screenNavigationHandler.IslandAndRouletteCanvas.GetComponent<Canvas>();
        Vector2 localPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, GetPosition(), canvas.worldCamera, out localPos);
        Vector2 world = canvas.transform.TransformPoint(localPos);

        Vector3 pos = new Vector3(world.x, world.y, 90);

        // Example: with effects [A, B, C], a new touch reuses A, and the list becomes [B, C, A].
        // If A has been destroyed, a new effect is instantiated and the list grows instead.
        if (touchFXList.Count >= 3 && touchFXList[0] != null)
        {
            GameObject touchFX = touchFXList[0];
            touchFX.transform.position = pos;
            touchFX.Deactivate();
            touchFX.Activate();

            GameObject.DontDestroyOnLoad(touchFX);
            touchFXList.Remove(touchFX);
            touchFXList.Add(touchFX);
        }
        else
        {
            GameObject touchFX = GameObject.Instantiate(touchFxPrefab, pos, touchFxPrefab.transform.rotation);
            touchFXList.Add(touchFX);
            touchFX.Activate();
        }
    }

    /// <summary>
    /// Kept between frames because the editor branch reads it to choose between Start and Move.
    /// </summary>
    IMTouchPhase _touchPhase;
    IMTouchPhase GetTouchPhase()
    {
        // In the editor, only the press and release frames report a phase, and frames where the
        // button is held report NONE. A drag's end position therefore comes from the release
        // frame. A press in the frame straight after a release reports Move rather than Start.
        if (Application.isEditor)
        {
            if (Input.GetMouseButtonDown(0))
                if (_touchPhase == IMTouchPhase.NONE)
                    _touchPhase = IMTouchPhase.Start;
                else
                    _touchPhase = IMTouchPhase.Move;
            else if (Input.GetMouseButtonUp(0))
                _touchPhase = IMTouchPhase.End;
            else
                _touchPhase = IMTouchPhase.NONE;
        }
        else if (Application.isMobilePlatform)
        {
            // On mobile only the first touch counts, and the Stationary and Canceled phases report
            // NONE. Other platforms never change the phase from NONE, so they produce no taps or
            // swipes.
            _touchPhase = IMTouchPhase.NONE;
            if (Input.touchCount >= 1)
            {
                switch (Input.GetTouch(0).phase)
                {
                    case TouchPhase.Began:
                        _touchPhase = IMTouchPhase.Start;
                        break;
                    case TouchPhase.Moved:
                        _touchPhase = IMTouchPhase.Move;
                        break;
                    case TouchPhase.Ended:
                        _touchPhase = IMTouchPhase.End;
                        break;
                }
            }
        }
        return _touchPhase;
    }

    /// <summary>
    /// Returns zero on mobile when no finger is down; all other platforms use the mouse position.
    /// </summary>
    Vector3 GetPosition()
    {
        if (Application.isEditor)
        {
            return Input.mousePosition;
        }
        else if (Application.isMobilePlatform)
        {
            if (Input.touchCount > 0)
                return Input.GetTouch(0).position;
            else
                return Vector3.zero;
        }
        else
        {
            return Input.mousePosition;
        }
    }

    /// <summary>
    /// GetTouchPhase is called again for each branch; repeated calls within one frame give the same
    /// phase.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape) && !BlockBackButton)
        {
            BackButton();
        }


        if (GetTouchPhase() == IMTouchPhase.Start)
        {
            touchStartPosition = GetPosition();
            touchEndPosition = GetPosition();
            TouchFX();
        }
        else if (GetTouchPhase() == IMTouchPhase.Move)
        {
            touchEndPosition = GetPosition();
        }
        else if (GetTouchPhase() == IMTouchPhase.End)
        {
            touchEndPosition = GetPosition();
            // Both positions are converted to viewport coordinates so that dragDistance is independent
            // of resolution. They are screen positions again on the next Start.
            touchStartPosition = Camera.main.ScreenToViewportPoint(touchStartPosition);
            touchEndPosition = Camera.main.ScreenToViewportPoint(touchEndPosition);

            // Example: start (0.50, 0.50) and end (0.72, 0.56) in viewport units give dx 0.22 and
            // dy 0.06. Since 0.22 exceeds 0.1 and is the larger of the two, the gesture is a right
            // swipe. Movement of 0.1 or less on both axes counts as a tap.
            if (Mathf.Abs((touchEndPosition.x - touchStartPosition.x)) > dragDistance || Mathf.Abs((touchEndPosition.y - touchStartPosition.y)) > dragDistance)
            {
                if (Mathf.Abs((touchEndPosition.x - touchStartPosition.x)) > Mathf.Abs((touchEndPosition.y - touchStartPosition.y)))
                {
                    if ((touchEndPosition.x > touchStartPosition.x))
                    {
                        Swipe(Direction.Right);
                    }
                    else
                    {
                        Swipe(Direction.Left);
                    }

                }
                else
                {
                    if (touchEndPosition.y > touchStartPosition.y)
                    {
                        Swipe(Direction.Up);
                    }
                    else
                    {
                        Swipe(Direction.Down);
                    }
                }
            }
            else
            {
                if (OnTouchEvent != null)
                {
                    OnTouchEvent();
                }
            }
        }
    }

    /// <summary>
    /// OnSwipeEvent listeners are told of every swipe, even when the matching axis is disabled;
    /// only the navigation calls check the flags. An upward swipe goes to the lower screens and a
    /// downward one goes to the upper screens.
    /// </summary>
    void Swipe(Direction direction)
    {
        if (OnSwipeEvent != null)
        {
            OnSwipeEvent(direction);
        }

        switch (direction)
        {
            case Direction.Up:
                {
                    if (!m_touchState.verticalGesturesDisabled)
                    {
                        app.hudManager.screenNavigationHandler.GoToLowerScreens(true);
                    }
                    break;
                }

            case Direction.Down:
                {
                    if (!m_touchState.verticalGesturesDisabled)
                    {
                        app.hudManager.screenNavigationHandler.GoToUpperScreens();
                    }
                    break;
                }

            case Direction.Left:
                {
                    if (!m_touchState.horizontalGesturesDisabled)
                    {
                        app.hudManager.screenNavigationHandler.LeftSwipe();
                    }
                    break;
                }
            case Direction.Right:
                {
                    if (!m_touchState.horizontalGesturesDisabled)
                    {
                        app.hudManager.screenNavigationHandler.RightSwipe();
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Disable any gesture of the swipe system
    /// </summary>
    public virtual void DisableGestures()
    {
        m_touchState.horizontalGesturesDisabled = true;
        m_touchState.verticalGesturesDisabled = true;
    }

    /// <summary>
    /// Each enable method resets the swipe positions first; DisableGestures does not.
    /// </summary>
    public void EnableOnlyVerticalGesture()
    {
        ResetSwipe();
        m_touchState.horizontalGesturesDisabled = true;
        m_touchState.verticalGesturesDisabled = false;
    }

    public void EnableOnlyHorizontalGesture()
    {
        ResetSwipe();
        m_touchState.horizontalGesturesDisabled = false;
        m_touchState.verticalGesturesDisabled = true;
    }
        
    /// <summary>
    /// Enable gestures of the swipe system
    /// </summary>
    public virtual void EnableGestures()
    {
        ResetSwipe();
        m_touchState.horizontalGesturesDisabled = false;
        m_touchState.verticalGesturesDisabled = false;
    }

    /// <summary>
    /// Enable the touches to do actions, but not to block others touches
    /// </summary>
    public virtual void EnableTouchesOnly()
    {
        DisableTouchBlocker();
    }

    /// <summary>
    /// Enable the touches to do actions and also the swipe system
    /// </summary>
    public virtual void EnableAllTouches()
    {
        DisableTouchBlocker();
        EnableGestures();
    }

    /// <summary>
    /// Disable the swipe system and the capability to do touches
    /// </summary>
    public virtual void DisableAllTouches()
    {
        EnableTouchBlocker();
        DisableGestures();
    }

    /// <summary>
    /// Disable the capability to do touches except the Buttons
    /// </summary>
    public virtual void DisableTouchesButButtons()
    {
        m_touchState.touchButButtons = true;
        m_touchState.touchBlocker = false;
        CheckTouchBlocker();
    }

    /// <summary>
    /// Enable the capability to do touches
    /// </summary>
    public virtual void EnableTouchBlocker()
    {
        m_touchState.touchBlocker = true;
        m_touchState.touchButButtons = false;
        CheckTouchBlocker();
    }

    /// <summary>
    /// Disable the capability to do touches
    /// </summary>
    public virtual void DisableTouchBlocker()
    {
        m_touchState.touchBlocker = false;
        m_touchState.touchButButtons = false;
        CheckTouchBlocker();
    }

    /// <summary>
    /// The full blocker also makes the pet quests panel button non-interactable, and it leaves the
    /// buttons-only overlay as it was. When both blockers are cleared, the pet quests popup
    /// rechecks its missions rather than having its button restored here.
    /// </summary>
    void CheckTouchBlocker()
    {
        bool blocked = false;
        if (m_touchState.touchBlocker)
        {
            app.hudManager.popUpsHandler.petQuestsPopup.m_panelButton.GetComponent<Button>().interactable = false;
            touchBlocker.Activate();
            blocked = true;
        }
        else if (m_touchState.touchButButtons)
        {
            DisableGestures();
            touchBlocker.Deactivate();
            touchBlockerButButtons.Activate();
            blocked = true;
        }
        else
        {
            touchBlocker.Deactivate();
            touchBlockerButButtons.Deactivate();
            app.hudManager.popUpsHandler.petQuestsPopup.CheckMissionsAvailability();
        }

        if (OnTouchBlockEvent!= null)
        {
            OnTouchBlockEvent.Invoke(blocked);
        }
    }

    /// <summary>
    /// The most recently added priority action runs and is removed after it returns.
    /// OnBackButtonEvent fires only when no priority action is queued.
    /// </summary>
    public virtual void BackButton()
    {
        if (m_backButtonPriorityAction.Count > 0)
        {
            Action act = m_backButtonPriorityAction[m_backButtonPriorityAction.Count - 1];
            act.Invoke();
            RemoveBackButtonPriority(act);
        }
        else
        {
            if (OnBackButtonEvent != null)
            {
                OnBackButtonEvent();
            }
        }
    }

    /// <summary>
    /// Stores a copy, so later changes to the live state do not alter the snapshot.
    /// </summary>
    public void SavePreviousState()
    {
        m_savedState = m_touchState.Copy();
    }

    /// <summary>
    /// The overlays are reapplied even when no snapshot exists, and the snapshot is then discarded,
    /// so a second restore keeps the current state.
    /// </summary>
    public void RestorePreviousState()
    {
        if (m_savedState != null)
        {
            m_touchState = m_savedState.Copy();
        }

        CheckTouchBlocker();
        m_savedState = null;
    }

    enum IMTouchPhase
    {
        NONE,
        Start,
        Move,
        End,
    };
}
