using UnityEngine;

/// <summary>
/// Easing curves for MoveItemOnScroll: Apply maps a time from 0 to 1 onto the eased progress.
/// </summary>
public static class Easing
{
    public enum EasingType
    {
        Linear,
        EaseIn,
        EaseOut,
        EaseInOut
    }

    /// <summary>
    /// t is clamped to 0..1, so a timer that overshoots 1 gives the end value.
    /// </summary>
    public static float Apply(EasingType type, float t)
    {
        t = Mathf.Clamp01(t);
        switch (type)
        {
            case EasingType.EaseIn:
                return t * t;
            case EasingType.EaseOut:
                return t * (2f - t);
            case EasingType.EaseInOut:
                return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
            default:
                return t;
        }
    }
}
