using System;
using UnityEngine;

/// <summary>
/// Persistent singleton of the shop: holds the item database and spends coins on purchases.
/// </summary>
public class ShopItemManager : MonoBehaviour
{
    [SerializeField]
    private ShopItemDatabase shopItemDatabase;

    /// <summary>
    /// Raised by a purchase that lacks coins, with the mover of the window it came from (may be
    /// null) and the price asked.
    /// </summary>
    public event Action<ShowHideObject, float> OnNotEnoughMoney;

    public static ShopItemManager Instance { get; private set; }

    public ShopItemDatabase ShopItemDatabase
    {
        get { return shopItemDatabase; }
    }

    private void Awake()
    {
        if (Instance != null)
        {
            // Duplicates remove only this component, leaving the first manager in charge.
            Destroy(this);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(this);

        if (shopItemDatabase == null)
        {
            shopItemDatabase = GetComponent<ShopItemDatabase>();
        }
    }

    /// <summary>
    /// Takes cost coins if the player has them. Otherwise nothing is taken, OnNotEnoughMoney is
    /// raised and the answer is false.
    /// </summary>
    public static bool Purchase(ShowHideObject currentMover, float cost)
    {
        if (Persistence.TakeMoneyIfEnough(new CostPerAmount(1, cost, 0)))
        {
            return true;
        }

        if (Instance != null && Instance.OnNotEnoughMoney != null)
        {
            Instance.OnNotEnoughMoney(currentMover, cost);
        }
        return false;
    }

    /// <summary>
    /// The skin with this identifier, or null when there is none or no shop is loaded.
    /// </summary>
    public static ShopItem FindSkinByID(string id)
    {
        if (Instance == null)
        {
            return null;
        }
        return Instance.shopItemDatabase.FindSkinByID(id);
    }
}
