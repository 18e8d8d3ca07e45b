/*
 * Builds a unit quad and shrinks it along one axis to show a fill fraction. Create mesh makes the
 * quad and resets progress to 1. Setting Progress clamps the value to 0..1 and moves the far
 * edge's two vertices and UVs. It relies on the mesh having this quad's vertex order.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[ExecuteInEditMode]
public class MeshProgress : MonoBehaviour {

	public enum Side { Horizontal, Vertical};

	public Side side;
	MeshFilter mf;
	float progress = 1;

	Vector3[] vertices;
	Vector2[] uvs;
	Mesh mesh;
	readonly Vector3 right = new Vector3 (1,0,0);
	readonly Vector3 bottom = new Vector3 (0,1,0);
	readonly Vector2 uvRight = new Vector2 (1,0);
	readonly Vector2 uvBottom = new Vector2 (0,1);


	void InitMeshes ()
	{
		mf = GetComponent<MeshFilter>();

		mesh = mf.mesh;
		vertices = mesh.vertices;
		uvs = mesh.uv;
	}


	public float Progress
	{
		set {
			value = Mathf.Clamp01(value);
			// Near-equal values are ignored. The first real change runs InitMeshes to read the
			// vertex and UV arrays from the filter's mesh.
			if (Mathf.Abs(progress - value) < 1e-06f)
			{
				return;
			}
			progress = value;
			if (vertices == null)
			{
				InitMeshes();
			}
			if (side == Side.Horizontal)
			{
				// Vertices 2 and 3 form the right edge. For example, progress 0.5 puts them at x
				// 0.5 with UV u 0.5, so the texture is cropped rather than squashed.
				vertices[2] = right * progress;
				vertices[3] = right * progress + bottom;
				uvs[2] = uvRight * progress;
				uvs[3] = uvRight * progress + uvBottom;
			}
			else
			{
				vertices[1] = bottom * progress;
				vertices[3] = bottom * progress + right;
				uvs[1] = uvBottom * progress;
				uvs[3] = uvBottom * progress + uvRight;
			}
			mesh.vertices = vertices;
			mesh.uv = uvs;
			mf.mesh = mesh;
		}
	}
	
	[ContextMenu("Create mesh")]
	void CreateNewMesh ()
	{
		mf = GetComponent<MeshFilter>();
		mesh = CreateMesh();
		mf.mesh = mesh;
		progress = 1;
	}
	
	Mesh CreateMesh ()
	{
		var retVal = new Mesh();
		vertices = new Vector3[]
		{
			Vector3.zero, bottom, right, right + bottom
		};
		uvs =
		new Vector2[]
		{
			Vector2.zero, uvBottom, uvRight, uvRight + uvBottom
		};
		var triangles = new int[]
		{
			0, 1, 2,
			1, 3, 2
		};

		retVal.vertices = vertices;
		retVal.uv = uvs;
		retVal.triangles = triangles;
		retVal.RecalculateNormals();
		retVal.RecalculateBounds();
		return retVal;
	}
}
