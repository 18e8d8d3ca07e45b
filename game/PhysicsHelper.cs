using UnityEngine;

/// <summary>
/// The contact rules of the physics engine, done by hand for the trajectory preview: how two surface
/// materials combine, and how a velocity leaves a surface it hits.
/// </summary>
public static class PhysicsHelper
{
    // Values of a collider without a material.
    private const float DEFAULT_FRICTION = 0.6f;
    private const float DEFAULT_BOUNCINESS = 0f;

    /// <summary>
    /// Turns velocity away from a surface with the given normal: the part along the tangent is kept
    /// and the part into the surface comes back scaled by the combined bounciness. Below the engine's
    /// bounce threshold the ball does not bounce and only slides along.
    /// </summary>
    public static void BounceDir(ref Vector3 velocity, Vector3 normal, PhysicMaterial ballMat, PhysicMaterial platformMat)
    {
        normal = normal.normalized;
        Vector3 intoSurface = Vector3.Project(velocity, normal);
        Vector3 along = velocity - intoSurface;

        float bounce = CombineBounce(ballMat, platformMat);
        if (intoSurface.magnitude < Physics.bounceThreshold)
        {
            bounce = 0f;
        }

        velocity = along - intoSurface * bounce;
    }

    /// <summary>
    /// The share of speed kept after one second of rolling on the surface, from the combined dynamic
    /// friction: 0.6 on 0.6 (averaged) keeps 0.4.
    /// </summary>
    public static float CombineFriction(PhysicMaterial ballMat, PhysicMaterial platformMat)
    {
        float a = ballMat != null ? ballMat.dynamicFriction : DEFAULT_FRICTION;
        float b = platformMat != null ? platformMat.dynamicFriction : DEFAULT_FRICTION;
        float friction = Combine(a, b, CombineMode(ballMat != null ? ballMat.frictionCombine : PhysicMaterialCombine.Average,
                                                   platformMat != null ? platformMat.frictionCombine : PhysicMaterialCombine.Average));
        return 1f - Mathf.Clamp01(friction);
    }

    private static float CombineBounce(PhysicMaterial ballMat, PhysicMaterial platformMat)
    {
        float a = ballMat != null ? ballMat.bounciness : DEFAULT_BOUNCINESS;
        float b = platformMat != null ? platformMat.bounciness : DEFAULT_BOUNCINESS;
        return Mathf.Clamp01(Combine(a, b, CombineMode(ballMat != null ? ballMat.bounceCombine : PhysicMaterialCombine.Average,
                                                       platformMat != null ? platformMat.bounceCombine : PhysicMaterialCombine.Average)));
    }

    /// <summary>
    /// Of two different modes the engine uses the one first in: Maximum, Multiply, Minimum, Average.
    /// </summary>
    private static PhysicMaterialCombine CombineMode(PhysicMaterialCombine a, PhysicMaterialCombine b)
    {
        return Priority(a) >= Priority(b) ? a : b;
    }

    private static int Priority(PhysicMaterialCombine mode)
    {
        switch (mode)
        {
            case PhysicMaterialCombine.Maximum:
                return 3;
            case PhysicMaterialCombine.Multiply:
                return 2;
            case PhysicMaterialCombine.Minimum:
                return 1;
            default:
                return 0;
        }
    }

    private static float Combine(float a, float b, PhysicMaterialCombine mode)
    {
        switch (mode)
        {
            case PhysicMaterialCombine.Maximum:
                return Mathf.Max(a, b);
            case PhysicMaterialCombine.Multiply:
                return a * b;
            case PhysicMaterialCombine.Minimum:
                return Mathf.Min(a, b);
            default:
                return (a + b) * 0.5f;
        }
    }
}
