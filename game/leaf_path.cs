/*
 * Shifts the emitter down and left by half the radius at start. Each frame it randomizes the
 * emission rate, optionally ping-pongs the emitter along x, and pushes each live particle along a
 * cosine and a sine of its lifetime.
 */
using UnityEngine;

public class leaf_path : MonoBehaviour {
	public float radius;
	public float angle;
	public bool EmitterWave;
	
	private ParticleSystem PT;
	private ParticleSystem.Particle[] particles;

	private float xPos;
	
	void Start () 
	{
		xPos = transform.localPosition.x;
		transform.position = new Vector3(transform.position.x-radius/2, transform.position.y-radius/2, transform.position.z);
		PT = GetComponent<ParticleSystem>();
		// Only the first 50 particles are read and moved each frame.
		particles = new ParticleSystem.Particle[50];
	}
	
	void LateUpdate()
	{
		if(EmitterWave)
		transform.localPosition = 	new Vector3(xPos+Mathf.PingPong(Time.time*2, 2), 0.7503815f, transform.localPosition.z);
		
		PT.emissionRate = Random.Range(0,6);
		var count = particleSystem.GetParticles(particles);
		for (int i = 0; i < count; i++) {
			// The x push is also divided by a random factor from 1.00 to 2.99.
			particles[i].position += new Vector3(Mathf.Cos(particles[i].lifetime * Mathf.PI * radius) /( angle * (Random.Range(100,300)/100f)),Mathf.Sin(particles[i].lifetime*Mathf.PI*radius)/angle, 0);
		}
		particleSystem.SetParticles(particles, count);
	}
}
