/*
 * Serializable pairing of a bundle id string with its sprite.
 */
using UnityEngine;

[System.Serializable]
public struct BundlesImages
{
    public string bundleId;
    public Sprite image;
}
