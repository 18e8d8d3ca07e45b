/*
 * Pages through the skin list in steps of the stand count, keeping the index of the first shown
 * skin in offset. CanFlip and OnFlip check and move offset against the database size. After
 * SavePageIndex, the next flip stores the current offset and the flip after that returns to it.
 */
using UnityEngine;

internal class SkinStandsController : StandsController, IContentController
{

    int offset = 0;

    int? savedOffset = null;
    bool shouldSaveOffset = false;
    private bool isInit;

    private void Awake()
    {
        Init();
    }

    private void OnEnable()
    {
        Init();
    }

    public override void OnFlip(bool forvard)
    {
        // A saved offset takes priority over direction: the next flip restores it and clears it.
        if (savedOffset.HasValue)
        {
            offset = savedOffset.Value;
            savedOffset = null;
            ReloadItems();
        }
        else
        {
            if (shouldSaveOffset)
            {
                savedOffset = offset;
                shouldSaveOffset = false;
            }

            if (forvard)
            {
                int newoff = offset + stands.Count;

                // Forward paging stops at the last page: with 4 stands and 10 skins, offset goes
                // 0, 4, 8 and no further.
                if (newoff < ShopItemManager.Instance.ShopItemDatabase.skins.Count)
                {
                    offset = newoff;
                    ReloadItems();
                }
            }
            else
            {
                offset = Mathf.Max(0, offset - stands.Count);
                ReloadItems();
            }
        }
    }

    public override bool CanFlip(bool forvard)
    {
        if (forvard)
        {
            return offset + stands.Count < ShopItemManager.Instance.ShopItemDatabase.skins.Count;
        }
        else
        {
            return offset > 0;
        }
    }

    private void Init()
    {
        if (isInit) return;

        isInit = true;


        ReloadItems();
    }

    public override void OnBeforeFirstFlip(bool fwd)
    {
        int pagesize = stands.Count;
        int count = ShopItemManager.Instance.ShopItemDatabase.skins.Count;

        int offmax = 0;
        // With 4 stands and 10 skins offmax is 12. The offset is then placed one page outside the
        // range, so the first flip lands on the first page (forward, −4 to 0) or the last page
        // (back, 12 to 8).
        for (int i = 0; i <= count; i += pagesize)
        {
            offmax += pagesize;
        }

        if (fwd)
        {
            offset = -pagesize;
        }
        else
        {
            offset = offmax;
        }
    }

    private void ReloadItems()
    {
    }

    internal void ApplyPurchaseStatuses()
    {
    }

    public override void SavePageIndex()
    {
        shouldSaveOffset = true;
    }
}
