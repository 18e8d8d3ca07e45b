/*
 * Shows a yes or a no icon, found by child name in Awake or OnEnable, to reflect a stored status.
 * Set stores the status and toggles the icons, HideStatus turns both off, and ShowStatus reapplies
 * the stored value; icons that were not found are skipped.
 */
using UnityEngine;

class StashElement : MonoBehaviour {
	
	[SerializeField]
	private string iconYesName = "yes";
	[SerializeField]
	private string iconNoName = "no";
	
	private GameObject iconYes;
	private GameObject iconNo;
	
	private bool status = false;
	
	private void Awake(){
		Init ();
	}
	
	private void OnEnable(){
		Init ();
	}
	
	private void Init(){
		if(iconYes == null)
			iconYes = gameObject.FindOrNull(iconYesName);
		if(iconNo == null)
			iconNo = gameObject.FindOrNull(iconNoName);
	}
	
	public void HideStatus(){
		if(iconYes != null) iconYes.SetActive(false);
		if(iconNo != null) iconNo.SetActive(false);
	}
	
	public void ShowStatus(){
		Set(status);
	}
	
	public void Hide(){
		gameObject.SetActive(false);
	}
	
	public void Show(){
		gameObject.SetActive(true);
	}
	
	public void Set(bool value){
		status = value;
		if(iconYes != null) iconYes.SetActive(value);
		if(iconNo != null) iconNo.SetActive(!value);
	}
}
