/*
 * Destroys its game object after timeToDestroy seconds of frame time, calling destroyCB first; the
 * countdown coroutine runs on the MVCApplication instance.
 */
using UnityEngine;
using System.Collections;
using System;

public class GameObjectDestroyer : MonoBehaviour
{
	// Remove object from scene time
	public float timeToDestroy = 2f;
	[HideInInspector]
	public float counter;
	private Coroutine routine;
	public Action destroyCB;

	private void Start()
	{
		ResetDestroyer ();
		MVCApplication.instance.StartCoroutine (StartDestroy ());
	}
	
	/// <summary>
	/// Zeroing counter while the countdown runs delays destruction by a full timeToDestroy again.
	/// </summary>
	public void ResetDestroyer()
	{
		counter = 0;
	}

	IEnumerator StartDestroy()
	{
		while (counter < timeToDestroy) {
			counter += Time.deltaTime;
			yield return null;
		}
		if (destroyCB != null)
			destroyCB ();
		Destroy (this.gameObject);
	}
}
