/*
 * Marks a tip in the world. Tapping it opens one tutorial dialog with localized text and an
 * optional image, and pauses game time; closing the dialog unpauses and destroys both the dialog
 * and the tip. Each frame the tip removes itself when a shot or drag starts, if removeWhenShooting
 * is set, and shows its first child only when the ball is within 5.5 units.
 */
using UnityEngine;

public class InWorldTip : MonoBehaviour {

	private const float VISIBILITY_RADIUS = 5.5F;

	public UITutorialDialog dialogPrefab;
	private UITutorialDialog dialog;
	public Material image;
	public EText tipText;
	public EText tipTitle;
	public bool removeWhenShooting = true;
	
	void Tapped()
	{
		// This guard stops a second tap from opening another dialog.
		if (dialog != null)
		{
			return;
		}
		dialog = (UITutorialDialog)Instantiate(dialogPrefab);
		dialog.text.text = Text.Get(tipText);
		dialog.title.text = Text.Get(tipTitle);
		dialog.image.renderer.material = image;
		dialog.Show(gameObject, image != null);
		GameTime.Pause(true);
	}
	
	void OnDialogClose()
	{
		Destroy(dialog);
		dialog = null;
		GameTime.Pause(false);
		Destroy(gameObject);
	}

	void Update() 
	{
		while (SceneManager.Instance.IsLoadingScene)
		{
			return;
		}
		if ( removeWhenShooting ) {
			if ( GameScript.Instance.ShotIsInProgress || GameScript.Instance.BallControl.IsDragging)
			{
				Destroy(gameObject);
				return;
			}
		}
		
		Vector3 diff = GameScript.Instance.CurrentBall.transform.position - transform.position;
		
		// The marker is hidden during a shot and when the ball is 5.5 units away or more.
		transform.GetChild(0).gameObject.SetActive(!GameScript.Instance.ShotIsInProgress && diff.magnitude < VISIBILITY_RADIUS);

	}
}
