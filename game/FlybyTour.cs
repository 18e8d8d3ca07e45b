/*
 * Plans and plays a camera flyby. StartTour gathers nodes from the Hole-tagged object, each
 * FlybyPointScript not marked skipAtStart in number order, and the current ball. Each Update call
 * after the level loader reports finished then snaps the game camera along them, so StartTour must
 * run first. Each leg waits its start node's pause, then eases over TRAVELTIME seconds to the next
 * node. The tour holds on the first node until pauseAtStartTime runs out; reaching the last node
 * stops it and notifies GameScript.
 */
using UnityEngine;

using System.Collections.Generic;

public class FlybyTour {
    public const float TRAVELTIME = 1.75f;
    private const float PAUSE_DEFAULT = 0.1f;

    public class SplineNode
    {
        public float Time;
        public Vector3 Pos;
        public float Rot;
        public float Tilt;
        public float Dist;
        public float EaseIn;
        public float EaseOut;
        public float pause;

        public SplineNode(Vector3 p, float r, float tilt, float dist, float t, float easeIn, float easeOut, float pause)
        {
            Pos = p;
            Rot = r;
            Tilt = tilt;
            Dist = dist;
            Time = t;
            EaseIn = easeIn;
            EaseOut = easeOut;
            this.pause = pause;
        }
    }

    public float totalTime = 5f;
    public float distanceToFinalPos = 25f;
    public float tiltAtFinalPos = 25f;
	public Vector3 focusOffset = new Vector3 (0f, 0.8f,0f);
	    
    public bool started = false;
    public float elapsedTime = 0f;

    /// <summary>
    /// Index of the node the current leg starts from; -1 until StartTour.
    /// </summary>
    int currentIndex = -1;

    private float lerpTimer = 0f;

    public List<FlybyPointScript> path;

    private List<SplineNode> nodes = new List<SplineNode>();
    /// <summary>
    /// Seconds the tour holds on the first node; replaced by the hole's estimate when a hole is
    /// found, otherwise it keeps its last value.
    /// </summary>
    private float pauseAtStartTime = 10f;


    void AddNode(Vector3 pos)
    {
        CameraScript cam = GameScript.Instance.GameCamera;
        float tilt = cam.Tilt;
        float rot = cam.InitialRotation;

        AddNode(pos, rot, tilt, PAUSE_DEFAULT);
    }

    void AddNode(Vector3 pos, float rot)
    {
        float tilt = GameScript.Instance.GameCamera.Tilt;

        AddNode(pos, rot, tilt, PAUSE_DEFAULT);
    }

    /// <summary>
    /// Unwraps rotate by whole turns until it lies within 180 of the previous node, so Mathf.Lerp
    /// in Update takes the short way: after 350, a new 10 becomes 370.
    /// </summary>
    void AddNode(Vector3 pos, float rotate, float tilt, float pause)
    {
        if (nodes.Count > 0)
        {
            bool cont = true;

            while (cont)
            {
                float diff = rotate - nodes[nodes.Count - 1].Rot;
                if (diff > 180f)
                {
                    rotate -= 360f;
                }
                else if (diff < -180f)
                {
                    rotate += 360f;
                }
                else
                {
                    cont = false;
                }
            }
        }

        float dist = GameScript.Instance.GameCamera.Distance;

        SplineNode node = new SplineNode(pos, rotate, tilt, dist, nodes.Count - 1, 0f, 0f, pause);

        nodes.Add(node);
    }

    void CollectSceneInformation()
    {
        nodes.Clear();


        GameObject holeObj = GameObject.FindGameObjectWithTag("Hole");
        if (holeObj != null)
        {
            FakeHole hole = holeObj.GetComponent<FakeHole>();
            if (hole != null)
            {
                // The hole node uses the hole's raw yaw as rotate, without ConvertRot.
                AddNode(hole.transform.position, hole.transform.rotation.eulerAngles.y);
                pauseAtStartTime = hole.ApproximateRabbitTime();
            }
        }


        List<UnityEngine.Object> list = new List<UnityEngine.Object>(UnityEngine.Object.FindObjectsOfType(typeof(FlybyPointScript)));
        List<FlybyPointScript> points = list.ConvertAll(x => (FlybyPointScript)x);
        points.Sort( (a,b) => a.number.CompareTo( b.number ));

        foreach (FlybyPointScript fp in points)
        {
            if (fp.skipAtStart)
            {
                continue;
            }
            Vector3 orbitPoint;
            float dist, rot, tilt;
            // Only rotate and tilt come from the point's orientation; the node position is the
            // point's own position.
            GameScript.Instance.GameCamera.ConvertTransformToOrbitalValues(fp.transform, out orbitPoint, out dist, out rot, out tilt);

            AddNode(fp.transform.position, rot, tilt, fp.pause);
        }

        // The last node is the ball plus the camera's orbit offset, where the tour ends.
        GameObject ball = GameScript.Instance.CurrentBall.gameObject;
        Vector3 finalPos = ball.transform.position + GameScript.Instance.GameCamera.OrbitOffset;
        AddNode(finalPos);

    }
	 
	

    public void Update()
    {
        if (!BookLevelLoader.IsFinished)
        {
            return;
        }


        if (!started)
        {
            return;
        }


        float startPause = nodes[currentIndex].pause;


        // Leg progress waits out the start node's pause, then runs 0..1 over TRAVELTIME before
        // easing; with pause 0.1 and lerpTimer 0.975, t is 0.5 before Ease3.
        float t = Mathf.Clamp((this.lerpTimer - startPause) / TRAVELTIME, 0f, 1f);
        t = MathUtils.Ease3(t);

		if (float.IsNaN (t) || float.IsInfinity (t))
		{
			t = 0.0f;
		}

        Vector3 pos = nodes[currentIndex].Pos;
        float rot = nodes[currentIndex].Rot;
        float tilt = nodes[currentIndex].Tilt;

        // On the last node there is no next one, so the node's own values are used.
        if (nodes.Count > currentIndex + 1)
        {
            pos = Vector3.Lerp(nodes[currentIndex].Pos, nodes[currentIndex + 1].Pos, t);
            rot = Mathf.Lerp(nodes[currentIndex].Rot, nodes[currentIndex + 1].Rot, t);
            tilt = Mathf.Lerp(nodes[currentIndex].Tilt, nodes[currentIndex + 1].Tilt, t);
        }


        // Places the camera directly through ResetCurrentState each frame, keeping its current
        // distance.
        GameScript.Instance.GameCamera.ResetCurrentState(pos, rot, tilt);

        // Until the start hold runs out, the camera sits on the current leg's interpolated point
        // and lerpTimer does not advance.
        if (pauseAtStartTime > 0f)
        {
            pauseAtStartTime -= GameTime.DeltaTime;
            return;
        }


        lerpTimer += GameTime.DeltaTime;

        // After pause plus travel time the next leg begins; lerpTimer restarts at 0, dropping any
        // overshoot, and reaching the final node's index ends the tour.
        if (lerpTimer > TRAVELTIME + startPause)
        {
            currentIndex++;
			
            if (currentIndex >= nodes.Count - 1)
            {
                started = false;
                GameScript.Instance.FlybyTourEnded();
                return;
            }            
            lerpTimer = 0f;
        }
    }

    /// <summary>
    /// Rebuilds the nodes and snaps the camera onto the first node's position and rotate, keeping
    /// its current tilt and distance.
    /// </summary>
    public void StartTour()
    {
        CollectSceneInformation();
        currentIndex = 0;
        elapsedTime = 0f;
        lerpTimer = 0f;
        GameScript.Instance.GameCamera.ResetCurrentState(nodes[currentIndex].Pos, nodes[currentIndex].Rot);

        started = true;
    }

    /// <summary>
    /// Stops Update from moving the camera; the camera stays where it last was.
    /// </summary>
    public void CancelTour()
    {
        started = false;
    }
}
