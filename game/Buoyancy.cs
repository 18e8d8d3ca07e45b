/*
 * Applies water forces to its rigidbody when it is given a lift force, a wave force and a dip
 * fraction. It pushes at massCenter and damps both linear and angular motion in proportion to how
 * deeply the body is dipped. Awake finds the rigidbody and makes sure a CollidersCollector is on
 * the same object.
 */
using System;
using UnityEngine;

class Buoyancy : MonoBehaviour
{
	public CollidersCollector collector;
	Rigidbody rigid;
	public float bounceDamp;
	public bool ignoreWater;
	public Vector3 massCenter = Vector3.zero;
	public float floatingPowerKoeff = 1f;
	public float slowInWater = 1f;

	void Awake()
	{
		rigid = GetComponent<Rigidbody>();
		if (rigid == null)
		{
			Debug.LogWarning("Object " + gameObject.Hierarchy() + " can't float because it has no rigidbody");
			return;
		}
		collector = rigid.gameObject.GetOrAddComponent<CollidersCollector>();
	}
	public void ApplyFloatingForce(Vector3 force, Vector3 waves, float dipPercent)
	{
		if (ignoreWater)
			return;

		var localGlobal = transform.TransformPoint(massCenter);
		// Divides the waves by bounceDamp, with a floor of 1, so a damp value below 1 never makes
		// the waves stronger.
		var deltaVelocity = (force + waves / Mathf.Max(1f, bounceDamp)) * floatingPowerKoeff;
		// Sets how much of the body's motion is opposed, capped at 1: a dip of 0.5 with
		// slowInWater 1 opposes half the velocity as an acceleration.
		var helperForceScale = Mathf.Clamp01(dipPercent * slowInWater);

		rigid.AddForceAtPosition(deltaVelocity, localGlobal, ForceMode.Force);		
		rigid.AddForceAtPosition(-rigid.velocity * helperForceScale, localGlobal, ForceMode.Acceleration);		
		rigid.AddTorque(-rigid.angularVelocity * helperForceScale, ForceMode.Acceleration);
	}	
}
