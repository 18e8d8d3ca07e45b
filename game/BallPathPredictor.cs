/*
 * Simulates a copy of the ball on the FakeBall layer. Go copies the real ball's collider shape,
 * material and rigidbody settings, ignores collisions with the real ball and adds the given force
 * as an instant velocity change. After that, FixedUpdate reports the copy's position to the
 * callback on every physics step. Stop deactivates the object and makes its body kinematic, and
 * Init caches the components in both Awake and OnEnable.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(SphereCollider))]
class BallPathPredictor : MonoBehaviour
{
	private SphereCollider sphereCollider;
	private new Rigidbody rigidbody;
	
	private Action<Vector3> OnFixedUpdate;
	
	void Awake()
	{
		Init();
	}
	
	void OnEnable()
	{
		Init();
	}
	
	public void Stop()
	{
		gameObject.SetActive(false);
		rigidbody.isKinematic = true;
	}
	
	public void Go(SphereCollider ball, Vector3 force, Action<Vector3> callbackFixedUpdate)
	{
		rigidbody.isKinematic = false;

		transform.position = ball.transform.position;
		transform.rotation = ball.transform.rotation;
		
		sphereCollider.center = ball.center;
		sphereCollider.radius = ball.radius;
		sphereCollider.sharedMaterial = ball.sharedMaterial;
		
		OnFixedUpdate = callbackFixedUpdate;
		
		var rb = ball.rigidbody;
		
		rigidbody.mass = rb.mass;
		rigidbody.interpolation = rb.interpolation;
		
		rigidbody.drag = rb.drag;
		rigidbody.angularDrag = rb.angularDrag;
		
		rigidbody.collisionDetectionMode = rb.collisionDetectionMode;
		rigidbody.constraints = rb.constraints;
		
		rigidbody.velocity = rb.velocity;
		rigidbody.angularVelocity = rb.angularVelocity;
		
		gameObject.layer = LayerMask.NameToLayer("FakeBall");
		
		Physics.IgnoreCollision(ball, sphereCollider);
		
		rigidbody.AddForce(force, ForceMode.VelocityChange);
	}
	
	void FixedUpdate()
	{
		if (OnFixedUpdate != null)
			OnFixedUpdate(transform.position);
	}
	
	void Init()
	{
		if (sphereCollider == null)
			sphereCollider = GetComponent<SphereCollider>();
		
		if (rigidbody == null)
			rigidbody = GetComponent<Rigidbody>();
	}
}
