using UnityEngine;

/// <summary>
/// A key pickup: picking it gives one key of its rank, which opens a chest of that rank.
/// </summary>
class CofferKey : PickupRotatingScript
{
    [SerializeField]
    private ERank keyType;

    protected override void Pickup()
    {
        base.Pickup();
        Persistence.AddKey(keyType);
    }
}
