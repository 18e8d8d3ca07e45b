/*
 * Coroutine waits that yield until the given seconds pass, optionally ending early while the left
 * mouse button is down.
 */
using System.Collections;
using UnityEngine;

public static class WaitFor
{
	public static IEnumerator Seconds(float seconds, bool skipOnClick) {
		float timer = Time.time + seconds;
		// Time.time follows timeScale, so a paused game stalls this wait. RealSeconds uses
		// unscaled time instead.
		while (Time.time < timer) {
			// click interrupts wait
			if (skipOnClick)
				if (Input.GetMouseButton(0))
					yield break;
			yield return null;
		}
	}
	
	public static IEnumerator RealSeconds(float seconds, bool skipOnClick = false) {
		float timer = Time.realtimeSinceStartup + seconds;
		while (Time.realtimeSinceStartup < timer) {
			// click interrupts wait
			if (skipOnClick)
				if (Input.GetMouseButton(0))
					yield break;
			yield return null;
		}
	}
}
