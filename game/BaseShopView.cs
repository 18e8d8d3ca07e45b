/*
 * Fills one shop entry's visuals from a ShopItem and one of its price options: the icon texture,
 * the amount and cost labels, and the currency icon. Init picks the price option by index and then
 * branches on the item type. For coin purchases the two labels swap roles and the currency icon is
 * hidden. Otherwise the icon's material depends on whether the cost is in hard currency.
 */
using UnityEngine;

public class BaseShopView : MonoBehaviour
{

    [SerializeField]
    private MeshRenderer pictureRenderer;

    [SerializeField]
    private TextMesh costText;

    [SerializeField]
    private Renderer costCurrency;

    [SerializeField]
    private Material softCurrencyMaterial;

    [SerializeField]
    private Material hardCurrencyMaterial;

    [SerializeField]
    private TextMesh amountText;

    private ShopItem shopItem;

    /// <summary>
    /// Read by ShopWindowContents to space the views across its width.
    /// </summary>
    public float width;

    public void Init(ShopItem item)
    {
        Init(item, 0);
    }

    /// <summary>
    /// amountIndex must be a valid index into item.costsPerAmounts; a missing currency material
    /// only logs a warning, and setup carries on.
    /// </summary>
    public void Init(ShopItem item, int amountIndex)
    {
        if (hardCurrencyMaterial == null)
        {
            Debug.LogWarning("hardCurrencyMaterial == null", gameObject);
        }

        if (softCurrencyMaterial == null)
        {
            Debug.LogWarning("softCurrencyMaterial == null", gameObject);
        }

        pictureRenderer.material.SetTexture("_MainTex", item.icon);
        var cost = item.costsPerAmounts[amountIndex];
        if (item.type == ShopItemDatabase.ShopItemType.BuyCoins)
        {
            amountText.text = cost.Cost.ToString();
            costCurrency.gameObject.SetActive(false);
            costText.text = cost.amount.ToString();
        }
        else
        {
            costText.text = cost.Cost.ToString();
            costCurrency.gameObject.SetActive(true);
            if (cost.IsHard)
            {
                costCurrency.sharedMaterial = hardCurrencyMaterial;
            }
            else
            {
                costCurrency.sharedMaterial = softCurrencyMaterial;
            }
            amountText.text = cost.amount.ToString();
        }
    }
}
