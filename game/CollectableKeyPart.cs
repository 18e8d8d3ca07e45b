/*
 * A pickup for one part of a skin key, where key is a skin ID looked up in ShopItemManager. On
 * start it deactivates itself if Persistence already marks this part as picked, puts the skin's
 * material on its renderer and registers with GameScript. Picking it plays a sound and reports to
 * GameScript. A load that reactivates a part that was inactive tells Persistence to undo the
 * pickup.
 */
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
public class CollectableKeyPart : PickupRotatingScript
{
	public string key;
	public int index = DEFAULT_INDEX;	//0, 1, 2, (-1 - if one)
	[SerializeField]
	private MeshRenderer meshRenderer;

	public const int DEFAULT_INDEX = -1;

	protected override void Awake()
	{
		base.Awake();

	}

	private void DisableIfAlreadyPickedUp()
	{
		if (Persistence.KeyPartIsPicked(this.key, this.index))
		{
			gameObject.SetActive(false);
		}
	}

	protected override void Start()
	{
		base.Start();

		DisableIfAlreadyPickedUp();

		LoadCorrespondingSkin(key);
		if (GameScript.Instance != null)
			GameScript.Instance.RegisterKeyPart(this);
		else
			Debug.Log("GameScript.Instance is null!");
	}

	private void LoadCorrespondingSkin(string key)
	{
		// Uses the inspector renderer if one is set, otherwise the first MeshRenderer found in the
		// object or its children.
		if (meshRenderer == null)
			meshRenderer = GetComponentInChildren<MeshRenderer>();

		if (meshRenderer == null)
		{
			Debug.LogWarning("Can't find MeshRenderer for CollectableKeyPart " + gameObject.Hierarchy(), this);
			return;
		}

		var material = GetSkinMaterial(key);
		if (material == null)
		{
			Debug.LogWarning("Can't find skin material for skin " + key, this);
			return;
		}

		meshRenderer.material = material;
	}

	Material GetSkinMaterial(string key)
	{
		var skin = ShopItemManager.FindSkinByID(key);
		if (skin == null)
		{
			Debug.LogWarning("skin == null for id = " + key, this);
			return null;
		}
		return skin.skinData.material;
	}

	protected override void Pickup()
	{
		base.Pickup();

		TierSoundBank.Play(EGameSound.CollectionItemPickup, 1f);	

		GameScript.Instance.OnPickupKeyPart(this);
	}

	protected override void ResetMe()
	{
		base.ResetMe();
		// After a reset restores the object, a part already recorded as picked is hidden again.
		DisableIfAlreadyPickedUp();
	}

	protected override void Load(ResetableObjectState s)
	{
		// Compares active state before and after the base load to detect a pickup being undone.
		bool activePrevious = gameObject.activeSelf;
		base.Load(s);
		bool activeCurrent = gameObject.activeSelf;
		if (!activePrevious && activeCurrent)
		{//была поднята, но сейчас загрузка сделала ее активной
			Persistence.KeyPartOnUndoPickup(key, index);
		}
	}
}
