/*
 * Drives a gate that slides vertically and changes scale when it is toggled, either by OnAction or
 * by ticking doAction in the inspector. Setting State starts an eased slide over openTime, timed
 * with TimeManager's real delta. It also retargets a scale spring, and closing holds that spring
 * back for waitForSpring. With showInterest, a toggle adds a camera interest point that Update
 * removes once the slide has finished.
 */
using UnityEngine;

public class CarrotGate : MonoBehaviour {
	enum GateState
	{
		Closed,
		Open,
	}
	public bool doAction;
	public bool showInterest;//must be controlled by level designer
	public bool startOpen;

	public Transform gate;
	public float yDistanceOnOpen = -4f;
	public float openTime = 0.5f;
	public VectorSpring spring;
	public float scaleWhenOpen = 0.2f;
	public float waitForSpring = 0.2f;
	
	float timeToSpring;
	bool pendingInterest;

	float timer;
	Vector3 originalPos;
	GateState state;

	void Start()
	{
		spring.Reset(new Vector3(1f, 1f, 1f), new Vector3(1f, 1f, 1f));
		// Records the placed world position, which is the closed position that the slide offsets
		// from.
		originalPos = gate.position;
		// timer at openTime makes the first Update set the gate at its state's end: the placed
		// position is the closed one, so a gate with startOpen moves yDistanceOnOpen from it.
		timer = openTime;
		if (startOpen)
		{
			state = GateState.Open;
		}
	}
	
	void Update()
	{
		if (doAction)
		{
			OnAction(ActionType.Toggle);
			doAction = false;
		}
		
        // The scale spring is frozen while the closing delay counts down, so the gate slides back
        // before it widens.
        if (timeToSpring <= 0f)
        {
            spring.Update(Time.deltaTime);
            gate.transform.localScale = spring.Value;
        }   
        else
        {
            timeToSpring -= Time.deltaTime;
        }  

		if (timer <= openTime)
		{
			// Turns elapsed time into a 0..1 fraction, reversed when closing: a timer of 0.25 with
			// openTime 0.5 gives k = 0.5, or 0.5 after reversal.
			float k = timer / openTime;
			if (state == GateState.Closed)
			{
				k = 1f - k;
			}

			float val = MathUtils.Ease3(k) * yDistanceOnOpen;
			gate.position = originalPos + new Vector3(0f, val, 0f);
			
			timer += TimeManager.Instance.DeltaRealTime;
		}
		else if (pendingInterest)
		{
			GameScript.Instance.RemoveInterestPoint(gameObject.transform);
			pendingInterest = false;
		}
	}

	GateState State
	{
		get 
		{
			return state;
		}
		set
		{
			// Setting the same state is ignored, so the slide timer is not restarted.
			if (state == value)
				return;

			if (value == GateState.Open)
			{
				spring.Target = new Vector3(scaleWhenOpen, 1f, scaleWhenOpen);
			}
			else
			{//GateState.Closed
				spring.Target = new Vector3(1f, 1f, 1f);
                timeToSpring = waitForSpring;
			}
			
			state = value;
			timer = 0f;
		}
	}
	
	void OnAction(ActionType a)
	{
		State = (State == GateState.Open ? GateState.Closed : GateState.Open);
		
		if (!showInterest)
		{
			return;
		}
		
		GameScript.Instance.AddInterestPoint(gameObject.transform);
		pendingInterest = true;
	}
}
