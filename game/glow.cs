/*
 * Steps the material's main texture offset through a fixed cycle of twelve values, one step each
 * time swithTime seconds of game time have passed.
 */
using UnityEngine;

public class glow : MonoBehaviour 
{
	private		float		time;
	public 		float 		swithTime = 1.0f;
	private 	int 		isOffset = 1;
	
	// Use this for initialization
	void Start () 
	{	
		time = Time.time;	
	}
	
	// Update is called once per frame
	void Update () 
	{		
		// x rises through 0, 0.333 and 0.666 at y 0, then again at y 0.5 (with (0, 0.5) held for
		// two steps), then falls back at y 0.5 and at y 0 until step twelve returns to (0, 0) and
		// isOffset wraps to 1.
		if (Time.time - time >= swithTime)
		{		
		// The timer restarts from the current time, so at most one step is taken per frame.
		time = Time.time;
			if(isOffset == 1){renderer.material.mainTextureOffset = new Vector2 (0, 0);isOffset = 2;}
		else if(isOffset == 2){renderer.material.mainTextureOffset = new Vector2 (0.333f, 0);isOffset = 3;}
		else if(isOffset == 3){renderer.material.mainTextureOffset = new Vector2 (0.666f, 0);isOffset = 4;}
		else if(isOffset == 4){renderer.material.mainTextureOffset = new Vector2 (0, 0.5f);isOffset = 5;}
		else if(isOffset == 5){renderer.material.mainTextureOffset = new Vector2 (0.0f, 0.5f);isOffset = 6;}
		else if(isOffset == 6){renderer.material.mainTextureOffset = new Vector2 (0.333f, 0.5f);isOffset = 7;}
		else if(isOffset == 7){renderer.material.mainTextureOffset = new Vector2 (0.666f, 0.5f);isOffset = 8;}
		else if(isOffset == 8){renderer.material.mainTextureOffset = new Vector2 (0.333f, 0.5f);isOffset = 9;}
		else if(isOffset == 9){renderer.material.mainTextureOffset = new Vector2 (0, 0.5f);isOffset = 10;}
		else if(isOffset == 10){renderer.material.mainTextureOffset = new Vector2 (0.666f, 0);isOffset = 11;}
		else if(isOffset == 11){renderer.material.mainTextureOffset = new Vector2 (0.333f, 0);isOffset = 12;}
		else if(isOffset == 12){renderer.material.mainTextureOffset = new Vector2 (0, 0);isOffset = 1;}
		}
	}
	
}
