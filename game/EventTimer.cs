/*
 * Runs a timeline while activated. When the clock passes an event's time, it broadcasts that
 * event's action type to the event's receiver. The clock restarts every loopTime seconds when
 * loopTime is positive. OnAction starts, stops, toggles or skips to the end. With
 * actAsStateMachine set, the clock is ignored and the default action steps through the events
 * instead, sending State0 to the old receiver and State1 to the new one.
 */
using UnityEngine;
using System.Collections.Generic;

// invokes a function at a specific time
// mostly used to animate objects, audio and such at timed intervals

public class EventTimer : MonoBehaviour 
{
	[System.Serializable]
	public class TimedEvent
	{
		public GameObject receiver; 
		public float time;
		public ActionType type = ActionType.Toggle;
	}
	
	public bool activated = true;
	
	public float loopTime = 2;

	public List<TimedEvent> events;
	
	float endTime;
	
	public bool actAsStateMachine = false;
	int state = 0;
	
	float current;
	float last;
	
	public bool AtEnd
	{
	    // Start sets endTime to the latest event time; with no events it stays 0, so this is true
	    // from the start.
	    get { return current >= endTime; }
	}
	
	void Start()
	{
		foreach(var e in events)
			endTime = Mathf.Max(endTime, e.time);
	}
	
	public void OnAction(ActionType a)
	{
		switch(a)
		{
		case ActionType.State1:
			current   = 0;
			last      = 0;
			activated = true;
			break;
		case ActionType.State0:
			activated = false;
			break;
		case ActionType.FastForward:
			current   = endTime;
			break; 
		default:
			current = 0;
			last    = 0;
			if(actAsStateMachine)
			{
				// state starts at 0, so the first step selects event 1; with a single event, that
				// receiver gets State0 and then State1.
				SetState((state+1)%events.Count);
				return;
			}
			activated = !activated;
			break;			
		}
	}
	
	void SetState(int i)
	{
		events[state].receiver.BroadcastMessage("OnAction",ActionType.State0);
		state = i;
		events[state].receiver.BroadcastMessage("OnAction",ActionType.State1);
	}
	
	void Update()
	{
		if(!activated || actAsStateMachine)
			return;
		
		current += Time.deltaTime;
		
		foreach (var e in events)
		{
			// Comparing against last, the clock before this frame, fires every event whose time
			// lies within this frame's step, even when a long frame jumps past it.
			if (current >= e.time && last <= e.time)
				e.receiver.BroadcastMessage("OnAction",e.type);
		}
		
		last = current;	
		
		// Putting both current and last back to 0 lets events at time 0 fire again on the next
		// frame.
		if(loopTime > 0)
		if (current >= loopTime)
		{
			current = 0;
			last    = 0;	
		}
	}
	
	public	void FlushAllEvents()
	{
		foreach (var e in events)
		{
			// Sends every event at or after last, then sets the clock to endTime.
			if (last <= e.time)
			{
				Debug.LogError("flush");
				e.receiver.BroadcastMessage("OnAction",e.type);
			}
		}
		current = endTime;
		last    = endTime;
	}
	
	void OnDrawGizmos() 
	{
		Gizmos.DrawIcon(transform.position, "TimedEvent.psd");
		
		foreach (var e in events)
		{
			if (e.receiver != null)
			{
				Gizmos.DrawLine(transform.position, e.receiver.transform.position);
				Gizmos.DrawIcon(e.receiver.transform.position, "TimedAction.psd");
			}	
		}
	}
}
