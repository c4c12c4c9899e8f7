/*
 * Serializable wrapper around a GameObject array, so arrays of arrays can appear in the inspector.
 */
using UnityEngine;

[System.Serializable]
public struct GameObjectArray
{
    public GameObject[] gameObjects;
}
