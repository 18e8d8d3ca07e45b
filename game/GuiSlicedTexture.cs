/*
 * Builds a quad of width by height whose height and texture V range are cut to a clamped progress
 * value, so the texture shows only up to that fraction. Awake installs a quad from
 * MeshQuadCreater, and Create(float) then rewrites that mesh's vertices, UVs and triangles, so
 * Awake must run first.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter))]
public class GuiSlicedTexture : MonoBehaviour
{
    MeshFilter meshFilter;
	
	
    void Awake()
    {
		meshFilter = GetComponent<MeshFilter>();
        meshFilter.mesh = MeshQuadCreater.Create(width, height);
    }
	
		
	[SerializeField]
	private float Percent;
	
	[SerializeField]
	float bottomOffset;
	[SerializeField]
	float topOffset;
	
	[SerializeField]
	float width = 10;
	[SerializeField]
	float height = 10;
	
	[ContextMenu("Create")]
	void Create() 
	{
		// Awake is called here so the mesh filter and its quad exist when this runs from the
		// editor context menu.
		Awake();
		Create(Percent);
	}

	
	public void Create(float progress) 
	{
		progress = Mathf.Clamp(progress, 0, 1);
		Percent = progress;
				
		// Progress is mapped into the band between the offsets, e.g. bottomOffset 0.1, topOffset
		// 0.2, progress 0.5 gives 0.1 + 0.5 * 0.7 = 0.45.
		progress = bottomOffset + progress * ( 1 - bottomOffset - topOffset);
		
		List<Vector3> verticies = new List<Vector3>();
		List<Vector2> uv = new List<Vector2>();
		List<int> triangles = new List<int>();
		
		verticies.Add(new Vector3(0,0));
		verticies.Add(new Vector3(0,height * progress));
		verticies.Add(new Vector3(width,0));
		verticies.Add( new Vector3(width,height * progress ) );
		
		uv.Add(new Vector2(0,0));
		uv.Add(new Vector2(0,progress));
		uv.Add(new Vector2(1,0));
		uv.Add(new Vector2(1,progress));
	
		// The triangles 0-1-2 and 3-2-1 together cover the quad.
		triangles.Add (0);
		triangles.Add (1);
		triangles.Add (2);
		triangles.Add (3);
		triangles.Add (2);
		triangles.Add (1);
		
		Mesh m = meshFilter.sharedMesh;
		m.vertices = verticies.ToArray();
		m.uv = uv.ToArray();
		m.triangles = triangles.ToArray();
		m.RecalculateBounds();
		meshFilter.mesh = m;
	}
}
