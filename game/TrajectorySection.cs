/*
 * Describes one straight piece of a trajectory as a ray and a length. Constructors accept either a
 * ray or two endpoints, plus optional end normals and bounce vectors kept for debugging.
 */
using UnityEngine;

/// <summary>
/// Data for each segment of separate AntDot shooting trajectory
/// </summary>
[System.Serializable]
public class TrajectorySection
{
    public Ray ray;
    public float length;
    /// <summary>
    /// Defaults to Dot; only the endpoint constructor that takes a state sets it.
    /// </summary>
    public PathDot.PathDotState specialObject;
    public Vector3 debugNormalOnEnd, debugOldNormalOnEnd, debugBounceMaxOnEnd, debugBounceMinOnEnd;

    public Vector3 Start
    {
        get { return ray.origin; }
    }
    public Vector3 End
    {
        get { return ray.GetPoint(length); }
    }


    /// <summary>
    /// Every constructor ends in the six-argument ray constructor.
    /// </summary>
    public TrajectorySection(Ray ray, float length) : this(ray, length, Vector3.zero, Vector3.zero)
    {
    }
    public TrajectorySection(Vector3 startPos, Vector3 endPos) : this(startPos, endPos, Vector3.zero, Vector3.zero, PathDot.PathDotState.Dot)
    {
    }
    public TrajectorySection(Ray ray, float length, Vector3 normal, Vector3 oldNormal) : this(ray, length, normal, oldNormal, Vector3.zero, Vector3.zero)
    {
    }
    public TrajectorySection(Ray ray, float length, Vector3 normal, Vector3 oldNormal, Vector3 maxBounce, Vector3 minBounce)
    {
        this.ray = ray;
        this.length = length;

        debugNormalOnEnd = normal;
        debugBounceMaxOnEnd = maxBounce;
        debugBounceMinOnEnd = minBounce;
    }
    /// <summary>
    /// e.g. start (0,0,0) and end (3,4,0) give length 5 and a ray pointing toward end.
    /// </summary>
    public TrajectorySection(Vector3 startPos, Vector3 endPos, Vector3 normal, Vector3 oldNormal, Vector3 maxBounce, Vector3 minBounce) : this(new Ray(startPos, endPos - startPos), (endPos - startPos).magnitude, normal, oldNormal, maxBounce, minBounce)
    {
    }
    public TrajectorySection(Vector3 startPos, Vector3 endPos, Vector3 normal, Vector3 oldNormal, PathDot.PathDotState specialObject) : this(startPos, endPos, normal, oldNormal, Vector3.zero, Vector3.zero)
    {
        this.specialObject = specialObject;
    }

    public Vector3 GetPoint(float distance)
    {
        // Clamped to the section: with length 4, distance 6 returns the end point.
        return ray.GetPoint(Mathf.Clamp(distance, 0, length));
    }
    public Vector3 GetPointUnbounded(float distance)
    {
        return ray.GetPoint(distance);
    }

    public override string ToString()
    {
        return string.Format("{0} {1}", ray, length);
    }
}
