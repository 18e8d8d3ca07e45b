/*
 * Shows a passive ability's level on a stand as a row of on/off segment pairs, plus a max title
 * and a purchase-possible sign. ProcessContent creates one marker per level. It fills the markers
 * from child objects found by name, first under the given content object and then under the stand
 * itself. ApplyPurchaseStatus then turns on as many markers as the saved level and switches
 * between the price and the max title.
 */
using System;
using UnityEngine;

internal class ShopPowerItemStand : MonoBehaviour
{

    [SerializeField]
    private ShopStandItemLevelMarker[] markers;

    GameObject purchasePossibleSign;
    GameObject max;

    [SerializeField]
    string markerSegment = "segment";

    [SerializeField]
    string markerOn = "on";

    [SerializeField]
    string markerOff = "off";

    [SerializeField]
    string purchasePossible = "purchasePossibleSign";

    [SerializeField]
    string maxTitle = "max";

    private void Awake()
    {
        Init();
    }

    private void OnEnable()
    {
        Init();
    }

    private void Init()
    {
    }

    protected void ProcessContent(GameObject go)
    {
        purchasePossibleSign = go.transform.FindChild(purchasePossible).gameObject;
        max = go.transform.FindChild(maxTitle).gameObject;

        var count = AppConfig.NUM_ITEM_LEVELS;
        // Replaces any markers set in the Inspector with empty ones that are then filled by name.
        markers = new ShopStandItemLevelMarker[count];

        for (int i = 0; i < count; i++)
        {
            markers[i] = new ShopStandItemLevelMarker();
        }

        // Both loops share these counters, so segments under go take the first slots and the
        // stand's own segments fill the rest.
        int imarkerOn = 0, iMarkerOff = 0;



        foreach (Transform t in go.transform)
        {
            var name = t.gameObject.name;

            if (!name.Contains(markerSegment)) continue;

            FindSegment(count, ref imarkerOn, ref iMarkerOff, t);
            
        }

        foreach (Transform t in transform)
        {
            var name = t.gameObject.name;

            if (!name.Contains(markerSegment)) continue;

            FindSegment(count, ref imarkerOn, ref iMarkerOff, t);

        }

    }

    private void FindSegment(int count, ref int imarkerOn, ref int iMarkerOff, Transform child)
    {
        var name = child.gameObject.name;

        // The on test comes first, so a name that matches both fills onMarker. Each kind fills
        // slots in the order found, and any past count are logged as unknown.
        if (name.Contains(markerOn) && imarkerOn < count)
        {
            markers[imarkerOn++].onMarker = child.gameObject;
        }
        else if (name.Contains(markerOff) && iMarkerOff < count)
        {
            markers[iMarkerOff++].offMarker = child.gameObject;

        }
        else
        {
            Debug.LogWarning("Unknown marker name - " + name, this.gameObject);
        }
    }

    public void StandupIfNotLocked()
    {
    }

    protected void ApplyPurchaseStatus(ShopItem item)
    {
        if (item.type != ShopItemDatabase.ShopItemType.PassiveAbility)
        {
            Debug.LogWarning("Not a passive ability in Passive Ability shop stand - " + item.uniqueIdentifier);
            return;
        }

        int currentLevel = Persistence.GetShopItemLevel(item.uniqueIdentifier, AppConfig.NUM_ITEM_LEVELS);
        // Marker i is on when i is below the level: with 5 levels at level 2, markers 0 and 1 are
        // on and 2 to 4 are off.
        for (int i = 0; i < markers.Length; i++)
        {
            markers[i].Set(i < currentLevel);

        }
        if (currentLevel == AppConfig.NUM_ITEM_LEVELS)
        {
            HidePrice();
            MaxTextShow(true);
        }
        else
        {
            ShowPrice(item.CurrentCost);
            MaxTextShow(false);
        }

    }

    private void MaxTextShow(bool p)
    {
        if (max != null)
            max.SetActive(p);
    }

    protected void HidePrice()
    {
    }

    protected void ShowPrice(CostPerAmount price)
    {
    }

    private void ShowPriceSign(bool b)
    {
    }

    private void ShowPurchasePossibleSign(bool b)
    {
        purchasePossibleSign.SetActive(b);
    }

}



[Serializable]
public class ShopStandItemLevelMarker
{

    [SerializeField]
    public GameObject onMarker;

    [SerializeField]
    public GameObject offMarker;

    public void Set(bool on)
    {
        // Both objects must be assigned; Set shows one and hides the other.
        onMarker.SetActive(on);
        offMarker.SetActive(!on);
    }
}
