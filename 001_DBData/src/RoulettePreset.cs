/*
 * Asset holding the settings for the two spin stages; Roulette reads spins and times from its
 * first preset and the deceleration curve from a random one.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Roulette Preset", menuName = "Roulette Preset/Create Preset", order = 1)]
public class RoulettePreset : ScriptableObject
{
    public new string name;
    public AnimationCurve accelerationCurve;
    public float accelerationSpins;
    public float accelerationTimeToFullSpeed;

    public AnimationCurve decelerationCurve;
    public float decelerationSpins;
    public float decelerationTimeToComplete;
}
