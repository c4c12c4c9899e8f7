/*
 * Calls a callback every refreshRate seconds with the real seconds since the previous call,
 * measured with DateTime.Now rather than frame time. CreateTimer adds and starts the component,
 * StartTimer restarts from now and defers the coroutine through ExecuteAfterActive, and StopTimer
 * ends the loop.
 */
using UnityEngine;
using System.Collections;
using System;

public class TimerRoutine : MonoBehaviour {

	bool increasing;
	DateTime pausedDateTime;
	private bool m_running;
	private DateTime m_startTime;

	public void StartTimer (float refreshRate, Action<float> elapsedSeconds)
	{
		StopAllCoroutines ();
		m_startTime = DateTime.Now;
		MVCApplication.instance.ExecuteAfterActive (gameObject, () => {
			StartCoroutine (Routine (refreshRate, elapsedSeconds));
		});
	}

	private IEnumerator Routine (float refreshRate, Action<float> elapsedSeconds)
	{

		m_running = true;
		TimeSpan refreshRateSpan = new TimeSpan (0, 0, 0, 0, (int)(refreshRate * 1000));
		DateTime prevDate = m_startTime;
		while (m_running) {
			TimeSpan elapsed = DateTime.Now - prevDate;
			// The first call reports the time since StartTimer, so any delay before the coroutine
			// began is included in it.
			elapsedSeconds (((float)elapsed.TotalMilliseconds) / 1000.0f);
			prevDate = DateTime.Now;
			yield return new WaitForSeconds (refreshRate);
		}
	}

	public void StopTimer()
	{
		StopAllCoroutines ();
		m_running = false;
	}

	public static TimerRoutine CreateTimer(GameObject gameObject, float refreshRate, Action<float> elapsedSeconds)
	{
		TimerRoutine t = gameObject.AddComponent<TimerRoutine> ();
		t.StartTimer (refreshRate, elapsedSeconds);
		return t;
	}

}
