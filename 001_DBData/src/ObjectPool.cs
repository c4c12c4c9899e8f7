using UnityEngine;

/// <summary>
/// The type of InGamePlayModel.objectPool, a field that nothing reads; it holds nothing.
/// </summary>
public class ObjectPool : MonoBehaviour
{
}
