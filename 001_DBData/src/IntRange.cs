/*
 * Serializable integer range holding a min and a max.
 */
using UnityEngine;

[System.Serializable]
public struct IntRange
{
    public int min, max;
}
