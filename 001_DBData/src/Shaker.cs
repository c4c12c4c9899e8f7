/*
 * Shakes a GameObject's position with iTween as soon as it is constructed, as one bounce-eased
 * shake lasting the given duration.
 */
using UnityEngine;

public class Shaker
{
    GameObject GameObj;
    public float Magnitude = 2f;
    public float duration = 0.5f;
    public Shaker(GameObject gameObject, float magnitude, float duration = 0.5f)
    {
        GameObj = gameObject;
        Magnitude = magnitude;

        this.duration = duration;

        Shake();
    }

    //Avoid using animators with switch to this kind of shake
    void Shake()
    {
        // Each axis draws its own random value: magnitude 2 gives x between 0.5 and 1 and y
        // between 3 and 6.
        iTween.ShakePosition
            (GameObj, 
            iTween.Hash("x", GetRandom() / 2, "y", GetRandom() *3,"easeType", iTween.EaseType.easeOutBounce, "time", duration)
            );
    }

    float GetRandom()
    {
        return Random.Range(Magnitude / 2, Magnitude);
    }
}
