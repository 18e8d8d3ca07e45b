using UnityEngine;

/// <summary>
/// The settings of one tutorial action for one step, put on the step's object; the step hands them
/// to the action they belong to when it is entered.
/// </summary>
public abstract class TutorialActionParams : MonoBehaviour
{
    public abstract ITutorialAction RelatedAction { get; }
}
