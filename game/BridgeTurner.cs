/*
 * Runs a bridge animation in real time: any action starts the sequence Init, Raise, Turn, Lower,
 * None. SetAnimState sets the spring targets and the pause before the next step, and Update counts
 * that pause down and moves one step on once it goes below zero. The position follows liftSpring
 * only during Raise and Lower. The rotation always follows turnSpring about local Y, applied on
 * top of the starting rotation. The camera interest point is added on Raise and removed on None.
 */
using UnityEngine;
using System.Collections.Generic;

public class BridgeTurner : MonoBehaviour {
	private enum AnimState {
		None,
		Init,
		Raise,
		Turn,
		Lower,
	}
	private float lastRealTime;
	private AnimState animState;
	
	public List<float> angleStates = new List<float>();
	public Spring liftSpring = new Spring();
	public Spring turnSpring = new Spring();

	public Transform interestCamera;

	Vector3 loweredLocalPos;
	public float pauseAfterRaise = 0.5f;
	public float pauseAfterTurn = 0.5f;
	public Vector3 raisedOffset = new Vector3(0f, 5f, 0f);
	Vector3 raisedLocalPos;
	
	float timeToNextAnimState;
	int currentIndex;
	
	Quaternion originalLocalRotation;
	
	// Use this for initialization
	void Start () {
		// Guarantees at least one angle, so the modulo in the Turn step never divides by zero;
		// with only the inserted 0 every turn re-targets 0.
		if (angleStates.Count == 0)
		{
			angleStates.Insert(0, 0f);
		}
		
		originalLocalRotation = transform.localRotation;
		loweredLocalPos = transform.localPosition;
		// Both ends of the lift are fixed here from the placed position; liftSpring's 0 maps to
		// loweredLocalPos and 1 to raisedLocalPos.
		raisedLocalPos = transform.localPosition + raisedOffset;

		liftSpring.Reset(0f, 0f);
	}

	void SetAnimState(AnimState newAnimState)
	{
		switch(newAnimState)
		{
			case AnimState.Init:
				timeToNextAnimState = 0f;
				break;
			case AnimState.Raise:
				if (interestCamera != null)
				{
					GameScript.Instance.AddInterestPoint(interestCamera);
				}
				liftSpring.Target = 1f;
				timeToNextAnimState = pauseAfterRaise;
				break;
			case AnimState.Lower:
				liftSpring.Target = 0f;
				// Lower waits pauseAfterRaise, the same pause as Raise.
				timeToNextAnimState = pauseAfterRaise;
				break;
			case AnimState.Turn:
				// Moves to the next angle and wraps: with angles {0, 90, 180} and index 2 the next
				// index is 0. currentIndex starts at 0, so the first turn goes to index 1.
				currentIndex = (currentIndex + 1) % angleStates.Count;
				turnSpring.Target = angleStates[currentIndex];
				timeToNextAnimState = pauseAfterTurn;
				break;
			case AnimState.None:
				if (interestCamera != null)
				{
					GameScript.Instance.RemoveInterestPoint(interestCamera);
				}
				break;
		}
		animState = newAnimState;
	}
	
	void OnAction(ActionType a)
	{		
		SetAnimState(AnimState.Init);
	}
	
	// Update is called once per frame
	void Update () {
		// Uses unscaled real time, so the sequence still runs when Time.timeScale changes.
		float deltaRealTime = Time.realtimeSinceStartup - lastRealTime;
		
		// Steps only advance once the countdown has gone below zero, so even Init, which sets it
		// to 0, waits one frame of counting first.
		if (timeToNextAnimState < 0f)
		{
			switch(animState)
			{
				case AnimState.Init:
					SetAnimState(AnimState.Raise);
					break;
				case AnimState.Raise:
					SetAnimState(AnimState.Turn);
					break;
				case AnimState.Turn:
					SetAnimState(AnimState.Lower);
					break;
				case AnimState.Lower:
					SetAnimState(AnimState.None);
					break;
			}
		}
		else
		{
			timeToNextAnimState -= deltaRealTime;
		}
				
		liftSpring.Update(deltaRealTime);
		// The position is written only while the lift spring is still moving and the state is
		// Raise or Lower, so the bridge stays put during Turn.
		if (liftSpring.Strain > 0f)
		{
			if (animState == AnimState.Raise || animState == AnimState.Lower)
			{
				transform.localPosition = MathUtils.LerpNoClamp(loweredLocalPos, raisedLocalPos, liftSpring.Value);
			}
		}
		
		turnSpring.Update(deltaRealTime);
		transform.localRotation = originalLocalRotation * Quaternion.Euler(0f, turnSpring.Value, 0f);
		
		lastRealTime = Time.realtimeSinceStartup;
	}
}
