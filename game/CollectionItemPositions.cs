/*
 * Holds the candidate spawn slots for a level's collection item and passes them to
 * CollectionManager on Spawn. Awake registers this object as the static Instance. When no slots
 * are set in the inspector, it fills the list from its direct children sorted by name. Gizmos mark
 * each slot in the editor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CollectionItemPositions : MonoBehaviour
{
    public static CollectionItemPositions Instance { get; private set; }

    [SerializeField]
	private List<Transform> possibleTransforms; 

    [SerializeField]
    private GameObject tempObjectPrefab;

    void Awake()
    {
        CollectionItemPositions.Instance = this;
        if (this.possibleTransforms == null || this.possibleTransforms.Count == 0)
            GrabChilds();
    }
						
    public void Spawn(int tier, int level, int levelNumber)
    {
        CollectionManager.Instance.Init(tier, level, levelNumber, possibleTransforms.ToArray());
    }

    void OnDrawGizmos()
    {
        if (this.possibleTransforms != null)
            foreach (var t in this.possibleTransforms)
            {
                Gizmos.DrawIcon(t.position, "zz_icon_collection.png");
                Gizmos.DrawWireSphere(t.position, 0.25f);
            }
    }

    public void GrabChilds()
    {
        this.possibleTransforms.Clear();

        foreach (Transform t in transform)
            this.possibleTransforms.Add(t);
        
        // Ordinal comparison sorts character by character, so "Pos10" comes before "Pos2". Slot
        // indices stored by Persistence index into this order.
        this.possibleTransforms.Sort(ByName);       
    }

    int ByName(Transform x, Transform y)
    {
        return string.Compare(x.name, y.name, StringComparison.Ordinal);
    }
}
