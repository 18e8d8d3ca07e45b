/*
 * Previews a shot as a line of dots on the ground. DrawPath stores the direction and power, then
 * calls UpdateAntTrail. That splits the shot into straight sections with GetBouncedRays and places
 * one dot per unit along each with LayoutAntTrails, reusing dots from earlier calls by index and
 * destroying any left over. When the number of dots changes, it plays a clip whose pitch rises
 * with the count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Responsible of whole trajectory
/// </summary>
public class PathTrailController : MonoBehaviour
{
    private const float BASE_ANTTRAIL_LENGTH = 6f;

    protected float normalizedShotPower;

    public BallControlAntDot antTrailPrefab;

    private BallBehavior ball;
    private Vector3 shootDirection;

    // Borrowed from TrajectoryCreator and used to trim the ends slightly.
    public float sphereColliderSize = 0.49f;
    // Borrowed from TrajectoryCreator.
    private readonly List<BallControlAntDot> dots = new List<BallControlAntDot>();

    public float dotOffset = 0.01f;
    public float dotVariance = 0.2f;
    public EGameSound sound;

    public void DrawPath(Vector3 direction, float shotPower)
    {
        if (ball == null)
        {
            ball = GameScript.Instance.CurrentBall;
        }
        if (ball == null)
        {
            Debug.LogError("No ball or player is initialized");
        }

        shootDirection = direction;
        normalizedShotPower = shotPower;

        UpdateAntTrail();
    }

    private void UpdateAntTrail()
    {
        int dotCount = dots.Count;

        List<TrajectorySection> segments = new List<TrajectorySection>();
        // Length of the line which the ball will ride (without bounces) when trajectory is fully drawn.
        float trajectoryLength = BASE_ANTTRAIL_LENGTH + ball.PowerShotLevel;
        PhysicMaterial ballMat = null;
        if (ball.collider != null)
            ballMat = ball.collider.sharedMaterial;
        // Limits recursion in GetBouncedRays: the counter is decremented before each section, so
        // at most 99 sections are made.
        int maxChecks = 100;

        // Total path length is power times trajectoryLength; e.g. power 0.5 with PowerShotLevel 2
        // gives 0.5 * 8 = 4 units.
        GetBouncedRays(ballMat, new Ray(ball.gameObject.transform.position, shootDirection), (normalizedShotPower * trajectoryLength), ref segments, ref maxChecks);

        int dotIndex = 0;
        foreach (var seg in segments)
        {
            LayoutAntTrails(seg, ref dotIndex);
        }

        // Dots past the ones placed in this call are removed.
        while (dotIndex < dots.Count)
        {
            GameObject.DestroyObject(dots[dotIndex].gameObject);
            dots.RemoveAt(dotIndex);
        }

        // Only the final dot is marked as the tip; LayoutAntTrails clears the mark on reused dots.
        if (dots.Count > 0)
            dots[dots.Count - 1].IsTip = true;

        if (dots.Count != dotCount)
        {
            AudioClip clip = TierSoundBank.Clip(sound);
            if (clip == null)
            {
                return;
            }

            audio.clip = clip;
            // Pitch rises by 0.1 per dot: 5 dots give 1.0 and 10 give 1.5.
            audio.pitch = 0.5f + dots.Count / 5f * 0.5f;
            audio.Play();
        }
    }

    /// <summary>
    /// Sphere-casts with the ball's radius and stops at the nearest wall-tagged or teleporter hit,
    /// then adds that section. If more than 0.01 of the length is left past a wall, it reflects off
    /// the hit normal and recurses with the remainder. e.g. length 10 with a wall at 4 gives a
    /// 4-unit section, then a 6-unit reflected cast.
    /// </summary>
    private void GetBouncedRays(PhysicMaterial ballMat, Ray ray, float length, ref List<TrajectorySection> list, ref int maxCount)
    {
        if (--maxCount <= 0) return;

        RaycastHit[] hits = Physics.SphereCastAll(ray.origin, sphereColliderSize, ray.direction, length);
        // Find the closest hit.
        float closestHit = length;
        RaycastHit closestHitObject = new RaycastHit();
        bool isTeleporter = false;
        foreach (RaycastHit hit in hits)
        {
            if (hit.collider.tag == "Wall")
            {
                if (hit.distance < closestHit)
                {
                    closestHitObject = hit;
                    closestHit = hit.distance;
                }
            }
            else if (hit.collider.GetComponent<TeleportScript>())
            {
                if (hit.distance < closestHit)
                {
                    closestHitObject = hit;
                    closestHit = hit.distance;
                    isTeleporter = true;
                }
            }
        }

        list.Add(new TrajectorySection(ray, closestHit));

        float leftover = length - closestHit;


        // A teleporter hit ends the path at the teleporter.
        if (leftover > 0.01f && !isTeleporter)
        {
            PhysicMaterial hitMat = closestHitObject.collider.sharedMaterial;
            float bounce = CombineBounce(hitMat, ballMat);

            var idealBounce = Vector3.Reflect(ray.direction, closestHitObject.normal);
            var oldBounce = Vector3.Project(ray.direction, Vector3.Cross(closestHitObject.normal, Vector3.Cross(ray.direction, closestHitObject.normal)));

            var predictedBounce = Vector3.Lerp(oldBounce, idealBounce, bounce);
            predictedBounce = idealBounce;
            var newRay = new Ray(ray.GetPoint(closestHit), predictedBounce);

            GetBouncedRays(ballMat, newRay, leftover, ref list, ref maxCount);
        }
    }


    /// <summary>
    /// Returns 0 when either material is missing; otherwise combines the two bounciness values by
    /// the chosen combine mode.
    /// </summary>
    float CombineBounce(PhysicMaterial hitMat, PhysicMaterial ballMat)
    {
        if (hitMat == null || ballMat == null)
            return 0f;

        PhysicMaterialCombine combine = (PhysicMaterialCombine)Mathf.Max((int)hitMat.frictionCombine, (int)hitMat.frictionCombine);

        float b1 = hitMat.bounciness;
        float b2 = ballMat.bounciness;

        switch (combine)
        {
            case PhysicMaterialCombine.Average:
                return (b1 + b2) * 0.5f;
            case PhysicMaterialCombine.Maximum:
                return Mathf.Max(b1, b2);
            case PhysicMaterialCombine.Minimum:
                return Mathf.Min(b1, b2);
            case PhysicMaterialCombine.Multiply:
                return b1 * b2;
            default:
                Debug.LogError("Unknown PhysicMaterialCombine mode: " + combine);
                return b1;
        }
    }

    /// <summary>
    /// Samples the section at whole-unit offsets from 1 up to just under its length, e.g. length
    /// 3.5 gives offsets 1, 2 and 3. Each sample casts down from 2 units above and, on hitting
    /// ground, places or reuses the next dot there.
    /// </summary>
    private void LayoutAntTrails(TrajectorySection segment, ref int dotIndex)
    {
        for (float offset = 1; offset < segment.length; offset++)
        {
            var startPoint = segment.ray.origin + segment.ray.direction * offset;
            var ownRay = new Ray(startPoint + new Vector3(0, 2, 0), new Vector3(0, -1, 0));
            RaycastHit[] hits = Physics.RaycastAll(ownRay, Mathf.Infinity, LayerManager.RealLayersAndWater);
            int closestIndex = -1;
            Vector3 closestPoint = startPoint;
            if (hits != null)
            {
                for (int i = 0; i < hits.Length; i++)
                {
                    if (closestIndex != -1)
                    {
                        // Keeps the hit point nearest the sample, so the surface closest to the
                        // path wins over floors further below.
                        if ((hits[i].point - closestPoint).sqrMagnitude >= (hits[closestIndex].point - closestPoint).sqrMagnitude)
                            continue;
                    }

                    closestIndex = i;
                }
            }
            // A sample with no ground hit gets no dot and does not advance dotIndex.
            if (closestIndex != -1)
            {
                RaycastHit floorHit = hits[closestIndex];

                BallControlAntDot antDot;
                if (dotIndex >= dots.Count)
                {
                    antDot = (BallControlAntDot)GameObject.Instantiate(antTrailPrefab);
                    dots.Add(antDot);
                }
                else
                {
                    antDot = dots[dotIndex];
                }

                // Don't add a dot where there is no ground to lay it down.
                antDot.IsTip = false;
                antDot.transform.position = floorHit.point + floorHit.normal * dotOffset;
                // Sideways wobble that follows sin(offset) and grows with dotIndex, so later dots
                // wander more.
                Vector3 extraForward = new Vector3(segment.ray.direction.z, 0, segment.ray.direction.x) * Mathf.Sin(offset) * dotVariance * (dotIndex / 10f);

                // Tangent and normal built from the surface normal make the dot lie flat on the
                // surface, facing along the path.
                Vector3 dotTangent = Vector3.Cross((segment.ray.direction + extraForward).normalized, floorHit.normal);
                Vector3 dotNormal = Vector3.Cross(floorHit.normal, dotTangent);

                antDot.transform.rotation = Quaternion.LookRotation(dotNormal, floorHit.normal);
                dotIndex++;

            }

        }
    }
}
