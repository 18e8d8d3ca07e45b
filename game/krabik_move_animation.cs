/*
 * Walks this object across x and z toward a target, then sinks it one unit at 0.01 per frame. It
 * then pauses for a random 0.7 to 10 seconds, rises back to its start height and swaps the target
 * between toMove and its start point. A child named ps, when found, plays its particle system at
 * the start of sinking and of rising. goal marks that walking has ended for this round, hideNow
 * marks the rising phase, and stopaction freezes Update during the pause.
 */
using UnityEngine;
using System.Collections;

public class krabik_move_animation : MonoBehaviour
{
	public 		float speed = 2;
	public 		Transform toMove;
	
	private 		bool goal;
	public 			bool hideNow;
	private 		Vector3 target;
	private 		Vector3 startPoint;
	private 		float	hide_yy;
	private		float	unHide_yy;
	private 		ParticleSystem 	ps;
	private 		bool stopPS;
	private		float timer;
	public		bool stopaction;
	public 		bool debug;
	
	void Start ()
	{
		debug = false;
		if(transform.Find("ps") != null)
		{
			ps = transform.Find("ps").particleSystem;
			if(ps != null)
				ps.Stop();
		}
		hide_yy			= gameObject.transform.position.y-1;
		unHide_yy		= transform.position.y;
		if(toMove == null)target = transform.position;
		else target = toMove.transform.position;
		startPoint = transform.position;
		animation.Stop("move");
		animation["move"].speed = 4;
		animation.Stop("hide");
	}

	void Update () {
		if(!stopaction)
		{
			// Walking ends once the horizontal distance is 1 unit or less, and stays off while
			// goal is set.
			if(Vector2.Distance(new Vector2(transform.position.x,transform.position.z),new Vector2(target.x,target.z)) > 1 && goal == false)
			{
				transform.position = Vector3.MoveTowards(gameObject.transform.position, new Vector3 (target.x,transform.position.y,target.z),  Time.deltaTime * speed);
				animation.Play("move"); 
			}
			else 
			{
				if(hideNow == false)
				{
					if(transform.position.y > hide_yy)
					{ 
						if(stopPS == false)
						{
							if(ps)ps.Play();
							stopPS = true;
						}
						goal = true;
						animation.Stop("move");
						animation.Play("hide");
						transform.position += new Vector3(0,-0.01f,0);
					}
					else 
					{
						if(ps)ps.Stop();
						stopPS=false;
						animation.Stop("hide");
						// unHide sets stopaction before its first yield, so the coroutine starts
						// once instead of on every frame at the bottom.
						timer = 60;
						StartCoroutine("unHide");
					}
				}
				else 
				{
					if(transform.position.y < unHide_yy)
					{
						if(debug)Debug.Log(timer);
						// timer is 60 only on the first rising frame, so the particles restart
						// once per rise.
						if(stopPS == false && timer == 60){if(ps)ps.Play();stopPS = true;timer = 0;}
						else timer++;
						animation.Play("hide");
						transform.position += new Vector3(0,0.01f,0);
					}
					else
					{
						if(ps)ps.Stop();
						stopPS=false;
						animation.Stop("hide");
						// Without toMove the target stays the start point, so the object sinks and
						// rises in place.
						if(target == startPoint)
						{
							if(toMove!=null)target = toMove.transform.position;
						}
						else target = startPoint;
						hideNow = false;
						goal = false;
					}
				}
			}
		}
	}
	
	float getPause()
	{
		return Random.Range(0.7f, 10);
	}
	
	IEnumerator unHide()
	{
		stopaction = true;
		yield return new WaitForSeconds(getPause());
		stopaction = false;
		hideNow = true;
	}
}
