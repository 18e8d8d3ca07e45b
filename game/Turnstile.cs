/*
 * Spins the hinge by setting its motor's target velocity to speed on Awake.
 */
using UnityEngine;

public class Turnstile : MonoBehaviour
{
    public HingeJoint joint;

    public float speed = 100f;
    
    private void Awake()
    {
        // The motor is a struct copy, so it is edited and then assigned back to the joint.
        var motor = joint.motor;
        motor.targetVelocity = speed;
        joint.motor = motor;
    }
}
