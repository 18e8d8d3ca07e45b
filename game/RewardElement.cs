using System.Globalization;
using UnityEngine;

/// <summary>
/// Shows one reward in the chest window: the icon of its kind and the amount.
/// </summary>
class RewardElement : ShowHideObject
{
    [SerializeField] private TextMesh amountLabel;
    [SerializeField] private GameObject coinsIcon;
    [SerializeField] private GameObject abilityIcon;
    [SerializeField] private GameObject collectionItemIcon;

    public void HideInstant()
    {
        Show(false, true);
    }

    public void Set(Reward reward)
    {
        coinsIcon.SetActive(reward.Type == Reward.EType.Coins);
        abilityIcon.SetActive(reward.Type == Reward.EType.Ability);
        collectionItemIcon.SetActive(reward.Type == Reward.EType.CollectionItem);
        amountLabel.text = "+" + reward.Amount.ToString(CultureInfo.InvariantCulture);
    }
}
