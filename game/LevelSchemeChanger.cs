/*
 * At play start, activates only the LevelScheme objects whose levelScheme matches this component's
 * and deactivates the rest. In edit mode, Start returns early. EnableComponents toggles
 * behaviours, renderers and colliders on an object and all its descendants.
 */
using UnityEngine;

[ExecuteInEditMode]
internal class LevelSchemeChanger : MonoBehaviour {
	Object[] objects;
	int lastScheme;
	public int levelScheme;
	// Use this for initialization
	void Start () {
		if (!Application.isPlaying)
		{
			return;
		}
		// FindObjectsOfType returns only active objects, so schemes that are already inactive are
		// never switched on here.
		objects = FindObjectsOfType(typeof(LevelScheme));
		foreach (Object obj in objects)
		{
			LevelScheme ls = (LevelScheme)obj;

			ls.gameObject.SetActive(ls.levelScheme == levelScheme);
		}

	}

	void EnableComponents (GameObject obj, bool enable)
	{
		var behaviours = obj.GetComponents<Behaviour>();
		foreach (Behaviour beh in behaviours)
		{
			beh.enabled = enable;
		}
		var renderers = obj.GetComponents<Renderer>();
		foreach (Renderer r in renderers)
		{
			r.enabled = enable;
		}
		var colliders = obj.GetComponents<Collider>();
		foreach (Collider c in colliders)
		{
			c.enabled = enable;
		}
		


		foreach (Transform child in obj.transform)
		{
			EnableComponents(child.gameObject, enable);
		}
	}
	
}
