/// <summary>
/// A feather: each one picked counts for the level and for the shot's combo.
/// </summary>
public class StarPickupScript : PickupScript
{
    protected override void Pickup()
    {
        base.Pickup();
        GameScript.Instance.PickedUpFeather(this);
    }
}
