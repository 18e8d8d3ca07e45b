/*
 * Runs the slide-out ability menu: a vertical column of ability buttons, each wrapped in a
 * SpringForAbilityButton that animates it, plus an open/close toggle, which is the button whose
 * Ability is None. Start collects the buttons under springRoot and calls Refresh to lay out the
 * unlocked ones. Then Open and Show put the panel in its closed, hidden state. Each frame, Update
 * steps every spring on real (unscaled) time and resizes the white background to the column's
 * length. Presses on the toggle open or close the column. Presses on an ability select it, or open
 * the purchase window when no uses are left.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System.Linq;

public class AbilitiesPanel : ShowHideObject
{
    public bool IsOpen { get; private set; }
    
    [SerializeField] private Transform springRoot;
    [SerializeField] private AbilityBuySetupable buySetupablePrefab;
    [SerializeField] private WindowBase windowPrefab;
    [SerializeField] private GUITextureStretched backgroundWhite;
    [SerializeField] private GameObject effectOnUse;
    [SerializeField] private GameObject fingerEffect;
    [SerializeField] private Vector3 buttonOffset = new Vector3(0, -4.6f, 0);
    [SerializeField] private Vector3 buttonDisableOffset = new Vector3(-6, 0, 0);
    [SerializeField] private Vector3 buttonHidePos = new Vector3(0, 0, -0.1f);
    [SerializeField] private Vector3 buttonSelectedPosition = new Vector3(6, 0, 0);
    [SerializeField] private float buttonAppearDelta = 0.03f;
    [SerializeField] public int newAbilityObtrudeCount = 10;
    private SpringForAbilityButton openCloseButton;
    [SerializeField] private ShowHideObject helpsButtonShowHide;
    [SerializeField] private ButtonMessage helpsButton;
    
    /// <summary>
    /// Index 0 holds the open/close spring when it exists; the ability springs follow, sorted by
    /// GameObject name.
    /// </summary>
    private List<SpringForAbilityButton> buttons;

    [SerializeField] private bool helpButtonsEnabled;
    /// <summary>
    /// True while every unlocked button shows its help; HelpPressed resets it so the next help
    /// press shows them again.
    /// </summary>
    private bool isShowingHelpButtons;

    protected override void Awake()
    {
        buttons = new List<SpringForAbilityButton>();
    }
    
    protected void Start()
    {
        CollectAndInitButtons();
        Open(false, true);
        Show(false, true);
    }

    protected override void Update()
    {
        base.Update();

        foreach (SpringForAbilityButton button in buttons)
        {
            // Real delta time keeps the springs moving when game time is slowed or paused.
            button.Update(TimeManager.Instance.DeltaRealTime);
        }

        UpdateBackgroundLength();
    }

    /// <summary>
    /// The background takes the lowest button's |y| among buttons at x == 0, so buttons pushed
    /// sideways do not stretch it; e.g. buttons at y -4.6 and -9.2 give a height of 9.2. When the
    /// panel is closed the height is 0.
    /// </summary>
    private void UpdateBackgroundLength()
    {
        float height = 0;
        foreach (SpringForAbilityButton button in buttons)
        {
            if (height < Mathf.Abs(button.Button.transform.localPosition.y))
            {
                if (button.Button.transform.localPosition.x == 0)
                {
                    height = Mathf.Abs(button.Button.transform.localPosition.y);
                }
            }
        }
        if (IsOpen)
        {
            if (height != backgroundWhite.GetHeight())
            {
                backgroundWhite.SetHeight(height);
            }
        }
        else
        {
            if (backgroundWhite.GetHeight() != 0)
            {
                backgroundWhite.SetHeight(0);
            }
        }

    }

    public void PlayFingerEffectOnAbilityUse()
    {
        if (fingerEffect != null)
        {
            GameObject instantiate = gameObject.InstantiateAsChild(fingerEffect);
            // Sets a world position, not a local one, even though the effect is parented to the
            // panel.
            instantiate.transform.position = new Vector3(-12, 0, 0);
        }
    }

    public void PlayFingerEffectOnAbilityButton(EAbility ability)
    {
        if (fingerEffect != null)
        {
            GameObject instantiate = Instantiate(fingerEffect) as GameObject;
            SpringForAbilityButton button = GetButton(ability);
            if (button != null)
            {
                // If no button has this ability, the effect stays wherever the prefab put it.
                Vector3 pos = button.CurrentPos();
                Debug.Log("Finger effect pos " + pos);
                // Moves the effect 2 units along z from the button.
                pos.z += 2;
                instantiate.transform.position = pos;
            }
        }
    }

    public void OnAbilityButtonPressed(EAbility ability)
    {
        // None is the toggle: when open it clears the selection, refreshes and closes; when closed
        // it opens. Ability presses are ignored while the panel is closed.
        if (ability == EAbility.None)
        {
            if (IsOpen)
            {
                GameScript.Instance.abilitiesController.SelectAbility(EAbility.None);
                Refresh();
                Open(false);
            }
            else
            {
                Open(true);
            }
        }
        else
        {
            if (IsOpen)
            {
                if (AbilitiesController.CanChoose(ability))
                {
                    GameScript.Instance.abilitiesController.SelectAbility(ability);
                    Tutorial.Helper.AbilitySelected(ability);
                    if (IsOpen)
                    {
                        Open(false);
                    }
                }
                else if (CanPurchase(ability))
                {
                    ShowPurchase(ability);
                }
            }
        }
    }

    private bool CanPurchase(EAbility ability)
    {
        // True only when uses are exactly 0; negative counts do not allow a purchase.
        return Persistence.GetAbilityUsesLeft(ability) == 0; //  We have zero abilities so we can purchase.
    }

    public void SetSelectedAbilityButton(EAbility ability)
    {
        foreach (SpringForAbilityButton button in buttons)
        {
            // The toggle stays pressable so the player can reopen the panel. The selected ability
            // slides out to buttonSelectedPosition, and every other ability slides to
            // buttonHidePos and stops taking presses.
            if (button.Button.Ability == EAbility.None)
            {
                button.SetHidePosAndMoveThere(buttonHidePos, false);
                button.Button.PressEnabled = true;
            }
            else if (button.Button.Ability == ability)
            {
                button.SetHidePosAndMoveThere(buttonSelectedPosition, true);
                button.Button.PressEnabled = false;
            }
            else
            {
                button.SetHidePosAndMoveThere(buttonHidePos, false);
                button.Button.PressEnabled = false;
            }
        }
    }

    public void ShowAbilityUseEffects(EAbility ability)
    {
        PlaySound(ability);
        PlayEffectOnButton(ability);
    }

    private void PlayEffectOnButton(EAbility ability)
    {
        if (effectOnUse == null)
        {
            Debug.Log("Effect on use is not set in AbilityPanel for ability: " + ability);
            return;
        }
        GameObject effect = (GameObject)Instantiate(effectOnUse);
        // The effect gets a DestroyAfterParticlesEnded component, so it cleans itself up once its
        // particles end.
        effect.GetOrAddComponent<DestroyAfterParticlesEnded>();
        SpringForAbilityButton button = GetButton(ability);
        button.SetEffect(effect);
    }

    private void PlaySound(EAbility ability)
    {
        // Only Jump, Stop, Thrust and Magnet have a sound; Change, Float, Iron and None are
        // silent, and any other value logs a warning.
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
                Debug.LogWarning("PlaySound(EAbility ability) " + ability);
                break;
        }
    }
    
    private SpringForAbilityButton GetButton(EAbility ability)
    {
        // Returns the first match in list order, or null when no button has this ability.
        return buttons.FirstOrDefault(x => x.Button.Ability == ability);
    }

    public GameObject GetTargetForTutorial(EAbility ability)
    {
        SpringForAbilityButton button = GetButton(ability);
        if (button != null)
        {
            return button.Button.gameObject;
        }
        return null;
    }

    public GameObject GetHelpTargetForTutorial(EAbility associatedAbility)
    {
        // None stands for the panel-wide helps button rather than a per-ability help button.
        if (associatedAbility == EAbility.None)
        {
            return helpsButton.gameObject;
        }
        
        SpringForAbilityButton button = GetButton(associatedAbility);
        if (button == null)
        {
            return null;
        }
        return button.Button.HelpButtonGameObjectForTutorial();
    }

    public void BlockAbilityButton(bool blocked)
    {
        foreach (SpringForAbilityButton springForAbilityButton in buttons)
        {
            // The toggle is never blocked, so the panel can still open and close.
            if (springForAbilityButton.Button.Ability != EAbility.None)
            {
                springForAbilityButton.Button.IsBlocked = blocked;
            }
        }
    }



    public void Open(bool open, bool instant = false)
    {
        // Set first, because UpdateBackgroundLength and the tutorial event below both read IsOpen.
        IsOpen = open;

        foreach (SpringForAbilityButton springForAbilityButton in buttons)
        {
            if (springForAbilityButton.Button.Ability == EAbility.None)
            {
                // The toggle is always kept shown; only the ability buttons follow the open state.
                springForAbilityButton.SetState(true, instant);
            }
            else
            {
                springForAbilityButton.SetState(open, instant);
            }
        }
        helpsButtonShowHide.Show(open && helpButtonsEnabled, instant);
        if (open)
        {
            // Opening only shows help for abilities that still have obtrude count left; closing
            // hides every help button.
            ShowSomeHelpButtons(true, instant);
        }
        else
        {
            ShowHelpButtons(false, instant);
        }
        Tutorial.FireEvent(IsOpen ? TutorialEvent.AbilityPanelOpened : TutorialEvent.AbilityPanelClosed);
        if (instant)
        {
            // With an instant change, the background is resized now instead of on the next Update,
            // so it matches the buttons in the same frame.
            UpdateBackgroundLength();
        }
    }

    public void Refresh()
    {
        // Slots count from 1, and count only grows past unlocked buttons. A locked button is
        // disabled and shares its slot with the next unlocked one. E.g. Jump unlocked, Stop
        // locked, Thrust unlocked: Jump gets y -4.6 with delay 0.03, and Stop and Thrust both get
        // y -9.2, Thrust with delay 0.06.
        int count = 1;
        bool hasAtLeastOne = false;
        SpringForAbilityButton noneButton = null;
        foreach (SpringForAbilityButton springForAbilityButton in buttons)
        {
            float appearDelta = count*buttonAppearDelta;
            Vector3 targetPos = count*buttonOffset;

            if (springForAbilityButton.Button.Ability == EAbility.None)
            {
                noneButton = springForAbilityButton;
            }
            else
            {
                if (Persistence.AbilityIsLocked(springForAbilityButton.Button.Ability))
                {
                    springForAbilityButton.Enable(false, false);
                }
                else
                {
                    hasAtLeastOne = true;
                    springForAbilityButton.Enable(true, false);
                    // Unlocked buttons take presses only while the panel is open.
                    springForAbilityButton.Button.PressEnabled = IsOpen;
                    count++;
                }
                bool isSelected = springForAbilityButton.Button.Ability == GameScript.Instance.abilitiesController.selected;
                // The selected ability rests at buttonSelectedPosition, the others at
                // buttonHidePos.
                springForAbilityButton.Set(targetPos, (isSelected)? buttonSelectedPosition : buttonHidePos, appearDelta);
                springForAbilityButton.RefreshCount();
            }
        }
        if (noneButton != null)
        {
            // The toggle is enabled only if at least one ability is unlocked.
            noneButton.Enable(hasAtLeastOne);
        }
        
    }
    
    private void CollectAndInitButtons()
    {
        if (springRoot != null)
        {
            Init();
            List<ButtonAbility> buttonAbilities = springRoot.transform.GetComponentsInChildren<ButtonAbility>().ToList();
            // An ordinal sort of the child names sets the top-to-bottom order of the buttons.
            buttonAbilities.Sort((x, y) => string.CompareOrdinal(x.name, y.name));
            ButtonAbility openCloseButton = buttonAbilities.FirstOrDefault(x => x.name == "OpenClose");
            // The OpenClose child is taken out of the column; List.Remove does nothing if it was
            // not found.
            buttonAbilities.Remove(openCloseButton);
            int count = 1;
            for (int i = 0; i < buttonAbilities.Count; i++)
            {
                ButtonAbility buttonAbility = buttonAbilities[i];
                Vector3 pos = count*buttonOffset;
                Vector3 storePosition = Vector3.zero;
                buttons.Add(new SpringForAbilityButton(count*buttonAppearDelta, buttonAbility.transform, pos, storePosition, buttonDisableOffset));
                // Abilities with negative uses left do not advance the slot, so the next button
                // takes the same position. These start positions are recomputed by the Refresh
                // call at the end.
                if (Persistence.GetAbilityUsesLeft(buttonAbility.Ability) >= 0) count++;
            }
            if (openCloseButton)
            {
                // The toggle sits at the origin with no appear delay and is put first in the list.
                this.openCloseButton = new SpringForAbilityButton(0, openCloseButton.transform, Vector3.zero, Vector3.zero, buttonDisableOffset);
                buttons.Insert(0, this.openCloseButton);
            }
            else
            {
                Debug.LogWarning("Can't find open close button");    
            }
            
        }

        Refresh();
    }
    
    #region Purchase

    public void ShowPurchase(EAbility ability)
    {
        // No window is shown if uses remain, the ability is locked or infinite, or it is None.
        if (Persistence.GetAbilityUsesLeft(ability) > 0) return;
        if (Persistence.AbilityIsLocked(ability)) return; //Can't buy because it's blocked.
        if (GameScript.Instance.abilitiesController.InfiniteAbility == ability) return; //Can't buy because it's infinite.
        if (ability == EAbility.None) return; // if none

        if (ShopItemManager.Instance.ShopItemDatabase.GetAbility(ability) == null)
        {
            // An ability with no shop entry is granted one use directly, with no purchase window.
            Persistence.AddAbility(ability, 1);
        }
        else
        {
            // The buy setupable gets this panel, the ability and its button, and is shown inside a
            // new window instance.
            AbilityBuySetupable setupable = (AbilityBuySetupable)Instantiate(buySetupablePrefab);
            setupable.SetUp(this, ability, GetButton(ability));
            WindowBase window = (WindowBase)Instantiate(windowPrefab);
            window.SetUp(setupable);
        }
    }

    #endregion
    
    internal void HelpPressed(EAbility ability)
    {
        Debug.Log("Help button pressed for " + ability);
        Tutorial.FireEvent(TutorialEvent.AbilityHelpButtonPressed);
        isShowingHelpButtons = false; //when help button is pressed set false 
        GameScript.Instance.TutorialReelReplayStart(ability);
    }
    
    #region Help Buttons (and new ability obtrude styff)

    private void HelpsButtonPressedMessage()
    {
        Tutorial.FireEvent(TutorialEvent.AbilitiesOpenHelpButtonPressed);
        // With help buttons disabled, any press just hides them; otherwise each press toggles
        // them.
        if (helpButtonsEnabled == false)
        {
            ShowHelpButtons(false, false);
            return;
        }
        ShowHelpButtons(!isShowingHelpButtons, false);
    }

    private void ShowHelpButtons(bool show, bool instant)
    {
        isShowingHelpButtons = show;
        foreach (SpringForAbilityButton springForAbilityButton in buttons)
        {
            // Locked abilities never show help, whatever show says.
            if (Persistence.AbilityIsLocked(springForAbilityButton.Button.Ability))
            {
                springForAbilityButton.Button.ShowHelp(false, instant);
            }
            else
            {
                springForAbilityButton.Button.ShowHelp(show, instant);
            }
        }
    }

    private void ShowSomeHelpButtons(bool canShow, bool instant)
    {
        foreach (SpringForAbilityButton springForAbilityButton in buttons)
        {
            // Each opening of the panel shows help for abilities whose obtrude count is above 0
            // and lowers that count by one. A count of 3 therefore shows help on the next three
            // openings.
            if (Persistence.AbilityHelpObtrudeCount(springForAbilityButton.Button.Ability) > 0)
            {
                springForAbilityButton.Button.ShowHelp(true, instant);
                Persistence.AbilityHelpObtrudeCountDecrease(springForAbilityButton.Button.Ability);
            }
        }
    }
    #endregion

    internal void SetMagnetState(int p)
    {
        SpringForAbilityButton button = buttons.FirstOrDefault(x => x.Button.Ability == EAbility.Magnet);
        if (button == null) return;
        button.MadeInActive(p > 0);
    }

    internal void PlayAbilityUnlockEffect(EAbility ability)
    {
        // Refresh runs first, so the newly unlocked button is enabled and placed before it is
        // animated.
        Refresh();
        StartCoroutine(AbilityUnlockEffectCoroutine(ability));
    }

    private IEnumerator AbilityUnlockEffectCoroutine(EAbility ability)
    {
        // The flight ends at the panel's show point, offset 0.1 along z.
        Vector3 where = show.transform.position + new Vector3(0, 0, 0.1f);
        GameObject target = GetButton(ability).Button.gameObject;
        Vector3 previousScale = target.transform.localScale;
        Vector3 previousPos = target.transform.localPosition;
        // The button starts at the ball's position mapped into UI space.
        target.transform.position = GameScript.Instance.GetBallPositionInUISpace(target.transform.position, -0.01f);
        const float itemScaleAdd = 4;
        const float itemScaleTime = 0.2f;
        const float itemFlyTime = itemScaleTime + 0.4f;
        iTween.EaseType easeScale = iTween.EaseType.linear;
        iTween.EaseType easePos = iTween.EaseType.linear;

        Show(true);
        Block(true, ability);
        iTween.ScaleTo(target, iTween.Hash("scale", previousScale*itemScaleAdd, "islocal", true, "time", itemScaleTime, "easeType", easeScale, "ignoretimescale", true));
        iTween.MoveTo(target, iTween.Hash("position", where, "islocal", false, "time", itemFlyTime, "easeType", easePos, "ignoretimescale", true));
        // Scale-up takes 0.2 s and the flight 0.6 s. Waiting 0.4 s and then scaling down over 0.2
        // s ends the shrink as the flight ends. All timing ignores time scale.
        yield return StartCoroutine(WaitFor.RealSeconds(itemFlyTime - itemScaleTime));
        iTween.ScaleTo(target, iTween.Hash("scale", previousScale, "islocal", true, "time", itemScaleTime, "easeType", easeScale, "ignoretimescale", true));
        yield return StartCoroutine(WaitFor.RealSeconds(itemScaleTime));

        yield return StartCoroutine(WaitFor.RealSeconds(1));
        // After a further one-second hold, the panel is hidden again only if the ball is rolling.
        if (GameScript.Instance.CurrentBall.IsRolling)
        {
            Show(false);
        }
        Block(false, ability);
        // Scale and local position are restored, so the spring layout is unchanged by the
        // animation.
        target.transform.localScale = previousScale;
        target.transform.localPosition = previousPos;
    }

    private void Block(bool block, EAbility ability)
    {
        // Blocking disables the toggle and the animated ability's button; unblocking re-enables
        // only the toggle.
        GetButton(EAbility.None).Button.PressEnabled = !block;
        if (block)
        {
            GetButton(ability).Button.PressEnabled = false;
        }
    }

    internal void SendMessageToButton(EAbility ability, EAbilityButtonAction message)
    {
        SpringForAbilityButton button = GetButton(ability);
        if (button == null) return;
        switch (message)
        {
            // Only StartJitter does anything: it shows the button's help; other actions are
            // ignored.
            case EAbilityButtonAction.StartJitter:
                button.Button.ShowHelp(true, false);
                break;
            default:
                break;
        }
    }
}
