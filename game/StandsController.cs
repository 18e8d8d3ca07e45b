/*
 * Base page controller that holds a list of item stands and applies page-wide actions to them:
 * standing up or laying down, refreshing, and finding how long the page must wait. The paging
 * hooks CanFlip, OnFlip, OnBeforeFirstFlip and SavePageIndex do nothing here and can be overridden
 * by subclasses.
 */
using UnityEngine;
using System.Collections.Generic;


internal class StandsController : MonoBehaviour, IContentController
{

    [SerializeField]
    public Texture2D pageTexture;

    [SerializeField]
    private EText pageTitleText;

    [SerializeField]
    bool collectStandsOnAwake = false;
    [SerializeField]
    protected List<ItemStand> stands = new List<ItemStand>();
    public List<ItemStand> Stands
    {
        set
        {
            stands = value;
        }
        get
        {
            return stands;
        }
    }

    protected void Awake()
    {
        // When enabled, this replaces the serialized list with every ItemStand found among the
        // children.
        if (collectStandsOnAwake)
        {
            stands = new List<ItemStand>();
            var cs = GetComponentsInChildren<ItemStand>();
            foreach (var item in cs)
            {
                stands.Add(item);
            }
        }
    }

    public Text GetTitle()
    {
        return Text.GetText(pageTitleText);
    }

    public virtual bool CanFlip(bool forvard)
    {
        return false;
    }

    public virtual void OnFlip(bool forvard)
    {

    }

    public virtual void Standup(bool standup)
    {
        if (stands != null)
            foreach (var s in stands)
            {
                if (standup)
                {
                    s.StandupIfNotLocked();
                }
                else
                {
                    s.Laydown();
                }
            }
    }

    public void RefreshStands() {

        foreach (var s in stands)
        {
            s.Refresh();
        }

    }

    /// <summary>
    /// The page waits as long as its slowest stand, skipping null entries; with no stands it
    /// returns 0.
    /// </summary>
    public virtual float WaitTime()
    {
        float wt = 0;

        if (stands != null)
            foreach (var s in stands)
            {
                if (s == null) continue;
                wt = Mathf.Max(wt, s.WaitTime());
            }

        return wt;
    }

    public virtual void OnBeforeFirstFlip(bool forward)
    {
    }

    public virtual void SavePageIndex()
    {
    }

}
