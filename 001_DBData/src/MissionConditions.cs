/*
 * Serializable link from a condition type to its prefab.
 */
using UnityEngine;

[System.Serializable]
public struct MissionConditions {

    public ConditionType ConditionType;
    public GameObject ConditionPrefab;
}
