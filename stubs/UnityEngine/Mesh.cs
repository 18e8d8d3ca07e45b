// Stand-in for the Unity engine (Mesh, MeshFilter): mesh data in plain arrays, with real bounds and normals.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] meshVertices = new Vector3[0];
        Vector3[] meshNormals = new Vector3[0];
        Vector2[] meshUv = new Vector2[0];
        List<int[]> subMeshes = new List<int[]> { new int[0] };
        Bounds meshBounds;

        public Mesh() { name = string.Empty; }

        // Like the engine, reads hand out copies and writes keep copies.
        public Vector3[] vertices { get { return (Vector3[])meshVertices.Clone(); } set { meshVertices = Copy(value); } }
        public Vector3[] normals { get { return (Vector3[])meshNormals.Clone(); } set { meshNormals = Copy(value); } }
        public Vector2[] uv { get { return (Vector2[])meshUv.Clone(); } set { meshUv = Copy(value); } }

        public int[] triangles
        {
            get
            {
                List<int> all = new List<int>();
                foreach (int[] t in subMeshes) all.AddRange(t);
                return all.ToArray();
            }
            // Unity rejects an index array whose length is not a multiple of three, or that points
            // past the vertices, and recalculates bounds after a valid assignment. This setter
            // keeps any array and leaves the bounds as they were, so call RecalculateBounds
            // yourself. A stray index only throws later, in RecalculateNormals.
            set
            {
                subMeshes = new List<int[]> { Copy(value) };
            }
        }

        public int subMeshCount
        {
            get { return subMeshes.Count; }
            set
            {
                int count = Math.Max(1, value);
                while (subMeshes.Count > count) subMeshes.RemoveAt(subMeshes.Count - 1);
                while (subMeshes.Count < count) subMeshes.Add(new int[0]);
            }
        }

        public void SetTriangles(int[] triangles, int submesh)
        {
            subMeshes[submesh] = Copy(triangles);
        }

        public Bounds bounds { get { return meshBounds; } set { meshBounds = value; } }

        public void RecalculateBounds()
        {
            if (meshVertices.Length == 0)
            {
                meshBounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Vector3 lo = meshVertices[0], hi = meshVertices[0];
            foreach (Vector3 v in meshVertices)
            {
                lo = Vector3.Min(lo, v);
                hi = Vector3.Max(hi, v);
            }
            meshBounds = new Bounds((lo + hi) * 0.5f, hi - lo);
        }

        // Each vertex gets the normalised sum of its triangles' (area-weighted) face normals.
        public void RecalculateNormals()
        {
            Vector3[] sum = new Vector3[meshVertices.Length];
            foreach (int[] t in subMeshes)
            {
                for (int i = 0; i + 2 < t.Length; i += 3)
                {
                    int a = t[i], b = t[i + 1], c = t[i + 2];
                    Vector3 n = Vector3.Cross(meshVertices[b] - meshVertices[a], meshVertices[c] - meshVertices[a]);
                    sum[a] += n;
                    sum[b] += n;
                    sum[c] += n;
                }
            }
            for (int i = 0; i < sum.Length; i++) sum[i] = sum[i].normalized;
            meshNormals = sum;
        }

        public void Clear()
        {
            meshVertices = new Vector3[0];
            meshNormals = new Vector3[0];
            meshUv = new Vector2[0];
            subMeshes = new List<int[]> { new int[0] };
            meshBounds = new Bounds(Vector3.zero, Vector3.zero);
        }

        static T[] Copy<T>(T[] source) { return source == null ? new T[0] : (T[])source.Clone(); }

        internal Mesh Duplicate()
        {
            Mesh copy = new Mesh();
            copy.name = name + " Instance";
            copy.meshVertices = (Vector3[])meshVertices.Clone();
            copy.meshNormals = (Vector3[])meshNormals.Clone();
            copy.meshUv = (Vector2[])meshUv.Clone();
            copy.subMeshes = new List<int[]>();
            foreach (int[] t in subMeshes) copy.subMeshes.Add((int[])t.Clone());
            copy.meshBounds = meshBounds;
            return copy;
        }
    }

    public sealed class MeshFilter : Component
    {
        Mesh shared;
        // The mesh that `mesh` made for this filter; a copied object makes its own again.
        [NonSerialized] Mesh instance;

        public Mesh sharedMesh { get { return shared; } set { shared = value; } }

        // Reading gives this filter its own copy of the shared mesh (a new empty mesh if there is none).
        public Mesh mesh
        {
            get
            {
                if (shared != null && ReferenceEquals(shared, instance)) return shared;
                instance = shared == null ? new Mesh() : shared.Duplicate();
                shared = instance;
                return instance;
            }
            set { shared = value; }
        }
    }
}
