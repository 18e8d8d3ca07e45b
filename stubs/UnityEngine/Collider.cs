// Stand-in for the Unity engine (Collider, BoxCollider, SphereCollider, CapsuleCollider, MeshCollider): shapes
// placed by their transform, with world bounds and real ray and sphere casts against them; nothing is simulated.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        bool m_Enabled = true;
        bool m_IsTrigger;
        PhysicMaterial m_Material;
        [NonSerialized] bool ownsMaterial;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

        public Rigidbody attachedRigidbody { get { return owner == null ? null : GetComponentInParent<Rigidbody>(); } }

        public PhysicMaterial sharedMaterial
        {
            get { return m_Material; }
            set { m_Material = value; ownsMaterial = false; }
        }

        // The first read makes this collider its own copy of the shared material, as the engine does.
        public PhysicMaterial material
        {
            get
            {
                if (!ownsMaterial || m_Material == null)
                {
                    PhysicMaterial copy = m_Material != null ? Instantiate(m_Material) : new PhysicMaterial();
                    copy.name = (m_Material != null ? m_Material.name : "Default") + " (Instance)";
                    m_Material = copy;
                    ownsMaterial = true;
                }
                return m_Material;
            }
            set { m_Material = value; ownsMaterial = true; }
        }

        public Bounds bounds { get { return IsLive ? WorldBounds() : new Bounds(Vector3.zero, Vector3.zero); } }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            return IsLive && Physics.CastOne(this, ray.origin, ray.direction, 0f, maxDistance, out hitInfo);
        }

        internal bool IsLive { get { return owner != null && !destroyed && m_Enabled && owner.activeInHierarchy; } }

        internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }

        // The point of the shape nearest to p (p itself when inside).
        internal virtual Vector3 ClosestPointTo(Vector3 p) { return transform.position; }

        internal virtual bool Overlaps(Vector3 center, float radius)
        {
            return (ClosestPointTo(center) - center).sqrMagnitude <= radius * radius;
        }

        // Sweeps a sphere of radius r (a ray when 0) from o along the unit direction d. A shape the sphere
        // already overlaps at o is not hit. Gives the travelled distance and the surface normal.
        internal virtual bool Cast(Vector3 o, Vector3 d, float r, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            return false;
        }

        internal static float MaxAbs(float a, float b) { return Mathf.Max(Mathf.Abs(a), Mathf.Abs(b)); }
    }

    public class SphereCollider : Collider
    {
        Vector3 m_Center = Vector3.zero;
        float m_Radius = 0.5f;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public float radius { get { return m_Radius; } set { m_Radius = value; } }

        Vector3 WorldCenter { get { return transform.TransformPoint(m_Center); } }

        float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return m_Radius * Mathf.Max(MaxAbs(s.x, s.y), Mathf.Abs(s.z));
            }
        }

        internal override Bounds WorldBounds() { return new Bounds(WorldCenter, Vector3.one * (2f * WorldRadius)); }

        internal override Vector3 ClosestPointTo(Vector3 p)
        {
            Vector3 c = WorldCenter;
            float r = WorldRadius;
            Vector3 d = p - c;
            return d.sqrMagnitude <= r * r ? p : c + d.normalized * r;
        }

        internal override bool Cast(Vector3 o, Vector3 d, float r, out float distance, out Vector3 normal)
        {
            normal = Vector3.zero;
            Vector3 c = WorldCenter;
            if (!PhysicsGeometry.RaySphere(o, d, c, WorldRadius + r, out distance)) return false;
            normal = (o + d * distance - c).normalized;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        Vector3 m_Center = Vector3.zero;
        Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        Vector3 HalfExtents
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Vector3(Mathf.Abs(m_Size.x * s.x), Mathf.Abs(m_Size.y * s.y), Mathf.Abs(m_Size.z * s.z)) * 0.5f;
            }
        }

        internal override Bounds WorldBounds()
        {
            Quaternion q = transform.rotation;
            Vector3 h = HalfExtents;
            Vector3 ax = q * new Vector3(h.x, 0f, 0f), ay = q * new Vector3(0f, h.y, 0f), az = q * new Vector3(0f, 0f, h.z);
            Vector3 e = new Vector3(
                Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
                Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
                Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
            return new Bounds(transform.TransformPoint(m_Center), e * 2f);
        }

        internal override Vector3 ClosestPointTo(Vector3 p)
        {
            Quaternion q = transform.rotation;
            Vector3 c = transform.TransformPoint(m_Center);
            return c + q * PhysicsGeometry.Clamp(Quaternion.Inverse(q) * (p - c), HalfExtents);
        }

        // The swept sphere meets the box grown by r: three boxes each grown along one axis, and a capsule
        // round each of the twelve edges.
        internal override bool Cast(Vector3 o, Vector3 d, float r, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            if (Overlaps(o, r)) return false;
            Quaternion q = transform.rotation;
            Vector3 c = transform.TransformPoint(m_Center);
            Vector3 lo = Quaternion.Inverse(q) * (o - c), ld = Quaternion.Inverse(q) * d;
            Vector3 h = HalfExtents;
            float best = float.PositiveInfinity, t;
            for (int axis = 0; axis < 3; axis++)
            {
                Vector3 grown = h;
                grown[axis] += r;
                if (PhysicsGeometry.RayBox(lo, ld, grown, out t) && t < best) best = t;
            }
            if (r > 0f)
            {
                for (int axis = 0; axis < 3; axis++)
                {
                    int u = (axis + 1) % 3, v = (axis + 2) % 3;
                    for (int corner = 0; corner < 4; corner++)
                    {
                        Vector3 a = Vector3.zero;
                        a[u] = (corner & 1) == 0 ? -h[u] : h[u];
                        a[v] = (corner & 2) == 0 ? -h[v] : h[v];
                        Vector3 b = a;
                        a[axis] = -h[axis];
                        b[axis] = h[axis];
                        if (PhysicsGeometry.RayCapsule(lo, ld, a, b, r, out t) && t < best) best = t;
                    }
                }
            }
            if (float.IsPositiveInfinity(best)) return false;
            distance = best;
            normal = q * PhysicsGeometry.BoxNormal(lo + ld * best, h);
            return true;
        }
    }

    public class CapsuleCollider : Collider
    {
        /// <summary>
        /// This stub gives the capsule's centre no public accessor, whereas Unity's CapsuleCollider
        /// exposes it as center.
        /// </summary>
        Vector3 m_Center = Vector3.zero;
        float m_Radius = 0.5f;
        float m_Height = 2f;
        int m_Direction = 1;

        public float radius { get { return m_Radius; } set { m_Radius = value; } }
        public float height { get { return m_Height; } set { m_Height = value; } }
        public int direction { get { return m_Direction; } set { m_Direction = value; } }

        // The segment between the centres of the two end spheres, and their radius, in world space.
        void WorldShape(out Vector3 a, out Vector3 b, out float r)
        {
            Vector3 s = transform.lossyScale;
            int axis = Mathf.Clamp(m_Direction, 0, 2);
            r = m_Radius * MaxAbs(s[(axis + 1) % 3], s[(axis + 2) % 3]);
            float half = Mathf.Max(0f, m_Height * Mathf.Abs(s[axis]) * 0.5f - r);
            Vector3 unit = Vector3.zero;
            unit[axis] = 1f;
            Vector3 dir = transform.rotation * unit;
            Vector3 c = transform.TransformPoint(m_Center);
            a = c - dir * half;
            b = c + dir * half;
        }

        internal override Bounds WorldBounds()
        {
            Vector3 a, b;
            float r;
            WorldShape(out a, out b, out r);
            Bounds result = new Bounds();
            result.SetMinMax(Vector3.Min(a, b) - Vector3.one * r, Vector3.Max(a, b) + Vector3.one * r);
            return result;
        }

        internal override Vector3 ClosestPointTo(Vector3 p)
        {
            Vector3 a, b;
            float r;
            WorldShape(out a, out b, out r);
            Vector3 q = PhysicsGeometry.ClosestOnSegment(p, a, b);
            Vector3 d = p - q;
            return d.sqrMagnitude <= r * r ? p : q + d.normalized * r;
        }

        internal override bool Cast(Vector3 o, Vector3 d, float r, out float distance, out Vector3 normal)
        {
            normal = Vector3.zero;
            Vector3 a, b;
            float radius;
            WorldShape(out a, out b, out radius);
            distance = 0f;
            if ((PhysicsGeometry.ClosestOnSegment(o, a, b) - o).sqrMagnitude <= (radius + r) * (radius + r)) return false;
            if (!PhysicsGeometry.RayCapsule(o, d, a, b, radius + r, out distance)) return false;
            Vector3 p = o + d * distance;
            normal = (p - PhysicsGeometry.ClosestOnSegment(p, a, b)).normalized;
            return true;
        }
    }

    public class MeshCollider : Collider
    {
        Mesh m_Mesh;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }

        // The mesh's triangles in world space, three corners each; empty without a mesh.
        Vector3[] WorldTriangles()
        {
            if (m_Mesh == null) return new Vector3[0];
            Vector3[] vertices = m_Mesh.vertices;
            int[] triangles = m_Mesh.triangles;
            if (vertices == null || triangles == null) return new Vector3[0];
            Vector3[] world = new Vector3[triangles.Length - triangles.Length % 3];
            for (int i = 0; i < world.Length; i++) world[i] = transform.TransformPoint(vertices[triangles[i]]);
            return world;
        }

        internal override Bounds WorldBounds()
        {
            Vector3[] tris = WorldTriangles();
            if (tris.Length == 0) return new Bounds(transform.position, Vector3.zero);
            Bounds result = new Bounds(tris[0], Vector3.zero);
            foreach (Vector3 p in tris) result.Encapsulate(p);
            return result;
        }

        internal override Vector3 ClosestPointTo(Vector3 p)
        {
            Vector3[] tris = WorldTriangles();
            Vector3 best = transform.position;
            float bestSqr = float.PositiveInfinity;
            for (int i = 0; i < tris.Length; i += 3)
            {
                Vector3 q = PhysicsGeometry.ClosestOnTriangle(p, tris[i], tris[i + 1], tris[i + 2]);
                float sqr = (q - p).sqrMagnitude;
                if (sqr < bestSqr)
                {
                    bestSqr = sqr;
                    best = q;
                }
            }
            return best;
        }

        // Only the front faces (clockwise seen from the ray) are hit, as for the engine's mesh colliders.
        internal override bool Cast(Vector3 o, Vector3 d, float r, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            if (r > 0f && Overlaps(o, r)) return false;
            Vector3[] tris = WorldTriangles();
            float best = float.PositiveInfinity, t;
            for (int i = 0; i < tris.Length; i += 3)
            {
                Vector3 a = tris[i], b = tris[i + 1], c = tris[i + 2];
                Vector3 n = Vector3.Cross(b - a, c - a).normalized;
                if (n == Vector3.zero || Vector3.Dot(n, d) >= 0f) continue;
                Vector3 lift = n * r;
                if (PhysicsGeometry.RayTriangle(o, d, a + lift, b + lift, c + lift, out t) && t < best)
                {
                    best = t;
                    normal = n;
                }
                if (r <= 0f) continue;
                for (int e = 0; e < 3; e++)
                {
                    Vector3 p0 = tris[i + e], p1 = tris[i + (e + 1) % 3];
                    if (PhysicsGeometry.RayCapsule(o, d, p0, p1, r, out t) && t < best)
                    {
                        best = t;
                        Vector3 hit = o + d * t;
                        normal = (hit - PhysicsGeometry.ClosestOnSegment(hit, p0, p1)).normalized;
                    }
                }
            }
            if (float.IsPositiveInfinity(best)) return false;
            distance = best;
            return true;
        }
    }
}
