/*
 * On Awake, matches the canvas scaler to height when the camera aspect is at least 0.7, and to
 * width otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasScalerAdjust : MonoBehaviour 
{
	// Use this for initialization
	void Awake () 
	{
        Canvas c = GetComponent<Canvas>();

		// A 9:16 portrait camera has aspect 0.5625, which is below 0.7, so it matches width (0).
		if (c.worldCamera.aspect >= .7f) 
		{
			GetComponent<CanvasScaler> ().matchWidthOrHeight = 1;
		}
		else
		{
			GetComponent<CanvasScaler> ().matchWidthOrHeight = 0;
		}
	}
}
