// Stand-in for the Prime31 Android billing plug-in (GoogleSkuInfo): a product's store listing.
public class GoogleSkuInfo
{
    public string productId { get; set; }
    public string price { get; set; }

    public override string ToString()
    {
        return string.Format("<GoogleSkuInfo> productId: {0}, price: {1}", productId, price);
    }
}
