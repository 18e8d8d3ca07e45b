using UnityEngine;

public class go_move_direction : MonoBehaviour {
	
	public 	float 		X;
	public 	float 		Y;
	public 	float 		Z;
	
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Speed is X,Y,Z multiplied by 30 per second in local space; at 60 fps that is about X,Y,Z
		// per frame.
		transform.localPosition += new Vector3(X,Y,Z) * Time.deltaTime * 30;
	}
}
