/*
 * Serializable set of sprite, text color, title material and effect object for one
 * UserResourcesKey.
 */
using UnityEngine;
using DBData;

[System.Serializable]
public class ResourceImgColor
{
    public UserResourcesKey resource;
    public Sprite sprite;
    public Color textColor;
    public Material titleMaterial;
    public GameObject genericFX;
}
