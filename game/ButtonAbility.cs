using System.Globalization;
using UnityEngine;

/// <summary>
/// One button of the abilities panel. A tap tells the panel above it which ability was pressed
/// (None is the panel's open/close toggle); its help button asks the panel for the ability's help.
/// Shows how many uses are left. The open/close toggle has no count, help or marks, so those parts
/// are optional.
/// </summary>
public class ButtonAbility : ButtonScaledBase
{
    [SerializeField] private EAbility ability;
    [SerializeField] private TextMesh countLabel;
    [SerializeField] private ShowHideObject helpShowHide;
    [SerializeField] private ButtonMessage helpButton;
    [SerializeField] private GameObject selectedMark;
    [SerializeField] private GameObject activeMark;

    public EAbility Ability { get { return ability; } }

    /// <summary>
    /// A blocked button still takes the tap but does nothing with it.
    /// </summary>
    public bool IsBlocked { get; set; }

    private AbilitiesPanel panel;

    protected override void Awake()
    {
        base.Awake();
        panel = GetComponentInParent<AbilitiesPanel>();
    }

    protected override void Fire()
    {
        if (!isEnabled)
            return;
        base.Fire();
        if (IsBlocked)
            return;
        panel.OnAbilityButtonPressed(ability);
    }

    /// <summary>
    /// Sent by the help button.
    /// </summary>
    void HelpPressed()
    {
        panel.HelpPressed(ability);
    }

    public void ShowHelp(bool show, bool instant)
    {
        if (helpShowHide != null)
        {
            helpShowHide.Show(show, instant);
        }
    }

    public GameObject HelpButtonGameObjectForTutorial()
    {
        return helpButton != null ? helpButton.gameObject : null;
    }

    /// <summary>
    /// Locked abilities (a negative count) show no number.
    /// </summary>
    public void RefreshCount()
    {
        if (countLabel == null)
            return;
        int uses = Persistence.GetAbilityUsesLeft(ability);
        countLabel.text = uses < 0 ? string.Empty : uses.ToString(CultureInfo.InvariantCulture);
    }

    public void ShowSelected(bool selected)
    {
        if (selectedMark != null)
        {
            selectedMark.SetActive(selected);
        }
    }

    public void ShowActive(bool active)
    {
        if (activeMark != null)
        {
            activeMark.SetActive(active);
        }
    }
}
