using UnityEngine;

/// <summary>
/// Shows a step's message in the tutorial's message cloud until the step is left.
/// </summary>
public class ShowTextTutorialAction : MonoBehaviour, ITutorialAction
{
    [SerializeField]
    private GameObject messageRoot;

    [SerializeField]
    private TextMesh label;

    private string message;
    private bool active;

    void Awake()
    {
        Tutorial.RegisterAction(this);
        messageRoot.SetActive(false);
    }

    void OnDestroy()
    {
        Tutorial.UnRegisterAction(this);
    }

    public void Init(TutorialActionParams tutorialActionParams)
    {
        var textParams = (ShowTextTutorialActionParams)tutorialActionParams;
        message = Text.Get(textParams.text);
    }

    public void Activate()
    {
        active = true;
        label.text = message;
        messageRoot.SetActive(true);
        Tutorial.AnyMessageShown = true;
    }

    public void Reset()
    {
        active = false;
        messageRoot.SetActive(false);
        Tutorial.AnyMessageShown = false;
    }

    /// <summary>
    /// Hides the message for a while (or shows it again) without ending it.
    /// </summary>
    public void Show(bool show)
    {
        messageRoot.SetActive(show && active);
    }
}

public class ShowTextTutorialActionParams : TutorialActionParams
{
    public EText text;

    public override ITutorialAction RelatedAction
    {
        get { return Tutorial.GetAction<ShowTextTutorialAction>(); }
    }
}
