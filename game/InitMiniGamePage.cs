/*
 * On start, each stand in the serialized array initializes its current state.
 */
using UnityEngine;

class InitMiniGamePage : MonoBehaviour 
{
	[SerializeField] BlockedByLevelPageStand[] stands;

	
	void Start()
	{
		Init();
	}
	
	void Init()
	{
		foreach(var stand in stands)
		{
			stand.InitCurrentState();
		}
	}
	
}
