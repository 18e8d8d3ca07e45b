/*
 * Counts frames and, every updateInterval seconds of real time, writes the average frame rate into
 * the GUIText and tints it by speed.
 */
using UnityEngine;


[RequireComponent(typeof(GUIText))]
public class HUDFPS : MonoBehaviour
{
	public float updateInterval = 1.0f;
	
	private float lastTime = 0.0f; // The last time FPS was updated
	private int frames = 0; // Frames drawn over the interval
	
	void Start()
	{
		if (!guiText)
		{
			Debug.Log("UtilityFramesPerSecond needs a GUIText component!");
			enabled = false;
			return;
		}
		
		lastTime = Time.realtimeSinceStartup;
	}
	
	void Update()
	{
		++frames;
		
		
		float elapsed = Time.realtimeSinceStartup - lastTime;
		if (elapsed >= updateInterval)
		{
			// For example, 45 frames over 1.5 seconds gives 30 fps, which is shown in white; below
			// 10 is red and below 30 is yellow.
			float fps = frames / elapsed;
			
			guiText.text = "fps:" + Mathf.RoundToInt(fps);
		
			if (fps < 10.0f) {
				guiText.material.color = Color.red;
			} else if (fps < 30.0f) {
				guiText.material.color = Color.yellow;
			} else {
				guiText.material.color = Color.white;
			}
			
			lastTime = Time.realtimeSinceStartup;
			frames = 0;
		}
	}
}
