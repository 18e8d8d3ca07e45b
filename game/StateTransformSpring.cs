/*
 * Moves rootToAnimate between stored poses: state 0 is its pose at Awake, and each entry in
 * targets adds one more with its own spring settings. OnAction maps an action to a state index.
 * SetState then resets that state's spring and records the current pose as the blend start. Update
 * waits out the delay and lerps from that start toward the state's pose by the spring value, timed
 * by TimeManager.Instance.DeltaRealTime. Animated changes can also register interestCamera with
 * GameScript for interestTime seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class StateTransformSpring : MonoBehaviour 
{
	public float stiffness = 30.0f;
	public float damping = 0.8f;
		
	public Transform interestCamera;
	public float interestTime = 1.5f;
	
	[System.Serializable]
	public class StateTarget
	{
		public Transform target;
		public float stiffness = 30.0f;
		public float damping = 0.5f;
	}
	
	public List<StateTarget> targets = new List<StateTarget>();
	private List<TargetData> states = new List<TargetData>();

	public bool doAction;
	
	public Transform rootToAnimate;
	
	public int current;
	
	private float interestLeft;
	
	public float delay = 0.5f;
	private float delayTimer;

	private Vector3 fromLocalPosition;
	private Vector3 fromLocalRotation;
	
	void Awake()
	{
		if ( rootToAnimate == null )
		{
			rootToAnimate = transform;
		}

		var first = new TargetData();
		first.localPosition = rootToAnimate.localPosition;
		first.localEuler = rootToAnimate.localRotation.eulerAngles;	
		first.spring.stiffness = stiffness;
		first.spring.damping = damping;

		states.Add(first);

		foreach (var i in targets)
		{
			var newData = new TargetData();
			newData.localPosition = i.target.localPosition;
			newData.localEuler = i.target.localRotation.eulerAngles;
			newData.spring.damping = i.damping;
			newData.spring.stiffness = i.stiffness;
			
			states.Add(newData);
		} 
		
		// current must be between 0 and the number of states minus 1 here, or the lookup throws.
		var currentData = states[current];
		currentData.spring.Reset(1, 1);
		
		fromLocalPosition = rootToAnimate.localPosition;
		fromLocalRotation = rootToAnimate.localRotation.eulerAngles;
	}
	
	void OnAction(ActionType a)
	{
		bool fadeCamera = true;
		int index = 0;
		switch ( a )
		{
		case (ActionType.InstantOn):
			index = 1;
			fadeCamera = false;
			break;
		case (ActionType.InstantOff):
			index = 0;
			fadeCamera = false;
			break;
		case ( ActionType.State1 ):
			index = 1;
			break;
		case ( ActionType.State0 ):
			index = 0;
			break;
		default:
			// The default steps to the next state and wraps; with three states, 2 goes to (2 + 1)
			// % 3 = 0.
			index = (current + 1) % states.Count;
			break;
		}
		
		if ( fadeCamera && interestCamera != null )
		{
			GameScript.Instance.AddInterestPoint( interestCamera );
			interestLeft = interestTime;
		}
		SetState( index, fadeCamera );
	}
	
	void SetState(int index, bool animated )
	{
		current = index;
		
		// current keeps the out-of-range index, and Update leaves the pose untouched until a valid
		// state is set.
		if ( index >= states.Count )
		{
			return;	
		}

		var currentData = states[index];
		// Instant actions pass 1 instead of 0 as the first Reset argument and skip the delay.
		currentData.spring.Reset(animated ? 0 : 1, 1);
		fromLocalPosition = rootToAnimate.localPosition;
		fromLocalRotation = rootToAnimate.localRotation.eulerAngles;
		if ( animated )
		{
			delayTimer = delay;
		}
	}
	
	void Update()
	{
		// Setting doAction, for example in the inspector, fires one default action and then clears
		// itself.
		if ( doAction )
		{
			OnAction( ActionType.Default );
			doAction = false;
		}
	
		// The interest countdown below is also held during the delay, so with delay 0.5 and
		// interestTime 1.5 the camera point is removed about 2 seconds after the action.
		if ( delayTimer > 0 )
		{
			delayTimer -= TimeManager.Instance.DeltaRealTime;
			return;
		}
	
		if ( current >= states.Count || current < 0)
		{
			return;
		}
	
		var currentData = states[current];
		
		currentData.spring.Update(TimeManager.Instance.DeltaRealTime);
		rootToAnimate.localPosition = MathUtils.LerpNoClamp( fromLocalPosition, currentData.localPosition, currentData.spring.Value );
		rootToAnimate.localRotation = Quaternion.Euler( MathUtils.LerpNoClamp( fromLocalRotation, currentData.localEuler, currentData.spring.Value));
		
		if ( interestLeft > 0 )
		{
			interestLeft -= TimeManager.Instance.DeltaRealTime;
			if ( interestLeft <= 0 )
			{
				GameScript.Instance.RemoveInterestPoint( interestCamera );
			}
		}
	}

	private class TargetData
	{
		public Vector3 localPosition;
		public Vector3 localEuler;
		public Spring spring = new Spring();
	}
}
