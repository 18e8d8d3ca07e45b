/// <summary>
/// 	Implementation of the "Bonus Feather" pickup.
/// </summary>
public class BonusPickup : PickupScript
{
	/// <summary>
	/// 	Called when the ball is picked up.
	/// </summary>
	protected override void Pickup()
	{
		// Ask the pickupeable to destroy itself before doing anything
		// Otherwise, it might be picked-up twice
		base.Pickup();
		GameScript.Instance.PickupBonusFeather(this);
		TierSoundBank.Play(EGameSound.BonusFeatherPickup, 1f);
    }
}
