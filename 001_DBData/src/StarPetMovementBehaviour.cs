/*
 * Drops a star in a bounce to two units below its parent over one second, then after 0.5 s moves
 * it to the pet popup's star target. It then plays the gain effect and sound and destroys itself,
 * updating no star count.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarPetMovementBehaviour : MVCElement
{
	Transform target;

	void Start ()
	{
		target = this.gameObject.transform.parent;

		iTween.MoveTo(gameObject, 
			iTween.Hash("position", target.position - Vector3.up * 2, 
				"time", 1f,
				"easeType", iTween.EaseType.easeOutBounce,
				"oncompletetarget", gameObject,
				"oncomplete", "OnCompleteMovement")
		);
	}

	void OnCompleteMovement()
	{
		var finalPosition = app.hudManager.popUpsHandler.petPopup.m_starTarget.transform.position;
		iTween.MoveTo(gameObject,
			iTween.Hash("position", finalPosition,
				"time", 0.75f,
				"easeType", iTween.EaseType.easeInSine,
				"delay", 0.5f,
				"oncompletetarget", gameObject,
				"oncomplete", "OnStarReachTarget")
		);
	}
	
	void OnStarReachTarget()
	{
		app.hudManager.sceneFXManager.PlayFXOnScene("GainStar");
		SoundManager.instance.PlaySoundEffect ("Build_StarHud");
		Destroy(this.gameObject);
	}
}
