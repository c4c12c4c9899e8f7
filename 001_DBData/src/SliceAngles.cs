/*
 * Angles describing one slice: start, end, midpoint and total span.
 */
using UnityEngine;

#region Slices
[System.Serializable]
public struct SliceAngles
{
    public float startAngle;
    public float endAngle;
    public float middleOfSliceAngle;
    public float totalAngle;
}
#endregion
