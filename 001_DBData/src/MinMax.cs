/*
 * Serializable integer range with a property that draws a random value from it.
 */
using System;
using UnityEngine;

[Serializable]
public struct MinMax
{
    public int min;
    public int max;

    public int RandomBetweenMinAndMax
    {
        get
        {
            // Unity's integer Range excludes max, so min 1 and max 4 give 1, 2 or 3; min equal to
            // max returns min.
            int randomNumber = UnityEngine.Random.Range(min, max);
            return randomNumber;
        }
    }

}
