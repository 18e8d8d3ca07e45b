/*
 * Carries the current ball from where it rests to the hole as a timed state machine, pulling scene
 * pickups toward it on the way. Awake gathers the star, bonus and collection pickups. Start reads
 * the hole and ball positions and sizes the flight. Each Update advances statePercent from 0 to 1
 * over the current state's timespan, then the per-state method places the transporter, and
 * SwitchTo resets the percent for the next state. The ball is dragged along by SetPos only while
 * its IsTransporting flag is set, a window opened by StartTransporting and closed by
 * FinishTransporting.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// States run in declaration order, Descending through Ascending; no transition leaves Ascending.
/// </summary>
enum EBallTransporterState
{
    Descending,
    Lifting,
    Waiting,
    Moving,
    Dropping,
    Ascending,
};

class BallTransporter : MonoBehaviour
{
    [SerializeField]
    private Vector3 startOffset = Vector3.up * 20f;
    [SerializeField]
    private Vector3 liftOffset = Vector3.up * 2f;
    [SerializeField]
    private float bonusAttractTimeMin = 0.1f;
    [SerializeField]
    private float bonusAttractTimeMax = 0.5f;
    /// <summary>
    /// Start replaces this with flightLength / maxSpeed, e.g. 20 units at speed 10 gives 2 seconds
    /// of Moving.
    /// </summary>
    float moveTime = 2f;

    [SerializeField]
    private float maxSpeed = 10f;
    [SerializeField]
    private float wobbleFrequency = 10f;
    [SerializeField]
    private float wobblePower = 0.01f;
    /// <summary>
    /// Peak arc height as a fraction of flightLength; see UpdateMoving.
    /// </summary>
    private float moveHeightPercent = 0.5f;

    private EBallTransporterState state;
    /// <summary>
    /// Progress through the current state from 0 to 1; SwitchTo resets it.
    /// </summary>
    private float statePercent;
    private float flightLength = 1f;

    /// <summary>
    /// Per-pickup SmoothDamp state; velocity is carried between frames by reference.
    /// </summary>
    private class BonusInfo
    {
        public Transform transform;
        public Vector3 velocity;
        public float attractTime;
        public BonusInfo(Transform transform)
        {
            this.transform = transform;
        }
    }
    private List<BonusInfo> bonuses;

    private Vector3 holePos;
    private Vector3 eggPos;
    private BallBehavior egg;
    private Vector3 moveVelocity;

    void Awake()
    {
        FindAllBonuses();
        FindMovePoints();
    }

    void Start()
    {
        // Hole and ball positions are sampled once here, and Moving and Dropping use them for the
        // rest of the flight.
        holePos = GameScript.Instance.Hole.transform.position;
        eggPos = GameScript.Instance.CurrentBall.transform.position;
        flightLength = (holePos - eggPos).magnitude;
        moveTime = flightLength / maxSpeed;
        // The transporter starts startOffset above the ball, and Descending lerps that offset down
        // to zero.
        transform.position = eggPos + startOffset;
        if (egg == null)
        {
            egg = GameScript.Instance.CurrentBall;
        }
        if (egg != null)
        {
            egg.StartTransporting();
        }
    }

    void Update()
    {
        // While paused or while the ball teleports, statePercent does not advance, so every state
        // timer freezes.
        if (GameScript.Instance.IsPaused())
        {
            return;
        }
        if (egg.IsTeleporting)
        {
            return;
        }
        // Fraction of the state covered this frame, measured in real time; e.g. a 0.013 s frame in
        // the 1.3 s Descending state adds 0.01.
        float delta = TimeManager.Instance.DeltaRealTime / StateTimespan();
        statePercent = Mathf.Clamp01(statePercent + delta);

        switch (state)
        {
            case EBallTransporterState.Descending:
                UpdateDescending();
                break;
            case EBallTransporterState.Lifting:
                UpdateLifting();
                break;
            case EBallTransporterState.Waiting:
                UpdateWaiting();
                break;
            case EBallTransporterState.Moving:
                UpdateMoving();
                break;
            case EBallTransporterState.Dropping:
                UpdateDropping();
                break;
            case EBallTransporterState.Ascending:
                UpdateAscending();
                break;
        }
    }

    /// <summary>
    /// Follows the ball each frame so the transporter lands on it even if the ball moves; on
    /// victory it stops following without changing state.
    /// </summary>
    void UpdateDescending()
    {
#pragma warning disable 612
        if (GameScript.Instance.CurrentBall == null ||
            GameScript.Instance.CurrentBall.IsTeleporting
#pragma warning restore 612
            )
        {
            return;
        }

        if(!egg.IsTransporting)
        {
            egg.StartTransporting();
        }

        if (GameScript.Instance.IsVictory())
        {
            return;
        }

        eggPos = GameScript.Instance.CurrentBall.transform.position;
        transform.position = eggPos + SmoothLerp(startOffset, Vector3.zero, statePercent);

        if (StateFinished())
        {
            SwitchTo(EBallTransporterState.Lifting);
            egg.StartTransporting();

#pragma warning disable 612
            // The tilt effect starts here and is ended when Moving finishes.
            GameScript.Instance.GameCamera.SetTiltEffect(65f);
#pragma warning restore 612
        }
    }

    void UpdateLifting()
    {
        // The ball rises from eggPos to liftOffset; pickups are attracted from here until Moving
        // ends.
        SetPos(eggPos + SmoothLerp(Vector3.zero, liftOffset, statePercent));
        AttractBonuses();

        if (StateFinished())
        {
            SwitchTo(EBallTransporterState.Waiting);
        }
    }

    /// <summary>
    /// Holds the ball at lift height for up to 10 seconds, leaving early once every pickup
    /// transform is destroyed (Unity reports destroyed objects as null); an empty pickup list moves
    /// on at once.
    /// </summary>
    void UpdateWaiting()
    {
        AttractBonuses();

        SetPos(eggPos + liftOffset);

        // Bonuses.
        bool allDead = true;
        foreach (var bonus in bonuses)
        {
            if (bonus.transform != null)
            {
                allDead = false;
                break;
            }
        }

        if (StateFinished() || allDead)
        {
            SwitchTo(EBallTransporterState.Moving);
        }
    }

    void UpdateMoving()
    {
        Vector3 from = eggPos + liftOffset;
        Vector3 to = holePos + liftOffset;
        // wave is 0 at both ends and 1 halfway, so the arc peaks mid-flight: with flightLength 20
        // the midpoint sits 0.5 * 1 * 20 = 10 units above the straight path.
        float wave = 0.5f - 0.5f * Mathf.Cos(statePercent * Mathf.PI * 2f);
        float moveHeight = moveHeightPercent * wave * flightLength;
        SetPos(SmoothLerp(from, to, statePercent) + Vector3.up * moveHeight);
        AttractBonuses();

        if (StateFinished())
        {
            SwitchTo(EBallTransporterState.Dropping);
            // From here SetPos stops moving the ball.
            egg.FinishTransporting();
            GameScript.Instance.GameCamera.EndTiltEffect();
        }
    }

    /// <summary>
    /// Every positioning state goes through here; the ball is copied onto the transporter only
    /// while its IsTransporting flag is set.
    /// </summary>
    void SetPos(Vector3 pos)
    {
        transform.position = pos + dynamicHeight();
        if (egg.IsTransporting)
        {
            egg.transform.position = transform.position;
        }
    }

    Vector3 dynamicHeight()
    {
        // Small vertical bob from scaled game time; with the defaults it swings by 0.01 units at
        // 10 radians per second.
        float hOffset = Mathf.Sin(Time.time * wobbleFrequency) * wobblePower;
        return Vector3.up * hOffset;
    }

    void UpdateDropping()
    {
        // Holds still over the hole for the 0.3 s of Dropping.
        SetPos(holePos + liftOffset);

        if (StateFinished())
        {
            SwitchTo(EBallTransporterState.Ascending);
        }
    }

    void UpdateAscending()
    {
        // Rises from lift height over the hole by startOffset.
        SetPos(holePos + liftOffset + SmoothLerp(Vector3.zero, startOffset, statePercent));
    }

    /// <summary>
    /// Pulls each remaining pickup toward the ball with SmoothDamp, skipping destroyed ones;
    /// pickups with a smaller attractTime arrive sooner.
    /// </summary>
    void AttractBonuses()
    {
        foreach (var bonus in bonuses)
        {
            if (bonus == null)
                continue;
            if (bonus.transform == null)
                continue;
            bonus.transform.position = Vector3.SmoothDamp(bonus.transform.position, egg.transform.position, ref bonus.velocity, bonus.attractTime);
        }
    }

    bool StateFinished()
    {
        return statePercent >= 1f;
    }

    /// <summary>
    /// Duration in seconds of each state; only Moving depends on the flight length.
    /// </summary>
    float StateTimespan()
    {
        switch (state)
        {
            case EBallTransporterState.Descending:
                return 1.3f;
            case EBallTransporterState.Lifting:
                return 1.2f;
            case EBallTransporterState.Moving:
                return moveTime;
            case EBallTransporterState.Waiting:
                return 10f;
            case EBallTransporterState.Dropping:
                return 0.3f;
            case EBallTransporterState.Ascending:
                return 1.2f;
            default:
                return 1f;
        }
    }

    void SwitchTo(EBallTransporterState newState)
    {
        state = newState;
        statePercent = 0f;
    }

    /// <summary>
    /// Smoothstep easing 3v² − 2v³: value 0.25 gives 0.15625 and 0.5 gives 0.5, so motion eases in
    /// and out; statePercent is clamped, so value stays in 0..1.
    /// </summary>
    public static Vector3 SmoothLerp(Vector3 start, Vector3 end, float value)
    {
        return Vector3.Lerp(start, end, value * value* (3f - 2f * value));
    }

    /// <summary>
    /// Gathers every star, bonus and collection pickup in the scene, sorts them by squared distance
    /// to eggPos, and spreads attractTime linearly over that order.
    /// </summary>
    void FindAllBonuses()
    {
        var stars = FindObjectsOfType(typeof(StarPickupScript));
        var bonuses = FindObjectsOfType(typeof(BonusPickup));
        var collection = FindObjectsOfType(typeof(CollectionItem));

        this.bonuses = new List<BonusInfo>();
        foreach(var obj in stars)
        {
            var star = (StarPickupScript)obj;
            this.bonuses.Add(new BonusInfo(star.transform));
        }
        foreach(var obj in bonuses)
        {
            var bonus = (BonusPickup)obj;
            this.bonuses.Add(new BonusInfo(bonus.transform));
        }
        foreach (var obj in collection)
        {
            var item = (CollectionItem)obj;
            this.bonuses.Add(new BonusInfo(item.transform));
        }

        this.bonuses.Sort(CompareByDistanceToEgg);

        // Set different attraction time, from closest to furthers.
        int count = this.bonuses.Count;
        for (int i = 0; i < count; i++)
        {
            // e.g. 5 pickups with the defaults get 0.1, 0.2, 0.3, 0.4 and 0.5; a single pickup
            // takes t = 0 and the minimum, which avoids dividing by zero.
            float t = count > 1 ? ((float)i) / ((float)count-1) : 0f;
            this.bonuses[i].attractTime = Mathf.Lerp(bonusAttractTimeMin, bonusAttractTimeMax, t);
        }
    }

    /// <summary>
    /// Collects every BallTransporterPoint into a local list ordered by index.
    /// </summary>
    void FindMovePoints()
    {
        var points = FindObjectsOfType(typeof(BallTransporterPoint));
        List<BallTransporterPoint> sortedPoints = new List<BallTransporterPoint>();
        foreach(var obj in points)
        {
            var point = (BallTransporterPoint)obj;
            sortedPoints.Add(point);
        }
        sortedPoints.Sort(CompareByIndex);
    }

    int CompareByIndex(BallTransporterPoint p1, BallTransporterPoint p2)
    {
        return p1.index.CompareTo(p2.index);
    }

    /// <summary>
    /// Squared distances sort in the same order as distances, without a square root.
    /// </summary>
    int CompareByDistanceToEgg(BonusInfo b1, BonusInfo b2)
    {
        var sqrDist1 = (b1.transform.position - eggPos).sqrMagnitude;
        var sqrDist2 = (b2.transform.position - eggPos).sqrMagnitude;
        return sqrDist1.CompareTo(sqrDist2);
    }
}
