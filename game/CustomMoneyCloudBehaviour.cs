/*
 * Opens the purchase cloud whenever ShopItemManager reports not enough money, by subscribing the
 * cloud's InitAndShow in Start and removing it in OnDestroy. While the cloud is shown,
 * OnShowPurchaseCloud fades the background, blocks the UI and turns off book swipes, and hiding it
 * restores all three.
 */
using UnityEngine;

public class CustomMoneyCloudBehaviour : MonoBehaviour
{
    [SerializeField]
    PurchaseCloud purchaseCloud;
    
    void Start()
    {
        if ( purchaseCloud != null ){
            purchaseCloud.OnShow += OnShowPurchaseCloud;
        }

        if ( ShopItemManager.Instance == null )
        {
            return;
        }
        ShopItemManager.Instance.OnNotEnoughMoney += purchaseCloud.InitAndShow;        
    }

    void OnDestroy()
    {
        if ( purchaseCloud != null ){
            purchaseCloud.OnShow -= OnShowPurchaseCloud;
        }

        if ( ShopItemManager.Instance == null )
        {
            return;
        }
        ShopItemManager.Instance.OnNotEnoughMoney -= purchaseCloud.InitAndShow;  
    }

    void OnShowPurchaseCloud(ShowHideObjectSpecial currentMover, bool show)
    {
        BackgroundFade.Show(show);
        MainMenuController.SetActiveGesture(!show);
        UIBlocker.SetState(show);
    }

}
