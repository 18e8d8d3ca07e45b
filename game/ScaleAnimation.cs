/*
 * Plays a short scale pop: Scale() restarts the timer, and Update eases the scale from
 * scaleWhenClicked times the scale captured in OnEnable back toward that scale over 0.15 seconds
 * of real time.
 */
using UnityEngine;

public class ScaleAnimation : MonoBehaviour 
{
	private const float ANIMATION_TIME = 0.15f;
	
	private float elapsedAnimTime = 0f;
	private Vector3 originalScale;
	
	public float scaleWhenClicked = 1.35f;
	
	
	public void Scale() 
	{
		elapsedAnimTime = 0f;
	}
	
	void OnEnable()
	{
		originalScale = transform.localScale;
		elapsedAnimTime = ANIMATION_TIME;
	}
	
	void OnDisable()
	{
		if (elapsedAnimTime <= ANIMATION_TIME)
		{
			transform.localScale = originalScale;
		}
	}
	
	void Update()
	{
		if (elapsedAnimTime > ANIMATION_TIME)
		{
			return;
		}
		
		float t = MathUtils.Ease3(elapsedAnimTime / ANIMATION_TIME);
		// The sine bump peaks where the eased value is 0.5. It can push t past 1, so LerpNoClamp
		// briefly shrinks the object below its original scale, and the bump is zero again at t =
		// 1.
		t += Mathf.Sin(t * Mathf.PI) * 0.5f;
	
		transform.localScale = originalScale * MathUtils.LerpNoClamp(scaleWhenClicked, 1f, t);
	
		elapsedAnimTime += TimeManager.Instance.DeltaRealTime;
	}
}
