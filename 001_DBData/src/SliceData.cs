/*
 * Serializable record describing one slice: its display, reward value, draw chance, and the angle
 * range filled in by SliceComponent.SetSliceAngleValues. sliceChance is a weight, not a
 * percentage: Roulette sums all weights and rolls against the total.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewSliceData", menuName = "Slice Data", order = 1)]
[System.Serializable]
public class SliceData
{
    public string sliceName;
    public string sliceTextValue;
    public int sliceIntValue;
    public SliceTypes slicetype;
    public Sprite sliceBodyImage;
    public Sprite sliceIcon;
    public Color sliceBodyColor = Color.red;
    public int sliceChance = 1;
    [HideInInspector]
    public float textDistanceFromCenter;
    [HideInInspector]
    public float imageDistanceFromCenter;
    public SliceAngles sliceAngles;
    [HideInInspector]
    public float angleInRoulette;
    [HideInInspector]
    public float sizeInAngles;
}
