/*
 * Grows its object from its current scale to one over one second, with iTween calling
 * UpdateScaleValue each frame to set localScale; the completion and disable handlers do nothing.
 */
using UnityEngine;

public class ScaleUpBuilding : MVCElement
{
	void OnDisable(){
	}
	
	void Start () {
		ScaleUpBuildingMethod(gameObject);
	}
	
	void ScaleUpBuildingMethod(GameObject buildingGO)
	{
		iTween.ValueTo(gameObject, iTween.Hash("from", gameObject.transform.localScale, "to", Vector3.one, "time", 1f , "easeType", iTween.EaseType.easeInBack ,
			"onupdatetarget", gameObject, "onupdate", "UpdateScaleValue",
			"oncomplete", "OnScaleUpComplete")
			);
	}
	
	public void UpdateScaleValue(Vector3 newValue){
		transform.localScale = newValue;
	}
	
	public void OnScaleUpComplete(){
	}
}
