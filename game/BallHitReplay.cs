/*
 * Replays one recorded ball shot. It puts the current ball at this object's position, animates the
 * aim pulling back against hitDirection over hitDelay, fires the ball with hitPower and can script
 * an ability press at abilityUseTime. Replay sets isReplaying and starts ReplayCoroutine, which
 * runs the timeline; meanwhile Update moves the camera between child BallHitReplayPoint objects
 * ordered by time when cameraUsesPoints is set. Non-tutorial instances register with
 * BallHitReplayManager in Awake and report back through Finished when the coroutine ends, so the
 * manager can start the next replay. SetCamera resets the shared smoothedCameraPos and
 * smoothedCameraSpeed, and LerpCamera damps them.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BallHitReplay : MonoBehaviour
{
	/// <summary>
	/// When set, Awake skips manager registration, and Finished sends this replay down the
	/// tutorial-reel path instead of the normal one.
	/// </summary>
	[SerializeField] public bool isForTutorial;
	/// <summary>
	/// When false, Awake, Update and Replay all return at once, so the object neither registers nor
	/// plays.
	/// </summary>
	[SerializeField] public bool isActive = true;
	[SerializeField] public bool cameraRotatesToShot = true;
	[SerializeField][Tooltip("Use BallHitReplayPoint on child objects to create points")] public bool cameraUsesPoints;
	/// <summary>
	/// Seconds the coroutine keeps running after Shoot before the fade-out; the generator sets it
	/// to the recorded length of the shot.
	/// </summary>
	[SerializeField] public float timeout = 1f;
	/// <summary>
	/// Seconds the aiming pull-back lasts before the shot; it is also the divisor of the pull-back
	/// percentage.
	/// </summary>
	[SerializeField] public float hitDelay = 1f;
	[SerializeField] public float cameraRotation;
	/// <summary>
	/// Ordering key that ByIndex uses when the managers sort their replays.
	/// </summary>
	[SerializeField] public int index;
	[SerializeField] public Vector3 hitDirection;
	[SerializeField] public float hitPower;
	[SerializeField] public int powerShotLevel = 3;
	[SerializeField] public int featherMagnetLevel;
	[SerializeField] float fadeinTime;
	[SerializeField] float fadeoutTime;
	[SerializeField] float smoothPositionTime;
	/// <summary>
	/// easeTotal remaps the whole elapsed time through Ease3, while easeEveryInterval eases each
	/// span between two neighbouring points on its own.
	/// </summary>
	[SerializeField] bool easeTotal;
	[SerializeField] bool easeEveryInterval = true;
	[SerializeField] public EAbility abilityUsedOnThisShot;
	/// <summary>
	/// Seconds after the shot at which the ability effect fires.
	/// </summary>
	[SerializeField] public float abilityUseTime;
	[SerializeField] public bool showHappyIdleAnimation;
	[SerializeField] public bool showSadIdleAnimation;
	[SerializeField] public bool displayAbilityChoosing = true;
	
	/// <summary>
	/// Latch so the ability effect runs at most once; nothing in this class sets it back to false.
	/// </summary>
	bool abilityUsed = false;
	
	/// <summary>
	/// Stays null when Awake returns early for an inactive replay, which is why Update and the
	/// coroutine check for null.
	/// </summary>
	List<BallHitReplayPoint> interestPoints = null;
	
	/// <summary>
	/// Taken only after the dying wait in ReplayCoroutine; Update and every phase of the coroutine
	/// measure from it.
	/// </summary>
	float startTime;
	bool isReplaying = false;
	
	Vector3 smoothedCameraPos;
	Vector3 smoothedCameraSpeed;
	
	void Awake()
	{
		if (!isActive)
			return;
		
		if (!isForTutorial)
			BallHitReplayManager.Add(this);
		
		GatherInterestPoints();
	}
	
	
	void Update()
	{
		if (!isActive)
			return;
		
		if (!isReplaying)
			return;
		
		if (interestPoints != null)
		{
			// The camera path is spread over the aiming span plus the flight span.
			var interestPointTime = timeout + hitDelay;
			var sinceStart = Time.time - startTime;
			
			// Example: with a span of 2 and 1 second elapsed, sinceStart becomes 2 * Ease3(0.5).
			if (easeTotal)
				sinceStart = interestPointTime * (MathUtils.Ease3 (sinceStart / interestPointTime));
			
			if (interestPoints.Count == 1)
			{
				SetCamera(interestPoints[0]);
			}
			else if (interestPoints.Count >= 2)
			{
				int i = 0;
				
				// Stops at the first point whose time is not before sinceStart, or at the last
				// point. With times 0, 1, 3 and sinceStart 2, i ends at 2 and j at 1, so the
				// camera sits halfway from point 1 to point 2.
				for (; i < interestPoints.Count - 1 && interestPoints[i].time < sinceStart ; i++);
				
				// Before the first point, i is 0 and j equals i, so the camera holds on that point
				// with percent 0.
				var j = Math.Max(0, i - 1);
			
				var lerpPercent = 0f;
				var lerpStart = interestPoints[j].time;
				var lerpEnd = interestPoints[i].time;
				// Skips the division when two points share the same time.
				if (i != j && lerpStart != lerpEnd)
				{
					lerpPercent = Mathf.Clamp01 ((sinceStart - lerpStart) / (lerpEnd - lerpStart));
					if (easeEveryInterval)
						lerpPercent = MathUtils.Ease3 (lerpPercent);
				}
				LerpCamera(interestPoints[j], interestPoints[i], lerpPercent);
			}
		}
	}
	
	private void GatherInterestPoints()
	{
		// Takes points from this object and its children, sorted by time so Update can scan them
		// in order.
		interestPoints = new List<BallHitReplayPoint>(gameObject.GetComponentsInChildren<BallHitReplayPoint>());	
		if (interestPoints.Count > 0)
			interestPoints.Sort(BallHitReplayPoint.ByProgress);
	}
	
	/// <summary>
	/// Returns a yaw in degrees: the heading of hitDirection when cameraRotatesToShot is set,
	/// otherwise the stored cameraRotation.
	/// </summary>
	public float CameraRotation()
	{
		if (cameraRotatesToShot)
			return Quaternion.LookRotation(hitDirection).eulerAngles.y;
		else
			return cameraRotation;
	}
	
	public void Replay()
	{
		if (!isActive)
			return;
		
		// Set before the coroutine starts, so Update begins driving the camera at once.
		isReplaying = true;
		StartCoroutine(ReplayCoroutine());
		GameScript.Instance.GameCamera.SetRotationForvard(CameraRotation(), false);
	}
	
	
	/// <summary>
	/// Puts the camera exactly on a point and zeroes the damping speed, so the next LerpCamera
	/// smooths from here and not from an old position.
	/// </summary>
	void SetCamera(BallHitReplayPoint point)
	{
		if (!cameraUsesPoints)
			return;
		
		var targetRotEulers = point.transform.rotation.eulerAngles;
		smoothedCameraPos = point.transform.position;
		smoothedCameraSpeed = Vector3.zero;
		GameScript.Instance.GameCamera.ResetCurrentState(point.transform.position, CameraScript.ConvertRot(targetRotEulers.y), targetRotEulers.x, 0.1f);
	}
	
	/// <summary>
	/// Blends position linearly and rotation with Quaternion.Lerp between two points, then passes
	/// only the position through the optional damping.
	/// </summary>
	void LerpCamera(BallHitReplayPoint p1, BallHitReplayPoint p2, float percent)
	{
		if (!cameraUsesPoints)
			return;
		
		var newPosition = Vector3.Lerp(p1.transform.position, p2.transform.position, percent);
		var newRotationEulers = Quaternion.Lerp(p1.transform.rotation, p2.transform.rotation, percent).eulerAngles;
		
		// A smoothing time of zero or less turns damping off and keeps the camera exactly on the
		// path.
		if (smoothPositionTime <= 0)
		{
			smoothedCameraPos = newPosition;
		}
		else
		{
			smoothedCameraPos = Vector3.SmoothDamp(smoothedCameraPos, newPosition, ref smoothedCameraSpeed, smoothPositionTime);
		}
		
		GameScript.Instance.GameCamera.ResetCurrentState(smoothedCameraPos, CameraScript.ConvertRot(newRotationEulers.y), newRotationEulers.x, 0.1f);
	}
	
	/// <summary>
	/// Runs in phases: wait out dying, fade in, optional ability-panel demo, aim, shoot, scripted
	/// ability press, fade out, then FinishReplay.
	/// </summary>
	IEnumerator ReplayCoroutine()
	{
		// startTime is taken only after this wait, so the fade and aim timings count from the end
		// of the wait.
		while (GameScript.Instance.IsDying)
			yield return new WaitForEndOfFrame();
		startTime = Time.time;
		
		// The camera lock and the fade-in happen only when the replay has interest points.
		if (interestPoints != null && interestPoints.Count > 0)
		{
			if (cameraUsesPoints)
			{
				GameScript.Instance.GameCamera.Locked = true;
				SetCamera(interestPoints[0]);
			}
			
			if (fadeinTime > 0)
			{
				SetBallToStartingPosition();
				while(startTime + fadeinTime > Time.time)
				{
					// Fades from 1 toward 0; 0.25 s into a 1 s fade gives SetFadePercent(0.75).
					var fadePercent = (Time.time - startTime) / fadeinTime;
					GameScript.Instance.GameCamera.SetFadePercent(Mathf.Clamp01(1 - fadePercent));
					yield return new WaitForEndOfFrame();
				}
			}
		}
		
		// Resets the ball again after the fade, whether or not the fade ran.
		SetBallToStartingPosition();
		
		float finishAimingTime = startTime + fadeinTime + hitDelay;
		
		// Each of the three demo steps takes 1.5 s, and in the first two steps the finger effect
		// plays during the last 0.3 s.
		float timeoutOpenClose = 1.5f;
		float fingerTimeout = 0.3f;
		float beforeFingerTimeout = timeoutOpenClose - fingerTimeout;

		if (displayAbilityChoosing && abilityUsedOnThisShot != EAbility.None)
		{
			GameScript.Instance.abilitiesController.ShowAbilitiesPanel();
			yield return new WaitForSeconds(beforeFingerTimeout);
			GameScript.Instance.Gui.AbilitiesPanel.PlayFingerEffectOnAbilityButton(EAbility.None);
			yield return new WaitForSeconds(fingerTimeout);

			GameScript.Instance.abilitiesController.OpenAbilitiesPanel();
			yield return new WaitForSeconds(beforeFingerTimeout);
			GameScript.Instance.Gui.AbilitiesPanel.PlayFingerEffectOnAbilityButton(abilityUsedOnThisShot);
			yield return new WaitForSeconds(fingerTimeout);

			GameScript.Instance.abilitiesController.SelectInAbilityPanel(abilityUsedOnThisShot);
			yield return new WaitForSeconds(timeoutOpenClose);
			// Pushes the deadline back by the 4.5 s the demo just waited (1.2+0.3+1.2+0.3+1.5), so
			// the aim still animates over hitDelay.
			finishAimingTime += timeoutOpenClose * 3;
		}

		GameScript.Instance.CurrentBall.StartAiming();
		// Set while the coroutine drives the aim arrow itself; it is cleared before the shot.
		GameScript.Instance.BallControl.OverrideDragging = true;

		while(finishAimingTime > Time.time)
		{
			// Rises from 0 to 1 over the last hitDelay seconds. With hitDelay 1 and 0.25 s left it
			// gives 0.75, so 75% of hitPower is pulled against hitDirection. The Max keeps a zero
			// hitDelay from dividing by zero.
			var backPercent = (finishAimingTime - Time.time) / Mathf.Max(hitDelay, 0.00001f);
			backPercent = Mathf.Clamp01(1 - backPercent);
			
			GameScript.Instance.BallControl.AdjustShooting(backPercent * hitPower, -hitDirection);
			GameScript.Instance.BallControl.UpdateAntTrail();
			
			yield return new WaitForEndOfFrame();
		}

		GameScript.Instance.BallControl.OverrideDragging = false;
		GameScript.Instance.BallControl.ClearArrow();
		var ball = GameScript.Instance.CurrentBall;
		
		GameScript.Instance.abilitiesController.ActivateMagnet(featherMagnetLevel);
		ball.Shoot(hitDirection, hitPower, powerShotLevel);
		
		if (showHappyIdleAnimation)
			GameScript.Instance.CurrentBall.character.PlayHappyOnNextIdle();
		
		if (showSadIdleAnimation)
			GameScript.Instance.CurrentBall.character.PlaySadOnNextIdle();
		
		var startShotTime = Time.time;
		bool fingerPlayed = false;
		while(Time.time < startShotTime + timeout)
		{
			if (!abilityUsed && abilityUsedOnThisShot != EAbility.None)
			{
				// The finger hint appears 0.3 s before the press, and only for Stop and Thrust.
				if (!fingerPlayed && Time.time > startShotTime + abilityUseTime - fingerTimeout)
				{
					fingerPlayed = true;
					if (abilityUsedOnThisShot == EAbility.Stop || abilityUsedOnThisShot == EAbility.Thrust)
						GameScript.Instance.Gui.AbilitiesPanel.PlayFingerEffectOnAbilityUse();
				}
					
				if (Time.time > startShotTime + abilityUseTime)
				{
					abilityUsed = true;
					GameScript.Instance.abilitiesController.AbilityEffect(abilityUsedOnThisShot);
				}
			}			
			
			yield return new WaitForEndOfFrame();
		}
		
		if (fadeoutTime > 0)
		{
			// The fade-out window starts at startTime + fadeinTime + hitDelay + timeout, lasts
			// fadeoutTime and fades toward 1.
			while(startTime + hitDelay + timeout + fadeinTime + fadeoutTime > Time.time)
			{
				var fadePercent = (Time.time - (startTime + hitDelay + timeout + fadeinTime)) / fadeoutTime;
				GameScript.Instance.GameCamera.SetFadePercent(Mathf.Clamp01(fadePercent));
				yield return new WaitForEndOfFrame();
			}
		}
		
		FinishReplay();
	}
	
	/// <summary>
	/// Prepares the current ball for a shot, then moves it to this replay's position and zeroes its
	/// velocity.
	/// </summary>
	void SetBallToStartingPosition()
	{
		GameScript.Instance.SetupForShot(GameScript.Instance.CurrentBall);
		GameScript.Instance.CurrentBall.transform.position = transform.position;
		GameScript.Instance.CurrentBall.rigidbody.velocity = Vector3.zero;
	}
	
	/// <summary>
	/// Clears the replay state, unlocks the camera and hands control to the manager, which may
	/// start the next replay.
	/// </summary>
	void FinishReplay()
	{
		isReplaying = false;
		GameScript.Instance.GameCamera.Locked = false;
		BallHitReplayManager.Finished(this);
	}
	
	/// <summary>
	/// Unregisters, so the manager list does not keep destroyed replays.
	/// </summary>
	void OnDestroy()
	{
		BallHitReplayManager.Remove(this);
	}
	
	/// <summary>
	/// Sorts by ascending index; a null on either side compares as equal.
	/// </summary>
	public static int ByIndex(BallHitReplay b1, BallHitReplay b2)
	{
		if (b1 == null || b2 == null)
			return 0;
		
		return b1.index.CompareTo(b2.index);	
	}

	/// <summary>
	/// Converts a replay recorded at another power level to level 3. It swaps hitPower for the
	/// force BallBehavior gives for that level, logs the change and returns true; at level 3 it
	/// returns false.
	/// </summary>
	public bool FixPowershot() {
		if (powerShotLevel != 3) {
			var realShotPower = BallBehavior.ShotForceFor4PowerLevel(hitPower, powerShotLevel);
			Debug.LogWarning(Application.loadedLevelName + " " + gameObject.Hierarchy() + " Powershot level = " + powerShotLevel + ", was " + hitPower + " fixing to " + realShotPower);
			hitPower = realShotPower;
			powerShotLevel = 3;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Reached through the manager's OnBallDeath for the tutorial reel; puts the ball back on this
	/// replay's start point and stops it.
	/// </summary>
	internal void OnBallDeath() {
		Debug.LogWarning("Set position to " + transform.position);
		GameScript.Instance.CurrentBall.transform.position = transform.position;
		GameScript.Instance.CurrentBall.rigidbody.velocity = Vector3.zero;
	}
}
