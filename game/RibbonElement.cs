/*
 * One ribbon entry with a value text and a score text, each paired with an icon and animated
 * through IncreasingLabel components made on the two TextMeshes. Label creation runs in both Awake
 * and OnEnable but only fills labels that are still null, so SetValue and SetScore work once the
 * object has been awake.
 */
using UnityEngine;

class RibbonElement : MonoBehaviour {
	
	[SerializeField]
	private Renderer valueIcon;
	[SerializeField]
	private Renderer scoreIcon;
	[SerializeField]
	private TextMesh value;
	[SerializeField]
	private TextMesh score;
	
	private IncreasingLabel valueLabel;
	private IncreasingLabel scoreLabel;
	
	private void Awake() {
		CreateLabel();
	}
	
	private void OnEnable() {
		CreateLabel();
	}
	
	internal void Show(bool showValue, bool showScore){
		value.gameObject.SetActive(showValue);
		valueIcon.gameObject.SetActive(showValue);
		score.gameObject.SetActive(showScore);
		scoreIcon.gameObject.SetActive(showScore);
	}
	
	/// <summary>
	/// Activates the element and starts both labels with the same pause and duration.
	/// </summary>
	internal void Run(float pause, float time){
		gameObject.SetActive(true);
		scoreLabel.Run(pause, time);
		valueLabel.Run(pause, time);
	}
	
	internal void ToEnd(){
		scoreLabel.ToEnd();
		valueLabel.ToEnd();
	}
	
	internal void SetActive(bool active){
		gameObject.SetActive(active);
	}
	
	public void CreateLabel(){
		if(valueLabel == null){
			valueLabel = IncreasingLabel.CreateAt(value);
		}
		
		if(scoreLabel == null){
			scoreLabel = IncreasingLabel.CreateAt(score);
			// Score values use the format "+ {0}", which puts a plus sign before the number.
			scoreLabel.valueFormatString = "+ {0}";
		}
	}
	
	public void SetValue(float valueFrom, float valueTo){
		valueLabel.Set(valueFrom, valueTo);
	}
	
	public void SetValue(float valueFrom, float valueTo, float valueTotal){
		valueLabel.Set(valueFrom, valueTo, valueTotal);
	}
	
	public void SetScore(float valueFrom, float valueTo){
		scoreLabel.Set(valueFrom, valueTo);
	}
}
