/*
 * A collection item pickup. On pickup it plays a sound and sends analytics with the tier, item,
 * slot and level. It then notifies GameScript, adds one to the collection-items achievement and
 * stores the pickup in Persistence. CollectionManager sets tier, item, positionNumber and isHide
 * after spawning the object.
 */
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
[AddComponentMenu("Gameplay/Collection Item")]
public class CollectionItem : PickupRotatingScript
{
	public int tier = 0;
	public int item = 0;
    public bool isHide = false;
    public int positionNumber = -1;

	protected override void Start()
	{
        base.Start();
	}

	protected override void Pickup()
	{       
		base.Pickup();
			
		TierSoundBank.Play(EGameSound.CollectionItemPickup, 1f);

        Statistics.Analytics.GetCollectionItem(tier, item, positionNumber, transform.position, GameScript.Instance.ActiveLevelInfo.tierIndex, GameScript.Instance.ActiveLevelInfo.levelIndex);

        GameScript.Instance.PickupCollectionItem(this);

        Achievement.Add(EAchievement.CollectionItems, 1f);
        // positionNumber is the slot index that CollectionManager later reads back to avoid slots
        // already used on this level.
        Persistence.PickupCollectionItem(tier, item, true, positionNumber, GameScript.Instance.LevelNumber);
	}
}
