/*
 * Plays an unlock effect on a skin's book page once, when that skin first becomes unlocked. The
 * live state is worked out from the price lock, the equipped skin and the purchase status. The
 * last state shown is stored in PlayerPrefs under a key built from the skin id. When the page
 * stands up, the stored state is not Unlocked and the live state is, the code spawns the effect,
 * invokes the state update and saves the new state, so the effect does not play again.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(SkinElement))]
internal class SkinAnimatedBookElement : AnimatedBookElement
{
    private const string PATTERN_CURRENT = "a_skin_{0}_current";

    private SkinElement element;

    private string SkinId
    {
        get
        { 
            InitElement();
            return element.Item.uniqueIdentifier;
        }
    }

    protected override string KeyCurrent { get { return string.Format(PATTERN_CURRENT, SkinId); } }

    private SkinElement.ESkinItemState CurrentState
    {
        get
        {
            // With no saved key, the element's own State is stored first, so the first comparison
            // uses that state instead of parsing a missing value.
            if (!PlayerPrefs.HasKey(KeyCurrent))
            {
                SaveState(SkinId, element.State);
            }

            string stateStr = PlayerPrefs.GetString(KeyCurrent);
            // Parses the enum name written by SaveState; a name that is not in the enum throws.
            return (SkinElement.ESkinItemState) Enum.Parse(typeof (SkinElement.ESkinItemState), stateStr);
        }
    }

    public override void OnPageStandUp()
    {
        var nextState = GetNextState();
        
        if (HasNewState())
        {
            switch (nextState)
            {
                case SkinElement.ESkinItemState.Locked:
                    break;
                case SkinElement.ESkinItemState.Pressed:
                    break;
                case SkinElement.ESkinItemState.Bought:
                    break;
                case SkinElement.ESkinItemState.Unlocked:
                    if (effectPrefab)
                    {
                        GameObject go = Instantiate(effectPrefab) as GameObject;
                        PageElementChild parentElement = GetComponent<PageElementChild>();
                        go.transform.parent = parentElement.child;
                        Vector3 parentScale = parentElement.localScale;
                        // The scale is inverted on each axis so the effect keeps its prefab size
                        // under the scaled parent. If any axis is zero, the scale is left
                        // unchanged to avoid dividing by zero.
                        if (parentScale.x != 0f && parentScale.y != 0f && parentScale.z != 0f)
                        {
                            go.transform.localScale = new Vector3(1f / parentScale.x, 1f / parentScale.y, 1f / parentScale.z);
                        }
                        // The prefab's world position and rotation are reused as local offsets
                        // under the parent.
                        go.transform.localPosition = effectPrefab.transform.position;
                        go.transform.localRotation = effectPrefab.transform.rotation;
                    }
                    else
                    {
                        Debug.LogWarning("Effect is null in AnimatedSetupLevelStand");
                    }

                    break;
                case SkinElement.ESkinItemState.Selected:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            InvokeStateUpdate();
            // Saving after the update makes the next HasNewState see Unlocked and return false.
            SaveState(element.Item.uniqueIdentifier, nextState);
        }
    }

    public override bool HasNewState()
    {
        SkinElement.ESkinItemState nextState = GetNextState();
        // Example: stored Locked and live Unlocked gives true, while stored Unlocked gives false
        // whatever the live state is.
        bool hasNewState = CurrentState != SkinElement.ESkinItemState.Unlocked
                            && nextState == SkinElement.ESkinItemState.Unlocked;
        return hasNewState;
    }

    protected SkinElement.ESkinItemState GetNextState()
    {
        if (!element)
        {
            InitElement();
        }

        // A skin element with no item counts as Locked.
        if (null == element.Item)
        {
            return SkinElement.ESkinItemState.Locked;
        }

        SkinElement.ESkinItemState state;
        // The order sets priority: locked wins over equipped, and equipped wins over bought or
        // unlocked.
        bool isLocked = Profile.GetSkinPrice(element.Item.uniqueIdentifier).IsLocked(element.Item.uniqueIdentifier);
        if (isLocked)
        {
            state = SkinElement.ESkinItemState.Locked;
        }
        else if (Persistence.EquippedSkin() == element.Item.uniqueIdentifier)
        {
            state = SkinElement.ESkinItemState.Selected;
        }
        else
        {
            state = element.Item.IsFullyPurchased() ? SkinElement.ESkinItemState.Bought : SkinElement.ESkinItemState.Unlocked;
        }

        return state;
    }

    protected override void Start()
    {
        base.Start();
        InitElement();
    }

    private void InitElement()
    {
        if(element == null)
        {
            element = GetComponent<SkinElement>();
        }
    }

    /// <summary>
    /// Static, so it can record a state for any skin id; it also writes PlayerPrefs to disk at
    /// once.
    /// </summary>
    public static void SaveState(string skinId, SkinElement.ESkinItemState state)
    {
        string currentKey = string.Format(PATTERN_CURRENT, skinId);
        PlayerPrefs.SetString(currentKey, state.ToString());
        PlayerPrefs.Save();
    }
}
