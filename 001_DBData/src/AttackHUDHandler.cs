/*
 * Slides the attack island panel in and out of view and plays hit effects on it. Every movement is
 * an iTween value tween on the attack island's object. Each frame, the tween passes its
 * interpolated Vector3 to IslandAttackGo, which writes it to objectRect's local position. The
 * base-class isEnabled flag records whether the panel is shown: MoveObject toggles on it, and
 * ResetAttackIsland acts only when it is false.
 */
using UnityEngine;

public class AttackHUDHandler : NavigableHUD
{
	public RectTransform centerTransform;

	private Vector3 initialTransform;

	public FXManager attackHitFX;

	public GameObject islandEmptyText;

	void Awake()
	{
		// Captured once so that hiding and resetting are measured from the starting position.
		initialTransform = objectRect.GetComponent<RectTransform>().localPosition;
	}

	public override void MoveObject()
	{
		if(isEnabled)
			ShowHUDAndButton(false, "EaseInSine");
		else
			ShowHUDAndButton(true, "EaseOutSine");
	}

	public override void ShowHUDAndButton(bool canShow, string easeType)
	{
		Vector3 newPosition = new Vector3(objectRect.localPosition.x, 
		                                  objectRect.localPosition.y,
		                                  objectRect.localPosition.z);
		Vector3 desiredPosition;

		if(canShow)
		{
			newPosition = new Vector3(objectRect.localPosition.x, 
			                          objectRect.localPosition.y,
			                          objectRect.localPosition.z);
			desiredPosition = centerTransform.localPosition;
		}
		else
		{
			newPosition = centerTransform.localPosition;
			// The off-screen target is 1800 units right of the start position, not of the current
			// one.
			desiredPosition = initialTransform + (Vector3.right * 1800);
			objectButton.Deactivate();
		}

		// Set when the tween starts, so a MoveObject call during the 0.2 s delay or the 1.8 s
		// tween already sees the new state.
		isEnabled = canShow;

        iTween.ValueTo(app.model.IslandsModel.AttackIsland.gameObject, iTween.Hash("from", newPosition, 
			"to", desiredPosition,
			"time", 1.8f,
			"delay", 0.2f,
			"easeType", easeType,
			"onupdatetarget", gameObject,     
			"onupdate", "IslandAttackGo"));
	}

	/// <summary>
	/// iTween calls this by name through onupdate on this object, so renaming it breaks every tween
	/// here.
	/// </summary>
	void IslandAttackGo(Vector3 position)
	{
		objectRect.localPosition = position;
	}

	public void ResetAttackIsland()
	{
		if(!isEnabled)
		{
			objectRect.localPosition = initialTransform;
			objectRect.gameObject.Deactivate();
		}
	}

	public void PlayAttackHitFX(Vector3 position)
	{
		if(app.view.deckView.isOnPowerShotMode)
		{
			attackHitFX.PlayFXOnce("AttackPowerShotHit", position, 3);
            SoundManager.instance.PlaySoundEffect("Attack_PowerHitBuilding");
		}
		else
		{
			attackHitFX.PlayFXOnce("AttackHit", position, 3);
            SoundManager.instance.PlaySoundEffect(AudioNames.Attack_HitBuilding.ToString());
		}
	}

	public void MoveIslandToCamera()
	{
        Vector3 newPosition = new Vector3(objectRect.localPosition.x,
										  objectRect.localPosition.y,
		                                  objectRect.localPosition.z);

		// Drops 1000 units and pulls z to -1000 over one second, e.g. from (0, 200, 0) to (0,
		// -800, -1000).
		Vector3 desiredPosition = new Vector3(newPosition.x, newPosition.y - 1000, -1000);

		isEnabled = false;

        iTween.ValueTo(app.model.IslandsModel.AttackIsland.gameObject, iTween.Hash("from", newPosition,
			"to", desiredPosition,
			"time", 1f,
			"easeType", iTween.EaseType.easeInSine,
			"onupdatetarget", gameObject,     
			"onupdate", "IslandAttackGo"));
	}

	public void MoveIslandFromBGToCenter()
	{
		// Snaps to z = 6000 with x and y at zero, then tweens to the center in 0.75 s.
		objectRect.localPosition = Vector3.forward * 6000;
        Vector3 newPosition = new Vector3(objectRect.localPosition.x,
                                          objectRect.localPosition.y,
                                          objectRect.localPosition.z);

		Vector3 desiredPosition = centerTransform.localPosition;

        iTween.ValueTo(app.model.IslandsModel.AttackIsland.gameObject, iTween.Hash("from", newPosition,
			"to", desiredPosition,
			"time", 0.75f,
			"easeType", iTween.EaseType.easeOutSine,
			"onupdatetarget", gameObject,     
			"onupdate", "IslandAttackGo"));
	}

	public void ActivateIslandEmptyText(bool canActivate)
	{
		islandEmptyText.SetActive(canActivate); 
	}
}
