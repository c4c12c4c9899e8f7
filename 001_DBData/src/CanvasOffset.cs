/*
 * Runs in edit mode too and keeps this RectTransform's top and bottom edges inset by the heights
 * of two reference rects. It recalculates only when this rect or a reference rect reports
 * hasChanged. A missing reference resets that edge's offset to zero.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CanvasOffset : MonoBehaviour
{
    public RectTransform m_topRect;
    public RectTransform m_bottomRect;
    private RectTransform m_rectTransform;

    private RectTransform GetRectTranform
    {
        get
        {
            // Fetched lazily and cached on first use.
            if (m_rectTransform == null)
            {
                m_rectTransform = this.GetComponent<RectTransform>();
            }
            return m_rectTransform;
        }
    }

    void Update()
    {
        if (m_topRect != null)
        {
            if (GetRectTranform.hasChanged || m_topRect.hasChanged )
            {
                // Top inset equals the top rect's height, e.g. height 100 gives offsetMax (0,
                // -100).
                Vector2 newOffset = new Vector2(0, -m_topRect.sizeDelta.y);
                if (GetRectTranform.offsetMax != newOffset)
                    GetRectTranform.offsetMax = newOffset;

                // Clears the reference's flag so the next frame skips the work unless it changes
                // again.
                m_topRect.hasChanged = false;
            }
        }
        else if (GetRectTranform.hasChanged)
        {
            GetRectTranform.offsetMax = Vector2.zero;
        }

        if (m_bottomRect != null)
        {
            if (GetRectTranform.hasChanged || m_bottomRect.hasChanged )
            {
                // The bottom edge is raised by the bottom rect's height.
                Vector2 newOffset = new Vector2(0, m_bottomRect.sizeDelta.y);
                if (GetRectTranform.offsetMin != newOffset)
                    GetRectTranform.offsetMin = newOffset;

                m_bottomRect.hasChanged = false;
            }
        }
        else if (GetRectTranform.hasChanged)
        {
            GetRectTranform.offsetMin = Vector2.zero;
        }
        // This rect's flag is cleared only after both edges are handled, so both sections see the
        // same change.
        GetRectTranform.hasChanged = false;
    }
}
