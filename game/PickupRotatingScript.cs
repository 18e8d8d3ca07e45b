using UnityEngine;

/// <summary>
/// A pickup that spins about the vertical axis while it waits.
/// </summary>
public class PickupRotatingScript : PickupScript
{
    [SerializeField] protected float rotationSpeed = 90f;

    protected override void Update()
    {
        base.Update();
        transform.Rotate(Vector3.up, rotationSpeed * Time.deltaTime, Space.World);
    }
}
