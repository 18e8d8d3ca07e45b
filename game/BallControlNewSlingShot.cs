/*
 * Slingshot-style aiming for the ball: a touch on the ball starts a drag, the drag vector sets
 * shootDirection (opposite to the drag) and normalizedShotPower, and the power strip and rubber
 * band end are placed to match. While dragging with a valid shot, Update calls UpdateAntTrail,
 * which rebuilds predictedTrajectory through PredictTrajectory's step simulation and then lays
 * pooled PathDot objects along it, ending with an arrow or special marker. Dots are reused by
 * index and handed back to trailPool when not needed. Finger-up either shoots or sends the ball
 * idle, and the trail is cleared.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class BallControlNewSlingShot : BallControl
{
	/// <summary>
	/// Added to ball.PowerShotLevel and scaled by normalizedShotPower to give the path length
	/// budget, e.g. level 0 and power 0.5 give 3 units.
	/// </summary>
	private const float BASE_ARROW_LENGTH = 6f;
	private const float SMALL_RAY_LENGTH = 0.01f;
	private const int MAX_BOUNCES_COUNT = 50;
	/// <summary>
	/// Caps the simulation steps, and so the TrajectorySection count, per rebuild.
	/// </summary>
	private const int MAX_DOTS_COUNT = 100;

	public GameObject rubberbandEnd;
	/// <summary>
	/// Set only when finger-down hits the ball; fingerId then filters out moves and ups from other
	/// fingers.
	/// </summary>
	private bool dragging = false;
	private int fingerId;
	/// <summary>
	/// When set, ClearArrow leaves the dots on screen.
	/// </summary>
	public bool IsInDebugMode = false;
	public GameObjectsPool trailPool;
	public bool showDetailedArrowHead;
	public bool showDetailedArrow;

	/// <summary>
	/// When on, touches above the ball's screen point are pulled back to the ball center.
	/// </summary>
	private bool tutorialShotRestriction = false;

	/// <summary>
	/// Indexed in placement order; AddDot reuses an entry at its index, and entries past the final
	/// count go back to trailPool.
	/// </summary>
	private List<PathDot> dots = new List<PathDot>();

	/// <summary>
	/// Drag length below which power is zero in the touch path; the float-power path adds it as a
	/// minimum band offset.
	/// </summary>
	public float validRadius = 0.5f;
	public float dotOffset = 0.15f;
	public float deltaBetweenDots = 0.55f;
	/// <summary>
	/// Spacing per dot state; GetSize takes the first matching entry and falls back to
	/// deltaBetweenDots.
	/// </summary>
	[SerializeField] private List<PathDotSize> dotSize = new List<PathDotSize>();
	public float stretchSoundMinPitch = 0.5f;
	public float stretchSoundMaxPitch = 1f;
	/// <summary>
	/// Drag length is clamped to this, which maps to full power.
	/// </summary>
	public float maxStripLength = 1.74f;

	[SerializeField] private Vector3 verticalOffset = new Vector3(0, -0.2f, 0);
	[SerializeField] private bool rotateCameraWhenAiming = true;

	public override bool IsDragging {
		get {
			return dragging;
		}
	}

	/// <summary>
	/// Does nothing in debug mode so a drawn trail can stay visible.
	/// </summary>
	public override void ClearArrow ()
	{
		if (IsInDebugMode) {
			return;
		}
		ClearDots ();
	}

	private void ClearDots ()
	{
		foreach (var dot in dots) {
			trailPool.AddToPool (dot);
		}
		dots.Clear ();
	}

	public override void ReadyForShot (BallBehavior theBall)
	{
		base.ReadyForShot (theBall);
		SetUIActive (false);
	}

	/// <summary>
	/// Power is clamped to [0, 1] and the band sits (power + validRadius) * maxStripLength from the
	/// source, e.g. 0.5 power, 0.5 radius, 1.74 length gives 1.74; the strip ends 0.45 short of the
	/// band.
	/// </summary>
	public override void AdjustShooting (float power, Vector3 direction)
	{
		var source = ball.gameObject.transform.position + verticalOffset;
		shootDirection = -direction.normalized;
		var delta = (Mathf.Clamp01 (power) + validRadius) * maxStripLength;
		normalizedShotPower = Mathf.Clamp01 (power);
		var deltaVector = direction.normalized * delta;
		PlaceStrip (powerStripe.transform, source + direction.normalized * (delta - 0.45f), source,
			powerStripe.transform.localScale.z);
		rubberbandEnd.transform.position = source + deltaVector;
		SetUIActive (IsShotValid);
		SetProgress ();
	}

	private float GetSize (PathDot.PathDotState state)
	{
		if (dotSize == null) {
			return deltaBetweenDots;
		}
		foreach (var size in dotSize) {
			if (size.state == state) {
				return size.size;
			}
		}
		return deltaBetweenDots;
	}

	/// <summary>
	/// Places one dot per section at most: a dot goes where the distance from the last dot first
	/// reaches the spacing, found by linear interpolation between the section's start and end
	/// distances. E.g. start 0.2, end 0.8, spacing 0.5 gives t = 0.5, the section's midpoint. The
	/// final marker is then fitted, surplus dots are pooled, and sound plays if the count changed.
	/// </summary>
	public override void UpdateAntTrail ()
	{
		UpdateBouncedRaysWithGravity ();
		if (!predictedTrajectory.Any ()) {
			return;
		}
		int newCount = 0;
		int oldCount = dots.Count;
		Vector3 lastDotPos = predictedTrajectory [0].ray.origin;
		// The first gap is the ball radius plus half a dot, so the first dot clears the ball.
		var impliedObjectSize = BallRadius + GetSize (PathDot.PathDotState.Dot) * 0.5f;
		float objectSize = impliedObjectSize;
		PathDot.PathDotState specialObjectAtTheEnd = PathDot.PathDotState.Dot;
		var lastSections = new List<TrajectorySection> ();
		foreach (var segment in predictedTrajectory) {
			if (segment == null) {
				Debug.Log ("Segment is null");
				continue;
			}
			// Picks up the first special state met since the last dot and widens the gap so the
			// larger marker fits.
			if (specialObjectAtTheEnd == PathDot.PathDotState.Dot) {
				specialObjectAtTheEnd = segment.specialObject;
				objectSize = Mathf.Max (objectSize, GetSize (specialObjectAtTheEnd));
			}
			var previousDist = (segment.Start - lastDotPos).magnitude;
			var segmentDist = (segment.End - lastDotPos).magnitude;
			if (segmentDist >= objectSize) {
				//the distance between the last dot and the segment is proper for the dot
				var segmentT = (objectSize - previousDist) / (segmentDist - previousDist);
				lastDotPos = segment.GetPoint (segment.length * segmentT);
				lastSections.Add (segment);
				AddDot (newCount++, lastDotPos, segment.ray.direction, specialObjectAtTheEnd);
				// The gap after a special marker is that marker's own size; the pending state then
				// resets.
				objectSize = GetSize (specialObjectAtTheEnd);
				specialObjectAtTheEnd = PathDot.PathDotState.Dot;
			}
		}
		// With no pending special, the trail ends in an arrow.
		if (specialObjectAtTheEnd == PathDot.PathDotState.Dot) {
			specialObjectAtTheEnd = PathDot.PathDotState.Arrow;
		}
		float endingObjectSize = objectSize;
		// A very short path yields no dot, so one is forced along the first section's ray, even
		// past the section's end; predictedTrajectory is non-empty here, so newCount becomes at
		// least 1.
		if ((newCount == 0) && AddOneDotIfNonePresent (specialObjectAtTheEnd, endingObjectSize)) {
			newCount++;
		}
		var endingSize = GetSize (specialObjectAtTheEnd);
		var lastDot = dots [newCount - 1];
		var previousSize = GetSize (lastDot.State);
		// A pending arrow only replaces a plain dot; an existing special marker is left as it is.
		if (specialObjectAtTheEnd == PathDot.PathDotState.Arrow) {
			//if the last dot is not a printable one - do change state
			if (lastDot.State == PathDot.PathDotState.Dot) {
				lastDot.SetState (specialObjectAtTheEnd);
			}
		} else if (endingSize <= previousSize) {
			//if not - special printed dot size should be at least as big as previous, so it would cover it
			lastDot.SetState (specialObjectAtTheEnd);
		} else {
			// The marker is larger than the last dot, so that dot is dropped and the marker is
			// placed endingSize from the dot before it, or from the path origin with at least the
			// first-dot gap.
			newCount--;
			newCount = Mathf.Max (0, newCount);
			if (newCount > 0) {
				lastDot = dots [newCount - 1];
				lastDotPos = lastDot.transform.position;
			} else {
				lastDotPos = predictedTrajectory [0].ray.origin;
				endingSize = Mathf.Max (endingSize, impliedObjectSize);
			}
			// lastSections has one entry per first-loop dot, so index newCount - 1 is the section
			// holding the dot now last; scanning resumes there.
			List<TrajectorySection>.Enumerator ienumerator = GetEnum (predictedTrajectory,
				(newCount) > 0 ? lastSections [newCount - 1] : predictedTrajectory [0]);
			bool specialAdded = false;
			do {
				var segment = ienumerator.Current;
				var previousDist = Vector3.Distance (segment.Start, lastDotPos);
				var segmentDist = Vector3.Distance (segment.End, lastDotPos);
				// Places the marker only in the section whose span crosses the endingSize
				// distance.
				if ((previousDist < endingSize) && (segmentDist >= endingSize)) {
					//the distance between the last dot and the segment is proper for the dot
					var segmentT = (endingSize - previousDist) / (segmentDist - previousDist);
					lastDotPos = segment.GetPoint (segment.length * segmentT);
					AddDot (newCount++, lastDotPos, segment.ray.direction, specialObjectAtTheEnd);
					specialAdded = true;
				}
			} while (!specialAdded && ienumerator.MoveNext ());
			// If no section crosses it, the marker is extrapolated along the last section's ray,
			// since Ray.GetPoint is not bounded by the section.
			if (!specialAdded) {
				//the special object should exist anyway
				var segment = predictedTrajectory [predictedTrajectory.Count - 1];
				var previousDist = Vector3.Distance (segment.Start, lastDotPos);
				var segmentDist = Vector3.Distance (segment.End, lastDotPos);
				
				var segmentT = (endingSize - previousDist) / (segmentDist - previousDist);
				AddDot (newCount++, segment.ray.GetPoint (segment.length * segmentT), segment.ray.direction, specialObjectAtTheEnd);
			}
		}
		// Dots beyond those placed this frame are pooled and removed.
		while (newCount < dots.Count) {
			trailPool.AddToPool (dots [newCount]);
			dots.RemoveAt (newCount);
		}
		if (dots.Count != oldCount) {
			PlayAudio ();
		}
	}

	/// <summary>
	/// Returns false only when there are no sections.
	/// </summary>
	private bool AddOneDotIfNonePresent (PathDot.PathDotState specialObjectAtTheEnd, float endingObjectSize)
	{
		if (predictedTrajectory.Any ()) {
			var segment = predictedTrajectory [0];
			Vector3 pos = segment.GetPointUnbounded (endingObjectSize);
			AddDot (0, pos, segment.ray.direction, specialObjectAtTheEnd);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Keeps dots up to lastValidDotIndex and pools the rest; does nothing if none lie beyond it.
	/// </summary>
	private void RemoveDotsAfter (int lastValidDotIndex)
	{
		int count = dots.Count;

		int from = lastValidDotIndex + 1;
		if (count > from) {
			for (int i = from; i < count; i++) {
				trailPool.AddToPool (dots [i]);
			}
			dots.RemoveRange (from, count - from);
		}
	}

	/// <summary>
	/// Advances until Current is the given section; if it is never found, the enumerator ends past
	/// the last element.
	/// </summary>
	List<TrajectorySection>.Enumerator GetEnum (List<TrajectorySection> predicted, TrajectorySection trajectorySection)
	{
		List<TrajectorySection>.Enumerator ienumerator = predicted.GetEnumerator ();
		while (ienumerator.MoveNext () && ienumerator.Current != trajectorySection) {
		}
		return ienumerator;
	}

	/// <summary>
	/// dotIndex never exceeds dots.Count here, since callers fill indices in order, so a new dot is
	/// appended from the pool only at the end.
	/// </summary>
	private void AddDot (int dotIndex, Vector3 dotPos, Vector3 direction, PathDot.PathDotState state)
	{
		PathDot dot;
		if (dotIndex >= dots.Count) {
			dot = trailPool.GetGameObject ();
			dots.Add (dot);
		} else {
			dot = dots [dotIndex];
		}
		dot.SetState (state);
		//important if dot position is set with the same value the animation does not restart on the next dot
		if (dot.Position != dotPos) {
			dot.Position = dotPos;
		}
		dot.SetDirection (direction);
		dot.transform.parent = transform;
	}

	/// <summary>
	/// Projects the touch onto the horizontal plane at the source height to get the drag vector in
	/// world space.
	/// </summary>
	private void AdjustShooting (Vector2 touchPos)
	{
		var source = ball.gameObject.transform.position + verticalOffset;

		//Prevent shooting from below
		if (tutorialShotRestriction) {
			Vector3 ballCenter = GameScript.Instance.GameCamera.camera.WorldToScreenPoint (source);
			if (ballCenter.y < touchPos.y) {
				touchPos = ballCenter;
			}
		}

		Vector3 dir = GameScript.Instance.GameCamera.ScreenPointToXZPlane (touchPos, source.y);
		Vector3 delta = dir - source;
		// Only the vertical touch distance counts here: x is moved to screen center, and the
		// direction is taken from the camera's RotationLeft applied to Vector3.left.
		if (rotateCameraWhenAiming) {
			touchPos.x = Screen.width * 0.5f;
			dir = GameScript.Instance.GameCamera.ScreenPointToXZPlane (touchPos, source.y);
			delta = dir - source;
			
			float angle = GameScript.Instance.GameCamera.RotationLeft;
			delta = Quaternion.Euler (0, angle, 0) * Vector3.left * delta.magnitude;
		}

		AdjustShootingWithWorldDelta (delta);
	}

	/// <summary>
	/// Maps drag length to power: with validRadius 0.5 and maxStripLength 1.74, a 1.12 drag gives
	/// (1.12 - 0.5) / 1.24 = 0.5, and drags of 1.74 or more give 1. A zero delta gives a zero
	/// direction and zero power.
	/// </summary>
	private void AdjustShootingWithWorldDelta (Vector3 delta)
	{		
		var source = ball.gameObject.transform.position + verticalOffset;

		shootDirection = -delta.normalized;
		var power = Mathf.Min (delta.magnitude, maxStripLength);
		if (power < validRadius) {
			normalizedShotPower = 0f;
		} else {
			normalizedShotPower = (power - validRadius) / (maxStripLength - validRadius);
		}
		var deltaVector = delta.normalized * power;
		PlaceStrip (powerStripe.transform, source + delta.normalized * (power - 0.45f), source,
			powerStripe.transform.localScale.z);
		rubberbandEnd.transform.position = source + deltaVector;
		SetUIActive (IsShotValid);
		SetProgress ();
	}

	/// <summary>
	/// The trail is rebuilt every frame during a valid drag and cleared otherwise.
	/// </summary>
	private void Update ()
	{
		if (dragging || OverrideDragging) {
			if (IsShotValid) {
				SetUIActive (IsShotValid);
				UpdateAntTrail ();
			} else {
				ClearArrow ();
			}
		} else {
			ClearArrow ();
		}
		DrawPrediction ();
	}

	public override void Shoot ()
	{
		base.Shoot ();
		ClearArrow ();
	}

	private void SetProgress ()
	{
		foreach (var dot in dots) {
			dot.Progress = normalizedShotPower;
		}
	}

	private void PlayAudio ()
	{
		var clip = TierSoundBank.Clip (EGameSound.Arrow);
		if (clip == null) {
			return;
		}
		audio.clip = clip;
		// Pitch rises by 0.1 per dot with no upper clamp: 5 dots give 1.0, 10 give 1.5.
		audio.pitch = 0.5f + (dots.Count / 5.0f) * 0.5f;
		audio.volume = Persistence.SoundVolume;
		audio.Play ();
	}

	/// <summary>
	/// Starts from the ball center with the shot force as the initial velocity, stepping at the
	/// physics fixed timestep.
	/// </summary>
	void UpdateBouncedRaysWithGravity ()
	{
		float ballSize = BallRadius;
		float length = (BASE_ARROW_LENGTH + ball.PowerShotLevel) * normalizedShotPower;
		float mass = ball.rigidbody.mass;
		float forceMagnitude = ball.ShotForce (normalizedShotPower);
		PhysicMaterial ballMat = (ball.collider != null) ? ball.collider.sharedMaterial : null;
		Ray ray = new Ray (ball.gameObject.transform.position, shootDirection);
		Vector3 shootForce = ray.direction.normalized * forceMagnitude;

		float timestep = Time.fixedDeltaTime;
		int iterations = MAX_DOTS_COUNT;

		predictedTrajectory.Clear ();

		PredictTrajectory (ballSize, ref length, mass, ballMat, ref ray, ref shootForce, timestep, ref iterations);
	}

	/// <summary>
	/// Each step removes gravity and velocity components pointing into the supporting surfaces,
	/// adds a quarter of the gravity step, moves, applies triggers, bounces off solid hits, applies
	/// friction and records a section. It stops at the step limit, on a stopping trigger, or when
	/// length is used up; length and iterations are returned through ref.
	/// </summary>
	protected void PredictTrajectory (float sphereSize, ref float length, float mass,
		PhysicMaterial ballMat, ref Ray ray, ref Vector3 velocity, float timestep, ref int iterations)
	{
		Vector3 pos = ray.origin;
		bool specialEndObjectFound = false;
		var possibleGround = BallTrajectoryPredictor.SpherecastSupportingObjects (pos, sphereSize);
		var interactedObjectList = new List<GameObject> ();
		while ((iterations-- > 0) && (!specialEndObjectFound) && (length > 0)) {
			Vector3 gravity = Physics.gravity * mass * timestep;
			foreach (var hit in possibleGround) {
				//produce new velocity and gravity, skalar product for vectors

				if (Vector3.Dot (hit.normal, gravity) < 0) {
					gravity -= Vector3.Project (gravity, hit.normal);
				}
				if (Vector3.Dot (hit.normal, velocity) < 0) {
					velocity -= Vector3.Project (velocity, hit.normal);
				}
			}
			velocity += gravity * 0.25f;

			Vector3 normal = Vector3.zero;
			Vector3 total_normal = Vector3.zero;

			Vector3 posNew = pos + velocity * timestep;

			// Sweep hits count only if the collider also overlaps the sphere at the new position
			// in either layer set, so surfaces merely passed along the sweep cause no bounce.
			List<Collider> oa = new List<Collider> (Physics.OverlapSphere (posNew, sphereSize));
			Ray rayForSpherecast = new Ray (pos, velocity);
			RaycastHit[] ha = Physics.SphereCastAll (rayForSpherecast, sphereSize, velocity.magnitude * timestep,
				                  LayerManager.RealLayers);

			List<Collider> ob = new List<Collider> (Physics.OverlapSphere (
				                    rayForSpherecast.GetPoint (velocity.magnitude * timestep), sphereSize,
				                    LayerManager.RealLayersAndWater));
			foreach (Collider o in ob) {
				if (o.isTrigger) {
					CheckSpecial (ref velocity, pos, ref specialEndObjectFound, interactedObjectList, ref posNew, o);
				}
			}

			if ((ha != null) && (ha.Length > 0)) {
				foreach (var hit in ha) {
					if (!oa.Contains (hit.collider) && !ob.Contains (hit.collider)) {
						continue;
					}
					// A zero result from the primitive-collider query falls back to the cast's hit
					// normal.
					normal = GetNormalToPrimitiveColliderAtPos (hit.collider, posNew);
					if (normal == Vector3.zero) {
						normal = hit.normal;
					}
					foreach (var hit2 in possibleGround) {
						//horizontal correction, maybe deprecated
						if (Vector3.Dot (hit2.normal, normal) < 0) {
							normal -= Vector3.Project (normal, hit2.normal);
							normal = normal.normalized;
						}
					}
					total_normal += normal;
					PhysicMaterial platform_mat = null;
					if (hit.collider != null) {
						platform_mat = hit.collider.sharedMaterial;
					}
					//Skip unnecessary computating

					if ((Vector3.Dot (normal, velocity) < 0) && (velocity.magnitude > 1e-05f)) {
						PhysicsHelper.BounceDir (ref velocity, normal, ballMat, platform_mat);
					}
				}
			}

			RaycastHit[] hb = BallTrajectoryPredictor.SpherecastSupportingObjects (posNew, sphereSize);

			// Keyed by collider, so each supporting collider from the old and new casts damps
			// velocity once per step.
			Dictionary<Collider, RaycastHit> verticals = new Dictionary<Collider, RaycastHit> ();
			Dictionary<Collider, RaycastHit> everything = new Dictionary<Collider, RaycastHit> ();
			AddAndCountTo (verticals, everything, possibleGround);
			AddAndCountTo (verticals, everything, hb);
			verticals.Clear ();
			foreach (var hit in everything) {
				PhysicMaterial platform_mat = hit.Key.sharedMaterial;
				if (platform_mat != null) {
					float friction = PhysicsHelper.CombineFriction (ballMat, platform_mat);
					// Friction raised to the timestep gives per-step damping, e.g. 0.5 at 0.02 s
					// gives about 0.986.
					velocity = velocity * Mathf.Pow (friction, timestep);
				}
			}

			possibleGround = hb;
			predictedTrajectory.Add (new TrajectorySection (pos, posNew, normal, total_normal, PathDot.PathDotState.Dot));

			// Length is consumed by the distance moved this step.
			length -= (pos - posNew).magnitude;
			pos = posNew;
		}
		// The last section is flagged as an arrow so the trail ends with one.
		if (predictedTrajectory.Count > 0) {
			predictedTrajectory [predictedTrajectory.Count - 1].specialObject = PathDot.PathDotState.Arrow;
		}
	}

	/// <summary>
	/// For a floating ball in a water-layer trigger, a ray cast down from 100 units above finds the
	/// surface; vertical velocity is zeroed and the new position is held at least 0.1 above it.
	/// Stopping triggers end the simulation; other triggers may slow the ball by how deeply it sits
	/// in quicksand, redirect it with a stream, or be recorded once as interactive.
	/// </summary>
	void CheckSpecial (ref Vector3 velocity, Vector3 pos, ref bool specialEndObjectFound,
		List<GameObject> interactedObjectList, ref Vector3 posNew, Collider possibleSpecialCollider)
	{
		RaycastHit waterDownHit;
		//Check if trigger is some kind of water - hard code ;(
		if (((possibleSpecialCollider.gameObject.layer == LayerManager.Water)) &&
			ball.IsFloating &&
			(possibleSpecialCollider.collider.Raycast (new Ray (pos + Vector3.up * 100, Vector3.down), out waterDownHit, float.MaxValue))) {
			float h = waterDownHit.point.y + 0.1f;
			velocity.y = 0;
			posNew.y = Mathf.Max (h, posNew.y);
		}

		if (StopOnTrigger (possibleSpecialCollider)) {
			specialEndObjectFound = true;
		} else {
			Quicksand qs = possibleSpecialCollider.gameObject.GetComponent<Quicksand> ();
			if (qs != null) {
				var ballCenter = WaterPhysics.BallCenter (pos, Quaternion.identity, Vector3.zero, qs.GetTransform (), qs.GetBoxCenter ());
				var factor = WaterPhysics.DipPercentSphere (ballCenter, BallRadius, qs.GetExtent ());
				velocity += qs.CalcultateVelocity (velocity, factor);
			}
			WaterStream ws = possibleSpecialCollider.gameObject.GetComponent<WaterStream> ();
			if ((ws != null) && ws.IsEnabled ()) {
				velocity = ws.ModifyVelocity (velocity);
			}
			if (TriggerIsInteractive (possibleSpecialCollider)) {
				var interactiveObject = InteractiveObjectForTrigger (possibleSpecialCollider);
				if (!interactedObjectList.Contains (interactiveObject)) {
					interactedObjectList.Add (interactiveObject);
				}
			}
		}
	}

	/// <summary>
	/// A switcher sender stands for its receiver's object.
	/// </summary>
	GameObject InteractiveObjectForTrigger (Collider trigger)
	{
		SwitcherEventsSender s = trigger.GetComponent<SwitcherEventsSender> ();
		if (s != null) {
			return s.receiver.gameObject;
		} else {
			return trigger.gameObject;
		}
	}

	/// <summary>
	/// Unity objects convert to true when present, so any one of the three components makes the
	/// trigger interactive.
	/// </summary>
	bool TriggerIsInteractive (Collider stopCollider)
	{
		return stopCollider.gameObject.GetComponent<Switcher> () ||
			stopCollider.gameObject.GetComponent<SwitcherEventsSender> () ||
			stopCollider.gameObject.GetComponent<WaterStream> ();
	}

	/// <summary>
	/// A skinned pusher decides by its isPushingEnabled flag before the later checks are reached.
	/// </summary>
	bool StopOnTrigger (Collider stopCollider)
	{
		if (stopCollider.gameObject.GetComponent<KillTriggerScript> ()) {
			return true;
		}
		if (stopCollider.gameObject.GetComponent<TeleportScript> ()) {
			return true;
		}
		if (stopCollider.gameObject.GetComponent<FakeHole> ()) {
			return true;
		}
		PusherSkinned pusherSkinned = stopCollider.gameObject.GetComponent<PusherSkinned> ();
		if (pusherSkinned != null) {
			return pusherSkinned.isPushingEnabled;
		}
		if (stopCollider.gameObject.GetComponent<PusherAnimated> ()) {
			return true;
		}
		if (stopCollider.gameObject.GetComponent<Pusher> ()) {
			return true;
		}
		return false;
	}		

	/// <summary>
	/// Slightly smaller than the collider radius, e.g. 0.5 with a 0.01 penetration gives 0.47998.
	/// </summary>
	private float BallRadius {
		get {
			float result = ball.GetComponent<SphereCollider> ().radius - Physics.minPenetrationForPenalty * 2f - 0.00002f;
			return result;
		}
	}

	private void SetUIActive (bool uiActive)
	{
		powerStripe.SetActive (uiActive);
		rubberbandEnd.SetActive (uiActive);
	}

	/// <summary>
	/// The base handler gets first chance; only a touch on the ball starts a drag, and power is
	/// reset first.
	/// </summary>
	public override bool HandleFingerDown (FingerDownEvent eventdata)
	{
		if (base.HandleFingerDown (eventdata)) {
			return true;
		}
		if (ball == null) {
			Debug.LogWarning ("ball == null");
			return false;
		}
		normalizedShotPower = 0f;
		if (RayCastHitBall (eventdata.Position)) {
			fingerId = eventdata.Finger.Index;
			if (!IsInDebugMode) {
				ClearArrow ();
			}
			dragging = true;
			if (ball.IsIdle) {
				ball.StartAiming ();
			}
			AdjustShooting (eventdata.Position);
			// Returns false when camera rotation is used for aiming, so the event is not reported
			// as handled.
			return !rotateCameraWhenAiming;
		}
		return false;
	}

	/// <summary>
	/// The aim updates even while a shot is in progress, but the ball only opens or closes when it
	/// is ready.
	/// </summary>
	public override bool HandleFingerMove (FingerMotionEvent eventdata)
	{
		if (base.HandleFingerMove (eventdata)) {
			return true;
		}
		if (dragging) {
            if (eventdata.Finger.Index != fingerId) {
                return false;
            }
			AdjustShooting (eventdata.Position);
			if (GameScript.Instance.ShotIsInProgress || !ball.IsReadyForShot) {
				return false;
			}
			CloseBallIfShotIsValid ();
			return !rotateCameraWhenAiming;
		}
		return false;
	}

	private void CloseBallIfShotIsValid ()
	{
		if (IsShotValid) {
			if (!ball.character.IsClosed) {
				ball.character.Close (false);
			}
		} else {
			ball.character.Open ();
		}
	}

	/// <summary>
	/// Ends the drag: shoots if valid, otherwise fires the tutorial event and sends the ball idle.
	/// If a shot is in progress or the ball is not ready, only the drag flag is cleared.
	/// </summary>
	public override bool HandleFingerUp (FingerEvent evt)
	{
		if (base.HandleFingerUp (evt)) {
			return true;
		}
		if (dragging) {
            if (evt.Finger.Index != fingerId) {
                return false;
            }
			if (GameScript.Instance.ShotIsInProgress || !ball.IsReadyForShot) {
				dragging = false;
				return false;
			}
			if (IsShotValid) {
				Shoot ();
			} else {
				Tutorial.FireEvent (TutorialEvent.ShotIsNotValid);
				ball.GoIdle ();
			}

			if (!IsInDebugMode) {
				ClearArrow ();
			}
			SetUIActive (false);
			dragging = false;
			return !rotateCameraWhenAiming;
		}
		return false;
	}

	public override void ReceiveTutorialScreenPosition (Vector3 pos)
	{
		AdjustShooting (pos);
		CloseBallIfShotIsValid ();
	}

	/// <summary>
	/// A zero delta sets power to zero, so the shot becomes invalid and the ball opens.
	/// </summary>
	public override void ClearTutorialScreenPosition ()
	{
		AdjustShootingWithWorldDelta (Vector3.zero);
		CloseBallIfShotIsValid ();
	}

	public override void EnableTutorialShotRestriction (bool enable)
	{
		tutorialShotRestriction = enable;
	}
}
