/*
 * Lays out its child RectTransforms as a fan along an arc of Radius, turning each outward and
 * shrinking those farther from the center. Both layout passes call Calculate, which derives each
 * child's angle and scale from its index.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FanLayout : LayoutGroup
{
    public Vector2 Anchors = new Vector2(0.5f, 0.5f);
    public Vector2 ItemsPivot = new Vector2(0.5f, 0.5f);
    public float Space;
    public float Radius;
    public float ReductionScale;
    public float MinScale;
    public float FallOff;

    public override void CalculateLayoutInputVertical()
    {

    }

    public override void SetLayoutHorizontal()
    {
        Calculate();
    }

    public override void SetLayoutVertical()
    {
        Calculate();
    }

    /// <summary>
    /// Angle 90 is straight up. First-half children get larger angles, to the left, and the rest
    /// smaller ones, to the right, offset by distance^FallOff*Space. Example with five children: 0
    /// and 1 sit at 90+2^FallOff*Space and 90+Space, 2 and 3 at 90-2^FallOff*Space and 90-Space,
    /// and the last at 90 with scale 1.
    /// </summary>
    public void Calculate()
    {
        int childCount = transform.childCount;
        int half = childCount / 2;
        bool even = childCount % 2 == 0;
        for (int i = 0; i < childCount; i++)
        {
            RectTransform item = (RectTransform)transform.GetChild(i);
            float degree = 90;

            float scale = 1;
            if (even)
            {
                if (i < half)
                {
                    degree += Mathf.Pow(half - i - 0.5f, FallOff) * Space;
                    scale = 1 - ReductionScale * (half - i - 1);
                }
                else
                {
                    degree -= Mathf.Pow(childCount - i - 0.5f, FallOff) * Space;
                    scale = 1 - ReductionScale * (childCount - i - 1);
                }
            }
            else
            {
                if (i < half)
                {
                    degree += Mathf.Pow(half - i, FallOff) * Space;
                    scale = 1 - ReductionScale * (half - i);
                }
                else if (i != childCount - 1)
                {
                    degree -= Mathf.Pow(childCount - i - 1, FallOff) * Space;
                    scale = 1 - ReductionScale * (childCount - i - 1);
                }
            }
            SetPointAtAngle(item, Radius, degree);
            // MinScale is a floor, so scale never drops below it.
            scale = Mathf.Max(MinScale, scale);
            item.localScale = new Vector3(scale, scale, item.localScale.z);
            item.pivot = ItemsPivot;
            item.anchorMax = Anchors;
            item.anchorMin = Anchors;
            // PointFromRotation with radius 0 gives the origin, so this sets y to 0 and keeps only
            // the arc's x offset.
            item.anchoredPosition = new Vector2(item.anchoredPosition.x, PointFromRotation(0, 90).y / 2);
        }
    }

    private void SetPointAtAngle(RectTransform transform, float radius, float degree)
    {
        Vector2 anchoredPosition = PointFromRotation(radius, degree);
        // Maps the up axis onto the position vector, so each item's top faces away from the arc
        // center.
        Quaternion rotation = Quaternion.FromToRotation(Vector2.up, anchoredPosition);
        transform.rotation = rotation;
        transform.anchoredPosition = anchoredPosition;
    }

    private Vector2 PointFromRotation(float radius, float degree)
    {
        Vector2 point;
        point.x = radius * Mathf.Cos(degree * Mathf.Deg2Rad);
        point.y = radius * Mathf.Sin(degree * Mathf.Deg2Rad);
        return point;
    }
}
