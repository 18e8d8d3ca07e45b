/*
 * Animates one reward cloud. Run shows it through the mover, and when the mover reports Finished,
 * ShowComplete raises OnStart with the cloud's data and counts both labels up from 0 over
 * timeIncrease. OnFinish is raised when the score label's animation ends. FastComplete skips all
 * this: it shows the cloud instantly, destroys any label animators found on the labels and writes
 * the final values directly.
 */
using UnityEngine;
using System;
using System.Globalization;

namespace VictoryWindow {
/// <summary>
/// Data for one cloud: a format string for the left value, the left and right target values, and
/// the seconds the count-up takes.
/// </summary>
public class CloudIncreaseInfo {
	public string format;
	public float valueLeft;
	public float valueRight;
	public float timeIncrease;
	public CloudIncreaseInfo(string format, float valueLeft, float valueRight, float timeIncrease){
		this.format = format;
		this.valueLeft = valueLeft;
		this.valueRight = valueRight;
		this.timeIncrease = timeIncrease;
	}
}

public class MiniCloud : MonoBehaviour {
	
	public event System.Action<CloudIncreaseInfo> 	OnStart;
	public event System.Action<MiniCloud> 	OnFinish;
	
	[SerializeField]
	private ShowHideObjectSpecial	mover;
	[SerializeField]
	private GameObject 				buttonParent;
	[SerializeField]
	private GameObject 				contentParent;
	[SerializeField]
	private TextMesh 				labelValue;
	[SerializeField]
	private TextMesh 				labelScore;
	
	private CloudIncreaseInfo increaseData;
	
	public void Initialize(CloudIncreaseInfo data){
		increaseData = data;
	}
	
	public void	Run(){
		mover.Finished += ShowComplete;
		mover.Show(true);
	}
	
	public void FastComplete(){
		mover.ShowInstant();
		
		IncreasingLabel labelValueAnimator = labelValue.gameObject.GetComponent<IncreasingLabel>();
		IncreasingLabel labelScoreAnimator = labelScore.gameObject.GetComponent<IncreasingLabel>();
		if(labelValueAnimator != null){
			Destroy(labelValueAnimator);
		}
		if(labelScoreAnimator != null){
			Destroy(labelScoreAnimator);
		}
		
		labelValue.text = string.Format(increaseData.format, increaseData.valueLeft);
		// The score is written with invariant culture, so 2.5 shows as "2.5" whatever the device
		// locale.
		labelScore.text = increaseData.valueRight.ToString(CultureInfo.InvariantCulture);
	}
	
	public void DestroyCallBack(){
		OnStart = null;
		OnFinish = null;
	}
	
	private void FireFinish(){
		if(OnFinish != null) OnFinish(this);
	}
	
	private void ShowComplete(){
		// Unsubscribing here makes the handler run only once per Run call.
		mover.Finished -= ShowComplete;

		if(OnStart != null) OnStart(increaseData);

		IncreasingLabel anim = IncreasingLabel.CreateAt(labelValue);
		anim.valueFormatString = increaseData.format;
		anim.Set(0, increaseData.valueLeft);
		anim.Run(0, increaseData.timeIncrease);
		
		IncreasingLabel anim2 = IncreasingLabel.CreateAt(labelScore);
		anim2.valueFormatString = "{0}";
		anim2.Set(0, increaseData.valueRight);
		anim2.Finished += FireFinish;
		anim2.Run(0, increaseData.timeIncrease);
	}
}

} // namespace VictoryWindow
