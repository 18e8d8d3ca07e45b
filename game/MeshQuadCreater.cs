using UnityEngine;

/// <summary>
/// Flat quads in the xy plane for meshes built in code: a plain one, or a bar whose two end caps keep
/// their width while the middle stretches (the texture's u from 0 to uv.x is the left cap, uv.y to 1
/// the right one).
/// </summary>
public static class MeshQuadCreater
{
	public enum EAlign
	{
		Left,
		Center
	}

	/// <summary>
	/// Vertices (0,0), (0,height), (width,0), (width,height) in this order, with the texture whole
	/// across them.
	/// </summary>
	public static Mesh Create(float width, float height)
	{
		Mesh mesh = new Mesh();
		mesh.vertices = new[] {
			new Vector3(0, 0),
			new Vector3(0, height),
			new Vector3(width, 0),
			new Vector3(width, height)
		};
		mesh.uv = new[] {
			new Vector2(0, 0),
			new Vector2(0, 1),
			new Vector2(1, 0),
			new Vector2(1, 1)
		};
		mesh.triangles = new[] { 0, 1, 2, 3, 2, 1 };
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		return mesh;
	}

	/// <summary>
	/// Three quads side by side: caps widthLastQuad wide at both ends and the middle between them, the
	/// whole bar width long (caps included). Centered, the bar runs from -width/2 to width/2.
	/// </summary>
	public static Mesh Create(float width, float widthLastQuad, float height, Vector2 uv, EAlign align)
	{
		float start = align == EAlign.Center ? -width / 2 : 0;
		float[] xs = { start, start + widthLastQuad, start + width - widthLastQuad, start + width };
		float[] us = { 0, uv.x, uv.y, 1 };

		Vector3[] vertices = new Vector3[8];
		Vector2[] uvs = new Vector2[8];
		for (int i = 0; i < 4; i++)
		{
			vertices[i * 2] = new Vector3(xs[i], 0);
			vertices[i * 2 + 1] = new Vector3(xs[i], height);
			uvs[i * 2] = new Vector2(us[i], 0);
			uvs[i * 2 + 1] = new Vector2(us[i], 1);
		}

		int[] triangles = new int[18];
		for (int q = 0; q < 3; q++)
		{
			int a = q * 2;
			triangles[q * 6] = a;
			triangles[q * 6 + 1] = a + 1;
			triangles[q * 6 + 2] = a + 2;
			triangles[q * 6 + 3] = a + 3;
			triangles[q * 6 + 4] = a + 2;
			triangles[q * 6 + 5] = a + 1;
		}

		Mesh mesh = new Mesh();
		mesh.vertices = vertices;
		mesh.uv = uvs;
		mesh.triangles = triangles;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		return mesh;
	}
}
