/*
 * On Awake, statically batches the meshes under this object into combined geometry.
 */
using UnityEngine;

public class StaticCombiner : MonoBehaviour
{
	void Awake ()
	{
		StaticBatchingUtility.Combine (gameObject);
	}
}
