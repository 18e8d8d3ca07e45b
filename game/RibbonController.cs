/*
 * Builds and plays a results ribbon. Populate clears the list and adds one element per enabled
 * stat in a fixed order: feathers, time, shots, superfeather, collection item. The Set methods
 * give each existing element its final value and coin score, and do nothing for elements that were
 * not populated. Run reveals the elements one by one, and after every wait it checks
 * shouldStopRibbon, which RewindToEnd sets before showing all elements fully.
 */
using UnityEngine;
using System.Collections;

class RibbonController : VisualListController {
	
	[SerializeField]
	private GameObject timeElementPrefab;
	[SerializeField]
	private GameObject feathersElementPrefab;
	[SerializeField]
	private GameObject shotsElementPrefab;
	[SerializeField]
	private GameObject superfeatherElementPrefab;
	[SerializeField]
	private GameObject collectionItemElementPrefab;
	[SerializeField]
	private float switchTime = 1.5f;
	[SerializeField]
	private float switchPauseBefore = 2.0f;
	[SerializeField]
	private Transform ribbonRoot;
	
	private bool shouldStopRibbon = false;
	
	private RibbonElement timeElement;
	private RibbonElement feathersElement;
	private RibbonElement shotsElement;
	private RibbonElement superfeatherElement;
	private RibbonElement collectionItemElement;
	
	public void Populate(bool showFeathers, bool showTime, bool showShots, bool showSuperfeather, bool showCollectionItem){
		Clear ();
		
		if(showFeathers){
			feathersElement = AddFromPrefab(feathersElementPrefab).GetComponent<RibbonElement>();
		}
		if(showTime){
			timeElement = AddFromPrefab(timeElementPrefab).GetComponent<RibbonElement>();
		}
		if(showShots){
			shotsElement = AddFromPrefab(shotsElementPrefab).GetComponent<RibbonElement>();
		}
		if(showSuperfeather){
			superfeatherElement = AddFromPrefab(superfeatherElementPrefab).GetComponent<RibbonElement>();
		}
		if(showCollectionItem){
			collectionItemElement = AddFromPrefab(collectionItemElementPrefab).GetComponent<RibbonElement>();
		}
		
		SetItemsPositions();
	}
	
	internal void RewindToEnd(){
		StopCoroutine("ShowRibbonCoroutine");
		shouldStopRibbon = true;
		SetRibbonToEnd();
	}
	
	internal Vector3 EndPos() {
		// World position of the slot just after the last item, from ItemPos(items.Count) in
		// ribbonRoot's local space.
		return ribbonRoot.transform.TransformPoint(ItemPos(items.Count));
	}
	
	internal void SetTime(int coins, float time){
		if(timeElement != null) {
			// From and to are the same, so the labels show the final value without counting up.
			timeElement.SetValue(time, time);	
			timeElement.SetScore(coins, coins);
		}
	}
	
	internal void SetFeathers(int coins, int feathersCollected, int feathersTotal){
		if(feathersElement != null){
			feathersElement.SetValue(feathersCollected, feathersCollected, feathersTotal);
			feathersElement.SetScore(coins, coins);
		}
	}
	
	internal void SetShots(int coins, int shotsLeft, int shotsTotal){
		if(shotsElement != null) {
			shotsElement.SetValue(shotsLeft, shotsLeft, shotsTotal);
			shotsElement.SetScore(coins, coins);
		}
	}
	internal void SetSuperfeather(int coins){
		if(superfeatherElement != null){
			superfeatherElement.SetScore(coins, coins);
		}
	}
	
	internal void SetCollectionItem(int coins){
		if(collectionItemElement != null){
			collectionItemElement.SetScore(coins, coins);
		}
	}
	
	internal void Hide(){
		foreach(GameObject item in items){
			if(item != null){
				item.SetActive(false);
			}
		}
	}
	
	internal IEnumerator Run(){
		Hide ();
		shouldStopRibbon = false;
		// Nothing plays when the list is empty or this object is inactive in the hierarchy,
		// because a coroutine cannot be started on an inactive object.
		if(items.Count > 0 && gameObject.activeInHierarchy){
			yield return StartCoroutine(ShowRibbonCoroutine(items));
		}
		else{
			yield break;
		}
	}
	
	/// <summary>
	/// Timeline per element: the value appears, switchTime later the score appears, and switchTime
	/// after that the next element starts. With 3 elements, a 2 s pause and 1.5 s switches, the
	/// last score shows at 2 + 2*3 + 1.5 = 9.5 s and the coroutine ends at 11 s.
	/// </summary>
	private IEnumerator ShowRibbonCoroutine(System.Collections.Generic.List<GameObject> sequence){
		yield return new WaitForSeconds(switchPauseBefore);
		// The stop flag is read only after each wait, so a rewind takes effect when the current
		// wait ends.
		if(shouldStopRibbon) yield break;
		
		for(int i = 0; i < sequence.Count; i++){
			sequence[i].SetActive(true);
			var e = sequence[i].GetComponent<RibbonElement>();
			e.Show(true, false);
			
			yield return new WaitForSeconds(switchTime);
			if(shouldStopRibbon) yield break;
			
			e.Show(true, true);
			
			yield return new WaitForSeconds(switchTime);
			if(shouldStopRibbon) yield break;
		}
	}
	
	private void SetRibbonToEnd(){
		for(int i = 0; i < items.Count; i++){
			items[i].SetActive(true);
			var e = items[i].GetComponent<RibbonElement>();
			e.Show(true, true);
			
		}
	}
}
