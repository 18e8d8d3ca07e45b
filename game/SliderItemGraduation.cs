/*
 * Holds a graduation value and caches this object's collider on the first CachedCollider read.
 */
using UnityEngine;

public class SliderItemGraduation : MonoBehaviour 
{
	public int graduation;
	
	Collider cachedCollider;
	public Collider CachedCollider
	{
		get
		{
			if (cachedCollider == null)
			{
				cachedCollider = collider;
			}
			return cachedCollider;
		}
	}
}
