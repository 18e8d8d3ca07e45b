/*
 * Circles this object around target. Once the whole-second game time reaches time2dive it slows by
 * 0.1 per frame to a stop, plays dive and waits, then resumes swimming and picks the next dive
 * time.
 */
using UnityEngine;
using System.Collections;

public class lebed_animation : MonoBehaviour {

	public 		float 		speed;
	public 		Transform 	target;	
	public 		int 		minTime2dive;
	public 		int 		maxTime2dive;
	public 		bool cw = true;
	
	private 		int 		time2dive;
	private 		float 		curSpeed;
	private 		bool 		swim;
	private 		bool 		stop4dive;
	
	// Use this for initialization
	void Awake () 
	{
		curSpeed = speed;
		time2dive = t2d();
		swim = true;
		animation["swim"].speed = 0.5f;
		animation["dive"].speed = 0.5f;
		stop4dive = false;
		Debug.Log(animation["dive"].length);
	}
	
	// Update is called once per frame
	void Update () 
	{			
		if(swim == true)
		{
			// After a dive, speed climbs back by 0.1 per frame up to the value saved in Awake.
			if(speed < curSpeed && stop4dive == false) speed += 0.1f;
			if(cw == true) transform.RotateAround(target.position, Vector3.up, speed*Time.deltaTime);
			else transform.RotateAround(target.position, Vector3.down, speed*Time.deltaTime);	
			
			if((int)Time.time == time2dive)
			{							
				stop4dive = true;
			}
			
			if(stop4dive == true)
			{
				speed -= 0.1f;
				if(speed <= 0)
				{
					stop4dive = false;swim = false;StartCoroutine(dive());
				}
			}
		}
	}
	
	IEnumerator dive()
	{
		animation.Play("dive");
		yield return new WaitForSeconds(4.733334f);
		swim = true;
		time2dive = t2d();
		animation.Play("swim");
	}
	
	int t2d()
	{
		// At time 10 with min 5 and max 20, the next dive falls between seconds 15 and 30 after
		// truncation.
		return (int)Random.Range(Time.time+minTime2dive,Time.time+maxTime2dive);
	}
}
