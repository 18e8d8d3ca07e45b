/*
 * On start, applies explosion force once, from this object's position, to each Rigidbody on it or
 * its children.
 */
using UnityEngine;

[AddComponentMenu("Utils/Explosion Force")]
class ExplosionForce : MonoBehaviour
{
	public float explosionForce = 1;
	public float explosionRadius = 1;

	void Start()
	{
		Rigidbody[] rs = gameObject.GetComponentsInChildren<Rigidbody>();
		foreach (Rigidbody r in rs)
			r.AddExplosionForce(explosionForce, transform.position, explosionRadius);
	}
}
