/*
 * Starts a row of clouds one after another and reports when the last one finishes. Initialize must
 * run first. It pairs clouds with data by index, so increaseData needs at least as many entries as
 * there are clouds, and at least one cloud must exist.
 */
using UnityEngine;
using System.Collections;
using System;

namespace VictoryWindow {

public class MiniCloudController : MonoBehaviour {
	
	public event Action OnFinish;
	
	[SerializeField]
	private MiniCloud[] 		miniClouds;
	[SerializeField]
	private float 				timeShowNextCloud = 1.5f;

	public void Initialize(CloudIncreaseInfo[] increaseData, Action<CloudIncreaseInfo> startCallBack){
		for(int i = 0; i < miniClouds.Length; i++){
			miniClouds[i].Initialize(increaseData[i]);
			miniClouds[i].OnStart += startCallBack; 
		}
		miniClouds[miniClouds.Length - 1].OnFinish += FireFinish;
	}
	
	public void Run() {
		StartCoroutine(ShowAllMiniClouds(timeShowNextCloud));
	}
	
	public void FastComplete(){
		// Stopping the coroutine keeps clouds that have not started from running later, and
		// clearing OnFinish means no finish event is raised after a fast complete.
		StopAllCoroutines();
		OnFinish = null;
		foreach(MiniCloud cloud in miniClouds){
			cloud.DestroyCallBack();
			cloud.FastComplete();
		}
	}
	
	private void FireFinish(MiniCloud miniCloud){
		miniCloud.OnFinish -= FireFinish;
		if(OnFinish != null){
			OnFinish();
		}
	}
	
	/// <summary>
	/// Cloud i starts i * delay seconds after Run, so with 1.5 s and three clouds they start at 0,
	/// 1.5 and 3 s. OnFinish follows only the last cloud's score animation.
	/// </summary>
	private IEnumerator ShowAllMiniClouds(float delay){
		foreach(MiniCloud cloud in miniClouds){
			cloud.Run();
			yield return new WaitForSeconds(delay);
		}
	}
}
} // namespace VictoryWindow
