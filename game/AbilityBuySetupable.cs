using UnityEngine;

/// <summary>
/// Contents of the window that the abilities panel opens for an ability with no uses left: the
/// ability's packs, bought with coins as in the shop. Closing it shows the new count on the panel.
/// </summary>
class AbilityBuySetupable : WindowSetupable
{
    [SerializeField]
    private PackAbilityUI pack;
    [SerializeField]
    private ButtonEvent buttonClose;

    private AbilitiesPanel panel;
    private SpringForAbilityButton button;

    public void SetUp(AbilitiesPanel panel, EAbility ability, SpringForAbilityButton button)
    {
        this.panel = panel;
        this.button = button;
        pack.Initialize(ShopItemManager.Instance.ShopItemDatabase.GetAbility(ability));
        buttonClose.OnButtonClicked += OnClose;
    }

    private void OnClose(ButtonEvent sender)
    {
        buttonClose.OnButtonClicked -= OnClose;
        panel.Refresh();
        button.RefreshCount();
        window.Hide();
    }
}
