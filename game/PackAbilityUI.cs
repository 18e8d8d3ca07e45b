/*
 * Shows the purchase options for one ability and the player's remaining uses of it. Initialize
 * binds each AbilityElement to a price from Profile, and clicks on elements come back to
 * ClickElement. A purchase takes a first tap to select an element and a second tap on the same
 * element to buy. A successful purchase adds uses in Persistence, reports to analytics, plays a
 * sound and particles, and animates the count from the saved old amount to the new one.
 */
using UnityEngine;
using System.Collections.Generic;

class PackAbilityUI : MonoBehaviour
{

    [SerializeField]
    protected List<AbilityElement> items;

    public List<AbilityElement> Items { get { return items; } }

    [SerializeField]
    protected TextMesh currentAbilityCount;

    [SerializeField]
    protected TextMesh abilityNameLabel;

    [SerializeField]
    protected GameObject particlesPrefab;

    [SerializeField]
    protected float timeIncrease = 0.7f;

    [SerializeField]
    protected float partilesLifeTime = 1f;

    /// <summary>
    /// Count before the latest purchase; RefreshTextSlow counts up from this value.
    /// </summary>
    private int lastAbilityAmount;

    internal ShopItem MyShopItem { get; private set; }
    private AbilityElement LastClickedElement { get; set; }

    public void Initialize(ShopItem item)
    {
        MyShopItem = item;

        Text.GetAbility(item.ability).SetText(abilityNameLabel);

        int listCount = Items.Count;
        bool locked = MyShopItem.isLocked();
        List<CostPerAmount> cpas = Profile.GetAbilityPrice(item.ability);
        // Only the first min(Items.Count, prices) elements are bound: with 3 prices and 2 elements
        // the third price is ignored, and elements beyond the price count keep their previous
        // setup.
        for (int i = 0; i < cpas.Count; i++)
        {
            if (listCount > i)
            {
                Items[i].OnClick = ClickElement;
                Items[i].Initialize(cpas[i], locked);
            }
        }

        RefreshAbilityCountTextFast();
        lastAbilityAmount = Persistence.GetAbilityUsesLeft(MyShopItem.ability);
    }

    private void RefreshTextSlow()
    {
        IncreasingLabel label = IncreasingLabel.CreateAt(currentAbilityCount);
        label.Set(lastAbilityAmount, Persistence.GetAbilityUsesLeft(MyShopItem.ability));
        label.Run(0f, timeIncrease);
    }

    private void CreateFX()
    {
        if (this.audio != null)
        {
            this.audio.Play();
        }

        GameObject pInstance = (GameObject)GameObject.Instantiate(particlesPrefab,
            currentAbilityCount.transform.position, particlesPrefab.transform.rotation);
        pInstance.SetActive(true);
        GameObject.Destroy(pInstance, partilesLifeTime);
    }

    private void RefreshAbilityCountTextFast()
    {
        // A negative stored count is shown as 0.
        currentAbilityCount.text = Mathf.Clamp(Persistence.GetAbilityUsesLeft(MyShopItem.ability), 0, int.MaxValue).ToString();
    }

    void CompletePurchase(AbilityElement element)
    {
        // Read before AddAbility so the count animation starts from the old amount.
        lastAbilityAmount = Persistence.GetAbilityUsesLeft(MyShopItem.ability);
        Persistence.AddAbility(MyShopItem.ability, (int)element.CostInfo.amount);
        Dictionary<int, float> dict = new Dictionary<int, float>();
        dict.Add(1, element.CostInfo.Cost);
        // The analytics id combines the item id with the bought amount, so each pack size gets its
        // own key.
        int key = (MyShopItem.uniqueIdentifier + element.CostInfo.amount.ToString()).GetHashCode();
        Statistics.Analytics.BuyObject(Statistics.Parameters.EObjectType.Ability, key, 1, dict);
        CreateFX();
        RefreshTextSlow();
    }

    private void ClickElement(AbilityElement element)
    {
        switch (element.State)
        {
            case AbilityElement.EAbilityElementState.Default:
                element.GoToState(AbilityElement.EAbilityElementState.Pressed);
                break;
            case AbilityElement.EAbilityElementState.Locked:
                return;
            case AbilityElement.EAbilityElementState.Pressed:
                // A tap on an element that is already pressed is the buy; if Purchase returns
                // false, nothing is added and the element stays pressed.
                bool purchaseResult = ShopItemManager.Purchase(null, element.CostInfo.Cost);

                if (purchaseResult)
                {
                    CompletePurchase(element);
                }

                break;
            default:
                return;
        }

        // Selecting a different element resets the previously pressed one to Default, so only one
        // element stays pressed.
        if (element == LastClickedElement)
            return;

        if (LastClickedElement != null)
        {
            LastClickedElement.GoToState(AbilityElement.EAbilityElementState.Default);
        }
        LastClickedElement = element;
    }

    private void InfoClick()
    {
        AbilityDescriptionCloud.InitAndShow(MyShopItem.ability);
    }
}
