/*
 * On Awake, asks ScreenNotchManager to set this RectTransform's height for the notch at the top or
 * bottom edge.
 */
using UnityEngine;

public class NotchCanvasOffset : MonoBehaviour
{
    [SerializeField]
    private bool m_top;

    private void Awake()
    {
        RectTransform rect = GetComponent<RectTransform>();

        ScreenNotchManager.Instance.ApplyNotch(rect, m_top);
    }
}
