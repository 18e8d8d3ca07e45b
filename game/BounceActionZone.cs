/*
 * Zone that, when fired, draws a dotted path from a start point toward a target. The path bounces
 * off walls until it has used a fixed total length, and it stops at a teleport. Sphere casts build
 * the path as a chain of straight sections, which are then filled with dot instances. The dots are
 * either animated by a TrailAnimator or shown at once. Until the first shot, ball state changes
 * fire or reset the zone. The shot clears the path, and later state changes are ignored.
 */
using System.Collections.Generic;
using UnityEngine;

public class BounceActionZone : GameZone
{
    /// <summary>
    /// Radius for the sphere casts, so walls are hit the way a sphere of this radius would hit
    /// them, not a thin line.
    /// </summary>
    private const float SPHERE_COLLIDER_SIZE = 0.45f;
    /// <summary>
    /// Tolerance: a leftover length below this ends the bounce chain, and after a bounce, wall hits
    /// closer than this are skipped.
    /// </summary>
    private const float EPS = 0.01f;

    public Transform fromDirection;

    public Transform toDirection;

    /// <summary>
    /// Total length of the path, summed across all bounced sections.
    /// </summary>
    public float length = 5.1f;

    public BallControlAntDot antTrailPrefab;

    public TrailAnimator trailAnimator;

    /// <summary>
    /// Set by the first shot; from then on, ball state changes no longer fire or reset this zone.
    /// </summary>
    private bool isShooted;

    private readonly List<TrajectorySection> raysList = new List<TrajectorySection>();

    private readonly List<BallControlAntDot> antTrails = new List<BallControlAntDot>();

    private void Start()
    {
        if (GameScript.Instance)
        {
            GameScript.Instance.OnBallShotEvent += HandlerBallShotEvent;
            GameScript.Instance.OnBallStateChangedEvent += HandlerOnStateChangedEvent;
        }
    }

    private void OnDestroy()
    {
        if (GameScript.Instance)
        {
            GameScript.Instance.OnBallShotEvent -= HandlerBallShotEvent;
            GameScript.Instance.OnBallStateChangedEvent -= HandlerOnStateChangedEvent;
        }
    }

    private void HandlerOnStateChangedEvent(BallState oldState, BallState newState)
    {
        if (isShooted)
        {
            return;
        }
        // Returning to aiming clears the path; any other new state redraws it.
        if (newState == BallState.Aiming)
        {
            ResetState();
        }
        else
        {
            FireEvent();
        }
    }

    private void HandlerBallShotEvent(GameScript gameScript)
    {
        isShooted = true;
        ResetState();
    }

    protected override void ResetState()
    {
        base.ResetState();
        ClearTrails();
    }

    /// <summary>
    /// Also reachable from the editor context menu. The path starts at the ball's position when no
    /// fromDirection is set.
    /// </summary>
    [ContextMenu("Draw")]
    public override void FireEvent()
    {
        base.FireEvent();

        Vector3 pos = GameScript.Instance.CurrentBall.transform.position;
        DrawLine(fromDirection == null ? pos : fromDirection.position, toDirection.position);
    }

    private void DrawLine(Vector3 startPos, Vector3 endPos)
    {
        // Each redraw starts from scratch, so old sections and dots are discarded before the new
        // path is computed.
        raysList.Clear();
        ClearTrails();

        var ray = new TrajectorySection(startPos, endPos);
        // The section's length is replaced by the configured total, so the path length does not
        // depend on how far away endPos is.
        ray.length = length;
        DetectCollisions(ray);
        foreach (var raySections in raysList)
        {
            DrawArrows(raySections);
        }
        // The last dot of the whole path, across all sections, becomes the tip.
        if (antTrails.Count > 0)
        {
            antTrails[antTrails.Count - 1].IsTip = true;
        }

        // Dots are created inactive; without an animator, they are all shown at once.
        if (trailAnimator != null)
        {
            trailAnimator.StartAnimation(antTrails);
        }
        else
        {
            foreach (var antTrail in antTrails)
            {
                antTrail.gameObject.SetActive(true);
            }
        }
    }

    private void ClearTrails()
    {
        if (trailAnimator != null)
        {
            trailAnimator.StopAnimation();
        }
        foreach (var trail in antTrails)
        {
            Destroy(trail.gameObject);
        }
        antTrails.Clear();
    }

    private void DetectCollisions(TrajectorySection finiteRay)
    {
        // False for the first section. It is set after a reflection so that the near-zero wall
        // filter applies.
        var isBounce = false;
        while (true)
        {
            Ray ray = finiteRay.ray;
            // SphereCastAll gives its hits in no guaranteed order, so the loop below keeps the
            // nearest qualifying hit by shrinking length.
            var points = Physics.SphereCastAll(ray.origin, SPHERE_COLLIDER_SIZE, ray.direction, finiteRay.length);

            var length = finiteRay.length;
            var hit = new RaycastHit();
            var isTeleport = false;
            foreach (var raycastHit in points)
            {
                // Colliders that are neither walls nor teleports are ignored, so the path goes
                // through them.
                // A bounced segment starts against the wall it left, so near-zero wall hits are skipped.
                if (raycastHit.collider.tag == "Wall" && raycastHit.distance < length
                    && (!isBounce || raycastHit.distance >= EPS))
                {
                    hit = raycastHit;
                    length = raycastHit.distance;
                    isTeleport = false;
                }
                else if (raycastHit.collider.GetComponent<TeleportScript>() && raycastHit.distance < length)
                {
                    hit = raycastHit;
                    length = raycastHit.distance;
                    isTeleport = true;
                }
            }
            // Each section is recorded up to its nearest wall or teleport hit, or at full length
            // when nothing qualified.
            raysList.Add(new TrajectorySection(ray, length));

            // Example: a 5.1 section hitting a wall at 2.0 leaves 3.1, which continues as a
            // reflected section from the hit point. A teleport hit ends the path no matter how
            // much length remains.
            var remainLength = finiteRay.length - length;
            if (remainLength < EPS || isTeleport)
            {
                break;
            }

            // Reflecting about the wall's surface normal gives the bounce direction.
            var refDir = Vector3.Reflect(ray.direction, hit.normal);
            var newRay = new Ray(ray.GetPoint(length), refDir);
            finiteRay = new TrajectorySection(newRay, remainLength);
            isBounce = true;
        }
    }

    /// <summary>
    /// Always instantiates new dots, parents them to this zone and leaves them inactive for the
    /// caller to reveal. With a section length of 2.4, dots go at 1/2.4 and 2/2.4 of the way along
    /// it.
    /// </summary>
    private void DrawArrows(TrajectorySection ray)
    {
        var start = ray.ray.origin;
        var end = start + ray.ray.direction * ray.length;

        var dir = end - start;
        var angle = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;

        var index = 0;
        for (var step = 1f; step < ray.length; step++)
        {
            var antDot = (BallControlAntDot)Instantiate(antTrailPrefab);
            antTrails.Add(antDot);
            antDot.gameObject.SetActive(false);
            antDot.IsTip = false;

            var trans = antDot.transform;
            trans.parent = this.transform;
            var pos = Vector3.Lerp(start, end, step / ray.length);
            trans.position = pos;
            trans.rotation = Quaternion.identity;
            trans.Rotate(0f, angle, 0f);
            index++;
        }
    }
}
