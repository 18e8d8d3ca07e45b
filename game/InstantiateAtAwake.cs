/*
 * On Awake, spawns one copy of the prefab if one is set, optionally parenting it under this
 * object's transform.
 */
using UnityEngine;

internal class InstantiateAtAwake : MonoBehaviour {
	[SerializeField]
	GameObject prefab;
	[SerializeField]
	bool setAsParent;
	
	// Use this for initialization
	void Awake () {
		if (prefab == null)
		{
			return;
		}
		GameObject instance = Instantiate(prefab) as GameObject;
		if (setAsParent)
		{
			instance.transform.parent = transform;
		}
	}
	
}
