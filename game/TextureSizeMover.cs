/*
 * Sets each mesh vertex's UV to its world-space x and z times size, once in Awake and again every
 * frame while editMode is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class TextureSizeMover : MonoBehaviour
{
	[SerializeField]
	float size;

	[SerializeField]
	bool editMode;

	[ContextMenu("Change UV")]
	public void ChangeSizeUV() {
		MeshFilter meshFilter = GetComponent<MeshFilter>();
		// In play mode this edits the per-object mesh copy; in the editor it edits the shared mesh
		// asset.
		Mesh mesh = Application.isPlaying ? meshFilter.mesh : meshFilter.sharedMesh;
		List<Vector2> uvList = new List<Vector2>();
		Vector3[] vertices = mesh.vertices;
		for (int i = 0; i < mesh.uv.Length; i++) {
			Vector3 globalVertex = transform.TransformPoint(vertices[i]); 
			// E.g. a vertex at world (2, y, 3) with size 0.5 gets UV (1, 1.5).
			uvList.Add(size * new Vector2(globalVertex.x, globalVertex.z));
		}
		mesh.uv = uvList.ToArray();
		mesh.RecalculateBounds();
	}

	void Awake() {
		ChangeSizeUV();
	}

	void Update() {
		if (editMode)
			ChangeSizeUV();
	}
}
