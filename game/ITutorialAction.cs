/// <summary>
/// Tutorial action contract with methods to initialize from parameters, activate and reset.
/// </summary>
public interface ITutorialAction {
    void Reset();
    void Activate();
    void Init(TutorialActionParams tutorialActionParams);
}
