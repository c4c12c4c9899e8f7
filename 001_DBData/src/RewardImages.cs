/*
 * Serializable pairing of a reward id string with its sprite.
 */
using UnityEngine;

[System.Serializable]
public struct RewardImages
{
    public string rewardId;
    public Sprite image;
}
