/*
 * Makes a button's label, or a chosen image, sink while the button is pressed. Start records the
 * label's local position and adds three EventTrigger components: pointer down shifts the rect
 * downward, while pointer up and pointer exit restore it. Shifts and restores happen only while
 * the Button is interactable.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonTextPositioner : MonoBehaviour
{
    Button objButton;
    Text buttonText;
    RectTransform textRect;
    Vector3 originalPosition;

    /// <summary>
    /// When set, this image's rect is moved instead of the child Text.
    /// </summary>
    public Image buttonImage = null;

    [SerializeField][Range(0f, 1f)]
    public float distanceFromOriginalPosition = 0.2f;


    // Use this for initialization
    void Start()
    {
        // Must run first, because the next line reads textRect.
        GetRequiredComponents();
        originalPosition = textRect.localPosition;

        AddEventTriggerListener(gameObject.AddComponent<EventTrigger>(), EventTriggerType.PointerDown, SendButtonDown);
        AddEventTriggerListener(gameObject.AddComponent<EventTrigger>(), EventTriggerType.PointerUp, SendButtonUp);
        AddEventTriggerListener(gameObject.AddComponent<EventTrigger>(), EventTriggerType.PointerExit, SendButtonUp);
    }

    void GetRequiredComponents()
    {
        if (buttonImage == null)
        {
            objButton = GetComponent<Button>();
            buttonText = objButton.GetComponentInChildren<Text>();
            textRect = buttonText.GetComponent<RectTransform>();
        }
        else
        {
            objButton = GetComponent<Button>();
            textRect = buttonImage.GetComponent<RectTransform>();
        }
    }

    public void SendButtonDown(BaseEventData sd)
    {
        if (objButton.interactable)
        {
            float h = textRect.rect.height;
            // Shift is height × distance / 2, e.g. height 40 and distance 0.2 move the rect 4
            // units down.
            textRect.localPosition = originalPosition + (Vector3.down * h * (distanceFromOriginalPosition / 2f));
        }
    }

    public void SendButtonUp(BaseEventData sd)
    {
        if (objButton.interactable)
        {
            // Returns the rect to the position recorded in Start.
            textRect.localPosition = originalPosition;
        }
    }

    public static void AddEventTriggerListener(EventTrigger trigger, EventTriggerType eventType, Action<BaseEventData> callback)
    {
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = eventType;
        entry.callback = new EventTrigger.TriggerEvent();
        // Wraps the Action in a listener on a new TriggerEvent and appends the entry to the
        // trigger.
        entry.callback.AddListener(callback.Invoke);
        trigger.triggers.Add(entry);
    }
}
