/*
 * Animates one item of a ScrollRect's vertical list climbing or sinking to a new rank by swapping
 * places with each neighbour in turn, while the content scrolls from the old slot to the new one.
 * A StartSequence overload snapshots the children and turns off the layout components. DoSequence
 * then runs one DoMovement swap per rank step alongside a single Scroll coroutine, and reports
 * each new rank through the callback. FinishSequence moves the item to its new sibling index and
 * gives positions back to the layout. ScrollToItem and CheckViewPort separately keep the view on
 * an item whenever the viewport resizes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MoveItemOnScroll : MonoBehaviour
{
    public ScrollRect                     m_scrollRect;
    public float                          m_speed  = 2f;
    public float                          m_accel  = 1.1f;
    public int                            m_initialRank = 6;
    public int                            m_finalRank   = 2;
    public Easing.EasingType              m_moveUpEasing;
    public Easing.EasingType              m_moveDownEasing;
    /// <summary>
    /// Snapshot of the content's children in hierarchy order. Swaps change positions only, so index
    /// k keeps naming the item that started at rank k.
    /// </summary>
    private List<RectTransform>           m_children = new List<RectTransform>();
    private ContentSizeFitter             m_contentSizeFitter;
    private VerticalLayoutGroup           m_verticalLayoutGroup;
    private Vector2                       itemSize   = Vector2.zero;
    /// <summary>
    /// Makes Initialize snapshot the children only once per sequence; FinishSequence clears it.
    /// </summary>
    private bool                          started;

    private void Initialize()
    {
        if (started) return;
        started     = true;

        m_children  = new List<RectTransform>();
        for (int i = 0; i < m_scrollRect.content.childCount; i++) {
            m_children.Add(m_scrollRect.content.GetChild(i).GetComponent<RectTransform>());
        }

        m_contentSizeFitter      = m_scrollRect.content.GetComponent<ContentSizeFitter>();
        m_verticalLayoutGroup    = m_scrollRect.content.GetComponent<VerticalLayoutGroup>();

        // Layout is turned off so it does not overwrite the anchored positions that the swap
        // animation writes each frame.
        if (m_contentSizeFitter)   m_contentSizeFitter.enabled     = false;
        if (m_verticalLayoutGroup) m_verticalLayoutGroup.enabled   = false;

        // Needs at least two children; the result is the row step between consecutive items, which
        // itemPosition uses.
        itemSize   = (m_children[1].anchoredPosition - m_children[0].anchoredPosition);
    }

    public void StartSequence(int initialRank, int finalRank, float speed, Easing.EasingType moveUpEasing, Easing.EasingType moveDownEasing, Action<int> onPositionChanged)
    {
        m_moveUpEasing       = moveUpEasing;
        m_moveDownEasing     = moveDownEasing;
        StartSequence(initialRank, finalRank, onPositionChanged);
    }

    public void StartSequence(int initialRank, int finalRank, Action<int> onPositionChanged)
    {
        m_initialRank = initialRank;
        m_finalRank   = finalRank;

        // An unchanged rank skips the animation: the callback fires at once with that rank and the
        // layout is left alone.
        if (finalRank == initialRank) {
            onPositionChanged(finalRank);
        } else {
            StartSequence(onPositionChanged);
        }
    }

    public void StartSequence(Action<int> onPositionChanged)
    {
        Initialize();
        // Dragging stays blocked until FinishSequence turns it back on.
        m_scrollRect.vertical = false;

        StartCoroutine(DoSequence(onPositionChanged));
    }

    IEnumerator DoSequence(Action<int> onPositionChanged)
    {
        yield return null;

        if (m_initialRank > m_finalRank) {
            // The scroll speed is m_speed divided by the rank distance, so the scroll lasts as
            // long as all the swaps together. With m_speed 2 and ranks 6 to 2, each swap takes 0.5
            // s and the scroll takes 2 s.
            StartCoroutine(Scroll(m_initialRank, m_finalRank, m_speed * (1f / (m_initialRank - m_finalRank))));

            for (int i = 0; i < (m_initialRank - m_finalRank); i++) {
                // The moving item stays m_children[m_initialRank]; going from 6 to 2, it trades
                // places with 5, 4, 3 and 2. The callback runs at the end of DoMovement, before
                // the loop advances, so the captured i still holds this step.
                yield return StartCoroutine(DoMovement(m_children[m_initialRank - 1 - i], m_children[m_initialRank], () => {
                    onPositionChanged(m_initialRank - 1 - i);
                }));
            }

        } else {
            StartCoroutine(Scroll(m_initialRank, m_finalRank, m_speed * (1f / (m_finalRank - m_initialRank))));

            for (int i = 0; i < (m_finalRank - m_initialRank); i++) {
                yield return StartCoroutine(DoMovement(m_children[m_initialRank + 1 + i], m_children[m_initialRank], () => {
                    onPositionChanged(m_initialRank + 1 + i);
                }));
            }
        }
        FinishSequence();
    }

    IEnumerator DoMovement(RectTransform child1, RectTransform child2, Action onPositionChanged)
    {
        // Each vector holds a start and an end y: child1 ends where child2 began, and child2 ends
        // where child1 began.
        var position1      = new Vector2(child1.anchoredPosition.y, child2.anchoredPosition.y);
        var position2      = new Vector2(child2.anchoredPosition.y, child1.anchoredPosition.y);

        float timer        = 0f;

        while (timer < 1f) {
            timer          += Time.deltaTime * m_speed;
            child1.anchoredPosition = new Vector2(child1.anchoredPosition.x, Mathf.Lerp(position1.x, position1.y, Easing.Apply(m_moveUpEasing, timer)));
            child2.anchoredPosition = new Vector2(child2.anchoredPosition.x, Mathf.Lerp(position2.x, position2.y, Easing.Apply(m_moveDownEasing, timer)));

            yield return null;
        }

        // The timer can pass 1 on the last frame, so both items are set exactly to their end
        // heights.
        child1.anchoredPosition = new Vector2(child1.anchoredPosition.x, position1.y);
        child2.anchoredPosition = new Vector2(child2.anchoredPosition.x, position2.y);

        onPositionChanged();
    }

    private void FinishSequence()
    {
        // Sibling order is set before layout comes back on, so the layout places the item at its
        // new rank. Resetting started makes the next sequence take a fresh snapshot.
        m_children[m_initialRank].SetSiblingIndex(m_finalRank);
        if (m_contentSizeFitter)   m_contentSizeFitter.enabled     = true;
        if (m_verticalLayoutGroup) m_verticalLayoutGroup.enabled   = true;

        m_scrollRect.vertical = true;
        started               = false;
    }

    float itemPosition(RectTransform item)
    {
        int padding      = m_verticalLayoutGroup ? m_verticalLayoutGroup.padding.top : 0;
        float layoutSize = m_verticalLayoutGroup ? m_verticalLayoutGroup.spacing : 0f;

        var viewPortSize = m_scrollRect.viewport.rect.height / 2f;
        // Content offset that puts the item mid-viewport, adjusted by top padding, spacing and
        // half the row step. The row step is zero until Initialize has run. The result is capped
        // at the furthest scroll position.
        var position     = (-1f * item.anchoredPosition.y) + padding - viewPortSize - (itemSize.y / 2f) + layoutSize;
        return Mathf.Min(position, m_scrollRect.content.rect.height - m_scrollRect.viewport.rect.height);
    }

    IEnumerator Scroll(int from, int to, float speed)
    {
        // Stops CheckViewPort so it does not pull the content back during the animation.
        StopChecktingViewPort();

        if (m_scrollRect.content.rect.height <= m_scrollRect.viewport.rect.height) yield break;

        float initialPosition       = itemPosition(m_children[from]);
        float finalPosition         = itemPosition(m_children[to]);

        // Skips scrolling when the target already shows in the viewport.
        if (m_scrollRect.viewport.rect.Contains(m_scrollRect.content.anchoredPosition - m_children[to].anchoredPosition)) yield break;

        // Targets within half a viewport of the top scroll all the way to the top.
        if (finalPosition < m_scrollRect.viewport.rect.height / 2f) finalPosition = 0f;

        // Jumps to the starting item first, then moves linearly to the target.
        m_scrollRect.content.anchoredPosition = new Vector2(m_scrollRect.content.anchoredPosition.x, initialPosition);

        yield return null;

        float timer = 0f;

        while (timer < 1) {
            timer                              += Time.deltaTime * speed;
            m_scrollRect.content.anchoredPosition  = new Vector2(m_scrollRect.content.anchoredPosition.x, Mathf.Lerp(initialPosition, finalPosition, timer));
            yield return null;
        }

        m_scrollRect.content.anchoredPosition = new Vector2(m_scrollRect.content.anchoredPosition.x, finalPosition);
    }

    public void ScrollToItem(int index)
    {
        if (m_scrollRect.content.rect.height <= m_scrollRect.viewport.rect.height) return;

        // Reads the child from the live hierarchy, so index follows the current sibling order, not
        // the m_children snapshot.
        var itemPos = itemPosition(m_scrollRect.content.GetChild(index).GetComponent<RectTransform>());
        m_scrollRect.content.anchoredPosition       = new Vector2(m_scrollRect.content.anchoredPosition.x, itemPos);
    }

    public void ForceViewPortTo(int index)
    {
        MVCApplication.instance.ExecuteAfterActive(gameObject, () => {
            // Started by name so that StopChecktingViewPort can stop it with
            // StopCoroutine(string).
            StartCoroutine("CheckViewPort", index);
        });
    }

    public void StopChecktingViewPort()
    {
        StopCoroutine("CheckViewPort");
    }

    IEnumerator CheckViewPort(int index)
    {
        Rect tempRect = Rect.zero;
        while (true) {
            // A non-empty viewport differs from Rect.zero, so the first frame scrolls; after that,
            // only a resize triggers a new scroll. The loop runs until it is stopped.
            if (tempRect != m_scrollRect.viewport.rect) {
                tempRect  = m_scrollRect.viewport.rect;
                ScrollToItem(index);
            }
            yield return null;
        }
    }
}
