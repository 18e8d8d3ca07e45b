/*
 * Fades the material's _TintColor alpha in, holds it at full, then fades it out, timed by seconds
 * added up each frame. It can destroy the object near the end of the fade-out. Start stores the
 * tint's RGB, and SetTintColor reuses it for every later write, so only alpha changes.
 */
using UnityEngine;

public class AnimateFade : MonoBehaviour
{
	public  bool destroyAfterFade = true;
	public  bool resetMaterialOffset = true;
	
	public  float fadeInTime = 0.1f;	
	public  float stayTime = 1.0f;
	public  float fadeOutTime = 0.7f;
	
	private float timeElapsed = 0;
	private float timeElapsedLast = 0;
	private float percent = 0;
	
	private Color Col;
	
	void Start()
	{	
		if(resetMaterialOffset) renderer.material.SetTextureOffset("_MainTex", new Vector2(0.0f,0.0f));
		
		if(renderer.material.HasProperty("_TintColor"))
		{
			Col = renderer.material.GetColor("_TintColor");
			SetTintColor(1f);
		}
		
		// Keeping fadeInTime at 0.01 or more stops the divisions below from dividing by zero.
		if(fadeInTime < 0.01f) fadeInTime = 0.01f;
		
		percent = timeElapsed/fadeInTime;
	}
	
	void Update()
	{
		timeElapsed += Time.deltaTime;
		
		if(timeElapsed <= fadeInTime)
		{
			percent = timeElapsed/fadeInTime;
			SetTintColor(percent);
		}
		
		if(timeElapsed > fadeInTime && timeElapsed < (fadeInTime + stayTime))
		{
			SetTintColor(1f);
		}
		
		if(timeElapsed >= (fadeInTime + stayTime) && timeElapsed < (fadeInTime + stayTime + fadeOutTime))
        {
			// The fade-out keeps its own counter from zero; with fadeOutTime 0.7, being 0.35 s
			// into this phase gives 1 - 0.35/0.7 = 0.5 alpha.
			timeElapsedLast += Time.deltaTime;
			percent = 1f - (timeElapsedLast /  fadeOutTime);
			SetTintColor(percent);
        }

		// Destruction happens once alpha drops below 0.1 during the fade-out, not at exactly zero.
		if(destroyAfterFade && timeElapsed >= (fadeInTime + stayTime) && percent < 0.1f) Destroy(gameObject);
	}
	
	void SetTintColor(float percent)
	{
		if(renderer.material.HasProperty("_TintColor"))
		{
			renderer.material.SetColor("_TintColor", new Color(Col.r, Col.g, Col.b, percent));
		}
	}
}
