/*
 * Makes this object grab pickups within a radius chosen by level. SetLevel must run first. Each
 * Update then finds trigger colliders in the sphere and calls Grabbed on star pickups, and also on
 * bonus pickups above level 3, unless they are already being picked.
 */
using UnityEngine;

public class FeatherMagnet : MonoBehaviour
{
    private float currentRadius;
    private bool pickupBonusFeathers;

    [SerializeField]
    private float baseRadius = 0.5f;
    [SerializeField]
    private float[] levelRadius = new float[]{ 0.00001f, 2, 4, 6, 8, 10 };

    /// <summary>
    /// Out-of-range levels fall back to baseRadius; e.g. level 4 gives radius 8 plus bonus pickups,
    /// and level -1 gives 0.5 with stars only.
    /// </summary>
    public void SetLevel(int level)
    {
        currentRadius = baseRadius;
        pickupBonusFeathers = level > 3;
        if (level >= 0 && level < levelRadius.Length)
        {
            currentRadius = levelRadius[level];
        }
    }

    void Update()
    {
        // currentRadius stays 0 until SetLevel runs, so the magnet does nothing before then.
        if (currentRadius <= 0)
        {
            return;
        }

        Collider[] colliders = Physics.OverlapSphere(transform.position, currentRadius);
        foreach (Collider col in colliders)
        {
            if (!col.isTrigger)
                continue;

            PickupScript script = col.gameObject.GetComponent<StarPickupScript>();
            if (!script)
            {
                if (pickupBonusFeathers)
                {
                    script = col.gameObject.GetComponent<BonusPickup>();
                    if (!script)
                    {
                        continue;
                    }
                }
                else
                {
                    continue;
                }
            }
            if (!script.IsBeingPicked)
            {
                script.Grabbed(transform);
            }
        }
    }
}
