/*
 * Drops a star in a bounce to 10 units below its parent, then after 0.5 s moves it to the object
 * tagged "starHud". There it plays the gain effect and sound, updates the HUD star count and
 * destroys itself. Start requests the Exp resource, and the callback stores it in starsToCount for
 * that update.
 */
using UnityEngine;

public class StarIdleMovementBehavior : MVCElement
{
	Transform target;
	int starsToCount = 0;

	void Start ()
	{
		target = this.gameObject.transform.parent;

		InventoryManager.instance.GetResource (DBData.UserResourcesKey.Exp, DActionExtension.addAction<double> (this, (double starsValue) => {
			starsToCount = (int)starsValue;
		}), true);
		
		iTween.MoveTo(gameObject, 
			iTween.Hash("position", target.position - Vector3.up * 10, 
				"time", 1f,
				"easeType", iTween.EaseType.easeOutBounce,
				"oncompletetarget", gameObject,
				"oncomplete", "OnCompleteMovement")
		);
	}

    private void OnCompleteMovement()
    {
		// The HUD position is read when the first tween ends, not at Start.
		Vector3 finalPos = GameObject.FindGameObjectWithTag("starHud").transform.position;
        iTween.MoveTo(gameObject,
            iTween.Hash("position", finalPos,
                "time", 0.75f,
                "easeType", iTween.EaseType.easeInSine,
                "delay", 0.5f,
                "oncompletetarget", gameObject,
                "oncomplete", "OnStarReachHUD")
        );
    }

	private void OnStarReachHUD()
    {
        app.hudManager.sceneFXManager.PlayFXOnScene("GainStar");

		MVCApplication.instance.hudManager.upperHUDHandler.UpdateStars (starsToCount);
		SoundManager.instance.PlaySoundEffect ("Build_StarHud");
        Destroy(this.gameObject);
    }
}
