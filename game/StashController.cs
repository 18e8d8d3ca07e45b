/*
 * Builds the stash list of up to three status elements (feather, item box, ability) and reveals
 * them one at a time. Populate creates only the requested elements, sets each one's yes/no status
 * and hides it; Run or RewindToEnd later activates them. The Clear override also drops the element
 * references.
 */
using UnityEngine;
using System.Collections;

class StashController : VisualListController {
	
	[SerializeField]
	private GameObject featherPrefab;
	[SerializeField]
	private GameObject itemPrefab;
	[SerializeField]
	private GameObject abilityPrefab;
	[SerializeField]
	private float switchTime = 1.5f;
	[SerializeField]
	private float pauseBeforeStart;
	
	private StashElement 	elementFeather;
	private StashElement 	elementItem;
	private StashElementAbility elementAbility;
	
	/// <summary>
	/// A null flag omits that element, while true or false sets its status. The ability is omitted
	/// for EAbility.Unused, and the StashElement on abilityPrefab must be a StashElementAbility,
	/// otherwise the cast yields null.
	/// </summary>
	public void Populate(bool? showFeather, bool? showBox, EAbility showAbility, bool abilityUsed){
		
		Clear();
		
		if(showFeather != null){
			elementFeather = InstantiateAndAdd(featherPrefab);
			elementFeather.Set((bool)showFeather);
			elementFeather.Hide();
		}
		
		if(showBox != null){
			elementItem = InstantiateAndAdd(itemPrefab);
			elementItem.Set((bool)showBox);
			elementItem.Hide();
		}

		if(showAbility != EAbility.Unused){
			elementAbility = InstantiateAndAdd(abilityPrefab) as StashElementAbility;
			elementAbility.Set(abilityUsed);
			elementAbility.SetAbility(showAbility);
			elementAbility.Hide();
		}
		
		SetItemsPositions();
	}
	
	private StashElement InstantiateAndAdd(GameObject prefab){
		return AddFromPrefab(prefab).GetComponent<StashElement>();
	}
	
	protected override void Clear() {
		base.Clear ();
		elementFeather = null;
		elementItem = null;
		elementAbility = null;
		
	}
	
	internal void RewindToEnd(){
		StopCoroutine("WaitAndShowStatus");
		foreach(GameObject item in items){
			var e = item.GetComponent<StashElement>();
			e.Show();
		}
	}
	
	internal IEnumerator Run(){
		yield return StartCoroutine(WaitAndShowStatus());
	}
	
	/// <summary>
	/// Each element appears switchTime after the previous one, and the coroutine also waits after
	/// the last. With two elements, pauseBeforeStart 1 and switchTime 1.5, they show at 1 s and 2.5
	/// s and the coroutine ends at 4 s.
	/// </summary>
	private IEnumerator WaitAndShowStatus(){
		yield return new WaitForSeconds(pauseBeforeStart);
		foreach(GameObject item in items){
			var e = item.GetComponent<StashElement>();
			e.Show();
			yield return new WaitForSeconds(switchTime);
		}
	}
}
