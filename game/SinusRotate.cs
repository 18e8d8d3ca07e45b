/*
 * Wobbles the object around its starting world rotation, with each axis swinging by its own sine
 * of the time since level load.
 */
using UnityEngine;

public class SinusRotate : MonoBehaviour {

    public Quaternion orgRot;
    public Vector3 phaseOffset = Vector3.zero; //Initial value of phase
    public Vector3 frequency = Vector3.zero; //Sine frequency
    public Vector3 magnitude = Vector3.zero; //Sine magnitude
    
    void Start ()
    {
        orgRot = transform.rotation;
        // Each phase becomes a random value from 0 up to its set amount, so objects with the same
        // settings wobble out of step.
        phaseOffset.x = Random.value * phaseOffset.x;
        phaseOffset.y = Random.value * phaseOffset.y;
        phaseOffset.z = Random.value * phaseOffset.z;
    }
    
    void Update ()
    {
        Quaternion rot = Quaternion.Euler(Mathf.Sin(frequency.x * Time.timeSinceLevelLoad + phaseOffset.x) * magnitude.x,
                                          Mathf.Sin(frequency.y * Time.timeSinceLevelLoad + phaseOffset.y) * magnitude.y,
                                          Mathf.Sin(frequency.z * Time.timeSinceLevelLoad + phaseOffset.z) * magnitude.z);
        // Applying the wobble on the right turns the object about its own axes; a magnitude.x of
        // 10 swings it between -10 and 10 degrees about x.
        transform.rotation = orgRot * rot;
    }
}
