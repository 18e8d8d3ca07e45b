using System.Collections;
using UnityEngine;

/// <summary>
/// The level's HUD, instantiated by GameScript: the in-game panel (pause button, feathers, key parts,
/// points, task icons, abilities panel), the pause menu, the level title, tooltips, the feather combo,
/// the message cloud and, at the end, the finish window. GameScript switches what shows with ToState.
/// </summary>
public class GameHUD : MonoBehaviour
{
	public enum State {
		/// <summary>Everything hidden (intro flyby, victory, pause without menu).</summary>
		Nothing,
		/// <summary>The game HUD without the abilities panel.</summary>
		Game,
		/// <summary>The game HUD with the abilities panel: the ball is ready for a shot.</summary>
		All,
		/// <summary>The abilities panel closes and hides (a shot is under way).</summary>
		HideAbilityPanelButton,
		/// <summary>The pause menu.</summary>
		Pause,
		/// <summary>A tutorial reel: the abilities panel shows what is used, nothing else can be touched.</summary>
		TutorialReel,
	}

	[SerializeField] private Camera uiCamera;
	[SerializeField] private InGameUIController inGameUI;
	[SerializeField] private ShowHideObject pauseMenu;
	[SerializeField] private ShowHideObject levelTitle;
	[SerializeField] private TextMesh levelTitleLabel;
	[SerializeField] private float levelTitleTime = 3f;
	[SerializeField] private ToolTipController toolTip;
	[SerializeField] private ComboAnimation combo;
	[SerializeField] private ShowHideObject messageCloud;
	[SerializeField] private TextMesh messageCloudTitle;
	[SerializeField] private TextMesh messageCloudText;
	[SerializeField] private float messageCloudTime = 3f;
	[SerializeField] private FinalWindowUI finishWindowPrefab;

	private float messageCloudTimer;

	public Camera UICamera { get { return uiCamera; } }
	public AbilitiesPanel AbilitiesPanel { get { return inGameUI.AbilitiesPanel; } }
	public Transform FinalPointTransform { get { return inGameUI.FinalPointsTransform; } }
	public ShowHideObject PauseMenuShowHide { get { return pauseMenu; } }

	public void ToState(State state)
	{
		switch (state) {
		case State.Nothing:
			pauseMenu.Show(false, false);
			inGameUI.ShowPauseButton(false);
			AbilitiesPanel.Open(false);
			AbilitiesPanel.Show(false, false);
			break;
		case State.Game:
			pauseMenu.Show(false, false);
			inGameUI.ShowPauseButton(true);
			break;
		case State.All:
			pauseMenu.Show(false, false);
			inGameUI.ShowPauseButton(true);
			AbilitiesPanel.Show(true, false);
			break;
		case State.HideAbilityPanelButton:
			AbilitiesPanel.Open(false);
			AbilitiesPanel.Show(false, false);
			break;
		case State.Pause:
			pauseMenu.Show(true, false);
			inGameUI.ShowPauseButton(false);
			AbilitiesPanel.Show(false, false);
			break;
		case State.TutorialReel:
			pauseMenu.Show(false, false);
			inGameUI.ShowPauseButton(false);
			AbilitiesPanel.Show(true, false);
			break;
		}
	}

	public void SetVisible(bool visible)
	{
		inGameUI.SetVisible(visible);
	}

	public void Show()
	{
		SetVisible(true);
	}

	/// <summary>
	/// A touch on the HUD (anything the UI camera sees there) is the HUD's, not the ball's or the
	/// camera's.
	/// </summary>
	public bool HandleFingerDown(FingerDownEvent eventdata)
	{
		Ray ray = uiCamera.ScreenPointToRay(eventdata.Position);
		return Physics.RaycastAll(ray, float.PositiveInfinity, uiCamera.cullingMask).Length > 0;
	}

	/// <summary>
	/// The level's number and name, shown for a while.
	/// </summary>
	public void ShowLevelTitle(bool show)
	{
		StopCoroutine("HideLevelTitleCoroutine");
		if (show) {
			DataScript.LevelInfo info = GameScript.Instance.ActiveLevelInfo;
			levelTitleLabel.text = string.Format("{0}. {1}",
				Text.LevelNumberStringShort(info.tierIndex, info.levelIndex), Text.Level(info.tierIndex, info.levelIndex).text);
			StartCoroutine("HideLevelTitleCoroutine");
		}
		levelTitle.Show(show, false);
	}

	IEnumerator HideLevelTitleCoroutine()
	{
		yield return new WaitForSeconds(levelTitleTime);
		levelTitle.Show(false, false);
	}

	public void ShowTutorialReelTitle(bool show)
	{
		inGameUI.ShowTutorialReelTitle(show);
	}

	public void ShowText(string text, bool important, int priority)
	{
		toolTip.ShowText(text, important, priority);
	}

	public void UpdatePointsLabel(int points)
	{
		inGameUI.SetPoints(points);
	}

	public void UpdateFeatherAndKeyPartsCount()
	{
		GameScript game = GameScript.Instance;
		inGameUI.SetFeathers(game.CurrentPlayer.collectedFeathers.Count, game.TotalFeathers);
		// A level without key parts has their counter hidden (InitKeyParts).
		if (game.TotalKeyPartsOnThisLevel > 0) {
			inGameUI.SetKeyParts(game.CollectedKeyPartsOnThisLevel, game.TotalKeyPartsOnThisLevel);
		}
	}

	public void InitKeyParts(int collected, int total)
	{
		inGameUI.InitKeyParts(collected, total);
	}

	public void UpdateCollectedItem()
	{
		inGameUI.SetIcon(EMission.ItemCollect, GameScript.Instance.CurrentPlayer.IsCollectionItemCollected);
	}

	public void UpdateSuperfeatherIcon()
	{
		inGameUI.SetIcon(EMission.SuperfeatherCollect, GameScript.Instance.CurrentPlayer.IsSuperfeatherCollected);
	}

	public float ComboShowTime(int feathers)
	{
		return combo.GetTime(feathers);
	}

	public void StartCombo(int feathers)
	{
		combo.StartAnimation(feathers);
	}

	public void ResetCombo()
	{
		combo.Reset();
	}

	/// <summary>
	/// A skin won on the level (its key parts are complete), told in the message cloud.
	/// </summary>
	public void ShowSkinUnlockNotification(string skin)
	{
		messageCloudTitle.text = Text.Get(EText.SkinUnlockedTitle);
		messageCloudText.text = Text.Format(EText.SkinUnlockedMessage_0, Text.ItemName(skin));
		messageCloud.Show(true, false);
		messageCloudTimer = messageCloudTime;
	}

	/// <summary>
	/// While the cloud shows, achievement windows wait.
	/// </summary>
	public bool IsMessageCloudActive()
	{
		return messageCloudTimer > 0;
	}

	void Update()
	{
		if (messageCloudTimer > 0) {
			// Real time, so the cloud goes away while the game is paused too.
			messageCloudTimer -= TimeManager.Instance.DeltaRealTime;
			if (messageCloudTimer <= 0) {
				messageCloud.Show(false, false);
			}
		}
	}

	public void ShowFinishWindow(PlayerInfo player, int[] starRewards, int totalFeathers)
	{
		FinalWindowUI window = (FinalWindowUI)Instantiate(finishWindowPrefab);
		window.transform.parent = transform;
		window.Initialize(player, starRewards, totalFeathers);
	}

	/// <summary>
	/// Leaving the level: the HUD goes, and once it is off the screen the game view is taken for the
	/// book (or the menu is loaded at once).
	/// </summary>
	public void HideAndStartLoadingMainMenu()
	{
		ToState(State.Nothing);
		SetVisible(false);
		StartCoroutine(StartLoadingMainMenuCoroutine());
	}

	IEnumerator StartLoadingMainMenuCoroutine()
	{
		yield return new WaitForEndOfFrame();
		GameScript.Instance.LoadMainmenuAfterGrabbingTextureForBook();
	}
}
