/*
 * Blends a material's main texture offset (x, y) and scale (z, w) between entries in states,
 * easing over lerpTime seconds after each State0 or State1 action.
 */
using UnityEngine;
using System.Collections.Generic;

public class UVScaleOffsetState : MonoBehaviour {

	private int stateIndex;
	
	public List<Vector4> states;
	
	private Vector4 currentValue;
	private Vector4 fromValue;

	private float elapsed;
	public float lerpTime;
	
	void Start () 
	{
		currentValue = states[stateIndex];
		// Marking the blend as finished means nothing is written to the material until the first
		// action; with lerpTime 0 no blend ever runs.
		elapsed = lerpTime;
	}

	void OnAction(ActionType a)
	{
		switch (a)
		{
		case ActionType.State0:
			stateIndex = 0;
			break;
		case ActionType.State1:
			stateIndex = 1;
			break;
		}
		// Other actions keep stateIndex and replay the blend toward the same entry.
		SetState(stateIndex);
	}
	
	void SetState(int index)
	{
		fromValue = currentValue;
		
		stateIndex = index;
		
		elapsed = 0;
	}
	
	void Apply()
	{
		renderer.material.SetTextureOffset("_MainTex", new Vector2(currentValue.x, currentValue.y));
		renderer.material.SetTextureScale("_MainTex", new Vector2(currentValue.z, currentValue.w));
	}
	
	void Update()
	{
		if ( elapsed < lerpTime )
		{
			elapsed += Time.deltaTime;
			
			float t = MathUtils.Ease3(elapsed / lerpTime);
			
			currentValue = Vector4.Lerp( fromValue, states[stateIndex], t );
		
			Apply();
		}
	}
}
