using UnityEngine;

/// <summary>
/// A tutorial: a set of TutorialSteps (usually child objects) that the TutorialDisplayer runs from
/// the first step on. Subclasses decide when it is shown (Tutorial.Show) and what is set up when
/// it starts or ends.
/// </summary>
public class TutorialScenario : TutorialBase
{
    [SerializeField]
    private TutorialStep firstStep;

    public TutorialStep FirstStep
    {
        get { return firstStep; }
    }

    /// <summary>
    /// Called by the displayer when the scenario starts showing.
    /// </summary>
    public void StartScenario()
    {
        OnScenarioStart();
    }

    /// <summary>
    /// Called by the displayer when the last step of the scenario is done.
    /// </summary>
    public void Complete()
    {
        OnComplete();
    }

    protected virtual void OnScenarioStart()
    {
    }

    protected virtual void OnComplete()
    {
    }
}
