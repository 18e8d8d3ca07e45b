// Stand-in for the Unity engine (Renderer, MeshRenderer, SkinnedMeshRenderer): materials, bounds and visibility; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        bool isEnabled = true;
        bool lightProbes;
        Material[] sharedMats = new Material[0];
        // The copies that `material`/`materials` made for this renderer; a copied object makes its own again.
        [NonSerialized] List<Material> instances = new List<Material>();

        public bool enabled { get { return isEnabled; } set { isEnabled = value; } }

        public bool useLightProbes { get { return lightProbes; } set { lightProbes = value; } }

        public Material sharedMaterial
        {
            get { return sharedMats.Length > 0 ? sharedMats[0] : null; }
            set
            {
                if (sharedMats.Length == 0) sharedMats = new Material[1];
                sharedMats[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])sharedMats.Clone(); }
            set { sharedMats = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        public Material material
        {
            get { return sharedMats.Length > 0 ? Instance(0) : null; }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < sharedMats.Length; i++) Instance(i);
                return (Material[])sharedMats.Clone();
            }
            set { sharedMaterials = value; }
        }

        Material Instance(int index)
        {
            Material shared = sharedMats[index];
            if (shared == null) return null;
            foreach (Material own in instances)
                if (ReferenceEquals(own, shared)) return shared;
            Material copy = new Material(shared);
            copy.name = shared.name + " (Instance)";
            instances.Add(copy);
            sharedMats[index] = copy;
            return copy;
        }

        // The mesh the renderer shows, in its object's local space.
        internal virtual Mesh ShownMesh()
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            return filter != null ? filter.sharedMesh : null;
        }

        public Bounds bounds
        {
            get
            {
                Mesh mesh = ShownMesh();
                if (mesh == null) return new Bounds(transform.position, Vector3.zero);
                Bounds local = mesh.bounds;
                Vector3 min = local.min, max = local.max;
                Vector3 lo = Vector3.zero, hi = Vector3.zero;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
                    Vector3 p = transform.TransformPoint(corner);
                    lo = i == 0 ? p : Vector3.Min(lo, p);
                    hi = i == 0 ? p : Vector3.Max(hi, p);
                }
                return new Bounds((lo + hi) * 0.5f, hi - lo);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        Mesh mesh;

        public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }

        /// <summary>
        /// Bounds here come from this mesh as stored, placed only by the transform; Unity's
        /// SkinnedMeshRenderer bounds follow the skinned pose instead.
        /// </summary>
        internal override Mesh ShownMesh() { return mesh; }
    }
}
