/*
 * Shrinks its object to zero over one second with an ease-in-back tween that sets localScale
 * through updateScaleValue, then removes only this component, leaving the zero-scaled object in
 * place.
 */
using UnityEngine;

public class ScaleDownBuilding : MonoBehaviour {
	void OnDisable(){
		StopAllCoroutines ();
	}
	
	void Start () {
		ScaleDownBuildingMethod(gameObject);
	}
	
	void ScaleDownBuildingMethod(GameObject buildingGO)
	{
		iTween.ValueTo(gameObject, iTween.Hash("from", gameObject.transform.localScale, "to", Vector3.zero, "time", 1f , "easeType", iTween.EaseType.easeInBack ,
			"onupdatetarget", gameObject, "onupdate", "updateScaleValue",
			"oncomplete", "OnScaleDownComplete")
			);
	}
	
	public void updateScaleValue(Vector3 newValue){
		transform.localScale = newValue;
	}
	
	public void OnScaleDownComplete(){
		Destroy (this);
	}
}
