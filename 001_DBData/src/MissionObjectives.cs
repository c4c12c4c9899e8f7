/*
 * Serializable link from an objective type to its prefab and a ribbon color name.
 */
using UnityEngine;

[System.Serializable]
public struct MissionObjectives {

    public ObjectiveType ObjectiveType;
    public GameObject ObjectivePrefab;
    public string ribbonColorName;
}
