/*
 * Marks a camera pose at a time in seconds and sorts points by that time.
 */
using UnityEngine;

class BallHitReplayPoint : MonoBehaviour
{
	[SerializeField] public float time;
	
	public static int ByProgress(BallHitReplayPoint b1, BallHitReplayPoint b2)
	{
		return b1.time.CompareTo(b2.time);
	}
}
