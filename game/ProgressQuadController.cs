/*
 * Draws a loading bar from three quad meshes (back, border and progress line) and a label with the
 * level name and percent. OnEnable builds the meshes and places the line at the left edge of the
 * back. SetProgress rewrites the line's four vertices and UVs for the given fraction. Update
 * scrolls the line's texture every frame. Call Initialize before SetProgress so the label gets the
 * level name.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProgressQuadController : MonoBehaviour
{

    [SerializeField]
    private GameObject back;

    [SerializeField]
    private GameObject border;

    [SerializeField]
    private GameObject progressLine;

    [SerializeField]
    private TextMesh textMesh;

    [SerializeField]
    private Vector3 offsetCreateLoadLine;

    string levelName;

    MeshFilter backFilter;
    MeshFilter borderFilter;
    MeshFilter progressLineFilter;
    MeshRenderer progressLineRenderer;

    Vector3 cachedLoadLinePosition;

    [SerializeField]
    private float width = 20f;
    [SerializeField]
    private float height = 0.5f;
    [SerializeField]
    private float widthLastQuad = 0.5f;
    [SerializeField]
    private float speed = 1f;
    [SerializeField]
    private Vector2 uv = new Vector2(0.2f, 0.8f);

    private void Awake()
    {
        // Cached once so that each OnEnable places the line from the same origin instead of
        // shifting it again.
        cachedLoadLinePosition = progressLine.transform.position;
    }
    private void OnEnable()
    {
        backFilter = back.GetComponent<MeshFilter>();
        borderFilter = border.GetComponent<MeshFilter>();
        progressLineFilter = progressLine.GetComponent<MeshFilter>();
        progressLineRenderer = progressLine.GetComponent<MeshRenderer>();

        backFilter.mesh = MeshQuadCreater.Create(width, widthLastQuad, height, uv, MeshQuadCreater.EAlign.Center);
        borderFilter.mesh = MeshQuadCreater.Create(width, widthLastQuad, height, uv, MeshQuadCreater.EAlign.Center);
        progressLineFilter.mesh = MeshQuadCreater.Create(0, height - height / 6.5f);
        // Moving half the width to the left puts the line's start at the left edge of the centered
        // back quad.
        progressLine.transform.position = new Vector3(cachedLoadLinePosition.x - width / 2, cachedLoadLinePosition.y, cachedLoadLinePosition.z) + offsetCreateLoadLine;
    }

    private void Update()
    {
        MoveTexture(speed);
    }

    public void Initialize(string loadLevelName)
    {
        levelName = loadLevelName;
    }

    public void SetProgress(float progress)
    {
        progress = Mathf.Clamp(progress, 0, 1);
        List<Vector3> vertices = new List<Vector3>();
        List<Vector2> uvvs = new List<Vector2>();
        vertices.Add(Vector3.zero);
        vertices.Add(new Vector3(0, height - widthLastQuad / 5));
        // The bar length is at least 3% of the width, so the bar never collapses; width 20 and
        // progress 0.5 give 10 minus twice offsetCreateLoadLine.x.
        vertices.Add(new Vector3(width * Mathf.Clamp(progress, 0.03f, 1f) - 2 * offsetCreateLoadLine.x, 0));
        vertices.Add(new Vector3(width * Mathf.Clamp(progress, 0.03f, 1f) - 2 * offsetCreateLoadLine.x, height - height / 6.5f));

        uvvs.Add(Vector2.zero);
        uvvs.Add(Vector2.up);
        // U runs to bar length divided by bar height, so the texture keeps its proportions instead
        // of stretching: width 20, height 0.5 and progress 0.5 give u = 10 / 0.423 ≈ 23.6.
        uvvs.Add(new Vector2(width * Mathf.Clamp(progress, 0.03f, 1f) / (height - height / 6.5f), 0));
        uvvs.Add(new Vector2(width * Mathf.Clamp(progress, 0.03f, 1f) / (height - height / 6.5f), 1));

        progressLineFilter.mesh.vertices = vertices.ToArray();
        progressLineFilter.mesh.uv = uvvs.ToArray();
        // New bounds stop the resized bar from being culled using its old extents.
        progressLineFilter.mesh.RecalculateBounds();

        if (textMesh == null) return;

        // Truncates, so 0.456 shows as "45%".
        string procentString = ((int)(progress * 100)).ToString() + "%";
        Text.GetText(EText.LoadLevel_0_1).FormatText(textMesh, levelName, procentString);
    }

    /// <summary>
    /// Move a texture to create working eefect.
    /// </summary>
    /// <param name="offset">Offset.</param>
    private void MoveTexture(float offset)
    {
        if (progressLineRenderer == null)
            return;

        // The offset grows by speed on every frame, with no scaling by frame time.
        Vector2 startOffset = progressLineRenderer.material.GetTextureOffset("_MainTex");
        progressLineRenderer.material.SetTextureOffset("_MainTex", startOffset + new Vector2(offset, 0));
    }
}
