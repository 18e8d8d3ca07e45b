using UnityEngine;

/// <summary>
/// One prize of a chest, drawn when it is made and granted by Give: coins, uses of a random unlocked
/// ability, or a random item of the current tier's collection.
/// </summary>
class Reward
{
    public enum EType
    {
        Coins,
        Ability,
        CollectionItem,
    }

    public EType Type { get; private set; }
    public int Amount { get; private set; }
    public EAbility AbilityType { get; private set; }
    public int Tier { get; private set; }
    public int Item { get; private set; }

    private Reward(EType type, int amount)
    {
        Type = type;
        Amount = amount;
        AbilityType = EAbility.None;
    }

    public static Reward Coins(int amount)
    {
        return new Reward(EType.Coins, amount);
    }

    public static Reward Ability(int count)
    {
        Reward reward = new Reward(EType.Ability, count);
        reward.AbilityType = Persistence.RandomUnlockedAbility();
        return reward;
    }

    public static Reward CollectionItem()
    {
        Reward reward = new Reward(EType.CollectionItem, 1);
        reward.Tier = GameScript.Instance.ActiveLevelInfo.tierIndex;
        reward.Item = Random.Range(0, AppConfig.NUM_COLLECTION_ITEMS_IN_COLLECTION);
        return reward;
    }

    public void Give()
    {
        switch (Type)
        {
            case EType.Coins:
                Persistence.AddMoney(Amount);
                break;
            case EType.Ability:
                Persistence.AddAbility(AbilityType, Amount);
                break;
            case EType.CollectionItem:
                Persistence.PickupCollectionItem(Tier, Item);
                break;
        }
    }
}
