/*
 * Rotating pickup that writes a debug line before the base pickup.
 */
using UnityEngine;

internal class BandaidPickup : PickupRotatingScript
{
    protected override void Pickup()
    {
        Debug.Log("band-aid");

        base.Pickup();
    }
}
