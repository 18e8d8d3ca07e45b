using UnityEngine;

/// <summary>
/// Runs one TutorialScenario at a time, beside the Tutorial: enters its first step, hands the
/// step the fired events, checks it every frame and, once one of its conditions completes, enters
/// the step that condition names. The scenario ends when a final step, or a step whose condition
/// names no next step, completes; it is then remembered as passed and not shown again.
/// </summary>
public class TutorialDisplayer : MonoBehaviour
{
    private TutorialScenario scenario;
    private TutorialStep currentStep;

    public bool HasTutorial
    {
        get { return scenario != null; }
    }

    /// <summary>
    /// A scenario shown while another runs takes its place; the one left is not marked passed.
    /// </summary>
    public void Show(TutorialScenario tutorial)
    {
        if (Persistence.TutorialPassed(tutorial.Identifier()))
            return;

        if (currentStep != null)
            currentStep.Exit();
        Tutorial.ResetActions();

        scenario = tutorial;
        scenario.StartScenario();
        EnterStep(scenario.FirstStep);
    }

    public void FireEvent(TutorialEvent tutorialEvent)
    {
        if (currentStep != null)
            currentStep.FireEvent(tutorialEvent);
    }

    void Update()
    {
        if (currentStep == null)
            return;

        currentStep.Check();
        if (!currentStep.Completed)
            return;

        // Exit clears NextStep, so it is read first.
        var nextStep = currentStep.NextStep;
        var isFinal = currentStep.IsFinalStep;
        currentStep.Exit();
        // The text and arrow of the step left are taken down before the next one shows its own.
        Tutorial.ResetActions();

        if (isFinal || nextStep == null)
            Finish();
        else
            EnterStep(nextStep);
    }

    void EnterStep(TutorialStep step)
    {
        currentStep = step;
        if (currentStep == null)
        {
            Finish();
            return;
        }
        currentStep.Enter();
    }

    void Finish()
    {
        var finished = scenario;
        scenario = null;
        currentStep = null;
        Persistence.TutorialPass(finished.Identifier());
        finished.Complete();
    }
}
