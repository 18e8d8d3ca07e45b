/*
 * Pulses the local scale above its starting size on a sine wave, and snaps back to the starting
 * size when pulsate is off.
 */
using UnityEngine;

public class ScalePulsator : MonoBehaviour 
{
	public bool  pulsate = true;
	public float speed = 10f;
	public float power = 1f;
	public Vector3 scaleInfluence = new Vector3(0.2f, 0.2f, 0);
	
	private Vector3 originalScale;
	private float elapsed = 0;
	
	// Use this for initialization
	void Start () 
	{
		originalScale = transform.localScale;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(pulsate == false)
		{
			transform.localScale = originalScale;
			return;
		}
		
		// val runs from 0 to 1, and a power above 1 narrows the peaks; with a scaleInfluence x of
		// 0.2 and val 1, x is scaled by 1.2.
		float val       = Mathf.Sin(elapsed * speed) * 0.5f + 0.5f;
		elapsed    += Time.deltaTime;
		
		val = Mathf.Pow(val, power);
		Vector3 scaleInfluenceMultiplier = new Vector3(1,1,1) + scaleInfluence * val;
		transform.localScale = Vector3.Scale(originalScale, scaleInfluenceMultiplier);
	}
}
