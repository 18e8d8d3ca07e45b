/*
 * Base for components that build a mesh from vertex, normal and UV arrays plus one triangle list
 * per submesh. FindMesh must run first so that mf is set. ReloadMesh builds a fresh Mesh, while
 * the Update methods push changed arrays into the existing one. SaveState snapshots copies of the
 * three arrays, and RestoreState writes them back once and then drops the snapshot.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(MeshFilter))]
class MeshGenerator : MonoBehaviour {

  protected MeshData savedState;

  protected List<int[]> triangles = new List<int[]>();

  protected Vector3[] vertexes;
  protected Vector3[] normals;
  protected Vector2[] uv;

  protected MeshFilter mf;

  protected void FindMesh() {
    mf = gameObject.GetOrAddComponent<MeshFilter>();
  }
	
  protected void UpdateVertexesAndNormals() {
    var mes = mf.mesh;
    mes.vertices = vertexes;
    mes.normals = normals;
    mes.RecalculateBounds();
  }

  protected void UpdateVertexesAndNormalsAndUv() {
    var mes = mf.mesh;
    mes.vertices = vertexes;
    mes.normals = normals;
    mes.uv = uv;
    mes.RecalculateBounds();
  }

  protected void UpdateUv() {
    var mes = mf.mesh;
    mes.uv = uv;
  }

  /// <summary>
  /// Needs all three arrays; if any is null it logs and keeps the earlier snapshot.
  /// </summary>
  public void SaveState() {
    if (vertexes == null) {
      Debug.Log("vertexes == null", gameObject);
      return;
    }
    if (normals == null) {
      Debug.Log("normals == null", gameObject);
      return;
    }
    if (uv == null) {
      Debug.Log("uv == null", gameObject);
      return;
    }
    savedState = new MeshData(vertexes, normals, uv);
  }
	
  public void RestoreState() {
    if (savedState == null) {
      return;
    }
    vertexes = savedState.vertexes;
    normals = savedState.normals;
    uv = savedState.uv;
    UpdateVertexesAndNormalsAndUv();
    // Clearing the snapshot makes a second RestoreState do nothing until SaveState runs again.
    savedState = null;
  }

  protected void ReloadMesh() {
    var mes = new Mesh();
    mes.vertices = vertexes;
    mes.normals = normals;
    mes.uv = uv;
    // Each entry of triangles becomes the submesh at the same index.
    mes.subMeshCount= triangles.Count;
    for (int i = 0; i < triangles.Count; i++) {
      mes.SetTriangles(triangles[i], i);
    }
    mes.RecalculateBounds();
    // The old mesh's data is cleared before the new mesh replaces it.
    if (mf.mesh != null) {
      mf.mesh.Clear();
    }
    mf.mesh = null;
    mf.mesh = mes;
  }

  internal class MeshData {
    public Vector3[] vertexes;
    public Vector3[] normals;
    public Vector2[] uv;
    public MeshData(Vector3[] vertexes, Vector3[] normals, Vector2[] uv) {
      // Clones keep later edits to the live arrays from changing the snapshot.
      this.vertexes = (Vector3[])vertexes.Clone();
      this.normals = (Vector3[])normals.Clone();
      this.uv = (Vector2[])uv.Clone();
    }
  }

}
