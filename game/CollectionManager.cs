/*
 * Spawns one collection item for a level. It is a singleton kept across scene loads, and any
 * second copy destroys itself. Init gathers prefabs from every description whose level range
 * covers levelNumber and picks one at random. With some chance it swaps that prefab for
 * unknownItemPrefab while keeping the real tier and item numbers. The slot comes from
 * ChoseTransform, which prefers slot indices that Persistence has not recorded as picked on this
 * level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CollectionManager : MonoBehaviour 
{
	public static CollectionManager Instance;

	[Serializable]
	public class CollectionDescription
	{
		public GameObject[] prefabs;
        public int minLevel = 0;
        public int maxLevel;
	}
	
	[SerializeField]
	private List<CollectionDescription> collectionItemPrefabs;
    
    [SerializeField]
    private GameObject unknownItemPrefab;

	public void Awake()
	{
		if(Instance) 
		{ 
			// Destroy(this) removes only this component, not its game object.
			Destroy(this); 
			return; 
		}
		Instance = this;
		DontDestroyOnLoad(this);
	}

	public void OnDestroy()
	{
		if(Instance == this)
		{
			Instance = null;
		}
	}

    public void Init(int tier, int level, int levelNumber, Transform[] possibleTransforms)
    {
        List<int> possibleDescriptionIndices = new List<int>();
        for (int i = 0; i < collectionItemPrefabs.Count; ++i)
        {
            var description = collectionItemPrefabs[i];
            // Both bounds are inclusive: minLevel 1 and maxLevel 5 cover level numbers 1 to 5.
            if (levelNumber >= description.minLevel && levelNumber <= description.maxLevel)
            {
                possibleDescriptionIndices.Add(i);
            }
        }
        if (possibleDescriptionIndices.Count == 0)
        {
            // Only a warning; Init goes on and then finds no prefabs either.
            Debug.LogWarning("Can't chose collection item for this level: " + Text.LevelNumberString(tier, level, true));
        }

        List<GameObject> possiblePrefabs = new List<GameObject>();
        foreach (int i in possibleDescriptionIndices)
            possiblePrefabs.AddRange(collectionItemPrefabs[i].prefabs);
        
        if (possiblePrefabs.Count == 0)
        {
            Debug.LogWarning("Can't find item for this level: " + Text.LevelNumberString(tier, level, true));
        }
        else
        {
            GameObject prefab = possiblePrefabs[UnityEngine.Random.Range(0, possiblePrefabs.Count)];
            // Tier and item are read from the chosen prefab before any swap, so a hidden item
            // still records the real values. The prefab must carry a CollectionItem.
            CollectionItem item = prefab.GetComponent<CollectionItem>();
            int show_tier = item.tier;
            int show_item = item.item;

            bool isHide = false;
            // Range(0, 100) yields 0..99, and 31 of those values pass, so the item is hidden about
            // 31% of the time.
            if (UnityEngine.Random.Range(0, 100) <= 30)
            {
                prefab = unknownItemPrefab;
                isHide = true;
            }

            int chosenNumber;
            Transform possibleTransform = ChoseTransform(levelNumber, possibleTransforms, out chosenNumber);

            GameObject item_go = (GameObject)Instantiate(prefab, possibleTransform.position, prefab.transform.localRotation);
            item_go.transform.parent = possibleTransform;
            // Parenting to the slot and zeroing the local position places the item exactly on the
            // slot.
            item_go.transform.localPosition = Vector3.zero;

            Debug.Log("Item position: " + item_go.gameObject.Hierarchy() + " " + item_go.transform.position);

            // unknownItemPrefab must also carry a CollectionItem, since these fields are set on
            // whichever prefab was spawned.
            CollectionItem item_script = item_go.GetComponent<CollectionItem>();
            item_script.tier = show_tier;
            item_script.item = show_item;
            item_script.positionNumber = chosenNumber;
            item_script.isHide = isHide;
        }
    }

    private Transform ChoseTransform(int levelNumber, Transform[] possibleTransforms, out int chosenIndex)
    {
        var pickedItems = Persistence.CollectionItemPickedAt(levelNumber);
        // While some slots are unpicked, it picks among unpicked, non-null slots: with 4 slots and
        // {0, 2} picked, it chooses 1 or 3.
        if (pickedItems.Count < possibleTransforms.Count())
        {
            List<int> notPickedIndices = new List<int>();
            for (int i = 0; i < possibleTransforms.Length; ++i)
            {
                if (!pickedItems.Contains(i) && possibleTransforms[i] != null)
                {
                    notPickedIndices.Add(i);
                }
            }
            chosenIndex = notPickedIndices[UnityEngine.Random.Range(0, notPickedIndices.Count)];
        }
        else
        {
            // Once every slot is picked, any index can be chosen again.
            chosenIndex = UnityEngine.Random.Range(0, possibleTransforms.Length);
        }
        Debug.Log("Chosen index: " + chosenIndex);
        return possibleTransforms[chosenIndex];
    }
}
