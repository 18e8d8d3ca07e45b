/*
 * Holds an ordered list of waypoints that TrackMover moves along.
 */
using UnityEngine;
using System.Collections.Generic;

public class Track : MonoBehaviour {

    public List<Transform> waypoints;
}
