using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of a screen of UI (the in-game HUD, the finish window): the items it shows and hides together.
/// </summary>
class UIController : MonoBehaviour
{
	[SerializeField] protected List<GameObject> uiItems = new List<GameObject>();

	private bool visible = true;

	/// <summary>
	/// Items added before Start take the visibility the screen already has.
	/// </summary>
	protected virtual void Start()
	{
		SetVisible(visible);
	}

	public virtual void SetVisible(bool visible)
	{
		this.visible = visible;
		foreach (GameObject item in uiItems)
		{
			item.SetActive(visible);
		}
	}
}
