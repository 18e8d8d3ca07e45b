using System;
using Common.Helpers;
using UnityEngine;

/// <summary>
/// Pop-up for a purchase that lacks coins: it shows how many coins are missing and stands in for
/// the window the purchase came from until it is closed.
/// </summary>
class PurchaseCloud : MonoBehaviour
{
    /// <summary>
    /// Raised with the cloud's mover when the cloud opens (true) and closes (false).
    /// </summary>
    public event Action<ShowHideObjectSpecial, bool> OnShow;

    [SerializeField]
    private ShowHideObjectSpecial mover;
    [SerializeField]
    private TextMesh labelMissingMoney;

    private ShowHideObject previousMover;

    /// <summary>
    /// Hides the window the purchase came from, if any, and opens the cloud.
    /// </summary>
    public void InitAndShow(ShowHideObject currentMover, float cost)
    {
        previousMover = currentMover;
        if (previousMover != null)
        {
            previousMover.Show(false);
        }

        int missing = Mathf.Max(0, Mathf.CeilToInt(cost) - Persistence.GetMoney());
        labelMissingMoney.text = missing.SplitBy1000();

        mover.Show(true);
        FireShow(true);
    }

    /// <summary>
    /// Close button: closes the cloud and brings the previous window back.
    /// </summary>
    public void Close()
    {
        mover.Show(false);
        if (previousMover != null)
        {
            previousMover.Show(true);
            previousMover = null;
        }
        FireShow(false);
    }

    private void FireShow(bool show)
    {
        if (OnShow != null)
        {
            OnShow(mover, show);
        }
    }
}
