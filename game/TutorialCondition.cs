/*
 * One serialisable exit rule of a tutorial step: a set of conditions, each tied to a TutorialEvent
 * and combined by And or Or, plus the step to move to when the rule holds. CheckEvent marks Fired
 * conditions when their event arrives, and CheckConditions re-evaluates Check conditions through
 * the condition checker. CheckCompletion then sets Completed, which stays set until Reset.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class TutorialCondition {

    public List<Condition> conditions;
    public Mode mode;
    public TutorialStep step;

	public bool Completed { get; set; }

	public override string ToString()
	{
		return "Condition. Conditions: " + string.Join(Environment.NewLine, conditions.Select(c => "" + c.requiredEvent).ToArray()) + "\nMode: " + mode + " NextStep: " + (step == null ? "No" : step.name);
	}

	[Serializable]
    public class Condition
	{
        public enum ConditionType
		{
			Fired,
			Check
		}

		public override string ToString()
		{
			return string.Format("{0}|{1}", requiredEvent, type);
		}

		public TutorialEvent requiredEvent;
        public ConditionType type;
		public bool isAchieved;
    }

    public enum Mode
	{
        And,
        Or
    }

	public void CheckEvent(TutorialEvent firedEvent)
	{
	    // Only the first condition with a matching event is marked, even if several share that
	    // event.
	    var condition = conditions.FirstOrDefault(x => x.requiredEvent == firedEvent);
        if(condition != null)
            condition.isAchieved = true;
    }

	public void CheckCompletion()
	{
		// Example: with two conditions of which only one is achieved, And stays incomplete while
		// Or completes. An empty list completes under And but never under Or.
		switch(mode)
		{
		case Mode.And :
                if (conditions.All(x => x.isAchieved))
                    Completed = true;
        	break;
		case Mode.Or:
                if (conditions.Any(x => x.isAchieved))
                    Completed = true;
            break;

		default :
			Debug.LogWarning("Unknown condition mode: " + mode + " in TutorialCondition.CheckCompletion");
			break;
		}
	}

    public void CheckConditions()
    {
        if (!TutorialConditionChecker.instance) return;
        var conditionToCheck = conditions.Where(x => x.type == Condition.ConditionType.Check);
        foreach (var condition in conditionToCheck)
        {
            condition.isAchieved = TutorialConditionChecker.instance.CheckCondition(condition.requiredEvent);
        }
    }

	public void Reset ()
	{
	    Completed = false;
        foreach (var condition in conditions)
        {
            condition.isAchieved = false;
        }
    }
}
