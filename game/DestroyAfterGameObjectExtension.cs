/*
 * Adds a DestroyAfter component and schedules destruction after ttl seconds; the component's own
 * lifeTime timer also runs.
 */
using UnityEngine;

public static class DestroyAfterGameObjectExtension
{
    public static void DestroyAfter(this GameObject obj, float ttl)
    {
        DestroyAfter destroyer = obj.AddComponent<DestroyAfter>();
        destroyer.SheduleDestuction(ttl);
    }
}
