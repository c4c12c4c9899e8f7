/*
 * Flies a star from the player island to the HUD in coroutine stages: up to the "IslandCeiling"
 * object, down to "IslandFloor", a one-second pause, then a fast move to the HUD. There it plays
 * the gain effect and sound, updates the star count and destroys itself. Each stage starts the
 * next once its progress reaches 1. Disabling the object stops the flight and destroys it.
 */
using UnityEngine;
using System.Collections;

public class StarMovementBehaviour : MVCElement
{
	GameObject endPosition;

    int starsToCount = 0;

	void OnDisable()
	{
		StopAllCoroutines ();
		Destroy (gameObject);
	}

	void Start ()
	{
		// Change start star reference object to the player island
		var playerIsland = app.model.IslandsModel.PlayerIsland.gameObject;
		// Passing true keeps the world position, so the star starts where it spawned but then
		// moves with the island.
		transform.SetParent(playerIsland.transform, true);
		// Force render star over the next island
		var canvas = this.GetComponent<Canvas>();
		// Override sorting at order 600 draws this canvas above canvases with a lower order.
		canvas.overrideSorting = true;
		canvas.sortingOrder = 600;

        endPosition = app.hudManager.upperHUDHandler.starEndPosition;

		InventoryManager.instance.GetResource (DBData.UserResourcesKey.Exp, DActionExtension.addAction<double> (this, (double starsValue) => {
            starsToCount = (int)starsValue;
        }), true);
        
		transform.localScale =  Vector3.one;
		
		if (this.gameObject != null)
		{
			StartCoroutine(Co_MoveToIslandCeiling());
		}
	}
	
	IEnumerator Co_MoveToIslandCeiling()
	{
		string _floorTag = "IslandCeiling";
		GameObject _islandFloor = GameObject.FindWithTag(_floorTag);
		
		float _oneSecondTimer = 0;
		
		Vector3 _currentPosition = new Vector3(transform.position.x, transform.position.y, transform.position.z);
		Vector3 _finalPosition = _islandFloor.transform.position;

		var xPos = transform.position.x;
         
		while (_oneSecondTimer < 1.0f)
		{
			// Progress grows 1.5 per second, so each of the first two stages lasts about 0.67 s;
			// clamping to 1 makes the last frame land exactly on the target.
			_oneSecondTimer += Time.deltaTime * 1.5f;

			if (_oneSecondTimer > 1)
				_oneSecondTimer = 1;

			// OutCubic rises fast and then slows: with start 0, change 10 and t 0.5, it gives 10 ×
			// (−0.125 + 1) = 8.75.
			var yPos = OutCubic(_oneSecondTimer, _currentPosition.y, _finalPosition.y - _currentPosition.y, 1);

			var newXPos = Mathf.Lerp(xPos, _islandFloor.transform.position.x, _oneSecondTimer);
            
			// The z value snaps to the ceiling's z on the first frame, while x and y are
			// interpolated.
			transform.position = new Vector3(newXPos, yPos, _islandFloor.transform.position.z);
			yield return null;
		}
		 
		if (gameObject != null)
		{
			StartCoroutine(Co_MoveToIslandFloor());
		}
	}
    
	IEnumerator Co_MoveToIslandFloor()
	{
		string _floorTag = "IslandFloor";
		GameObject _islandFloor = GameObject.FindWithTag(_floorTag);
		
		float _oneSecondTimer = 0;
		
		Vector3 _currentPosition = new Vector3(transform.position.x, transform.position.y, transform.position.z);
		Vector3 _finalPosition = _islandFloor.transform.position;
		var xPos = transform.position.x;
         
		while (_oneSecondTimer < 1.0f)
		{
			_oneSecondTimer += Time.deltaTime * 1.5f;

			if (_oneSecondTimer > 1)
				_oneSecondTimer = 1;
			
			// InCubic starts slow and speeds up: with start 0, change 10 and t 0.5, it gives 10 ×
			// 0.125 = 1.25.
			var yPos = InCubic(_oneSecondTimer, _currentPosition.y, _finalPosition.y - _currentPosition.y, 1);
			var newXPos = Mathf.Lerp(xPos, _islandFloor.transform.position.x, _oneSecondTimer);
			transform.position = new Vector3(newXPos, yPos, transform.position.z);
			
			yield return null;
		}
		
		yield return new WaitForSeconds(1);

        if (gameObject != null)
        {
            StartCoroutine(Co_MoveToStarHud());
        }
	}
	 
	
	IEnumerator Co_MoveToStarHud()
	{
		string _starHud = "starHud";
		// The x value heads toward the "starHud"-tagged object while y heads toward
		// starEndPosition, so the two targets can differ.
		GameObject _islandFloor = GameObject.FindWithTag(_starHud);

		float _oneSecondTimer = 0;
		
		Vector3 _currentPosition = new Vector3(transform.position.x, transform.position.y, transform.position.z);
		Vector3 _finalPosition = endPosition.transform.position;
		var xPos = transform.position.x;
		var yPos = transform.position.y;
		var zPos = transform.position.z;
         
		while (_oneSecondTimer < 1.0f)
		{
			// Progress grows 7 per second, so this stage takes about 0.14 s; FastEasing is plain
			// linear interpolation.
			_oneSecondTimer += Time.deltaTime * 7f;

			if (_oneSecondTimer > 1)
				_oneSecondTimer = 1;
			
			yPos = FastEasing(_oneSecondTimer, _currentPosition.y, _finalPosition.y - _currentPosition.y, 1);
			xPos = Mathf.Lerp(_currentPosition.x, _islandFloor.transform.position.x, _oneSecondTimer);
			
			transform.position = new Vector3(xPos, yPos, transform.position.z);
			
			yield return null;
		}

        app.hudManager.sceneFXManager.PlayFXOnScene("GainStar");

		app.hudManager.upperHUDHandler.UpdateStars (starsToCount);
		SoundManager.instance.PlaySoundEffect ("Build_StarHud");
        Destroy(gameObject);
	}
	
	float OutCubic(float t, float b, float c, float d)
	{
		t /= d;
		--t;
		return b + c * (t * t * t + 1);
	}
	
	float InCubic(float t, float b, float c, float d)
	{
		t /= d;
		return b + c * t * t * t;
	}
	
	float FastEasing(float t, float b, float c, float d)
	{
		t /= d;
		return b + c * t;
	}


    /// <summary>
    /// Stopping the running stage first keeps two coroutines from moving the star at once.
    /// </summary>
    public void SendStarToHud()
    {
        StopAllCoroutines();
        StartCoroutine(Co_MoveToStarHud());
    }

}
