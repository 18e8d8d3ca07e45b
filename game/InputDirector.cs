/*
 * Acts as the one persistent input hub. The first instance becomes Instance, survives scene loads,
 * and subscribes to the gesture event and to the finger up, down and move detectors that are
 * required on its object. Each event goes to the registered handlers in list order. The first
 * handler that returns true stops the remaining handlers from seeing it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(FingerUpDetector))]
[RequireComponent(typeof(FingerGestures))]
[RequireComponent(typeof(FingerMotionDetector))]
[RequireComponent(typeof(FingerDownDetector))]
public class InputDirector : MonoBehaviour
{
	public bool logEvents;
	//-- Static ----------------------------------------------------------------
	
	public static InputDirector Instance { get; private set; }
	
	private void Awake ()
	{
		

		// Static singleton property
		if (Instance != null)
		{
			// A later duplicate destroys only this component, not its GameObject, and returns
			// before subscribing, so no event is dispatched twice.
			Destroy(this);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);

		// The gesture event is static and hooked through the class; the other three come from the
		// required components on this object.
		FingerGestures.OnGestureEvent += HandlerGestureEvent;
		GetComponent<FingerUpDetector>().OnFingerUp += HandlerFingerUpEvent;
		GetComponent<FingerDownDetector>().OnFingerDown += HandlerFingerDownEvent;
		GetComponent<FingerMotionDetector>().OnFingerMove += HandlerFingerMoveEvent;
	}

	void HandlerFingerMoveEvent (FingerMotionEvent eventdata)
	{
		if (logEvents)
		{
			Debug.Log("Finger Move");
		}
		// List order is priority, so index 0 sees the event first. A handler must not register or
		// unregister during dispatch, because changing the list inside this foreach throws.
		foreach (IInputHandler handler in handlers)
		{
			if (handler.HandleFingerMove(eventdata))
			{
				if (logEvents)
				{
					Debug.Log("Handling Finger Move stopped on " + handler);
				}
				return;
			}
		}
	}

	void HandlerFingerDownEvent (FingerDownEvent eventdata)
	{
		if (logEvents)
		{
			Debug.Log("Finger Down");
		}
		foreach (IInputHandler handler in handlers)
		{
			if (handler.HandleFingerDown(eventdata))
			{
				if (logEvents)
				{
					Debug.Log("Handling Finger Down stopped on " + handler);
				}
				return;
			}
		}
	}

	void HandlerFingerUpEvent (FingerEvent eventdata)
	{
		if (logEvents)
		{
			Debug.Log("Finger Up");
		}
		foreach (IInputHandler handler in handlers)
		{
			if (handler.HandleFingerUp(eventdata))
			{
				if (logEvents)
				{
					Debug.Log("Handling Finger Up stopped on " + handler);
				}
				return;
			}
			
		}
	}

	void HandlerGestureEvent (Gesture gesture)
	{
		if (logEvents)
		{
			Debug.Log ("Gesture Fires");
		}
		foreach (IInputHandler handler in handlers)
		{
			if (handler.HandlerGesture(gesture))
			{
				if (logEvents)
				{
					Debug.Log ("Handling Gesture Fires stopped on " + handler);
				}
				
				return;
			}
		}
		
		
	}

	public void RegisterHandler (IInputHandler handler, int index = -1)
	{
		if (logEvents)
		{
			Debug.Log("Try register handler: " + handler);
		}
		if (handlers.Contains(handler))
		{
			if (logEvents)
			{
				Debug.LogWarning("Registering handler failed - handler already registered " + handler.GetType().Name);
			}
			
			return;
		}
		// -1 means append. Any other index goes to List.Insert, which throws if it is negative or
		// beyond the count. For example, index 0 gives the new handler first claim on every event.
		if (index == -1)
		{
			handlers.Add(handler);
		}
		else
		{
			handlers.Insert(index, handler);
		}

		if (logEvents)
		{
			Debug.Log("Successfully registered handler");
		}
	}

	public void UnregisterHandler (IInputHandler handler)
	{
		if (logEvents)
		{
			Debug.Log("Try UNregister handler: " + handler);
		}
		if (!handlers.Contains(handler))
		{
			if (logEvents)
			{
				Debug.LogWarning("UNRegistering handler failed - handler not registered already!");
			}
			return;
		}
		handlers.Remove(handler);
		if (logEvents)
		{
			Debug.Log("Successfully UNRegistered handler");
		}
	}


	public List<IInputHandler> handlers = new List<IInputHandler>();
}
