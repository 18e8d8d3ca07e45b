/*
 * Base touch control for shots. It holds the ball, the shot direction and the normalized power,
 * places the power strip between two points, and fires the shot through the ball. Finger-down
 * records the touch start, and finger-up during a rolling shot compares against it to detect a tap
 * that triggers an ability. The remaining virtual hooks are empty for subclasses to fill.
 */
using UnityEngine;


public class BallControl : BallTrajectoryPredictor, IInputHandler {
    public float floatingBall;
    public GameObject powerStripe;

    protected BallBehavior ball;
    protected Vector3 shootDirection;

    protected float normalizedShotPower;
    private UnityEngine.Vector2 touchStart;

    public bool OverrideDragging = false;

	public float fingerDeltaMaxForAbility = 50f;

    public int descreteLevel = 20;
    public virtual bool IsDragging { get { return false; } }

    /// <summary>
    /// A shot counts only with power above zero.
    /// </summary>
    protected bool IsShotValid { get { return normalizedShotPower > 0; } }

    public float ShotPower { get { return normalizedShotPower; } }

	/// <summary>
	/// Turns the ball toward where the finger points without changing its speed. The plane passes
	/// through the ball and holds both the travel direction and the horizontal side axis; the
	/// finger's camera ray meets it there. Example: velocity (0,0,5) and a hit 3 right and 4 ahead
	/// give direction (0.6,0,0.8), new velocity (3,0,4) and addVel (3,0,-1). If the ray misses the
	/// plane, it returns false with zero addVel.
	/// </summary>
	public static bool ChangeDirection( Vector3 pos, Vector3 velocity, Vector2 fingerPos, out Vector3 addVel )
	{
        Vector3 dirXZ = velocity;
        dirXZ.y = 0;
        dirXZ = dirXZ.normalized;

        Vector3 norm = Vector3.Cross( dirXZ, Vector3.up );

        // plane down to the direction, under ball passing, along direction of movement
        Plane plane = new Plane( Vector3.Cross( norm, velocity.normalized ), pos );

        Ray ray = Camera.main.ScreenPointToRay( fingerPos );
        float enter;
        if ( plane.Raycast( ray, out enter ) )
        {
            Vector3 ptOnPlane = ray.GetPoint( enter );
            Vector3 dest = ( ptOnPlane - pos ).normalized;

            Vector3 newDir = dest * velocity.magnitude;
            addVel = newDir - velocity;
            return true;
        }
        addVel = Vector3.zero;
        return false;
	}

    public virtual void ReadyForShot( BallBehavior theBall ) {
        ball = theBall;
    }

    protected void PlaceStrip( Transform obj, Vector3 from, Vector3 to, float thickness ) {
        PlaceStrip( obj, from, to, thickness, 0 );
    }

    /// <summary>
    /// Centers the strip between the points, lifted by yOffset, with X scale as the length, Y scale
    /// 0 and Z scale as the thickness. Looking along dir crossed with up puts the local X axis on
    /// the horizontal part of dir, so the strip spans end to end.
    /// </summary>
    protected void PlaceStrip( Transform obj, Vector3 from, Vector3 to, float thickness, float yOffset ) {

        var  dir = to - from;
        var center = dir * 0.5f + from + new Vector3( 0, yOffset, 0 );
        obj.position = center;

        obj.localScale = new Vector3( dir.magnitude, 0, thickness );

        var norm = Vector3.Cross( dir, Vector3.up );
        obj.rotation = Quaternion.LookRotation( norm );
    }

    protected void UpdatePowerStrip(Vector3 from, Vector3 to)
    {
        if(powerStripe != null) {
            PlaceStrip(powerStripe.transform, from, to, powerStripe.transform.localScale.z, 0f);
        }
    }

    virtual public void Shoot() {
        ball.Shoot( shootDirection, normalizedShotPower );        
    }

    virtual public void ClearArrow()
    {
        if(powerStripe != null)
        {
            powerStripe.SetActive(false);
        }
    }

    /// <summary>
    /// Hits on the ball_input_collider layer count when the collider sits on the ball itself or on
    /// a direct child of it.
    /// </summary>
    protected bool RayCastHitBall( Vector3 touchPos ) {
        Ray ray = Camera.main.ScreenPointToRay( touchPos );

        int ballInputLayer = 1 << LayerMask.NameToLayer( "ball_input_collider" );

        RaycastHit [] hits = Physics.RaycastAll( ray, float.PositiveInfinity, ballInputLayer );

        foreach( RaycastHit hit in hits ) {

            if ( hit.collider.transform.parent != null ) {

                GameObject parentGo = hit.collider.transform.parent.gameObject;

                if ( parentGo == ball.gameObject ) {
                    
                    return true;
                }                

            } else if ( hit.collider.gameObject == ball.gameObject ) {

                return true;

            }

        }

        return false;
    }

    virtual public void AdjustShooting( float power, Vector3 direction )
    {
    }

	virtual public void UpdateAntTrail()
	{

	}


    /// <summary>
    /// Never consumes the event. While a shot is rolling with no pause or open window, a finger
    /// lifted within fingerDeltaMaxForAbility screen units of where it went down counts as a tap
    /// and fires an ability. The squared comparison uses 2500 for the default 50.
    /// </summary>
    public virtual bool HandleFingerUp(FingerEvent evt)
    {
        if (ball == null)
        {
            return false;
        }

        if (!GameScript.Instance.ShotIsInProgress)
        {
            return false;
        }

        if (GameScript.Instance.IsPaused())
        {
            return false;
        }

        if (!ball.IsRolling)
        {
            return false;
        }

        if(WindowBase.AnyWindowActive())
        {
            return false;
        }

		if((evt.Position - this.touchStart).sqrMagnitude < fingerDeltaMaxForAbility*fingerDeltaMaxForAbility)
		{
			GameScript.Instance.abilitiesController.FingerPressedWhileRolling();
		}
      
        return false;
    }

    public virtual bool HandlerGesture(Gesture gesture)
    {
        return false;
    }

    public virtual bool HandleFingerMove(FingerMotionEvent eventdata)
    {
        return false;
    }

    /// <summary>
    /// Records the start point for the tap test in HandleFingerUp; every path returns false.
    /// </summary>
    public virtual bool HandleFingerDown(FingerDownEvent eventdata)
    {
        if (ball == null)
        {
            return false;
        }

        touchStart = eventdata.Position;
        if (!ball.IsIdle && !ball.IsAiming)
        {
            return false;
        }
        return false;
    }

    public virtual	void ReceiveTutorialScreenPosition( Vector3 pos )
    {
    }

	public virtual	void ClearTutorialScreenPosition()
	{
	}

	public virtual void EnableTutorialShotRestriction(bool enable)
	{

    }
}
