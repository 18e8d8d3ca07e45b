/*
 * Drives a camera that orbits a center point. Input handlers, effects and other scripts set target
 * values: rotate, tilt, distance, fov and the orbit point. Each LateUpdate eases separate current
 * values toward those targets and places the camera through UpdateTransform. Finger down, move and
 * up turn a drag into new rotate targets, either from horizontal position or from the angle around
 * a point on screen. Setting an interest point swaps in its own center and tilt, pauses the camera
 * and blocks dragging until cleared. ResetCurrentState snaps the current values without touching
 * the targets, and OnGUI overlays a black fade.
 */
using UnityEngine;

public class CameraScript : MonoBehaviour, IInputHandler {
    /// <summary>
    /// None means no finger is tracked; the other two states choose how finger movement maps onto
    /// rotate in HandleFingerMove.
    /// </summary>
    enum DragState {
        None = 0,

        RotateLinear = 1,
        RotateCircular = 2
    }

    /// <summary>
    /// Target values: orbit yaw, downward pitch in degrees, distance from the center and base field
    /// of view; LateUpdate eases currentRotate, currentTilt, currentDistance and currentFov toward
    /// them.
    /// </summary>
    [SerializeField]
    private float rotate;
    [SerializeField]
    private float tilt;
    [SerializeField]
    private float distance;
    [SerializeField]
    private float fov;
    public float Distance
    {
        get {
            return distance;
            }
    }
    public float Tilt
    {
        get {
            return tilt;
        }
    }
    public Vector3 OrbitOffset
    {
        get {
            return orbitOffset;
        }
    }

    public float RotationLeft {
        get {
            return rotate;
        }
    }

    /// <summary>
    /// Yaw the camera actually looks along, matching the rotate + 90 used for lookRot in
    /// UpdateTransform; for example rotate -90 gives 0, facing +z.
    /// </summary>
    public float RotationForvard {
        get {
            return rotate + 90f;
        }
    }
    #region settable vars
    /// <summary>
    /// Captured on finger down; each finger move sets rotate to dragStartRotate plus the change in
    /// screen angle since then.
    /// </summary>
    [SerializeField]
    private float dragStartAngle;
    [SerializeField]
    private float dragStartRotate;
    [SerializeField]
    private float linearDragSensitivity = 0.5f;
    /// <summary>
    /// Multiplier applied to dragVelocity every fixed step while no drag is active, so 0.85 leaves
    /// about 44% after five steps.
    /// </summary>
    [SerializeField]
    private float dragMomentum = 0.85f;
    /// <summary>
    /// Bounds for the eased target distance in LateUpdate; ResetCurrentState and the zero-smoothing
    /// branch do not apply them.
    /// </summary>
    [SerializeField]
    private float minDistance = 10f;
    [SerializeField]
    private float maxDistance = 100f;

    [SerializeField]
    private float smoothingSpeed = 8f;
    /// <summary>
    /// Picked by whether the fov target is above or below currentFov, and used as 1 / value seconds
    /// of smooth time, so 1 gives one second.
    /// </summary>
    [SerializeField]
    private float fovSmoothingUp = 1f;
    [SerializeField]
    private float fovSmoothingDown = 1f;
    [SerializeField]
    private float distanceSmoothingSpeed = 8f;
    /// <summary>
    /// Degrees added to the field of view when fovAdd.value is 1.
    /// </summary>
    [SerializeField]
    private float fovAddScale = 35f;
    [SerializeField]
    private float fovAddSpeedUp = 6f;
    [SerializeField]
    private float fovAddSpeedDown = 1f;
    /// <summary>
    /// Not serialized; while true, LateUpdate probes for clipping geometry except when an interest
    /// point is set.
    /// </summary>
    private bool ENABLE_CLIP_AVOIDANCE = true;

    [SerializeField]
    private LayerMask avoidClipLayer;
    /// <summary>
    /// The probe sphere sits this far ahead of the target camera position, toward the orbit center,
    /// with avoidClipSphereRadius as its radius.
    /// </summary>
    [SerializeField]
    private float avoidClipSphereDistance = 0f;
    [SerializeField]
    private float avoidClipSphereRadius = 0.0f;

    /// <summary>
    /// Added to any point passed through the OrbitPoint setter, lifting the orbit center above the
    /// given position.
    /// </summary>
    [SerializeField]
    private Vector3 orbitOffset = new Vector3(0f, 0.8f, 0f);
    #endregion

    /// <summary>
    /// Used for every eased value, including the orbit point, while an interest point is set.
    /// </summary>
    private float interestSmoothingSpeed = 4f;
    /// <summary>
    /// Copied from smoothingSpeed in Awake; outside interest mode the orbit point always eases at
    /// this speed while rotate, distance and tilt use smoothingSpeed, and ResetSmoothing copies it
    /// back.
    /// </summary>
    private float smoothingSpeedDefault = 8f;

    private Vector3 orbitPoint;
    private Vector3 interestOrbitPoint;
    private float interestTilt = 0f;
    private float initialRotate;
    private float initialDistance;
    private float initialTilt;
    private Vector3 currentOrbitPoint;
    private float currentTilt;
    private float currentDistance;
    private float currentRotate;
    private float currentFov;
    private Transform interestPoint;
    /// <summary>
    /// Seconds during which LateUpdate does nothing, set by SetInterestPoint.
    /// </summary>
    private float pauseTime = 0f;

    public bool InputAllowed = true;

    /// <summary>
    /// False while an interest point is set; every finger handler then refuses input and drag
    /// momentum no longer moves the orbit point.
    /// </summary>
    private bool DraggingAllowed = true;

    private Vector3 dragStartPos;
    private Vector3 dragVelocity;
    private DragState dragState = DragState.None;
    /// <summary>
    /// Finger.Index of the finger that began the drag; moves and lifts from any other finger are
    /// ignored.
    /// </summary>
    private int fingerId;

    private float tiltVelocity;
    private Vector3 orbitPointVelocity;
    private float rotateVelocity;
    private float distanceVelocity;
    private float fovVelocity;

    public bool linearDragMethod;
    public bool oldSmoothingMethod;

    private FloatSmooth fovAdd = new FloatSmooth(1f);

    /// <summary>
    /// Alpha from 0 to 1 of the black full-screen overlay drawn in OnGUI; 0 or less draws nothing.
    /// </summary>
    private float fadePercent = 0f;
    [SerializeField]
    private Texture fadeTexture;

    /// <summary>
    /// Copies the serialized targets into the current values so the first LateUpdate starts without
    /// easing, and records initial rotate, distance and tilt for the tilt effects, Reset and the
    /// clearing of an interest point.
    /// </summary>
    void Awake()
    {
        this.smoothingSpeedDefault = this.smoothingSpeed;
        base.camera.fieldOfView = fov;
        currentFov = fov;
        currentTilt = tilt;
        currentDistance = distance;
        currentRotate = rotate;

        currentOrbitPoint = orbitPoint;

        DraggingAllowed = true;

        initialRotate = rotate;
        initialDistance = distance;
        initialTilt = tilt;

        // Unity treats zero entries as the far clip plane, so only objects on layer 22 are culled
        // sooner, beyond 60 units.
        float[] cullDistances = new float[32];
        cullDistances[22] = 60f;
        base.camera.layerCullDistances = cullDistances;

        // Starts the extra field-of-view pulse at rest.
        fovAdd.target = 0f;
    }

    void OnGUI()
    {
        DrawFadeEffect();
    }

    /// <summary>
    /// Draws the fade texture over the whole screen tinted black with alpha fadePercent, then hands
    /// GUI.color back through the saver.
    /// </summary>
    void DrawFadeEffect()
    {
        if (fadePercent <= 0f)
        {
            return;
        }
        if (this.fadeTexture == null)
        {
            return;
        }

        GUIColorSaver save = new GUIColorSaver();
        GUI.color = new Color(0f, 0f, 0f, fadePercent);
        GUI.DrawTexture(new Rect(0f, 0f, (float)Screen.width, (float)Screen.height), fadeTexture);
        save.Restore();
    }

    /// <summary>
    /// Aims almost straight down at the hole with a narrow 15 degree field of view; tilt stops at
    /// 89.9 rather than 90. Both smoothing speeds become 5, so a later ResetSmoothing keeps 5
    /// instead of the Awake value.
    /// </summary>
    public void StartVictoryEffect(Transform hole)
    {
        fov = 15f;
        // Assigned directly rather than through OrbitPoint, so orbitOffset is not added.
        orbitPoint = hole.transform.position;
        tilt = 89.9f;
        smoothingSpeed = smoothingSpeedDefault = 5f;
    }
    /// <summary>
    /// Raises fovAdd toward 1 at fovAddSpeedUp; once it arrives, LateUpdate sends it back to 0 at
    /// fovAddSpeedDown, giving a rise-and-fall pulse.
    /// </summary>
    public void StartFovEffect(float time)
    {
        fovAdd.target = 1f;
        fovAdd.speed = fovAddSpeedUp;
    }

    public void SetTiltEffect(float tilt)
    {
        this.tilt = tilt;
    }
    /// <summary>
    /// Mathf.Lerp clamps percent to 0..1; with initialTilt 30 and maxTilt 60, percent 0.5 gives a
    /// target tilt of 45.
    /// </summary>
    public void SetTiltEffect(float maxTilt, float percent)
    {
        tilt = Mathf.Lerp(initialTilt, maxTilt, percent);
    }

    public void EndTiltEffect()
    {
        tilt = initialTilt;
    }

    /// <summary>
    /// Per frame: honour Locked and the interest pause, update the fov pulse, work out target
    /// distance, tilt and orbit point, apply clip avoidance and clamping, ease the current values,
    /// add drag momentum, then place the camera.
    /// </summary>
    void LateUpdate()
    {
        if (Locked)
        {
            return;
        }

        // While paused nothing moves, including the easing; the countdown uses
        // TimeManager.Instance.DeltaRealTime rather than Time.deltaTime.
        if (pauseTime > 0)
        {
            pauseTime -= TimeManager.Instance.DeltaRealTime;
            return;
        }

        bool focusOnInterestPoint = InterestPoint != null;

        // Interest mode eases with TimeManager.Instance.DeltaRealTime instead of Time.deltaTime;
        // when the chosen delta is 0, as Time.deltaTime is at a zero time scale, the default
        // branch skips easing for the frame.
        float deltaTime = focusOnInterestPoint ? TimeManager.Instance.DeltaRealTime : Time.deltaTime;
        Vector3 targetOrbitPoint = InterestPoint != null ? interestOrbitPoint : orbitPoint;

        // The fov pulse advances on Time.deltaTime in every mode.
        fovAdd.Update(Time.deltaTime);

        // When fovAdd reports finishing while its target is still above 0, the rise is over and it
        // turns back toward 0 at fovAddSpeedDown; with target 0 this no longer fires.
        if (fovAdd.isFinishedNow && fovAdd.target != 0f)
        {
            fovAdd.speed = fovAddSpeedDown;
            fovAdd.target = 0f;
        }

        float targetDistance = distance;
        float targetFov = fov;
        float targetTilt = focusOnInterestPoint ? interestTilt : tilt;

        Vector3 position;
        Quaternion rotation;
        // Computed from the targets, not the current values, so the probe checks where the camera
        // is heading; the rotation faces the orbit center.
        GetPositionAndRotation(OrbitPoint, distance, tilt, rotate, out position, out rotation);
        Vector3 clipAvoidanceSphere = position + rotation * new Vector3(0f, 0f, avoidClipSphereDistance);


        Debug.DrawLine(transform.position, clipAvoidanceSphere, Color.yellow);

        if (ENABLE_CLIP_AVOIDANCE && !focusOnInterestPoint)
        {
            // Any collider on avoidClipLayer inside the probe sphere lifts the camera to a 60
            // degree tilt and pushes it 75% farther out; with distance 20 the target becomes 35.
            Collider[] cols = Physics.OverlapSphere(clipAvoidanceSphere, avoidClipSphereRadius, avoidClipLayer.value);
            if (cols.Length > 0)
            {
                targetTilt = 60f;
                targetDistance = distance * 1.75f;
            }
        }

        float fovSmoothing = targetFov > currentFov ? fovSmoothingUp : fovSmoothingDown;

        // Clamps after clip avoidance, so with distance 80 the 1.75 factor gives 140 but the
        // target stops at maxDistance 100.
        targetDistance = Mathf.Min(maxDistance, Mathf.Max(minDistance, targetDistance));

        float smoothing = focusOnInterestPoint ? interestSmoothingSpeed : smoothingSpeed;
        // Outside interest mode the orbit point eases at smoothingSpeedDefault, so SetSmoothing
        // changes only rotate, distance and tilt.
        float smoothingOrbitPoint = focusOnInterestPoint ? interestSmoothingSpeed : smoothingSpeedDefault;

        // Frame-rate dependent path where each value closes a fraction of its gap per frame:
        // deltaTime 0.02 with speed 8 moves the orbit point 16% of the way, rotate moves 1.3 times
        // that fraction of its shortest angular gap and tilt half of it.
        if (oldSmoothingMethod)
        {
            float smooth = deltaTime * smoothing;
            float smoothPoint = deltaTime * smoothingOrbitPoint;

            currentOrbitPoint += (targetOrbitPoint - currentOrbitPoint) * smoothPoint;
            // Wrapping currentRotate into 0..360 and using DeltaAngle makes it turn the short way;
            // DeltaAngle(rotate, currentRotate) runs from rotate to current, hence the minus sign.
            currentRotate = Mathf.Repeat(currentRotate, 360f);

            float diff2 = -Mathf.DeltaAngle(rotate, currentRotate) * 1.3f;
            currentRotate += diff2 * smooth;

            currentDistance += (targetDistance - currentDistance) * deltaTime * distanceSmoothingSpeed;
            currentFov += (targetFov - currentFov) * deltaTime * fovSmoothing;
            currentTilt += (targetTilt - currentTilt) * smooth * 0.5f;
        }
        else
        {
            // Default path: SmoothDamp with smooth time 1 / speed, so speed 8 gives 0.125 s, and
            // tilt uses 30% of that (0.0375 s) so it settles first; a zero delta leaves everything
            // as is.
            if(deltaTime > 0f)
            {
            float maxSpeed = 10000f;


                if(smoothing > 0f)
                {
                    float smoothTime = 1f / smoothing;              
                    currentRotate = Mathf.SmoothDampAngle(currentRotate, rotate, ref rotateVelocity, smoothTime, maxSpeed, deltaTime);
                    currentDistance = Mathf.SmoothDamp(currentDistance, targetDistance, ref distanceVelocity, smoothTime, maxSpeed, deltaTime);
                    currentTilt = Mathf.SmoothDamp(currentTilt, targetTilt, ref tiltVelocity, smoothTime * 0.3f, maxSpeed, deltaTime);
                }
                else
                {
                    // With a speed of 0 or less the values snap to the raw rotate, distance and
                    // tilt, so the clip-avoidance target, the distance clamp and interestTilt do
                    // not apply on this branch.
                    currentRotate = rotate;
                    currentDistance = distance;
                    currentTilt = tilt;
                }

                if(smoothingOrbitPoint > 0f)
                {
                    float smoothTime = 1f / smoothingOrbitPoint;
                    currentOrbitPoint = Vector3.SmoothDamp(currentOrbitPoint, targetOrbitPoint, ref orbitPointVelocity, smoothTime, maxSpeed, deltaTime);
                }
                else
                {
                    currentOrbitPoint = targetOrbitPoint;
                }

                currentFov = Mathf.SmoothDamp(currentFov, targetFov, ref fovVelocity,1f /  fovSmoothing, maxSpeed, deltaTime);
            }
        }

        if (InputAllowed && DraggingAllowed)
        {
            if (dragState == DragState.None)
            {
                // Leftover drag momentum moves the target and current orbit point together, only
                // while no drag is active and no shot is in progress; the 0.00001
                // squared-magnitude threshold stops it once FixedUpdate has decayed the velocity.
                if (GameScript.Instance.ShotIsInProgress == false && dragVelocity.sqrMagnitude > 0.00001f)
                {
                    orbitPoint += dragVelocity * TimeManager.Instance.DeltaRealTime;
                    currentOrbitPoint = orbitPoint;
                }
            }
        }

        // Places the camera from the current values plus the pulse: with fovAdd.value 0.5 and
        // fovAddScale 35, a currentFov of 40 renders at 57.5 degrees.
        UpdateTransform(currentOrbitPoint, currentDistance, currentTilt, currentRotate, currentFov + fovAdd.value * fovAddScale);
    }

    /// <summary>
    /// Decays drag momentum per physics step: by dragMomentum when idle, halving each step during a
    /// drag.
    /// </summary>
    void FixedUpdate()
    {
        if (dragState == DragState.None)
        {
            dragVelocity *= dragMomentum;
        }
        else
        {
            dragVelocity *= 0.5f;
        }
    }

    /// <summary>
    /// Each shorter overload fills missing arguments from the current values, so only the given
    /// ones change; the four-argument one passes the displayed field of view including the pulse,
    /// leaving the view angle as is.
    /// </summary>
    public void ResetCurrentState( Vector3 newPoint )
    {
        ResetCurrentState(newPoint, currentRotate, currentTilt, currentDistance);
    }

    public void ResetCurrentState( Vector3 newPoint, float newRotate )
    {
        ResetCurrentState(newPoint, newRotate, currentTilt, currentDistance);
    }

    public void ResetCurrentState(Vector3 newPoint, float newRotate, float newTilt)
    {
        ResetCurrentState(newPoint, newRotate, newTilt, currentDistance);
    }

    public void ResetCurrentState(Vector3 newPoint, float newRotate, float newTilt, float newDistance)
    {
        ResetCurrentState(newPoint, newRotate, newTilt, newDistance, currentFov + fovAdd.value * fovAddScale);
    }

    /// <summary>
    /// Snaps the current values and moves the camera at once but leaves the targets alone, so the
    /// next LateUpdate eases back toward them unless the caller also changed the targets.
    /// currentFov is not written; fov only reaches the camera.
    /// </summary>
    public bool ResetCurrentState(Vector3 newPoint, float newRotate, float newTilt, float newDistance, float fov )   
    {
        currentRotate = newRotate;
        currentOrbitPoint = newPoint;
        currentDistance = newDistance;
        currentTilt = newTilt;

        return UpdateTransform(newPoint, newDistance, newTilt, newRotate, fov);
    }

    /// <summary>
    /// The offset (orbitDistance, 0, 0) is rolled by -orbitTilt about z and turned by orbitRotate
    /// about y; the camera sits at the center minus that offset, looking along yaw orbitRotate + 90
    /// pitched down by orbitTilt, which points it at the center. Tilt 30 and distance 20 put it
    /// 17.3 units out and 10 above.
    /// </summary>
    public bool UpdateTransform(Vector3 orbitCenter, float orbitDistance, float orbitTilt, float orbitRotate, float cameraFov)
    {
        Quaternion rot = Quaternion.Euler(0f, orbitRotate, -orbitTilt);
        Vector3 dpos = rot * new Vector3(orbitDistance, 0f, 0f);

        Quaternion lookRot = Quaternion.Euler(orbitTilt, orbitRotate + 90, 0f);
        Vector3 newPos = orbitCenter - dpos;
        bool changed = false;
        if (transform.position != newPos)
        {
            transform.position = newPos;
            changed = true;
        }
        transform.rotation = lookRot;
        // Rotation is reassigned every call and changed is set to true regardless, so this method
        // always returns true.
        changed = true;

        if (base.camera.fieldOfView != cameraFov)
        {
            base.camera.fieldOfView = cameraFov;
            changed = true;
        }

        return changed;
    }

    /// <summary>
    /// Same position as UpdateTransform, built with AngleAxis; the rotation is LookRotation of the
    /// offset, which faces from the camera to the center. Nothing here moves the camera.
    /// </summary>
    public void GetPositionAndRotation(Vector3 orbitCenter, float orbitDistance, float orbitTilt, float orbitRotate, out Vector3 position, out Quaternion rotation)
    {
        Vector3 offset = new Vector3(orbitDistance, 0f, 0f);

        offset = Quaternion.AngleAxis(orbitTilt, new Vector3(0f, 0f, -1f)) * offset;
        offset = Quaternion.AngleAxis(orbitRotate, new Vector3(0f, 1f, 0f)) * offset;

        position = orbitCenter - offset;
        rotation = Quaternion.LookRotation(offset);
    }

	/// <summary>
	/// While true, LateUpdate returns at once, so the camera stays where it was last put and
	/// pauseTime does not count down.
	/// </summary>
	public bool Locked {
        get;
        set;
    }



    #region drag rotation
    public bool IsDragging
    {
        get
        {
            return (dragState != DragState.None);
        }
    }

    /// <summary>
    /// Angle of the touch around a pivot at the horizontal middle, a quarter of the screen height
    /// above the bottom, measured clockwise from straight up. A point right of the pivot gives 90,
    /// one left gives -90, wrapped by Repeat to 270; the pivot itself gives 0.
    /// </summary>
    float GetScreenPosAngleFromCenter(Vector2 screenPos)
    {
        Vector2 offsetCenter = new Vector2(Screen.width * 0.5f, Screen.height * 0.25f);
        Vector2 diff = screenPos - offsetCenter;

        if (diff != Vector2.zero)
        {
            float angle = Mathf.Atan2(diff.x, diff.y) * Mathf.Rad2Deg;
            return Mathf.Repeat(angle + 360f, 360f);
        }
        return 0f;
    }

    float GetLinearDragAngle(Vector2 screenPos)
    {
        // With sensitivity 0.5, a finger moving 100 pixels right lowers rotate by 50 degrees in
        // HandleFingerMove.
        return screenPos.x * linearDragSensitivity;
    }

    /// <summary>
    /// Unity calls Reset in the editor when the component is added or reset; it aims the target yaw
    /// from ball toward hole and restores the initial distance.
    /// </summary>
    void Reset()
    {
        Vector3 ballToHole = Vector3.one;
        if (GameScript.Instance != null && GameScript.Instance.Hole != null)
        {
            ballToHole = GameScript.Instance.Hole.transform.position - GameScript.Instance.CurrentBall.transform.position;
        }

        if (GameScript.Instance != null)
        {
            OrbitPoint = GameScript.Instance.CurrentBall.transform.position;
        }

        ballToHole.y = 0f;
        // Flattened ball-to-hole vector turned into rotate: (0, 0, 1) gives -90, so the camera
        // looks along yaw 0, toward the hole; without a hole the (1, 1, 1) default gives -45.
        float ang = Mathf.Atan2(-ballToHole.z, ballToHole.x) * Mathf.Rad2Deg;
        rotate = ang;
        distance = initialDistance;
      
    }
    #endregion drag rotation

    #region public methods
    /// <summary>
    /// Intersects the Camera.main ray through screen point p with the horizontal plane y = planeY;
    /// origin y 10, direction y -0.5 and plane 0 scale the direction by 20.
    /// </summary>
    public Vector3 ScreenPointToXZPlane(Vector2 p, float planeY)
    {
        Ray ray = Camera.main.ScreenPointToRay(new Vector3(p.x, p.y, 0));
        Vector3 dRay = ray.direction * (1f / ray.direction.y) * (planeY - ray.origin.y);
        return ray.origin + dRay;
        
    }

    /// <summary>
    /// Uses this object's camera with p as a screen position, and returns the vector from the ray
    /// origin to the y = 0 plane rather than the hit point.
    /// </summary>
    Vector3 ViewportToWorldPos( Vector2 p )
    {
        float planeY = 0;

        Ray ray = base.camera.ScreenPointToRay(new Vector3(p.x, p.y, 0));

        float depth = planeY - ray.origin.y;
        Vector3 dRay = ray.direction * (1f / ray.direction.y) * depth;

        return dRay;
    }



    /// <summary>
    /// Treats a point one unit ahead of t as the orbit center, so distance always comes out 1;
    /// rotate is t's yaw minus 90 via ConvertRot, and tilt is its raw x Euler angle in 0..360, so a
    /// transform pitched 10 degrees upward yields 350.
    /// </summary>
    public void ConvertTransformToOrbitalValues(Transform t, out Vector3 orbitPoint, out float distance, out float rotate, out float tilt)
    {
        orbitPoint = t.position + t.rotation * Vector3.forward;

        Vector3 diff = orbitPoint - t.position;
        distance = diff.magnitude;

        rotate = ConvertRot(t.rotation.eulerAngles.y);
        tilt = (t.rotation.eulerAngles.x);
    }

    /// <summary>
    /// Ignored during a drag so the finger keeps control; instant also jumps currentRotate so there
    /// is no easing.
    /// </summary>
    public void SetRotationLeft( float angle, bool instant = false )
    {
        Debug.LogWarning("Set rotation dragstate = " + dragState + " new angle " + angle);
        if (dragState == DragState.None)
        {
            this.rotate = angle;

            if (instant)
            {
                currentRotate = rotate;
            }
        }
    }

    /// <summary>
    /// Takes a facing yaw and converts it with ConvertRot before handing it on.
    /// </summary>
    public void SetRotationForvard(float angle, bool instant = false)
    {
        SetRotationLeft(ConvertRot(angle));
    }

    /// <summary>
    /// Sets rotate from a direction vector's yaw, without the drag check of SetRotationLeft.
    /// </summary>
    public void SetRotationForvard( Vector3 forvard )
    {
        this.rotate = ConvertRot(Quaternion.LookRotation(forvard).eulerAngles.y);
    }

    /// <summary>
    /// Sets the interest targets from t as ConvertTransformToOrbitalValues does: center one unit
    /// ahead and distance 1, which LateUpdate then clamps up to minDistance. A null t only restores
    /// the initial distance; rotate keeps the interest value.
    /// </summary>
    void SetTargetStateFromTransform( Transform t )
    {
        if (t == null)
        {
            distance = this.initialDistance;
            return;
        }

        interestOrbitPoint = t.position + t.rotation * Vector3.forward;

        Vector3 diff = interestOrbitPoint - t.position;
        distance = diff.magnitude;

        rotate = ConvertRot(t.rotation.eulerAngles.y);
        interestTilt = (t.rotation.eulerAngles.x);
    }

    public Transform InterestPoint
    {
        get
        {
            return this.interestPoint;
        }

        set
        {
            SetInterestPoint(value, GetPauseTimeFromFlybyPoint(value));
        }
    }



    /// <summary>
    /// Passing null clears interest mode and lets dragging resume.
    /// </summary>
    public void SetInterestPoint( Transform value, float pause)
    {       
        pauseTime = pause;
        interestPoint = value;

        DraggingAllowed = value == null;
        if (value != null)
        {
            dragState = DragState.None;
        }

        SetTargetStateFromTransform(value);
    }

    private float GetPauseTimeFromFlybyPoint( Transform t )
    {
        if (t != null)
        {
            FlybyPointScript fb = t.gameObject.GetComponent<FlybyPointScript>();
            if (fb != null)
            {
                return fb.pause;
            }
        }
        // Default pause when the point is null or has no FlybyPointScript.
        return 0.1f;
    }

    public Vector3 OrbitPoint {
        get {
            return orbitPoint;
        }
        // Stores value plus orbitOffset, so reading back gives the shifted point: setting (0, 0,
        // 0) reads (0, 0.8, 0).
        set {
            orbitPoint = value + orbitOffset;
        }
    }

    public float InitialRotation
    {
        get
        {
            return initialRotate;
        }

        // Updates the initial, target and current rotate together, so the camera turns without
        // easing.
        set
        {
            initialRotate = value;
            rotate = value;
            currentRotate = value;
            
        }
    }
        


    /// <summary>
    /// Finds a CameraScript in the scene and snaps it; returns false and logs if none exists.
    /// </summary>
    public static bool SetToStartPoin()
    {
        CameraScript cs = GameObject.FindObjectOfType(typeof(CameraScript)) as CameraScript;
        if (cs == null)
        {
            Debug.Log(Application.loadedLevelName + " game camera not found");
        }
        else
        {
            return cs.SetToStartPoint();
        }

        return false;
    }

    /// <summary>
    /// Also reachable from the component's context menu. Snaps onto the Hole-tagged object, using
    /// its y rotation as rotate unconverted with the target tilt, distance and fov; the targets
    /// stay as they were.
    /// </summary>
    [ContextMenu("Set to start point")]
    public bool SetToStartPoint()
    {
        GameObject hole = GameObject.FindGameObjectWithTag("Hole");
        if (hole == null)
        {
            Debug.LogError("Hole not found");
            return false;
        }

        Vector3 p = hole.transform.position;
        
        return this.ResetCurrentState(p, hole.transform.rotation.eulerAngles.y, tilt, distance, fov);
    }

    /// <summary>
    /// Maps a facing yaw to rotate, undoing the + 90 in UpdateTransform and RotationForvard: 0
    /// becomes -90.
    /// </summary>
    public static float ConvertRot(float r)
    {
        return r - 90f;
    }

    /// <summary>
    /// Restores the Awake smoothing speed, or 5 after StartVictoryEffect.
    /// </summary>
    public void ResetSmoothing()
    {
        this.smoothingSpeed = this.smoothingSpeedDefault;
    }

    // 0-10, 0 = slowest
    public void SetSmoothing( float smoothing )
    {
        // The 0.01 floor keeps the smooth time 1 / speed at most 100 s; 12 clamps to 10, giving
        // 0.1 s.
        this.smoothingSpeed = Mathf.Max(0.01f, Mathf.Min(10f, smoothing));
    }

    #endregion public methods

    #region IInputHandler implementation
    /// <summary>
    /// Claims the touch when input and dragging are allowed: restores default smoothing, records
    /// the start rotate, start angle and finger, and enters the linear or circular state. A new
    /// finger down takes over from any finger already dragging.
    /// </summary>
    public bool HandleFingerDown(FingerDownEvent eventdata)
    {
        if (!DraggingAllowed)
        {
            return false;
        }

        if (!InputAllowed)
        {
            return false;
        }       

        ResetSmoothing();

        if (linearDragMethod)
        {
            dragState = DragState.RotateLinear;
            dragStartRotate = rotate;
            dragStartAngle = GetLinearDragAngle(eventdata.Position);
            fingerId = eventdata.Finger.Index;
            return true;
        }
        else
        {
            dragState = DragState.RotateCircular;
            dragStartRotate = rotate;
            dragStartAngle = GetScreenPosAngleFromCenter(eventdata.Position);
            fingerId = eventdata.Finger.Index;

            return true;
        }
    }

    /// <summary>
    /// Only the finger that began the drag changes rotate, always relative to the values captured
    /// on finger down.
    /// </summary>
    public bool HandleFingerMove(FingerMotionEvent eventdata)
    {
        if (!DraggingAllowed)
        {
            return false;
        }

        if (!InputAllowed)
        {
            return false;
        }
        

        if (dragState == DragState.None)
        {
            return false;
        }

        if (fingerId != eventdata.Finger.Index)
        {
            return false;
        }

        if (dragState == DragState.RotateCircular)
        {
            float newScreenAngle = GetScreenPosAngleFromCenter(eventdata.Position);
            // Moving clockwise around the pivot raises the screen angle and lowers rotate: start
            // angle 90 and current 100 give dragStartRotate - 10. Crossing straight up jumps the
            // angle by 360, which the angle-aware easing turns the short way.
            rotate = dragStartRotate + (dragStartAngle - newScreenAngle);
            return true;
        }
        else if (dragState == DragState.RotateLinear)
        {
            float newScreenAngle = GetLinearDragAngle(eventdata.Position);
            rotate = dragStartRotate + (dragStartAngle - newScreenAngle);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Ends the drag only for the tracked finger; drag momentum then decays at dragMomentum in
    /// FixedUpdate.
    /// </summary>
    public bool HandleFingerUp(FingerEvent eventdata)
    {
        if (!DraggingAllowed)
        {
            return false;
        }

        if (!InputAllowed)
        {
            return false;
        }

        if (fingerId != eventdata.Finger.Index)
        {
            return false;
        }

        if (dragState != DragState.None)
        {
            dragState = DragState.None;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Ends any drag regardless of InputAllowed or the finger.
    /// </summary>
    public void StopDragging()
    {
        dragState = DragState.None;
    }

    /// <summary>
    /// Gestures are never consumed here.
    /// </summary>
    public bool HandlerGesture(Gesture gesture)
    {
        return false;
    }
    #endregion IInputHandler implementation

    internal void SetFadePercent(float p)
    {
        fadePercent = p;
    }

    /// <summary>
    /// Jumps the eased center only; orbitPoint is unchanged, so LateUpdate pulls the camera back
    /// toward it.
    /// </summary>
    internal void SetCurrentOrbitPoint( Vector3 pos )
    {
        currentOrbitPoint = pos;
    }
}
