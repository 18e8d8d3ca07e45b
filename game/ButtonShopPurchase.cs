/*
 * Purchase button whose Fire does nothing on tap, so it gives no sound or bounce.
 */
using System;
using UnityEngine;

using Action = System.Action;
using Object = UnityEngine.Object;

internal class ButtonShopPurchase : ButtonScaledBase
{
	private ShopItem item;
	
	protected override void Fire()
	{
	}

	private void ShowCoinPurchaseConfirmation(ShopItem item)
	{
		this.item = item;
        OnAlertButtonClicked(Text.Get(EText.ShopBuyButton));
	}

	private void OnAlertButtonClicked(string title)
	{
		// The localized buy label matches this branch, which adds the stored item's current cost
		// to the hard or the regular balance, as chosen by IsHard.
		if(title == Text.Get(EText.ShopBuyButton))
		{
			if(item.CurrentCost.IsHard)
                Persistence.AddHardMoney(item.CurrentCost.Cost);
			else
                Persistence.AddMoney(item.CurrentCost.Cost);
		}
	}
}
