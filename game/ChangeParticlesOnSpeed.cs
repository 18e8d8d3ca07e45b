/*
 * Drives a particle system from the velocity of a Rigidbody found by GetComponentInParents:
 * emission rate grows with speed, and particle start rotation follows the horizontal heading.
 */
using UnityEngine;

class ChangeParticlesOnSpeed : MonoBehaviour {
    [SerializeField]float particlesPerUnit = 10;
    [SerializeField]float additionalRotation = 180;
    Rigidbody r;
    ParticleSystem s;

    void Awake()
    {
        r = gameObject.GetComponentInParents<Rigidbody>();

        s = GetComponent<ParticleSystem>();
    }

    void FixedUpdate()
    {
        // The lookup is retried each physics step until a Rigidbody is found.
        if (r == null)
        {
            r = gameObject.GetComponentInParents<Rigidbody>();
			
            if (r == null)
                return;
        }

        if (s == null)
            return;

        Vector3 v = r.velocity;
        float speed = v.magnitude;
        this.s.emissionRate = speed * particlesPerUnit;

        v.y = 0;
        // Below about 0.32 units per second of horizontal speed, the last rotation is kept,
        // because LookRotation needs a non-zero direction.
        if (v.sqrMagnitude > 0.1f)
        {
            Quaternion q = Quaternion.LookRotation(v);
            // For example, a heading of 90° plus 180 gives 270°, about 4.71 radians.
            this.s.startRotation = (q.eulerAngles.y + additionalRotation) * Mathf.Deg2Rad;
        }
    }
}
