/*
 * Shows a tutorial dialog built from a prefab with the tip's text, title and image, and pauses the
 * game while the dialog is open. OnDialogClose destroys the dialog, resumes play and, when
 * removeAfterShowingDialog is set, destroys this object.
 */
using UnityEngine;

public class TutorialTipShower : TutorialBase
{
    public EText tipText, tipTitle;

    public UITutorialDialog dialogPrefab;
    protected UITutorialDialog dialog;

    public bool removeAfterShowingDialog = true;

    public Material image;

    public void Show()
    {
        // Only one dialog can be open per shower; calling Show while one is open does nothing.
        if (dialog != null)
        {
            return;
        }
        dialog = (UITutorialDialog)Instantiate(dialogPrefab);
        dialog.text.text = Text.Get(tipText);
        dialog.title.text = Text.Get(tipTitle);
        dialog.image.renderer.material = image;
        dialog.Show(gameObject, image != null);
        GameScript.Instance.Pause();
    }

    protected void OnDialogClose()
    {
        Destroy(dialog);
        dialog = null;
        GameScript.Instance.ExitPauseState();
        if (removeAfterShowingDialog)
        {
            Destroy(gameObject);
        }
    }
}
