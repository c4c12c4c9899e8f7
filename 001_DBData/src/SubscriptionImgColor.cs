/*
 * Serializable set of sprite, text color, title material and effect object for one
 * SubscriptionTypes value.
 */
using UnityEngine;
using DBData;

[System.Serializable]
public class SubscriptionImgColor
{
    public SubscriptionTypes subscription;
    public Sprite sprite;
    public Color textColor;
    public Material titleMaterial;
    public GameObject genericFX;
}
