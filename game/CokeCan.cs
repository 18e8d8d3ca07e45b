/*
 * A breakable can. When it breaks it plays its sound and particles, hides its renderer and
 * colliders, and makes its rigidbody kinematic. It also pushes every other rigidbody with a
 * collider inside explosionRadius. Awake records the starting kinematic, renderer and collider
 * states, which ResetMe restores. Save and Load write and read the current states through
 * ResetableObjectState, so Load must read in Save's order: kinematic, renderer, then one value per
 * collider in cokeCanColliders order.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
[AddComponentMenu("Gameplay/Coke Can")]
class CokeCan : BreakOnTrigger
{
    public float explosionForce = 1000f;
    public float explosionRadius = 10f;
    public float upwardsModifier = 1f;

	ParticleSystem[] childParticles;
	MeshRenderer cokeCanRenderer;
	Collider[] cokeCanColliders;
	Rigidbody cachedRigidbody;
	AudioSource cachedAudio;
	
	bool defaultRigidbodyKinematicState;
	bool defaultRendererState;
	Dictionary<Collider, bool> defaultColliderStates = new Dictionary<Collider, bool>();
		
	protected override void Awake()
	{
		base.Awake();
		cokeCanRenderer = GetComponent<MeshRenderer>();
		// Includes colliders on child objects, so breaking also disables those.
		cokeCanColliders = GetComponentsInChildren<Collider>();
		cachedRigidbody = rigidbody;
		cachedAudio = audio;
		childParticles = GetComponentsInChildren<ParticleSystem>();
		// Reason: Setting PlayOnAwake after the startup won't work
		foreach(var v in childParticles)
		{
			v.playOnAwake = false;
			v.Stop();
		}
		RememberDefaults();
	}

	protected override void Break (Vector3 pos, Vector3 direction)
	{
		if (cachedAudio)
		{
			cachedAudio.Play();
		}
		base.Break(pos, direction);
		
		foreach(var v in childParticles)
		{
			v.Play();
		}
		cokeCanRenderer.enabled = false;
		foreach(var v in cokeCanColliders)
		{
			v.enabled = false;
		}
		
		// Once kinematic, physics no longer moves the broken can.
		rigidbody.isKinematic = true;
		var nearbyObjects = Physics.OverlapSphere(transform.position,explosionRadius);
		foreach(var v in nearbyObjects)
		{
			var nearbyRigidbody = v.attachedRigidbody;
			if (nearbyRigidbody == null)
			{
				continue;
			}
			// Skips the can's own rigidbody, whose colliders may still be found in the sphere.
			if (nearbyRigidbody == cachedRigidbody)
			{//Self
				continue;
			}
			nearbyRigidbody.AddExplosionForce(explosionForce, transform.position, explosionRadius, upwardsModifier);
		}
	}

	void RememberDefaults()
	{
		defaultRigidbodyKinematicState = rigidbody.isKinematic;
		defaultRendererState = cokeCanRenderer.enabled;
		foreach(var v in cokeCanColliders)
		{
			// Keyed by collider, so ResetMe restores each collider's own starting state.
			defaultColliderStates[v] = v.enabled;
		}
	}
				
	protected override void ResetMe()
	{
		base.ResetMe();
		if (cachedAudio)
		{
			cachedAudio.Stop();
		}
		foreach(var v in childParticles)
		{
			// Stops the particles so a reset can no longer emits the break effect.
			v.playOnAwake = false;
			v.Stop();
		}
		cokeCanRenderer.enabled = defaultRendererState;
		foreach(var v in defaultColliderStates)
		{
			v.Key.enabled = v.Value;
		}
		rigidbody.isKinematic = defaultRigidbodyKinematicState;
	}

	protected override void Save(ResetableObjectState s)
	{
		base.Save(s);
		s.SaveBool(rigidbody.isKinematic);
		s.SaveBool(cokeCanRenderer.enabled);
		foreach(var v in cokeCanColliders)
		{
			s.SaveBool(v.enabled);
		}
	}
	
	protected override void Load(ResetableObjectState s)
	{
		base.Load(s);
		rigidbody.isKinematic = s.LoadBool();
		cokeCanRenderer.enabled = s.LoadBool();
		foreach(var v in cokeCanColliders)
		{
			v.enabled = s.LoadBool();
		}
	}
}
