using UnityEngine;

/// <summary>
/// The parts shared by the shop's buyable elements: the price with its prefix, the price and buy
/// label movers, and the lock icon.
/// </summary>
class ShopElement : MonoBehaviour
{
    [SerializeField]
    protected TextMesh priceLabel;
    [SerializeField]
    protected string addText = string.Empty;
    [SerializeField]
    protected ShowHideObject priceMover;
    [SerializeField]
    protected GameObject buyLabel;
    [SerializeField]
    protected ShowHideObject buyLabelMover;
    [SerializeField]
    protected GameObject lockIcon;

    protected void SetEnabled(GameObject target, bool enabled)
    {
        target.SetActive(enabled);
    }
}
