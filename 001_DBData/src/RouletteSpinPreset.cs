/*
 * Named spin profile: a curve, a spin count and a time for speeding up to full speed, and the same
 * three for slowing to a stop.
 */
using UnityEngine;

[System.Serializable]
public struct RouletteSpinPreset {
    public string name;
    public AnimationCurve accelerationCurve;
    public float accelerationSpins;
    public float accelerationTimeToFullSpeed;
    public AnimationCurve decelerationCurve;
    public float decelerationSpins;
    public float decelerationTimeToComplete;
}
