// Stand-in for the Prime31 Android billing plug-in (GooglePurchase): one purchase as the store reports it.
public class GooglePurchase
{
    public string productId { get; set; }
    public string originalJson { get; set; }
    public string signature { get; set; }

    public override string ToString()
    {
        return string.Format("<GooglePurchase> productId: {0}, originalJson: {1}, signature: {2}", productId, originalJson, signature);
    }
}
