using UnityEngine;

/// <summary>
/// A skin shown on a book page: the shop item it stands for, and the state the page shows it in.
/// </summary>
public class SkinElement : MonoBehaviour
{
    public enum ESkinItemState
    {
        Locked,
        /// <summary>
        /// Tapped once, waiting for the tap that buys it.
        /// </summary>
        Pressed,
        Bought,
        Unlocked,
        Selected
    }

    [SerializeField]
    private string itemIdentifier;

    private ShopItem item;

    /// <summary>
    /// The skin of the shop with this element's identifier; null when the shop has none.
    /// </summary>
    public ShopItem Item
    {
        get
        {
            if (item == null)
            {
                item = ShopItemManager.FindSkinByID(itemIdentifier);
            }
            return item;
        }
    }

    /// <summary>
    /// Locked while the skin's lock (from the configuration) holds, Selected when it is the equipped
    /// skin, otherwise Bought or Unlocked (open but not yet bought).
    /// </summary>
    public ESkinItemState State
    {
        get
        {
            ShopItem skin = Item;
            if (skin == null || Profile.GetSkinPrice(skin.uniqueIdentifier).IsLocked(skin.uniqueIdentifier))
            {
                return ESkinItemState.Locked;
            }
            if (Persistence.EquippedSkin() == skin.uniqueIdentifier)
            {
                return ESkinItemState.Selected;
            }
            return skin.IsFullyPurchased() ? ESkinItemState.Bought : ESkinItemState.Unlocked;
        }
    }
}
