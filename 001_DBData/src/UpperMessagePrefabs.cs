/*
 * Serializable link from an UpperMessage type value to its prefab.
 */
using UnityEngine;

[System.Serializable]
public struct UpperMessagePrefabs {

    public UpperMessage.TypeEnum m_type;
    public GameObject m_prefab;
}
