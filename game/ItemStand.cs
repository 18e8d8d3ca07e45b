using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A shop stand on a book page showing one shop item: it stands up unless its item is locked,
/// lies down with the page, and marks the item as locked.
/// </summary>
internal class ItemStand : MonoBehaviour
{
    [SerializeField]
    private string itemIdentifier;
    [SerializeField]
    private Transform stand;
    [SerializeField]
    private Vector3 standupAngles = Vector3.zero;
    [SerializeField]
    private Vector3 laydownAngles = new Vector3(90f, 0f, 0f);
    [SerializeField]
    private float standupTime = 0.5f;
    [SerializeField]
    private GameObject lockedSign;

    private Transform Stand
    {
        get { return stand != null ? stand : transform; }
    }

    /// <summary>
    /// The item of the shop database with this stand's identifier, among skins, extras and
    /// abilities; null when there is none.
    /// </summary>
    private ShopItem Item
    {
        get
        {
            ShopItemDatabase database = ShopItemManager.Instance.ShopItemDatabase;
            foreach (List<ShopItem> list in new[] { database.skins, database.extras, database.abilities })
            {
                ShopItem item = list.FirstOrDefault(i => i.uniqueIdentifier == itemIdentifier);
                if (item != null)
                {
                    return item;
                }
            }
            return null;
        }
    }

    public void StandupIfNotLocked()
    {
        Refresh();
        ShopItem item = Item;
        if (item != null && item.isLocked())
        {
            Laydown();
            return;
        }
        RotateTo(standupAngles);
        PageStandSounds.PlaySoundItemStand();
    }

    public void Laydown()
    {
        RotateTo(laydownAngles);
    }

    /// <summary>
    /// Shows the lock mark for the item's current state.
    /// </summary>
    public void Refresh()
    {
        ShopItem item = Item;
        if (lockedSign != null)
        {
            lockedSign.SetActive(item != null && item.isLocked());
        }
    }

    /// <summary>
    /// How long the stand takes to stand up or lie down.
    /// </summary>
    public float WaitTime()
    {
        return standupTime;
    }

    private void RotateTo(Vector3 angles)
    {
        var args = new Hashtable();
        args["rotation"] = angles;
        args["time"] = standupTime;
        args["islocal"] = true;
        args["easetype"] = iTween.EaseType.easeOutBack;
        iTween.RotateTo(Stand.gameObject, args);
    }
}
