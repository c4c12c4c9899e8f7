/*
 * Applies the inspector's sorting layer and order to this object's TrailRenderer once, in Awake;
 * later edits are not applied.
 */
using UnityEngine;

public class TrailSorting : MonoBehaviour
{
    TrailRenderer tr;
    public int sortingOrder;
    public string sortingLayerName = "Gamespace";

    private void Awake()
    {
        tr = GetComponent<TrailRenderer>();
        tr.sortingLayerName = sortingLayerName;
        tr.sortingOrder = sortingOrder;
    }
}
