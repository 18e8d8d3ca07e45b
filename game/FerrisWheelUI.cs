/*
 * Turns the object about its local z axis. It either copies trackingObj's local z angle with the
 * sign flipped or spins at speedRotation degrees per second. Its local rotation is cleared when
 * disabled.
 */
using UnityEngine;

public class FerrisWheelUI : MonoBehaviour 
{
	public bool rotateInstantly;
	public GameObject trackingObj;
	public float speedRotation = 5;
		
	void Update () 
	{
		if(rotateInstantly)
		{
			transform.localEulerAngles = new Vector3(transform.localEulerAngles.x,transform.localEulerAngles.y, -1 * trackingObj.transform.localEulerAngles.z);
			return;
		}
		
		transform.localEulerAngles = new Vector3(transform.localEulerAngles.x,transform.localEulerAngles.y, transform.localEulerAngles.z + speedRotation * Time.deltaTime);
	}
	
	void OnDisable()
	{
		transform.localEulerAngles = Vector3.zero;
	}
}
