/*
 * Switches particle emission on or off by two optional checks each frame: the object has stayed
 * still for long enough, or ground lies within maxGroundDistance below. When both checks are
 * enabled, the ground check runs last and decides emission for that frame.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
class EmitIf : MonoBehaviour
{
	[SerializeField] bool ifOnGround;
	[SerializeField] LayerMask groundMask;
	[SerializeField] bool ifStanding = true;
	[SerializeField] float standingDelta = 0.1f;
	[SerializeField] float maxGroundDistance = 0.5f;

	ParticleSystem particleSystem;
	float currentTimeout;
	Vector3 previousPosition;

	void Awake()
	{
		particleSystem = GetComponent<ParticleSystem>();
		previousPosition = transform.position;
		particleSystem.enableEmission = false;
	}

	void Update()
	{
		if (ifStanding)
		{
			// standingDelta is compared with squared movement, so 0.1 allows about 0.32 units of
			// drift from the anchored position.
			if ((transform.position - previousPosition).sqrMagnitude < standingDelta)
			{
				float tf = particleSystem.time;
				currentTimeout += Time.deltaTime;
				// Emission turns on once the still time passes the particle system's current
				// playback time.
				particleSystem.enableEmission = currentTimeout > tf;
			}
			else
			{
				currentTimeout = 0;
				// Moving resets the still timer and re-anchors the position that later movement is
				// measured from.
				previousPosition = transform.position;
				particleSystem.enableEmission = false;
			}
		}

		if (ifOnGround)
		{

			RaycastHit[] criteria1;
			criteria1 = Physics.RaycastAll(transform.position, Vector3.down,
				maxGroundDistance, groundMask.value);
			
			
			particleSystem.enableEmission = criteria1.Length > 0;

			if(particleSystem.enableEmission) particleSystem.Play();
		}
	}
}
