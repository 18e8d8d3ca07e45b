using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A row of items under this object, laid out one itemOffset apart from the first at the local
/// origin.
/// </summary>
class VisualListController : MonoBehaviour {
	
	[SerializeField]
	protected Vector3 itemOffset = new Vector3(1f, 0f, 0f);
	
	protected List<GameObject> items = new List<GameObject>();
	
	/// <summary>
	/// Makes a copy of the prefab and adds it at the end of the list.
	/// </summary>
	protected GameObject AddFromPrefab(GameObject prefab){
		GameObject go = (GameObject)Instantiate(prefab);
		AddItem(go, items.Count);
		return go;
	}
	
	/// <summary>
	/// Puts an existing object into the list at index; call SetItemsPositions to lay it out.
	/// </summary>
	protected void AddItem(GameObject go, int index){
		go.transform.parent = transform;
		go.transform.localRotation = Quaternion.identity;
		items.Insert(index, go);
	}
	
	/// <summary>
	/// Destroys every item and empties the list.
	/// </summary>
	protected virtual void Clear(){
		foreach(GameObject item in items){
			if(item != null){
				Destroy(item);
			}
		}
		items.Clear();
	}
	
	protected void SetItemsPositions(){
		for(int i = 0; i < items.Count; i++){
			items[i].transform.localPosition = ItemPos(i);
		}
	}
	
	/// <summary>
	/// Local position of the item at index; ItemPos(items.Count) is where the next one would go.
	/// </summary>
	protected Vector3 ItemPos(int index){
		return itemOffset * index;
	}
}
