using UnityEngine;

public class LoadText : MonoBehaviour
{
	
	string preText;
	float timeToChange;
	
	int numDots;
	
	// Use this for initialization
	void Start ()
	{
		preText = guiText.text;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if ( timeToChange < 0 ) {
			
			guiText.text = preText;
			for ( int i = 0 ; i < numDots; ++i ){
				guiText.text += ".";
			}
			
			
			timeToChange = 0.25f;
			// Cycles through zero to three dots, one step every 0.25 s of real time.
			numDots = ( ( numDots + 1 ) % 4 );
		}
		
		timeToChange -= TimeManager.Instance.DeltaRealTime;
	}
}
