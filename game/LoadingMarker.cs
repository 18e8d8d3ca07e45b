/*
 * Cycles a colour gradient across the egg renderers: every indexAdvanceTimeout seconds of real
 * time the index moves on by one, and each egg is recoloured between leastColor and mostColor by
 * its shifted position.
 */
using UnityEngine;
using System.Collections.Generic;

class LoadingMarker : MonoBehaviour {

	[SerializeField] private List<MeshRenderer> eggsFull = new List<MeshRenderer>();

	[SerializeField] private float indexAdvanceTimeout = 0.1f;

	[SerializeField] private Color leastColor;
	[SerializeField] private Color mostColor;

	float time()
	{
		return Time.realtimeSinceStartup;
	}

	void Awake()
	{
		timeNextAdvance = time() + indexAdvanceTimeout;

		SetColors();
	}

	void OnEnable() 
	{
		timeNextAdvance = time() + indexAdvanceTimeout;

		SetColors();
	}

	int currIndex = 0;
	float timeNextAdvance;
	bool isActive = false;
	
	// Update is called once per frame
	void Update () 
	{
		int n = eggsFull.Count;
		if(time() > timeNextAdvance){
			currIndex = ((currIndex + 1) % n);
			// Adding the timeout to the previous deadline rather than to now keeps the rhythm
			// steady, and after a stall the index catches up one step per frame.
			timeNextAdvance += indexAdvanceTimeout;

			SetColors();
		}
	}

	void SetColors()
	{
		int n = eggsFull.Count;
		for(int i = 0; i < n; ++i){
			// For example, with four eggs and currIndex 1, egg 0 gets 1/3 of the way to mostColor
			// and egg 3 gets leastColor.
			float p = (float)((i + currIndex) % n) / (float) (n - 1);
			Color col = Color.Lerp(leastColor, mostColor, p);
			eggsFull[i].material.color = col;
		}
	}

}
