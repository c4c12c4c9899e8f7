/*
 * Serializable record tying a chest type to its Spine skeleton data and sprite.
 */
using UnityEngine;
using Spine.Unity;

[System.Serializable]
public struct ChestReference
{
    public Chest ChestType;
    public SkeletonDataAsset DataAsset;
    public Sprite ChestSprite;
}
