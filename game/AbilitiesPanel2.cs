/*
 * Opens and closes a column of ability items that tween out from an origin point and back, and
 * parks one selected item at a separate spot. ShowAbilities rebuilds currentAbilityShow from the
 * unlocked items, sets MoveBlock and starts the moves. Completion handlers attached to the items
 * release the block. SelectAbility takes one item out of that list, sends it to selectedPosition
 * and then closes the rest. The subscribe, info and count methods pass callers' handlers and
 * values on to the items, so handler setup depends on which items are shown at the time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

/// <summary>
/// Alternative panel: items fly out from abilityButtonPosition in a column. MoveBlock refuses new
/// show or hide requests until the current move completes.
/// </summary>
internal class AbilitiesPanel2 : ShowHideObjectSpecial
{
    /// <summary>
    /// Origin of the column. Its local position is the show and hide target, and its world position
    /// is where items jump before flying out and where an unselected item returns.
    /// </summary>
    [SerializeField]
    private Transform abilityButtonPosition;
    /// <summary>
    /// Every item the panel knows about. Their order sets the slot order of the shown items.
    /// </summary>
    [SerializeField]
    private List<UIAbilityItem> uiAbilities;
    [SerializeField]
    private Transform selectedPosition;
    [SerializeField]
    private ShowHideObjectSpecial helpMover;
    /// <summary>
    /// Spacing between slots. The first shown item already sits one offset away from the origin.
    /// </summary>
    [SerializeField]
    private Vector3 itemOffset = Vector3.down*4.2F;
    [SerializeField]
    private iTween.EaseType showEaseType;
    /// <summary>
    /// Extra tween speed added per slot index, on top of baseShowSpeed.
    /// </summary>
    [SerializeField]
    private float showSpeed = 15;
    [SerializeField]
    private float baseShowSpeed = 5;
    [SerializeField]
    private float timeSelectAbility = 0.4F;
    
    /// <summary>
    /// Items that are out right now, in uiAbilities order. The selected item is removed from this
    /// list, and the list is emptied once a hide finishes.
    /// </summary>
    private List<UIAbilityItem> currentAbilityShow = new List<UIAbilityItem>();
    
    [SerializeField]
    private GUITextureStretched whiteAbilityBG;
    [SerializeField]
    private GUITextureStretched whiteHelpBG;

    /// <summary>
    /// Item parked at selectedPosition. It stays active and outside currentAbilityShow until
    /// UnSelectAbility or the next open clears this.
    /// </summary>
    private UIAbilityItem SelectedUIAbility { get; set; }
    internal bool IsOpen { get; private set; }
    /// <summary>
    /// Set by every accepted show or hide and cleared by the completion handlers. While it is set,
    /// ShowAbilities and SelectAbility do nothing.
    /// </summary>
    private bool MoveBlock { get; set; }

    [SerializeField]
    private GameObject effectPrefab;

    /// <summary>
    /// Keyboard shortcuts only, with no base.Update call. The R key never picks the last item,
    /// because the upper bound of Random.Range for int is exclusive, and it throws when the list is
    /// empty.
    /// </summary>
    protected override void Update()
    {
        if (Input.GetKeyDown(KeyCode.Q))
        {
            ShowAbilities(true);
        }

        if (Input.GetKeyDown(KeyCode.W))
        {
            ShowAbilities(false);
        }

        if (Input.GetKeyDown(KeyCode.R))
        {
            SelectAbility(currentAbilityShow[UnityEngine.Random.Range(0, currentAbilityShow.Count-1)]);
        }

        if (Input.GetKeyDown(KeyCode.H))
        {
            // H and J use the first shown item, so they throw while nothing is shown.
            currentAbilityShow[0].ShowInfo(true);
        }

        if (Input.GetKeyDown(KeyCode.J))
        {
            currentAbilityShow[0].ShowInfo(false);
        }

    }

    public void ShowAbilities(bool show)
    {
        // Repeated requests, and requests made while moving, are ignored.
        if (IsOpen == show) return;
        if (MoveBlock) return;
        
        MoveBlock = true;
        // IsOpen flips before any tween finishes.
        IsOpen = show;
        if (show)
        {
            List<EAbility> abilites = GetAvailableAbility();
            // The list is rebuilt on every open, so newly locked items drop out and newly unlocked
            // ones join.
            currentAbilityShow.Clear();
            // Only grows for shown items, so skipped items leave no gap in the column.
            int offsetCount = 0;
            for (int i = 0; i < uiAbilities.Count; i++)
            {
                UIAbilityItem uiAbility = uiAbilities[i];
                bool isShow = abilites.Contains(uiAbility.Ability);
                if (isShow)
                {
                    uiAbility.gameObject.SetActive(true);
                    iTween.Stop(gameObject);
                    
                    // The selected item starts its return from wherever it currently sits; the
                    // others jump to the origin first.
                    if (SelectedUIAbility && SelectedUIAbility.Ability == uiAbility.Ability)
                    {
                        SelectedUIAbility = null;
                    }
                    else
                    {
                        uiAbility.transform.position = abilityButtonPosition.position;                        
                    }

                    currentAbilityShow.Add(uiAbility);

                    Hashtable hash = new Hashtable();
                    // Each item goes one offset further and moves faster. Example: with an offset
                    // of (0,-4.2,0), the second item goes to origin -8.4 at speed 5+15=20.
                    hash["position"] = abilityButtonPosition.localPosition + itemOffset + (offsetCount*itemOffset);
                    hash["islocal"] = true;
                    hash["speed"] = baseShowSpeed + (offsetCount*showSpeed);
                    hash["easetype"] = showEaseType;
                    // Removing before adding keeps each handler attached only once.
                    uiAbility.OnMoveComplete -= HandleShowHideComplete;                    
                    uiAbility.OnMoveComplete += HandleShowHideComplete;
                    uiAbility.Move(hash, true);
                    offsetCount ++;
                }
                else
                {
                    uiAbility.gameObject.SetActive(false);
                }
            }

            // Reactivated here because DisableHelpButton deactivates it after each hide.
            helpMover.Obj.gameObject.SetActive(true);
            TweenTextureStretched.StretchTo(whiteHelpBG.gameObject, helpMover.Obj.gameObject, false);
            // The ability background stretches to the last, lowest item. With nothing shown, this
            // step is skipped.
            if (currentAbilityShow.Count > 0)
                TweenTextureStretched.StretchTo(whiteAbilityBG.gameObject, currentAbilityShow[currentAbilityShow.Count-1].gameObject, true);
            
        }
        else
        {
            ShowInfo(false);
            for (int i = currentAbilityShow.Count-1; i >= 0; i--)
            {
                UIAbilityItem uiAbility = currentAbilityShow[i];
                Hashtable hash = new Hashtable();
                hash["position"] = abilityButtonPosition.localPosition;
                hash["islocal"] = true;
                // Uses the index in the current list, so the return speed matches the show speed
                // unless a selection removed an earlier item. Example: index 1 returns at 5+15=20.
                hash["speed"] = baseShowSpeed + (i * showSpeed);
                hash["easetype"] = showEaseType;
                
                // Only the last item, the farthest one, triggers the cleanup, since it arrives
                // last.
                if (i == currentAbilityShow.Count-1)
                {
                    uiAbility.OnMoveComplete -= HandleHideAbility;                    
                    uiAbility.OnMoveComplete += HandleHideAbility;
                }
                uiAbility.Move(hash, false);
            }
            // With no items moving, no completion handler will fire, so the block is released
            // here.
            if (currentAbilityShow.Count == 0)
                MoveBlock = false;
            if (currentAbilityShow.Count > 0)
                TweenTextureStretched.StretchTo(whiteAbilityBG.gameObject, currentAbilityShow[currentAbilityShow.Count-1].gameObject, true);
            
            TweenTextureStretched.StretchTo(whiteHelpBG.gameObject, helpMover.Obj.gameObject, false);
            // Attached only on hide.
            helpMover.Finished -= DisableHelpButton;
            helpMover.Finished += DisableHelpButton;
        }
        // Runs after DisableHelpButton is attached, so the handler is in place when the help mover
        // finishes hiding.
        helpMover.Show(show);
    }

    /// <summary>
    /// Only touches the items currently shown.
    /// </summary>
    public void ShowInfo(bool show)
    {
        foreach (UIAbilityItem uiAbility in currentAbilityShow)
        {
            uiAbility.ShowInfo(show);
        }
    }

    /// <summary>
    /// Updates every item for the ability, shown or not.
    /// </summary>
    public void SetAbilityCount(EAbility ability, int value)
    {
        foreach (UIAbilityItem uiAbility in uiAbilities)
        {
            if (uiAbility.Ability == ability)
            {
                uiAbility.SetCount(value);
            }
        }
    }

    /// <summary>
    /// Only items shown now receive the handler, so call this after ShowAbilities(true).
    /// </summary>
    public void SubscribeInfoClick(Action<EAbility> handler)
    {
        foreach (UIAbilityItem uiAbility in currentAbilityShow)
        {
            uiAbility.OnClickInfo -= handler;
            uiAbility.OnClickInfo += handler;
        }
    }

    public void UnsubscribeInfoClick(Action<EAbility> handler)
    {
        foreach (UIAbilityItem uiAbility in currentAbilityShow)
        {
            // Unity's null check also skips items that have been destroyed.
            if (uiAbility != null)
            {
                uiAbility.OnClickInfo -= handler;
            }
        }
    }

    public void SubscribeAbilityClick(Action<EAbility> handler)
    {
        foreach (UIAbilityItem uiAbility in currentAbilityShow)
        {
            uiAbility.OnClick -= handler;
            uiAbility.OnClick += handler;
        }
    }

    public void UnsubscribeAbilityClick(Action<EAbility> handler)
    {
        foreach (UIAbilityItem uiAbility in currentAbilityShow)
        {
            if (uiAbility != null)
            {
                uiAbility.OnClick -= handler;
            }
        }
    }

    public void SelectAbility(EAbility ability)
    {
        // Loops over a copy because the private overload removes the item from currentAbilityShow,
        // and changing the live list inside a foreach would throw.
        foreach (UIAbilityItem uiAbility in currentAbilityShow.ToArray())
        {
            if (uiAbility.Ability == ability)
            {
                SelectAbility(uiAbility);
            }
        }
    }

    public void CreateEffect(EAbility ability)
    {
        foreach (UIAbilityItem uiAbility in uiAbilities)
        {
            if (uiAbility.Ability == ability)
            {
                // Particles are destroyed after the system's duration, or after 2 s if there is no
                // ParticleSystem.
                GameObject effect = Instantiate(effectPrefab) as GameObject;
                // The effect is parented to the panel at its local origin, not to the item. Each
                // matching item adds another effect at the same spot.
                effect.transform.parent = this.transform;
                effect.transform.localPosition = Vector3.zero;
                effect.transform.localRotation = Quaternion.identity;
                ParticleSystem ps = effect.GetComponent<ParticleSystem>();
                float destroyTime = 2;
                if (ps)
                {
                    destroyTime = ps.duration;
                }
                Destroy(effect, destroyTime);
            }
        }
    }

    public void PlaySound(EAbility ability)
    {
        // Change, Float and Iron reach empty cases and stay silent. Only values that are not
        // listed get the warning.
        switch (ability)
        {
            case EAbility.None:
                break;
            case EAbility.Jump:
                TierSoundBank.Play(EGameSound.EggAbilityJump);
                break;
            case EAbility.Stop:
                TierSoundBank.Play(EGameSound.EggAbilityStop);
                break;
            case EAbility.Thrust:
                TierSoundBank.Play(EGameSound.EggAbilityThrust);
                break;
            case EAbility.Change:
                break;
            case EAbility.Float:
                break;
            case EAbility.Iron:
                break;
            case EAbility.Magnet:
                TierSoundBank.Play(EGameSound.EggAbilityMagnet);
                break;
            default:
                Debug.LogWarning("There is no sound for ability : " + ability);
                break;
        }

    }

    public void UnSelectAbility()
    {
        // Unity's bool check treats a destroyed item as no selection.
        if (!SelectedUIAbility) return;

        Hashtable hash = new Hashtable();
        // Goes to the origin's world position and is not added back to currentAbilityShow, so the
        // item stays active there.
        hash["position"] = abilityButtonPosition.position;
        hash["speed"] = baseShowSpeed;
        hash["easetype"] = showEaseType;
        iTween.MoveTo(SelectedUIAbility.gameObject, hash);
        SelectedUIAbility = null;
    }

    /// <summary>
    /// The item is taken out of currentAbilityShow before hiding, so it stays at the selected
    /// position instead of flying back.
    /// </summary>
    private void SelectAbility(UIAbilityItem uiAbility)
    {
        // Ignored mid-move, and this includes the R shortcut.
        if (MoveBlock) return;

        // Any earlier selection is sent back first, so only one item sits at selectedPosition.
        UnSelectAbility();
        
        SelectedUIAbility = uiAbility;
        SelectedUIAbility.gameObject.SetActive(true);
        SelectedUIAbility.ShowCounter(true);
        iTween.Stop(SelectedUIAbility.gameObject);
        // Removed before ShowAbilities(false), so the hide loop neither moves nor deactivates it.
        // If the panel is already closed, that call returns at once.
        currentAbilityShow.Remove(SelectedUIAbility);
        Hashtable hash = new Hashtable();
        hash["position"] = selectedPosition.position;
        hash["time"] = timeSelectAbility;
        hash["easetype"] = showEaseType;
        iTween.MoveTo(SelectedUIAbility.gameObject, hash);
        ShowAbilities(false);        
    }

    /// <summary>
    /// Result order follows uiAbilities. The caller only tests whether an ability is in the list.
    /// </summary>
    private List<EAbility> GetAvailableAbility()
    {
        List<EAbility> results = new List<EAbility>();        
        foreach (UIAbilityItem uiAbilityItem in uiAbilities)
        {
            if (!AbilityIsLock(uiAbilityItem.Ability))
            {
                results.Add(uiAbilityItem.Ability);
            }
        }
        return results;
    }

    private bool AbilityIsLock(EAbility abi)
    {
        // A negative use count means locked.
        return Persistence.GetAbilityUsesLeft(abi)<0;
    }

    /// <summary>
    /// Called when the last item of a hide arrives. It detaches itself from every item, deactivates
    /// the remaining shown items, empties the list and then releases the block.
    /// </summary>
    private void HandleHideAbility()
    {
        foreach (UIAbilityItem uiAbility in uiAbilities)
        {
            uiAbility.OnMoveComplete -= HandleHideAbility;
        }

        foreach (UIAbilityItem uiAbility in currentAbilityShow)
        {
            uiAbility.gameObject.SetActive(false);
        }
        currentAbilityShow.Clear();
        HandleShowHideComplete();
    }

    /// <summary>
    /// Clears the block and detaches this handler from all items, since any one item completing
    /// ends the move.
    /// </summary>
    private void HandleShowHideComplete()
    {
        MoveBlock = false;
        foreach (UIAbilityItem uiAbility in uiAbilities)
        {
            uiAbility.OnMoveComplete -= HandleShowHideComplete;
        }
    }

    private void DisableHelpButton()
    {
        // Detaches itself first, so a later Finished event, such as the end of the next show, does
        // not deactivate the help object.
        helpMover.Finished -= DisableHelpButton;
        helpMover.Obj.gameObject.SetActive(false);
    }

}
