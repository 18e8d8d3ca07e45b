/*
 * Pressing Q calls CreateEffect on every active AnimatedSetupLevelStand in the scene and skips
 * inactive ones.
 */
using UnityEngine;

public class LocationUnlockEffectTest : MonoBehaviour {
	
	void Update ()
	{
		if (Input.GetKeyDown (KeyCode.Q))
		{
			AnimatedSetupLevelStand[] effects = GameObject.FindObjectsOfType<AnimatedSetupLevelStand> ();
			foreach (AnimatedSetupLevelStand e in effects)
			{
				if (e.gameObject.activeInHierarchy)
					e.CreateEffect ();
			}
			
		}
	}
}
