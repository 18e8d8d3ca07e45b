/*
 * Forwards a tutorial step's ability-panel command to the live abilities panel. The params
 * component names a target button and a message, and Init passes that pair to the panel's
 * SendMessageToButton. Reset and Activate do nothing, so all the work happens in Init.
 */
using UnityEngine;

internal class AbilityPanelControlTutorialAction : MonoBehaviour, ITutorialAction
{
    public void Reset()
    {
    }

    public void Activate()
    {
    }

    public void Init(TutorialActionParams tutorialActionParams)
    {
        // Params of any other type, or a missing game, GUI or panel, make Init return without
        // sending anything.
        var apcta = tutorialActionParams as AbilityPanelControlTutorialActionParams;
        if (apcta == null)
            return;

        if (GameScript.Instance == null)
            return;

        if (GameScript.Instance.Gui == null)
            return;

        var abilitiesPanel = GameScript.Instance.Gui.AbilitiesPanel;
        if (abilitiesPanel == null)
            return;

        abilitiesPanel.SendMessageToButton(apcta.targetButton, apcta.message);
    }
}

internal class AbilityPanelControlTutorialActionParams : TutorialActionParams
{
    [SerializeField]
    public EAbility targetButton;

    [SerializeField]
    public EAbilityButtonAction message;

    public override ITutorialAction RelatedAction
    {
        get { return Tutorial.GetAction<AbilityPanelControlTutorialAction>(); }
    }
}
