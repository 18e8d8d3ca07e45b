/*
 * Circles this object around target while layering an idle clip, an additive swim clip at weight
 * 0.2 and an additive turn clip. Every fourth frame it nudges the turn clip's time toward a random
 * target frame. When it lands there, turnHead waits 0.3 to 2 seconds and picks a new target.
 */
using UnityEngine;
using System.Collections;

public class utka_animation : MonoBehaviour {
	public	float 	speed;
	public 		Transform 	target;	
	
	private float 		turnOneFrame;
	private int 		frame;		
	private int 		slowFps;
	private bool 		noLoop;
	
	void Start () 
	{
		// One step is a 21st of the turn clip; a 0.7 second clip gives steps of about 0.033
		// seconds.
		turnOneFrame = animation["turn"].length/21;

		frame = 0;
		frame = setFrame();
		
		animation["idle"].layer = 0;
		animation["idle"].weight = 1.0f;
		animation["idle"].wrapMode = WrapMode.Loop;
		animation["idle"].blendMode = AnimationBlendMode.Blend;
		animation["swim"].layer = 1;
		animation["swim"].weight = 0.2f;
		animation["swim"].wrapMode = WrapMode.Loop;
		animation["swim"].blendMode = AnimationBlendMode.Additive;
		animation["turn"].layer = 2;
		animation["turn"].weight = 1.0f;
		animation["turn"].wrapMode = WrapMode.Loop;
		animation["turn"].blendMode = AnimationBlendMode.Additive;
		
		animation.Play("idle");
	}
	
	void Update ()
	{
		transform.RotateAround(target.position, Vector3.up, speed*Time.deltaTime);
		
		animation["swim"].enabled = true;
		animation["turn"].enabled = true;
		animation.Sample();
		
		slowFps++;
		if(slowFps == 4)
		{
			slowFps = 0;
			float rf = getFrame();
			
			// getFrame reads turn time at 30 frames per second, so a time of 0.2 is frame 6;
			// noLoop keeps turnHead from starting again while it waits.
			if(frame == rf && noLoop == false)
			{
				noLoop = true;
				StartCoroutine(turnHead());
			}
			else
			{
				if(rf>frame)
				{
					animation["turn"].time -= turnOneFrame;
				}
				else if(rf<frame)
				{
					animation["turn"].time += turnOneFrame;
				}
			}
		}
	}
	void LateUpdate()
	{
		// turn is enabled in Update only for the manual Sample and is disabled again here each
		// frame.
		animation["turn"].enabled = false;
	}
	
	int getFrame()
	{
		return (int)(animation["turn"].time*30);
	}
	
	int setFrame()
	{
		return Random.Range(0,20);
	}
	
	float getPause()
	{
		return Random.Range(0.3f, 2.0f);
	}
	
	IEnumerator turnHead()
	{
		yield return new WaitForSeconds(getPause());
		frame = setFrame();
		noLoop = false;
	}
}
