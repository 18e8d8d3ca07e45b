/*
 * Configures a confirmation dialog. SetUp fills the title, description and button captions from
 * localized text ids, hands the OK button the receiver and message to use, and pauses game time
 * when stopTime is set.
 */
using UnityEngine;

public class ConfirmationWindow : MonoBehaviour
{
    public EText titleText;
    public EText descriptionText;
    public EText okButtonText;
    public EText cancelButtonText;

	[SerializeField]
	private SendGameEvent okButton;

	[SerializeField]
    private TextMesh descriptionMesh;
    [SerializeField]
    private TextMesh titleMesh;
    [SerializeField]
    private TextMesh okCaptionMesh;
    [SerializeField]
    private TextMesh cancelCaptionMesh;

    public ReceiverType okReceiverType;
	public GameObject okOverrideReceiver;
    public string okMessageWhenTapped;

    public bool stopTime;

    /// <summary>
    /// The context menu entry also lets this run from the inspector in the editor.
    /// </summary>
    [ContextMenu("Set up")]
    public void SetUp()
    {
        titleMesh.text = Text.Get(titleText);
        descriptionMesh.text = Text.Get(descriptionText);
        okCaptionMesh.text = Text.Get(okButtonText);
        cancelCaptionMesh.text = Text.Get(cancelButtonText);

        okButton.receiverType = okReceiverType;
        okButton.overrideReceiver = okOverrideReceiver;
        okButton.messageWhenTapped = okMessageWhenTapped;

        if (stopTime)
            GameTime.Pause(true);
    }
}
