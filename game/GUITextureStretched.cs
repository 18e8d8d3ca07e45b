using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A textured panel built as a nine-slice quad: its corners keep their size (border in world
/// units, uvBorder of the texture) while the middle stretches to visibleSize (x width, y height).
/// pivot is the point of the panel at the transform, as a fraction of the size: (0, 0) is the
/// lower left corner, (0, 1) the upper left one.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter))]
public class GUITextureStretched : MonoBehaviour
{
    public Vector3 visibleSize = Vector3.one;

    [SerializeField]
    private float border = 0f;
    [SerializeField]
    private float uvBorder = 0f;
    [SerializeField]
    private Vector2 pivot = Vector2.zero;

    MeshFilter meshFilter;

    void Awake()
    {
        UpdateSize();
    }

    public float GetHeight()
    {
        return visibleSize.y;
    }

    public void SetHeight(float height)
    {
        visibleSize.y = height;
        UpdateSize();
    }

    public void SetWidth(float width)
    {
        visibleSize.x = width;
        UpdateSize();
    }

    /// <summary>
    /// Rebuilds the mesh for visibleSize. A side shorter than two borders shrinks its borders to
    /// half of it each.
    /// </summary>
    public void UpdateSize()
    {
        if (meshFilter == null)
        {
            meshFilter = GetComponent<MeshFilter>();
        }
        float width = Mathf.Max(0f, visibleSize.x);
        float height = Mathf.Max(0f, visibleSize.y);
        float bx = Mathf.Min(border, width / 2f);
        float by = Mathf.Min(border, height / 2f);

        float[] xs = { 0f, bx, width - bx, width };
        float[] ys = { 0f, by, height - by, height };
        float[] us = { 0f, uvBorder, 1f - uvBorder, 1f };
        Vector3 shift = new Vector3(pivot.x * width, pivot.y * height, 0f);

        List<Vector3> vertices = new List<Vector3>();
        List<Vector2> uv = new List<Vector2>();
        List<int> triangles = new List<int>();
        for (int row = 0; row < 4; row++)
        {
            for (int column = 0; column < 4; column++)
            {
                vertices.Add(new Vector3(xs[column], ys[row], 0f) - shift);
                uv.Add(new Vector2(us[column], us[row]));
            }
        }
        for (int row = 0; row < 3; row++)
        {
            for (int column = 0; column < 3; column++)
            {
                int corner = row * 4 + column;
                triangles.Add(corner);
                triangles.Add(corner + 4);
                triangles.Add(corner + 1);
                triangles.Add(corner + 5);
                triangles.Add(corner + 1);
                triangles.Add(corner + 4);
            }
        }

        Mesh mesh = meshFilter.sharedMesh;
        if (mesh == null)
        {
            mesh = new Mesh();
        }
        mesh.Clear();
        mesh.vertices = vertices.ToArray();
        mesh.uv = uv.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.RecalculateBounds();
        meshFilter.sharedMesh = mesh;
    }
}
