using UnityEngine;

/// <summary>
/// A key pickup; it adds nothing to the base pickup.
/// </summary>
class CofferKey : PickupRotatingScript
{
    [SerializeField]
    private ERank keyType;

    protected override void Pickup()
    {
        base.Pickup();
    }
}
