using UnityEngine;

/// <summary>
/// The tip window: a title, a text and an optional picture over the game. Its close button
/// (a ButtonMessage sending "Close" to it) tells the object that opened it through the
/// "OnDialogClose" message; that owner then unpauses and removes the dialog.
/// </summary>
public class UITutorialDialog : MonoBehaviour
{
    public TextMesh title;
    public TextMesh text;
    public GameObject image;

    private GameObject owner;

    public void Show(GameObject owner, bool showImage)
    {
        this.owner = owner;
        image.SetActive(showImage);
        gameObject.SetActive(true);
    }

    public void Close()
    {
        owner.SendMessage("OnDialogClose");
    }

    /// <summary>
    /// Owners remove the dialog component; the window goes with it.
    /// </summary>
    void OnDestroy()
    {
        Destroy(gameObject);
    }
}
