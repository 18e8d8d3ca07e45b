/*
 * Per-point flyby settings: order, skip flag and pause seconds.
 */
using UnityEngine;

public class FlybyPointScript : MonoBehaviour
{
	public int number;
    public bool skipAtStart;
    public float pause = 0.1f;
}
