/*
 * On Start, or from the context menu, gives the MeshRenderer its own copy of the shared material
 * with renderQueue set, which is 2005 by default.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(MeshRenderer))]
internal class MaterialRenderQueue : MonoBehaviour {

	MeshRenderer mr;

	[SerializeField]
	int renderQueue = 2005;

	// Use this for initialization
	void Start () {
		SetQueue();
	}

	[ContextMenu("Set Render Queue")]
	void SetQueue ()
	{
		if (mr == null)
		{
			mr = GetComponent<MeshRenderer>();
		}
		if (mr == null)
		{
			return;
		}

		// Copying first keeps the change off the shared material asset and off other renderers
		// that use it.
		var m = new Material(mr.sharedMaterial);
		Debug.Log("Setting render queue " + renderQueue + " on " + gameObject.Hierarchy());
		m.renderQueue = renderQueue;
		mr.material = m;
	}
}
