/*
 * Gives each instance a random idle clip time and a uniform random scale between 0.7 and 1.7, so
 * copies look different.
 */
using UnityEngine;

public class butterFly_anim : MonoBehaviour {
	// Use this for initialization
	void Start () 
	{
		float rndtime = Random.Range(0,200);
		animation["idle"].time = rndtime;
		animation["idle"].enabled = true;
			
		float randomSize = Random.Range(0.7f, 1.7f);
		transform.localScale = new Vector3(randomSize,randomSize,randomSize);
	}
	
	void Update () 
	{
	}
}
