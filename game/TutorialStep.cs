/*
 * Base class for tutorial steps. Enter and Exit clear every transition condition and the step's
 * own result before calling the subclass hooks. While the step runs, FireEvent passes events to
 * all conditions, and Check evaluates them in list order. The first one that completes latches
 * Completed and supplies NextStep, and after that both calls are ignored until the next reset.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class TutorialStep : MonoBehaviour
{
    public bool IsFinished { get; private set; }

    public bool IsFinalStep;

    protected abstract void OnEnter();
    protected abstract void OnExit();

   	public List<TutorialCondition> transitionConditions = new List<TutorialCondition>();

	public bool Completed { get; protected set; }
	public TutorialStep NextStep { get; protected set; }

    public void Enter()
    {
		Reset ();
		OnEnter();
    }

	void Reset ()
	{
		if(transitionConditions == null)
		{
			Debug.LogWarning("Reset (transitionConditions == null)");
			return;
		}
		foreach(var t in transitionConditions)
		{
			t.Reset();
		}
		Completed = false;
		NextStep = null;
	}

    public void Exit()
    {
		Reset ();
		OnExit();
    }

	public void FireEvent(TutorialEvent tutorialEvent)
	{
		if(Completed)
		{
			return;
		}
		if(transitionConditions == null)
		{
			Debug.LogWarning("FireEvent (transitionConditions == null)");
			return;
		}
		foreach(var t in transitionConditions)
		{
			t.CheckEvent(tutorialEvent);
		}
	}
	
	public void Check()
	{
		if(Completed)
		{
			return;
		}
		if(transitionConditions == null)
		{
			Debug.LogWarning("Check (transitionConditions == null)");
			return;
		}
		// List order sets priority, so if several rules hold at once the earliest wins. NextStep
		// can be null when that rule names no step.
		foreach(var t in transitionConditions)
		{
			t.CheckConditions();
			t.CheckCompletion();
			if(t.Completed)
			{
				Completed = true;
				NextStep = t.step;
				return;
			}
		}
	}
}
