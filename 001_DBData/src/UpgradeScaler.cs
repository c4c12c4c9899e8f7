/*
 * At start, reads the world scale of the RectTransform on the object tagged Finish and stores it.
 */
using UnityEngine;

public class UpgradeScaler : MonoBehaviour {

	Vector3 canvasScale;

	// Use this for initialization
	void Start () {		
		this.canvasScale = GameObject.FindGameObjectWithTag ("Finish").GetComponent<RectTransform> ().lossyScale;
	}


}
