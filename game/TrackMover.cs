/*
 * Moves tram between consecutive track waypoints, interpolating position and rotation over
 * lerpTime seconds per segment. OnAction pauses, resumes or skips to the next segment.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrackMover : MonoBehaviour {

    public Transform tram;
    public Track track;

    public float lerpTime = 1f;
    public int initialState;
    public bool moving = true;
    public bool lerpToStart = false;

    public float initialTime = 0f;

    List<Transform> waypoints;
    
    int state;
    float timer;

    void Start() {
        waypoints = track.waypoints;
        
        state = initialState;
        tram.position = waypoints[state].position;
        tram.rotation = waypoints[state].rotation;
        timer = initialTime;
    }

    void OnAction(ActionType a) {
        if(waypoints.Count == 0) return;
		switch(a) {
			case ActionType.State1:
				moving = true;
				break;
			case ActionType.State0:
				moving = false;
				break;
			default:
				// Any other action advances one waypoint and restarts the segment.
				state = (state + 1) % waypoints.Count;
				timer = 0f;
				break;
		}
    }

    void Update() {
        if(!moving) return;
        LerpTransforms(timer / lerpTime);
        if(timer >= lerpTime) {
            // Without lerpToStart the closing segment back to waypoint 0 is skipped. With four
            // waypoints the tram runs 0 to 1, 1 to 2, 2 to 3, then snaps to 0.
            if(state == waypoints.Count - 2 && !lerpToStart) state = 0;
            else state = (state + 1) % waypoints.Count;
            timer = 0f;
        }
        timer += Time.deltaTime;
    }

    private void LerpTransforms(float f) {
        int nextState = (state + 1) % waypoints.Count;
        tram.transform.position = Vector3.Lerp(waypoints[state].position, waypoints[nextState].position, f);
        tram.transform.rotation = Quaternion.Slerp(waypoints[state].rotation, waypoints[nextState].rotation, f);
    }
}
