/*
 * Recycles PathDot instances: AddToPool deactivates a dot and queues it, and GetGameObject reuses
 * the oldest queued dot or instantiates the prefab when the queue is empty, then activates it.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameObjectsPool : MonoBehaviour {
	
	public PathDot prefab;
	LinkedList<PathDot> pool = new LinkedList<PathDot>();
	
	public GameObjectsPool(){

	}
	
	public void AddToPool(PathDot go){
		pool.AddLast(go);
		DeInit(go);
	}
	
	public PathDot GetGameObject(){
		PathDot item = null;
		if(pool.Count>0){
			// First in, first out: the dot pooled earliest is handed out first.
			item = pool.First.Value;
			pool.RemoveFirst();
		}else{
			item = (PathDot)Instantiate(prefab);
		}
		
		Init(item);
		return item;
	}
	
	void Init(PathDot go){
		go.gameObject.SetActive(true);
	}
	
	void DeInit(PathDot go){
		go.gameObject.SetActive(false);
	}
}
