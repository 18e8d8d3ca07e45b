/*
 * Shows an ability's remaining uses on a stand and hides parts of the stand while the ability is
 * locked. Init runs on Awake and OnEnable and looks the ability up in the shop database; if none
 * is found, it deactivates the whole object. ProcessContent finds the count text and the
 * hide-on-lock objects by name, and must run before SetItem can affect them.
 */
using UnityEngine;

internal class ShopAbilityItemStand : MonoBehaviour
{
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
        ShopItem sh = ShopItemManager.Instance.ShopItemDatabase.GetAbility(ability);
        if (sh != null) SetItem(sh); else
        {
            gameObject.SetActive(false);
        }
    }

    TextMesh countText;

    [UnityEngine.SerializeField]
    string countTextName = "countText";
    [UnityEngine.SerializeField]
    private EAbility ability;

    public string[] hideOnLockNames;
    GameObject[] hideOnLock;

    protected void ProcessContent(GameObject go)
    {
        var ctrans = go.transform.Find(countTextName);
        if (ctrans == null)
        {
            Debug.LogWarning("cant find countText by name:" + countTextName, gameObject);
        }
        else
        {
            countText = ctrans.GetComponentInChildren<TextMesh>();
        }

        hideOnLock = new GameObject[hideOnLockNames.Length];
        for (int i = 0; i < hideOnLockNames.Length; i++)
        {
            string name = hideOnLockNames[i];
            // These names are looked up under this stand's own transform, not under go, and each
            // one must exist there.
            hideOnLock[i] = transform.Find(name).gameObject;
        }
    }

    public void SetItem(ShopItem item)
    {
        if (countText != null)
        {
            if (item != null)
            {
                countText.gameObject.SetActive(!item.isLocked());
            }
    
            countText.text = Persistence.GetAbilityUsesLeft(ability).ToString();
        }

        SetActiveHideOnLock(!item.isLocked());

    }

    private void SetActiveHideOnLock(bool state)
    {
        // Nothing to toggle until ProcessContent has filled the array.
        if (hideOnLock == null) return;
        foreach (var go in hideOnLock)
        {
            go.SetActive(state);
        }
    }

    public void StandupIfNotLocked()
    {
    }
}
