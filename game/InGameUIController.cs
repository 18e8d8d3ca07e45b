/*
 * Controls the in-game HUD. Awake creates the abilities panel from a prefab, puts it under this
 * object at the depth of the "Pause" item, and adds it to the inherited uiItems. Public methods
 * pass feather, key part, points, shot and mission updates on to labels and managers, and a label
 * that changes gets a punch-scale effect.
 */
using UnityEngine;

class InGameUIController : UIController
{
	[SerializeField] private GameObject abilityPanelPrefab;
	private AbilitiesPanel abilitiesPanel;
	
	public AbilitiesPanel AbilitiesPanel { get { return abilitiesPanel; } }
	
	
	[SerializeField] private ShowHideObject pauseButton;
	[SerializeField] private Vector3 featherPunchAmount = new Vector3(0.25F, 0.25F, 0.25F);
	[SerializeField] private float featherPunchTime = 0.6F;
	
	private AbilitiesPanel abilityPanel;
	
	[SerializeField] private TextMeshFormatter featherLabel;
	[SerializeField] private TextMeshFormatter keyPartLabel;
	[SerializeField] private GameObject keyPartsRoot;
	
	
	[SerializeField] private PointsUIManager pointsUIManager;		
	
	public Transform FinalPointsTransform { get { return pointsUIManager.FinalPointsTransform; } }
	
	
	[SerializeField] private ShowHideObject tutorialReelTitle;
	[SerializeField] private TaskIconUIManager taskIconUIManager;



	protected void Awake() {
		abilitiesPanel = ((GameObject)Instantiate(abilityPanelPrefab)).GetComponent<AbilitiesPanel>();
		
		abilitiesPanel.transform.parent = transform;

		// The panel takes the z of the "Pause" item, or 0 if there is none, so it is layered with
		// the other HUD items.
		GameObject pauseGo = uiItems.Find( x => x.name == "Pause");
		
		abilitiesPanel.transform.position = new Vector3(abilitiesPanel.transform.position.x, abilitiesPanel.transform.position.y, pauseGo == null ? 0 : pauseGo.transform.position.z);
		
		uiItems.Add(abilitiesPanel.gameObject);
	}
	
	protected override void Start()
	{
		base.Start();
	}
	
	
	
	public void InitKeyParts(int collected, int total)
	{
		// A level with no key parts hides their counter; otherwise the counter is set without a
		// punch and registered with the task icon manager.
		if ( total > 0 ) {
			
			SetKeyParts( collected, total, false );
			
			keyPartsRoot.SetActive(true);
			
			taskIconUIManager.AddItem(keyPartsRoot);
		} else {
			keyPartsRoot.SetActive(false);
		}
	}
	
	public void SetPoints(int points)
	{
		pointsUIManager.Init( points , new float[] { 0f, 0f, 1f }, 1f );
	}


	public void ShowTutorialReelTitle(bool show)
	{
		if (tutorialReelTitle != null) {
			tutorialReelTitle.Show(show, false);
		}
	}

	public void SetFeathers(int collected, int total)
	{
		string text = string.Format("{0}/{1}",collected, total);
		// The punch runs only when the text actually changes, so repeated calls with the same
		// counts do not restart it.
		if(featherLabel.text != text){
			featherLabel.SetText(text);
			iTween.PunchScale(featherLabel.gameObject, featherPunchAmount, featherPunchTime);
		}
	}
	
	public void SetKeyParts(int collected, int total, bool punch = true)
	{
		string text = string.Format("{0}/{1}",collected, total);
		if(keyPartLabel.text != text){
			keyPartLabel.SetText(text);
			
			// InitKeyParts passes false here, so the first display of the counter is not animated.
			if ( punch ) {
				iTween.PunchScale(keyPartLabel.gameObject, featherPunchAmount, featherPunchTime);
			}
		}
	}

	public void ChangeShotNumber(int amount, bool isRelative = true)
	{
		taskIconUIManager.ChangeShotNumber(amount, isRelative);
	}
	
	public void SetIcon(EMission mission, bool completed) 
	{
		taskIconUIManager.SetIcon(mission, completed);
	}


	public void ShowPauseButton(bool show)
	{
		pauseButton.Show(show, false);
	}

	/// <summary>
	/// Opens the pause menu through GameScript.
	/// </summary>
	void OnPauseButton()
	{	
		GameScript.Instance.PauseMenu();
	}

}
