/*
 * Slides two letterbox bars in and out. Setting BarsVisible turns the bars on when shown and
 * broadcasts a state action to the sign. Update then moves visibility between 0 and 1 at 3 per
 * second of game time, and PlaceBars moves the bars from the rest positions stored in Awake. The
 * bars are turned off again once fully hidden, and the doToggle flag flips visibility once.
 */
using UnityEngine;

public class LetterboxScript : MonoBehaviour
{
	public GameObject sign;
	public GameObject upper;
	public GameObject lower;
	
	public bool doToggle;
	
	float visibility;
	bool barsVisible;
		
	public float hidingOffset = 0.1f;
	
	
	Vector3 upperPos;
	Vector3 lowerPos;
	
	public GUIText levelTitle;
	
	public GUIText numShotsText;	
	public GUIText numShotsTitle;
	
	public GUIText goldText;
	
	void Awake()
	{
		upper.SetActive(false);
		lower.SetActive(false);
		upperPos = upper.transform.localPosition;
		lowerPos = lower.transform.localPosition;
		PlaceBars(0.0f);
	}
	
	void PlaceBars(float f)
	{		
		// The sine term makes the bars overshoot: f = 0 gives the full hidingOffset, f = 0.5 gives
		// rest, f = 0.75 gives 1.104 and so about -0.104 past rest, and f = 1 settles back at
		// rest.
		f += Mathf.Sin(f * 3.14159265f) * 0.5f;
		
		f = 1 - f;
		
		Vector3 v = new Vector3(0.0f, f * hidingOffset, 0);
		
		upper.transform.localPosition = upperPos + v;
		lower.transform.localPosition = lowerPos - v;
	}
	
	void Update()
	{
		if (doToggle) {
			BarsVisible = !BarsVisible;
			doToggle = false;
			return;
		}
		
		// Nothing animates while the bars are inactive.
		if ( !upper.activeInHierarchy ) {
			return;
		}
		
		if ( barsVisible && visibility < 1 ) {
			visibility = Mathf.Min(visibility + (3f) * GameTime.DeltaTime, 1.0f);
			
			PlaceBars(visibility);
		}
		
		if ( !barsVisible && visibility > 0 ) {
			visibility -= 3f * GameTime.DeltaTime;
			
			PlaceBars(visibility);
			
			if ( visibility <= 0 ) {
				upper.SetActive(false);
				lower.SetActive(false);
			}
			
		}
	}
	
	public bool BarsVisible {
		get { return barsVisible; }
		set { 
			barsVisible = value;
			
			if ( value ) {				
				upper.SetActive(true);
				lower.SetActive(true);
				
				sign.BroadcastMessage("OnAction", ActionType.State0);
				
			} else {
				sign.BroadcastMessage("OnAction", ActionType.State1);
			}
		}
	}
}
