/*
 * Awake sets the camera's field of view from the width/height ratio. A ratio up to 1.34 (4:3 ≈
 * 1.33) picks fovIpad, a ratio below 1.7 (3:2 = 1.5) picks fovIPhone, and anything wider (16:9 ≈
 * 1.78) picks fovIPhone5.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraResolution : MonoBehaviour
{
    public float    fovIPhone;
    public float fovIpad;
    public float fovIPhone5;

	void Awake ()
	{
        Camera  c       =   GetComponent<Camera>();
        float   a       =   (float)Screen.width/Screen.height;
        if ( a <= 1.34f  )
            c.fieldOfView   =   fovIpad;
        else if ( a < 1.7f )
            c.fieldOfView   =   fovIPhone;
        else
            c.fieldOfView =   fovIPhone5;
	}
}
