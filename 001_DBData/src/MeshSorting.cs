/*
 * Sets this object's MeshRenderer sorting layer and order from inspector fields once, in Awake.
 */
using UnityEngine;

public class MeshSorting : MonoBehaviour {

  public string sortingLayerName = "Gamespace";
  public int sortingOrder = 0;
  MeshRenderer tr;

  void Awake () {
    tr = GetComponent<MeshRenderer> ();

    tr.sortingLayerName = sortingLayerName;
    tr.sortingOrder = sortingOrder;
  }
}
