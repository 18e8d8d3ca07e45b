/*
 * Launches this object's Rigidbody with a velocity change scaled by a power curve and by the
 * stored power-shot upgrade level.
 */
using UnityEngine;

/// <summary>
/// Responsible for shooting the ball
/// </summary>
public class Shootable : MonoBehaviour
{
    private float powerShotLevel;

    public float maxShotPower = 1.5f;
    private float MaxShotPower
    {
        // e.g. level 2 with maxShotPower 1.5 gives 1.5 * (1.5 + 0.4) = 2.85.
        get { return maxShotPower * (1.5f + powerShotLevel * 0.2f); }
    }

	void Awake()
    {
        powerShotLevel = Persistence.GetShopItemLevel(EPowerup.powerShot.ToString(), AppConfig.NUM_ITEM_LEVELS);
    }

    public void Shoot(Vector3 shootDirection, float normalizedPower)
    {
        float sqrtPower = Mathf.Clamp01(normalizedPower);
        // Power 0 still gives 0.2, 0.25 gives 0.325, and 1 gives 1.2.
        sqrtPower = Mathf.Pow(sqrtPower, 1.5f) + 0.2f;
        float maximumAllowedForce = MaxShotPower;

        shootDirection = shootDirection.normalized;

        // VelocityChange ignores mass, and the direction is normalized, so only power sets the
        // speed.
        rigidbody.AddForce(shootDirection * sqrtPower * maximumAllowedForce, ForceMode.VelocityChange);
    }
}
