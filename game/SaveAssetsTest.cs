/*
 * Context-menu action that renames the shared mesh of this object's SkinnedMeshRenderer to
 * meshName.
 */
using UnityEngine;

public class SaveAssetsTest : MonoBehaviour
{
	public string meshName;
	public string path;

	[ContextMenu ("Save Mesh")]
	public void AssetSave ()
	{
		Mesh mesh = GetComponent <SkinnedMeshRenderer> ().sharedMesh;
		mesh.name = meshName;
	}
}
