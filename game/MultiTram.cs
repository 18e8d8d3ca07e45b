/*
 * Moves a transform between stored poses. Pose 0 is its own starting pose, and poses 1 and up come
 * from otherTransforms in Awake. OnAction calls SetState, which records the current pose and
 * starts a timed blend; UpdateState advances that blend each frame. In auto mode every idle frame
 * starts a move to the next pose, wrapping around. SetState registers an optional interestCamera
 * with GameScript, and the end of any move removes it.
 */
using UnityEngine;
using System.Collections.Generic;

public class MultiTram : MonoBehaviour 
{
	public Transform tram;
	public List<Transform> otherTransforms;
	public bool auto;
	public float lerpTime = 1;
	public float idleTime = 0.5f;
	public int initialState;

	public enum LerpType
	{
		EaseInOut,
		OverlapOut
	}

	public LerpType lerp = LerpType.OverlapOut;
	
	public Transform interestCamera;
	
	public class TransformState
	{
		public Vector3    position;
		public Quaternion rotation;
	}
	
	List<TransformState> states = new List<TransformState>();

	void Awake()
	{
		// Using this object's transform when tram is unset means pose 0 is wherever this object
		// starts.
		if(tram == null)
			tram = transform;
		
		states.Add(new TransformState { position = tram.position, rotation = tram.rotation });
		foreach(var t in otherTransforms)
			states.Add(new TransformState { position = t.position, rotation = t.rotation });
		
		isIdle   = true;
		// initialState indexes states, so it must run from 0 to otherTransforms.Count; the tram
		// snaps there with no blend.
		state    = initialState;
		
		tram.position = states[state].position;
		tram.rotation = states[state].rotation;
	}
	
	void Update()
	{
		UpdateState();
	}

	int        state;
	Vector3    fromPos;
	Quaternion fromRot;
	float      travelTime;
	float      timer;
	bool       isIdle = true;

	void GotoState0()
	{
		OnAction(ActionType.State0);
	}
	
	void GotoState1()
	{
		OnAction(ActionType.State1);
	}

	public void OnAction(ActionType a)
	{
		int ns = state;
		switch(a)
		{
		case ActionType.Default: 
		// Default and Toggle step to the next pose and wrap; with two otherTransforms, state 2
		// becomes (2+1)%3 = 0.
		case ActionType.Toggle:  ns = (state + 1)%(otherTransforms.Count + 1); break;
		case ActionType.State0:  ns = 0; break;
		case ActionType.State1:  ns = 1; break;
		// State0 to State3 pick a pose by number, so that entry must exist in states.
		case ActionType.State2:  ns = 2; break;
		case ActionType.State3:  ns = 3; break;
		// The instant actions snap at once and leave isIdle as it is; setting timer to lerpTime
		// makes a move that is under way end on its next frame.
		case ActionType.InstantOn:
			state         = 1;
			tram.position = states[state].position;
			tram.rotation = states[state].rotation;
			timer         = lerpTime;
			return;
		case ActionType.InstantOff:
			state         = 0;
			tram.position = states[state].position;
			tram.rotation = states[state].rotation;
			timer         = lerpTime;
			return;
		}
		
		// Asking for the pose already targeted does nothing, so a running move is not restarted.
		if(ns != state)
			SetState(ns);
	}
	
	void UpdateState()
	{
		if(isIdle)
		{
			bool b = auto; 
			if(b)
			{
				fromPos = tram.position;
				fromRot = tram.rotation;
				state = (state + 1)%(otherTransforms.Count + 1);
				isIdle = false;
				timer  = 0;
			}
		}
		else
		{
			// A lerpTime of zero or less jumps straight to the end pose instead of dividing by
			// zero.
			if(lerpTime > 0)
				LerpTransforms(Mathf.Clamp01(timer/lerpTime));
			else
				LerpTransforms(1);
			
			if(timer >= lerpTime)
			{
				isIdle = true;
				timer = 0;
				if(interestCamera!=null)
					GameScript.Instance.RemoveInterestPoint(interestCamera);
			}
		}
		
		// timer advances by TimeManager's DeltaRealTime every frame, idle or not; starting and
		// ending a move set it back to 0.
		timer += TimeManager.Instance.DeltaRealTime;
	}
	
	void SetState(int newState)
	{
		fromPos        = tram.position;
		fromRot        = tram.rotation;
		state          = newState;
		isIdle         = false;
		timer          = 0;
		if(interestCamera!=null)
			GameScript.Instance.AddInterestPoint(interestCamera);
	}
	
	void LerpTransforms(float f)
	{
		f = MathUtils.EaseSine(f);
		if(lerp == LerpType.OverlapOut)
			f += Mathf.Sin(f * Mathf.PI) * 0.5f;
		tram.position = MathUtils.LerpNoClamp(fromPos, states[state].position, f);
		tram.rotation = Quaternion.Slerp(fromRot, states[state].rotation, f);
	}
}
