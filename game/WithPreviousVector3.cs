/*
 * Holds previous and current Vector3 values, seeded equal, and interpolates between them.
 */
using UnityEngine;

internal class WithPreviousVector3 : WithPrevious<Vector3>
{
	public WithPreviousVector3(Vector3 value)
	{
		curr = (prev = value);
	}

	public Vector3 Lerp(float v)
	{
		return Vector3.Lerp(prev, curr, v);
	}
}
