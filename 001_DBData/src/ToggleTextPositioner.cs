/*
 * Pushes a toggle's label, or an assigned image, downward while the toggle is on and puts it back
 * when off, giving a pressed look. Start caches the components, records the resting position and
 * subscribes to value changes, which route through CheckForStatus to SendButtonDown or
 * SendButtonUp.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ToggleTextPositioner : MonoBehaviour
{
    private Toggle objToggle;
    private Text buttonText;
    private RectTransform textRect;

    public Image buttonImage;

    private Vector3 originalPosition;
    [SerializeField] [Range(0, 1)] public float distanceFromOriginalPosition = 0.8f;

    // Start is called before the first frame update
    void Start()
    {
        GetRequiredComponents();

        // Captured before any press, so each offset is measured from rest rather than piling up,
        // and SendButtonUp has a place to return to.
        originalPosition = textRect.localPosition;

        objToggle.onValueChanged.AddListener((aa) => {
            CheckForStatus();
        });
    }

    void GetRequiredComponents()
    {
        // With no image assigned, the toggle's first child Text is moved; otherwise the image's
        // RectTransform is moved instead.
        if (buttonImage == null)
        {
            objToggle = GetComponent<Toggle>();
            buttonText = objToggle.GetComponentInChildren<Text>();
            textRect = buttonText.GetComponent<RectTransform>();
        }
        else
        {
            objToggle = GetComponent<Toggle>();
            textRect = buttonImage.GetComponent<RectTransform>();
        }
    }

    private void CheckForStatus()
    {
        if (objToggle.isOn)
        {
            Debug.Log("here");
            SendButtonDown();
        }
        else
        {
            SendButtonUp();
            Debug.Log("now");
        }
    }

    public void SendButtonDown()
    {
        // Both moves do nothing while the toggle is not interactable.
        if (objToggle.interactable)
        {
            var colliderHeigth = textRect.rect.height;
            // With the range 0 to 1, the shift is at most half the height: a height of 40 and
            // distance 0.8 give 40 × 0.4 = 16 units down.
            textRect.localPosition = originalPosition + Vector3.down * colliderHeigth * (distanceFromOriginalPosition / 2);
        }
    }

    public void SendButtonUp()
    {
        if (objToggle.interactable)
        {
            textRect.localPosition = originalPosition;
        }
    }
}
