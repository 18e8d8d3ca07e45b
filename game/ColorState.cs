/*
 * Switches an object's colour between list entries, blending from the current colour over
 * lerpTime. State0 and State1 select index 0 or 1, and any other action steps on by one and wraps.
 * When lerpTime is zero or less, SetState applies the colour at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class ColorState : MonoBehaviour 
{
	Color currentValue;
	
	float elapsed;
	
	public float lerpTime;
		
	int stateIndex;
	Color fromValue;
	
	public List<Color>colors = new List<Color>() { Color.white};

	public MathUtils.ColorChangeType type;

	void Start()
	{
		// Starting elapsed at lerpTime keeps Update from blending before the first change.
		elapsed      = lerpTime;
		currentValue = colors[stateIndex];
		Apply();
	}
	
	void Apply()
	{
		MathUtils.SetColor(gameObject, currentValue, type);
	}

	void OnAction(ActionType a)
	{
		switch(a)
		{
		case ActionType.State0: stateIndex = 0; break;
		case ActionType.State1: stateIndex = 1; break;
		default: stateIndex = (stateIndex + 1) % colors.Count; break;
		}
		SetState(stateIndex);
	}

	void SetState(int i)
	{
		fromValue    = currentValue;
        stateIndex   = i;
		elapsed      = 0;
		
		if(lerpTime <= 0)
		{
			currentValue = colors[stateIndex];
			Apply();
		}
	}
	
	void Update()
	{	
		if(elapsed < lerpTime)
		{
			elapsed += Time.deltaTime;
			currentValue = Color.Lerp(fromValue, colors[stateIndex], elapsed/lerpTime);
			Apply();
		}
	}
}
