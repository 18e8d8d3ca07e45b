/*
 * Runs the player ball as a state machine over Idle, IdleClosed, Aiming, Rolling and Transporting.
 * GoToState performs each state's entry actions and raises OnBallStateChange with the old and new
 * state. Shoot turns normalized power into a velocity change and enters Rolling. While rolling,
 * Update spins the skin and returns to Idle once the body sleeps or stays slow long enough; an
 * idle or aiming ball that gets pushed goes back to Rolling. FixedUpdate applies damping, decays
 * the water counter, totals distance for achievements and sets isFlying from ground contacts
 * reported by the collision callbacks. Save and Load write and read fields in the same order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BallBehavior : ResetableRigidbody
{
    /// <summary>
    /// Copied into rigidbody.sleepVelocity in Awake.
    /// </summary>
    [SerializeField]
    float rigidbodySleepVelocity = 0.2f;

    [SerializeField]
    private SphereCollider touchCollider;
    
    /// <summary>
    /// In Rolling, speed below this counts toward timeStandingStill; in Idle or Aiming it is
    /// compared against the squared speed to detect an outside push.
    /// </summary>
    public float MAX_SPEED_WHILE_SLEEPING = 1f;
    public float TIME_NEEDED_TO_GO_IDLE = 1f;
    public float speedReturnToNormalState = 2.0f;
    public float rotateFactor = 2f;
    public float timeBeforeSleepTest = 0.25f;
    /// <summary>
    /// The dip fraction at which an armed float ability triggers in OnStayInWater; Awake resets
    /// values outside 0 to 1 to 1.
    /// </summary>
    public float waterDipDeathPercent = 1f;
    public BallCharacter character;
    public WaterEffectsCollector waterMoveEffect;
    public WaterEffectsCollector waterStayEffect;
    public float sleepVelocity;
    public List<UnityEngine.Transform> grabbingFeathers = new List<UnityEngine.Transform>();

    private BallState state;

    private bool isIdlePrevious;
    private bool isRollingPrevious;

    public static float MAX_SHOT_POWER = 10.0f;
    
    /// <summary>
    /// Armed by ActivateFloatingAbility; OnStayInWater moves it to isFloatingNow once the dip
    /// reaches waterDipDeathPercent.
    /// </summary>
    private bool willBeFloating;
    public bool isFloatingNow;

    /// <summary>
    /// Set to 2 by the water and quicksand stay callbacks and lowered by one each FixedUpdate, so
    /// IsInWater stays true for up to two physics steps after the last stay callback.
    /// </summary>
    private int isInWaterCount;
    private int achievementCollisionsCounter;

    private float distanceInFlightThisRoll;
    private float distanceTraveled;
    private bool isFlying;
    /// <summary>
    /// Null until the first ground contact; Update then takes the spin axis from its normal.
    /// </summary>
    private ContactPoint? lastGroundContactPoint;
    /// <summary>
    /// Set by the collision callbacks; FixedUpdate reads it into isFlying and clears it.
    /// </summary>
    private bool isTouchingGroundThisFrame;

    /// <summary>
    /// A grace period after entering Rolling, during which Update does not run the idle test.
    /// </summary>
    private float sleepTestTimer;
    private float timeStandingStill;
    private float dampingFactor;
    
    public int AchievementWaterBounces { get; set; }
    public event Action<BallState, BallState> OnBallStateChange;

    public bool IsAiming
    {
        get
        {
            return state == BallState.Aiming;
        }
    }
    public bool IsFloating
    {
        get
        {
            return isFloatingNow || willBeFloating;
        }
    }
    public bool IsFlying
    {
        get
        {
            return isFlying;
        }
    }
    public bool IsIdle
    {
        get
        {
            return state == BallState.Idle || state == BallState.IdleClosed;
        }
    }
    public bool IsInWater
    {
        get
        {
            return isInWaterCount > 0;
        }
    }
    internal bool IsIron
    {
        get
        {
            return character.IsIron;
        }
    }
    public bool IsReadyForShot
    {
        get
        {
            return state == BallState.Idle || state == BallState.Aiming;
        }
    }
    public bool IsRolling
    {
        get
        {
            return state == BallState.Rolling;
        }
    }
    public bool IsTransporting
    {
        get
        {
            return state == BallState.Transporting;
        }
    }
    protected override void ResetMe()
    {
        base.ResetMe();

        willBeFloating = false;
        isFloatingNow = false;
        isInWaterCount = 0;

        grabbingFeathers.Clear();
    }
    protected override void Save(ResetableObjectState s)
    {
		if (s == null) {
			return;
		}
        base.Save(s);
        // Load reads in this same order: the two float flags, the water counter, the state, then
        // player data and camera rotation.
        s.SaveBool(willBeFloating);
        s.SaveBool(isFloatingNow);
        s.SaveInt(isInWaterCount);
        s.SaveInt((int)state);
        
        if (GameScript.Instance == null)
        {
            Debug.LogWarning("GameScript.Instance == null");
            return;
        }
        
        if (GameScript.Instance.CurrentPlayer != null)
        {
            GameScript.Instance.CurrentPlayer.Save(s);
        }
        
        if (GameScript.Instance.GameCamera != null)
        {
            s.SaveFloat(GameScript.Instance.GameCamera.RotationLeft);
        }
    }
    protected override void Load(ResetableObjectState s)
    {
        base.Load(s);
        willBeFloating = s.LoadBool();
        isFloatingNow  = s.LoadBool();
        isInWaterCount = s.LoadInt();
        // Because GoToState returns early when the state is unchanged, going Idle first makes the
        // saved state's entry actions run (unless it is Idle, whose actions GoIdle already ran).
        GoIdle();
        GoToState((BallState)s.LoadInt());

        if (GameScript.Instance != null)
        {
            if (GameScript.Instance.CurrentPlayer != null)
            {
                GameScript.Instance.CurrentPlayer.Load(s);
            }
            
            if (GameScript.Instance.GameCamera != null)
            {
                GameScript.Instance.GameCamera.SetRotationLeft(s.LoadFloat());
            }

            // After restoring, the game prepares the next shot and refreshes the feather combo and
            // the GUI counters.
            GameScript.Instance.SetupForShot(this);
            GameScript.Instance.ResetFeatherCombo();

            GameScript.Instance.Gui.UpdateFeatherAndKeyPartsCount();
            GameScript.Instance.Gui.UpdatePointsLabel(GameScript.Instance.PointsTotal);
            GameScript.Instance.Gui.UpdateCollectedItem();
            GameScript.Instance.Gui.UpdateSuperfeatherIcon();
        }

        grabbingFeathers.Clear();
    }

    public void SaveState(ResetableObjectState s)
    {
        Save(s);
    }
    public void LoadState(ResetableObjectState s)
    {
        Load(s);
        // Unlike Load, this also puts the ability material back to Normal.
        GameScript.Instance.abilitiesController.ApplyAbilityMaterial(AbilitiesController.EMaterial.Normal);
    }

    public float DistanceTraveled
    {
        get
        {
            return distanceTraveled;
        }
    }

    public int PowerShotLevel
    {
        get
        {
            return Persistence.GetPowerupLevel(EPowerup.powerShot);
        }
    }

    public float Radius
    {
        get
        {
            return this.GetComponent<SphereCollider>().radius;
        }
    }

    public bool UsedDevicesOnThisRoll {get;set;}

    protected override void Awake()
    {
        base.Awake();

        rigidbody.sleepVelocity = rigidbodySleepVelocity;
        if(waterDipDeathPercent < 0f || waterDipDeathPercent > 1f)
        {
            Debug.LogWarning("Water dip percent is " + waterDipDeathPercent + " must be [0..1]! Set to 1");
            waterDipDeathPercent = 1f;
        }
    }

    void Start()
    {
        character.SetSkin(Persistence.EquippedSkin());
    }
	
	/// <summary>
	/// Update is called every frame, if the MonoBehaviour is enabled.
	/// </summary>
    public void Update()
    {
        sleepVelocity = rigidbody.sleepVelocity;
        if (state == BallState.Rolling)
        {
            ESkinRotationType rotationType = ESkinRotationType.Common;
            if(character.currentSkinData != null)
            {
                rotationType = character.currentSkinData.rotationType;
            }
            switch (rotationType)
            {
                case ESkinRotationType.Common:
                    if (IsInWater && IsFloating)
                    {
                        // A floating ball eases its skin back upright instead of rolling it.
                        character.transform.localRotation = Quaternion.Lerp(character.transform.localRotation, Quaternion.identity, speedReturnToNormalState * GameTime.DeltaTime); // return to normal
                    }
                    else
                    {
						Vector3 normal = new Vector3(0f,1f,0f);
						if(lastGroundContactPoint.HasValue) {
							normal = lastGroundContactPoint.Value.normal;
						}

						// Spinning about the cross product of the contact normal and the velocity
						// rolls the skin in the direction of travel. At speed 3, rotateFactor 2
						// and a 0.02 s frame, that is 0.12 rad, about 6.9 degrees.
						Vector3 spinAxis = Vector3.Cross(normal, rigidbody.velocity);

						character.transform.Rotate(
									spinAxis,
                                    rigidbody.velocity.magnitude * rotateFactor * Time.deltaTime * Mathf.Rad2Deg,
                                    Space.World
									);
                    }
                    break;
                // Spinner skins turn only about world up, at the same rate.
                case ESkinRotationType.Spinner:
                    character.transform.Rotate(
                                    Vector3.up,
                                    rigidbody.velocity.magnitude * rotateFactor * Time.deltaTime * Mathf.Rad2Deg,
                                    Space.World
                                    );
                    break;
                case ESkinRotationType.None:
                default:
                    break;
            }

            // No idle detection while dying or teleporting.
            if (!GameScript.Instance.IsDying && !IsTeleporting)
            {
                if (rigidbody.velocity.magnitude < MAX_SPEED_WHILE_SLEEPING)
                {
                    timeStandingStill += Time.deltaTime;
                }
                else
                {
                    timeStandingStill = 0f;
                }

                if (sleepTestTimer > 0)
                {
                    sleepTestTimer -= Time.deltaTime;
                }

                if (sleepTestTimer <= 0)
                {
                    // The ball goes idle when physics reports it sleeping, or when it has stayed
                    // below MAX_SPEED_WHILE_SLEEPING for longer than TIME_NEEDED_TO_GO_IDLE (over
                    // 1 s with the defaults).
                    if (rigidbody.IsSleeping() || timeStandingStill > TIME_NEEDED_TO_GO_IDLE)
                    {
                        rigidbody.Sleep();
                        OnBallSleep();
                    }
                }
            }
        }
        else if (IsReadyForShot)
        {
            // A ball waiting for a shot that starts moving on its own goes back to Rolling through
            // OnBallHitByExternalForce.
            if (rigidbody.velocity.sqrMagnitude > MAX_SPEED_WHILE_SLEEPING)
            {
                OnBallHitByExternalForce();
            }
        }
    }

    /// <summary>
    /// Sent by a BallDampingArea on entry (0.1 at full damping) and on exit (0): the share of its
    /// speed the rolling ball loses each physics step inside the area.
    /// </summary>
    public void SetBallDampingFactor(float factor)
    {
        dampingFactor = factor;
    }

    public void FixedUpdate()
    {
        // With a factor of 0.1, the rolling ball keeps 90% of its velocity each physics step.
        if (dampingFactor > 0f && state == BallState.Rolling)
        {
            rigidbody.velocity *= 1f - dampingFactor;
        }

        if (isInWaterCount > 0)
        {
            isInWaterCount--;
        }

        float dt = Time.fixedDeltaTime;
        if (state == BallState.Rolling)
        {
            float velocity = rigidbody.velocity.magnitude;
            if (isFlying)
            {
                distanceInFlightThisRoll += velocity * dt;
                if (!UsedDevicesOnThisRoll)
                {
                    Achievement.Check(EAchievement.AirDistance, distanceInFlightThisRoll);
                }
            }
            distanceTraveled += velocity * dt;
            Achievement.Check(EAchievement.EpicSpeed, velocity);
        }

        if (!rigidbody.IsSleeping())
        {
            // Only evaluated while awake, so a sleeping ball keeps its last isFlying. The flag is
            // cleared so that the next step counts as grounded only if a collision callback sets
            // it again.
            isFlying = !isTouchingGroundThisFrame;
            isTouchingGroundThisFrame = false;
        }
    }

    public void OnCollisionEnter(Collision collision)
    {
        // Any collision ends the current flight, so AirDistance only measures uninterrupted air
        // time.
        distanceInFlightThisRoll = 0f;

        if (isFloatingNow)
        {
            GameScript.Instance.abilitiesController.OnCollisionWhileFloating(collision.relativeVelocity.magnitude);
        }

        // Impact strength relative to the max shot power; on ground only the speed along the
        // contact normal counts. At level 0 the max is 15, so speed 6 gives 0.4, and a ground hit
        // whose normal component is 3 gives 0.2.
        float collisionMagnitude = rigidbody.velocity.magnitude / MaxShotPower();
        GameObject otherObj = collision.contacts[0].otherCollider.gameObject;

        bool isHitGround = LayerManager.IsGround(otherObj);
        if (isHitGround)
        {
            isTouchingGroundThisFrame = true;
            lastGroundContactPoint = collision.contacts[0];
            collisionMagnitude = Mathf.Abs(Vector3.Dot(rigidbody.velocity, collision.contacts[0].normal)) / MaxShotPower();
        }

        AudioClip wallHit = null;
        GameObject hiteffect = null;

        // Without skin data, null effect and sound are passed on.
        if(character.currentSkinData != null)
        {
            hiteffect = character.currentSkinData.hitEffect.GetValue();
            wallHit = character.currentSkinData.wallHit.GetValue();
        }

        GameScript.Instance.OnBallCollision(collision, hiteffect, collisionMagnitude);

        // No collision sound during the intro flyby.
        if (!GameScript.Instance.IsIntroFlyby())
        {
            TierSoundBank.PlayCollisionSound(audio, wallHit, collisionMagnitude, collision.gameObject, collision.contacts[0].point);
        }

    }

	public void OnCollisionStay(Collision collision) {
		// Ground contact is only recorded when there is at least one contact point.
		if(collision.contacts.Length <= 0) {
			return;
		}
		
		bool isHitGround = LayerManager.IsGround(collision.gameObject);
		if(!isHitGround) {
			return;
		}
			
		isTouchingGroundThisFrame = true;
		lastGroundContactPoint = collision.contacts[0];
	}

    public void StartAiming()
    {
        GoToState(BallState.Aiming);
    }
    public void GoIdle()
    {
        GoToState(BallState.Idle);
    }
    /// <summary>
    /// Go to Idle state
    /// </summary>
    /// <param name="closed">if <b>true</b> go to IdleClosed</param>
    public void GoIdle(bool closed)
    {
        GoToState(closed ? BallState.IdleClosed : BallState.Idle);
    }
    private void GoToState(BallState newState)
    {
        // Re-entering the current state does nothing: no entry actions and no event.
        if (state == newState)
        {
            return;
        }
        
        switch (newState)
        {
            case BallState.IdleClosed:
                character.Close(true);
                break;
            case BallState.Idle:
                // On Idle, the character faces the camera's forward rotation unless already opened
                // out, audio volume and pitch return to 1, and the per-roll achievement counters
                // restart.
                if (!character.IsOpenOut())
                {
                    character.SetRotation(GameScript.Instance.GameCamera.RotationForvard);
                }
                character.Open();

                audio.volume = 1;
                audio.pitch = 1;
                
                ResetAchievementCounters();
                break;
            case BallState.Rolling:
                character.Close(true);
                // Restarts the grace period before the idle test in Update.
                sleepTestTimer = timeBeforeSleepTest;
                break;
            case BallState.Aiming:
                break;
            case BallState.Transporting:
                if (!character.IsClosed)
                {
                    character.Close(false);
                }
                ResetAchievementCounters();
                // Transporting makes the body kinematic; FinishTransporting makes it dynamic
                // again.
                rigidbody.isKinematic = true;
                break;
            default:
                break;
        }
        // Handlers get the old and new state before the field changes, so reading state inside a
        // handler still gives the old value.
        if (OnBallStateChange != null)
        {
            OnBallStateChange(state, newState);
        }
        state = newState;
    }

    /// <summary>
    /// Reset all counters used for tracking state of achievements
    /// </summary>
    private void ResetAchievementCounters()
    {
        achievementCollisionsCounter = 0;
        UsedDevicesOnThisRoll        = false;
        AchievementWaterBounces      = 0;
        distanceInFlightThisRoll     = 0f;
    }

    private void OnBallHitByExternalForce()
    {
        GameScript.Instance.OnBallMovementFromExternalForce();
        ResetableObject.StateChanged();
        GoToState(BallState.Rolling);
    }

    private void OnBallSleep()
    {
        // The ball is already Idle when the game is told it stopped rolling.
        GoToState(BallState.Idle);
        GameScript.Instance.BallStoppedRolling(this);
    }

    public void Shoot(Vector3 shootDirection, float normalizedPower)
    {
        Shoot(shootDirection, normalizedPower, PowerShotLevel);
    }
    public void Shoot(Vector3 shootDirection, float normalizedPower, int powerLevel)
    {
        Debug.Log("Shot " + GameTime.time + " start: " + transform.position.ToNiceString() + " dir: " + shootDirection.ToNiceString() + " power: " + normalizedPower);

        Tutorial.FireEvent(TutorialEvent.BallShoot);

        // Demonstration shots leave out the shot history, replay and playthrough log.
        if (!GameScript.Instance.IsDemonstrating())
        {
            //first of all, remove last shots after a checkpoint
            int i = ResetableObject.RemoveLastShots();
            PlaythroughLogger.DeleteLastShots(i);
            BallHitReplayGenerator.DeleteLastShots(i);

            BallHitReplayGenerator.StartShot(GameTime.time, rigidbody.position,
                                   GameScript.Instance.GameCamera.RotationLeft,
                                   shootDirection, normalizedPower, powerLevel);
        }


        // ForceMode.VelocityChange below applies this as a speed change, whatever the mass.
        float force = ShotForce(normalizedPower, powerLevel);
        shootDirection = shootDirection.normalized * force;

        if (!GameScript.Instance.IsDemonstrating())
        {
            PlaythroughLogger.AddShot(GameScript.Instance.TimePlayed, rigidbody.position, shootDirection);
            ResetableObject.StateChanged();
        }
        
        rigidbody.AddForce(shootDirection, ForceMode.VelocityChange);
        GameScript.Instance.OnShoot(gameObject);
        audio.PlayOneShot(TierSoundBank.Clip(EGameSound.EggShoot), AudioListener.volume);
        
        GoToState(BallState.Rolling);
    }

    public float ShotForce(float normalizedPower)
    {
        return ShotForce(normalizedPower, PowerShotLevel);
    }
    /// <summary>
    /// Power is clamped to 0 to 1, raised to 1.5 and raised by 0.2, so the result lies between 0.2
    /// and 1.2 times the level's max. For power 0.5 at level 0: 0.354 + 0.2 = 0.554, times 15 is
    /// about 8.3.
    /// </summary>
    public static float ShotForce(float normalizedPower, int powerLevel)
    {
        float sPower = Mathf.Clamp01(normalizedPower);
        sPower = Mathf.Pow(sPower, 1.5f) + 0.2f;

        float maxPower = MaxShotPower(powerLevel);

        sPower *= maxPower;

        return sPower;
    }

    /// <summary>
    /// Maps a shot to the 0 to 1 scale of a level-4 shot (max 23). Power 1 at level 4 gives 27.6 /
    /// 23 - 0.2 = 1.0, which is 1. Power 1 at level 0 gives 18 / 23 - 0.2, about 0.58, which raised
    /// to 0.75 is about 0.67.
    /// </summary>
    public static float ShotForceFor4PowerLevel(float normalizedPower, int powerLevel)
    {
        const int LEVEL_4 = 4;
        float force = ShotForce(normalizedPower, powerLevel);
        float maxPower = MaxShotPower(LEVEL_4);
        float clampedPower = force / maxPower;
        return Mathf.Pow(Mathf.Clamp01(clampedPower - 0.2f), 0.75f);
    }

    private float MaxShotPower()
    {
        return MaxShotPower(PowerShotLevel);
    }
    /// <summary>
    /// 10 * (1.5 + 0.2 * level): 15 at level 0 and 19 at level 2.
    /// </summary>
    private static float MaxShotPower(int power)
    {
        return MAX_SHOT_POWER * (1.5f + power * 0.2f);
    }

    internal void ApplyPhysicsParameters(PhysicMaterial mat, float mass)
    {
        Rigidbody ballRigidBody = rigidbody;
        Collider ballCollider = collider;
        // The velocity is kept across the kinematic switch used while material and mass change,
        // then set back on the dynamic body.
        Vector3 savedVelocity = ballRigidBody.velocity;

        ballRigidBody.Sleep();
        ballRigidBody.isKinematic = true;
        ballCollider.material = mat;
        ballRigidBody.mass = mass;
        ballRigidBody.WakeUp();

        ballRigidBody.isKinematic = false;
        ballRigidBody.velocity = savedVelocity;
    }

    public bool IsInState(BallState newState)
    {
        return newState == state;
    }

    internal void ResetDistance()
    {
        distanceTraveled = 0f;
    }

    internal void PlaySound(EGameSound eGameSound)
    {
        audio.PlayOneShot(TierSoundBank.Clip(eGameSound), AudioListener.volume);
    }

    internal void CheckRikochetAchievement()
    {
        // Counts this collision first, then passes the new total.
        Achievement.Check(EAchievement.Rikochet, ++this.achievementCollisionsCounter);
    }

    internal void CloseOnDeath()
    {
        // Closes explicitly as well, since GoToState does nothing when the ball is already
        // IdleClosed.
        GoToState(BallState.IdleClosed);
        character.Close(true);
        character.SetRotation(0f);
        character.transform.localRotation = Quaternion.identity;
    }

    public void RemoveGrabbingFeather(UnityEngine.Transform featherTransform)
    {
        if (grabbingFeathers.Contains(featherTransform))
        {
            grabbingFeathers.Remove(featherTransform);
        }

        // The feather combo resets only when the last grabbing feather leaves an idle ball.
        if (grabbingFeathers.Count == 0 && IsIdle)
        {
            GameScript.Instance.ResetFeatherCombo();
        }
    }

    public void AddGrabbingTransform(UnityEngine.Transform featherTransform)
    {
        // The check prevents duplicate entries.
        if (!grabbingFeathers.Contains(featherTransform))
        {
            grabbingFeathers.Add(featherTransform);
        }
    }

    internal void StartTransporting()
    {
        if (!rigidbody.isKinematic)
        {
            // Stops the ball before it turns kinematic in the Transporting entry actions.
            rigidbody.velocity = Vector3.zero;
        }
        GoToState(BallState.Transporting);
    }

    internal void FinishTransporting()
    {
        // Back to a dynamic body at rest in Rolling; WakeUp lets physics, and with it the idle
        // test, resume.
        rigidbody.isKinematic = false;
        rigidbody.velocity = Vector3.zero;
        GoToState(BallState.Rolling);
        rigidbody.WakeUp();
    }
    public void StopFloating()
    {
        isFloatingNow = false;
        willBeFloating = false;
        character.TurnOffLifebuoy();
    }

    public void OnStayInQuicksand(float dipPercent)
    {
        // Quicksand only keeps IsInWater true, without the float check.
        isInWaterCount = 2;
    }

    public void OnStayInWater(float dipPercent)
    {
        isInWaterCount = 2;
        // An armed float triggers once the dip reaches the threshold: float material, lifebuoy,
        // one use spent, and the flag moves from pending to active.
        if (willBeFloating && dipPercent >= waterDipDeathPercent)
        {
            GameScript.Instance.abilitiesController.ApplyAbilityMaterial(AbilitiesController.EMaterial.Float);
            character.PumpUpLifebuoy();
            GameScript.Instance.abilitiesController.UseAndSpend(EAbility.Float);
            willBeFloating = false;
            isFloatingNow = true;
        }
    }

    internal void ActivateFloatingAbility()
    {
        character.LifebuoyController.PlaySoundSelected();
        // When already floating, this only refreshes the water counter; otherwise it arms the
        // float for the next deep enough water contact.
        if(isFloatingNow)
        {
            isInWaterCount = 2;
        }
        else
        {
            isFloatingNow = false;
            willBeFloating = true;
            character.PrepareLifebuoy();
        }
    }

    internal void SetWaterEffectsPos(UnityEngine.Vector3 pos)
    {
        if(waterMoveEffect != null)
        {
            waterMoveEffect.transform.position = pos;
        }

        if (waterStayEffect != null)
        {
            waterStayEffect.transform.position = pos;
        }
    }
    
    public bool AnyFeatherGrabbing
    {
        get
        {
            return grabbingFeathers.Count > 0;
        }
    }

    protected TeleportOutScript CurrentTeleportExit { get; private set; }
    public bool IsTeleporting
    {
        get
        {
            // Set by BeginTeleport and cleared only by EndTeleport; Update and BallAttractor both
            // check this flag.
            return CurrentTeleportExit != null;
        }
    }
    public void BeginTeleport(TeleportOutScript teleportExit, Vector3 pos)
    {
        CurrentTeleportExit = teleportExit;
        GoToState(BallState.Rolling); // start rolling
    }

    public void ExitTeleport()
    {
        // Clears ability effects and makes sure the ball is Rolling; the teleport exit stays set
        // until EndTeleport.
        GameScript.Instance.CurrentPlayer.abilityEffects.RemoveEffects();
        GoToState(BallState.Rolling);
    }

    public void EndTeleport()
    {
        CurrentTeleportExit = null;
    }

    internal float TouchRadius()
    {
        return touchCollider.radius;
    }
}
