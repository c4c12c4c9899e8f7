/*
 * Serializable pairing of a division prefab with its crown sprite.
 */
using UnityEngine;

[System.Serializable]
public struct LeaderboardDivision
{
    public GameObject divisionPrefab;
    public Sprite crownSprite;
}
