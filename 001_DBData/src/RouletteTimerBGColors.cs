/*
 * Per-world colour list; GetCurrentColor indexes it directly, so world numbers start at zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class RouletteTimerBGColors : ScriptableObject
{
    public List<Color> colorsPerWorld;

    public Color GetCurrentColor(int currentWorld)
    {
        return colorsPerWorld[currentWorld];
    }
}
