/*
 * Gives each of the first N views one price option of shopItem, where N is its price count, and
 * disables the remaining views.
 */
using UnityEngine;

public class ShopWindowContents : WindowSetupable
{
    public ShopItem shopItem;

    public BaseShopView[] shopViews;

    public float width = 300;

    public override void SetUp(WindowBase window)
    {
        base.SetUp(window);
        var count = shopItem.costsPerAmounts.Count;
        // Example: width 300, views 80 wide and 3 prices give (300 − 240) / 4 = 15 per gap.
        var gaps = (width - shopViews[0].width * count) / (count + 1);
        float x = 0;
        for (int i = 0; i < shopViews.Length; i++)
        {
            BaseShopView v = shopViews[i];
            v.enabled = (i < count);
            if (!v.enabled) continue;

            v.Init(shopItem, i);
            x += gaps;
        }
    }
}
