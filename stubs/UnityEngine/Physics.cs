// Stand-in for the Unity engine (Physics, RaycastHit): world settings and queries answered by real geometry
// against the live colliders, with layer masks; nothing is simulated, so no collision is there to ignore.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = -1;

        static Vector3 gravityValue;
        static float bounceThresholdValue;
        static float minPenetrationValue;

        static Physics()
        {
            Reset();
            Engine.ResetHooks.Add(Reset);
        }

        static void Reset()
        {
            gravityValue = new Vector3(0f, -9.81f, 0f);
            bounceThresholdValue = 2f;
            minPenetrationValue = 0.01f;
        }

        public static Vector3 gravity { get { return gravityValue; } set { gravityValue = value; } }
        public static float bounceThreshold { get { return bounceThresholdValue; } set { bounceThresholdValue = value; } }
        public static float minPenetrationForPenalty { get { return minPenetrationValue; } set { minPenetrationValue = value; } }

        public static void IgnoreCollision(Collider collider1, Collider collider2) { }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return CastAll(ray.origin, ray.direction, 0f, maxDistance, layerMask);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return CastAll(origin, direction, 0f, maxDistance, layerMask);
        }

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return SphereCast(ray.origin, radius, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] hits = CastAll(origin, direction, radius, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
            return hits.Length > 0;
        }

        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return CastAll(ray.origin, ray.direction, radius, maxDistance, layerMask);
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return CastAll(origin, direction, radius, maxDistance, layerMask);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in Candidates(layerMask))
                if (c.Overlaps(position, radius)) found.Add(c);
            return found.ToArray();
        }

        // The enabled colliders of active scene objects on a layer of the mask.
        static List<Collider> Candidates(int layerMask)
        {
            List<Collider> list = new List<Collider>();
            foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
            {
                Collider c = (Collider)o;
                if (c.IsLive && (layerMask & (1 << c.gameObject.layer)) != 0) list.Add(c);
            }
            return list;
        }

        static RaycastHit[] CastAll(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Candidates(layerMask))
            {
                RaycastHit hit;
                if (CastOne(c, origin, direction, radius, maxDistance, out hit)) hits.Add(hit);
            }
            // Unity returns the hits of RaycastAll and SphereCastAll in no set order, but here
            // they are sorted nearest first, so code that takes element 0 gets the closest hit,
            // which it would not always get in Unity.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        internal static bool CastOne(Collider c, Vector3 origin, Vector3 direction, float radius, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Vector3 d = direction.normalized;
            float distance;
            Vector3 normal;
            if (d == Vector3.zero || !c.Cast(origin, d, Mathf.Max(0f, radius), out distance, out normal) || distance > maxDistance) return false;
            hit = new RaycastHit(c, origin + d * distance - normal * radius, normal, distance);
            return true;
        }
    }

    public struct RaycastHit
    {
        Vector3 m_Point;
        Vector3 m_Normal;
        float m_Distance;
        Collider m_Collider;

        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            m_Collider = collider;
            m_Point = point;
            m_Normal = normal;
            m_Distance = distance;
        }

        public Vector3 point { get { return m_Point; } set { m_Point = value; } }
        public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
        public float distance { get { return m_Distance; } set { m_Distance = value; } }
        public Collider collider { get { return m_Collider; } }
        public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }

        public Transform transform
        {
            get
            {
                Rigidbody body = rigidbody;
                if (body != null) return body.transform;
                return m_Collider != null ? m_Collider.transform : null;
            }
        }
    }

    internal static class PhysicsGeometry
    {
        // Entry distance of a ray (unit d) into a sphere; none when the origin is inside.
        internal static bool RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t)
        {
            t = 0f;
            Vector3 m = o - c;
            float b = Vector3.Dot(m, d);
            float cc = Vector3.Dot(m, m) - r * r;
            if (cc <= 0f || b > 0f) return false;
            float disc = b * b - cc;
            if (disc < 0f) return false;
            t = -b - Mathf.Sqrt(disc);
            return true;
        }

        // Entry distance of a ray from outside into a capsule round the segment a-b.
        internal static bool RayCapsule(Vector3 o, Vector3 d, Vector3 a, Vector3 b, float r, out float t)
        {
            float best = float.PositiveInfinity;
            Vector3 ab = b - a, ao = o - a;
            float len2 = Vector3.Dot(ab, ab);
            if (len2 > 1e-12f)
            {
                float abd = Vector3.Dot(ab, d), abao = Vector3.Dot(ab, ao);
                float qa = len2 - abd * abd;
                float qb = len2 * Vector3.Dot(d, ao) - abao * abd;
                float qc = len2 * Vector3.Dot(ao, ao) - abao * abao - r * r * len2;
                float disc = qb * qb - qa * qc;
                if (qa > 1e-12f && disc >= 0f)
                {
                    float side = (-qb - Mathf.Sqrt(disc)) / qa;
                    float along = abao + side * abd;
                    if (side >= 0f && along >= 0f && along <= len2) best = side;
                }
            }
            float cap;
            if (RaySphere(o, d, a, r, out cap) && cap < best) best = cap;
            if (RaySphere(o, d, b, r, out cap) && cap < best) best = cap;
            t = best;
            return !float.IsPositiveInfinity(best);
        }

        // Entry distance of a ray from outside into the box of half extents h centred at the origin.
        internal static bool RayBox(Vector3 o, Vector3 d, Vector3 h, out float t)
        {
            float tmin = 0f, tmax = float.PositiveInfinity;
            t = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-12f)
                {
                    if (Mathf.Abs(o[i]) > h[i]) return false;
                    continue;
                }
                float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
                if (t1 > t2)
                {
                    float swap = t1;
                    t1 = t2;
                    t2 = swap;
                }
                tmin = Mathf.Max(tmin, t1);
                tmax = Mathf.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            t = tmin;
            return true;
        }

        // Hit-time ray and triangle (both faces).
        internal static bool RayTriangle(Vector3 o, Vector3 d, Vector3 a, Vector3 b, Vector3 c, out float t)
        {
            t = 0f;
            Vector3 e1 = b - a, e2 = c - a;
            Vector3 pv = Vector3.Cross(d, e2);
            float det = Vector3.Dot(e1, pv);
            if (Mathf.Abs(det) < 1e-12f) return false;
            float inv = 1f / det;
            Vector3 tv = o - a;
            float u = Vector3.Dot(tv, pv) * inv;
            if (u < 0f || u > 1f) return false;
            Vector3 qv = Vector3.Cross(tv, e1);
            float v = Vector3.Dot(d, qv) * inv;
            if (v < 0f || u + v > 1f) return false;
            t = Vector3.Dot(e2, qv) * inv;
            return t >= 0f;
        }

        internal static Vector3 Clamp(Vector3 p, Vector3 h)
        {
            return new Vector3(Mathf.Clamp(p.x, -h.x, h.x), Mathf.Clamp(p.y, -h.y, h.y), Mathf.Clamp(p.z, -h.z, h.z));
        }

        // Outward normal of a centred box (half extents h) at a point on or near its surface.
        internal static Vector3 BoxNormal(Vector3 p, Vector3 h)
        {
            Vector3 off = p - Clamp(p, h);
            if (off.sqrMagnitude > 1e-10f) return off.normalized;
            int axis = 0;
            for (int i = 1; i < 3; i++)
                if (Mathf.Abs(p[i]) - h[i] > Mathf.Abs(p[axis]) - h[axis]) axis = i;
            Vector3 n = Vector3.zero;
            n[axis] = p[axis] < 0f ? -1f : 1f;
            return n;
        }

        internal static Vector3 ClosestOnSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float len2 = Vector3.Dot(ab, ab);
            if (len2 <= 1e-12f) return a;
            return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2);
        }

        // Closest point of a triangle, by the region of the plane the point projects into.
        internal static Vector3 ClosestOnTriangle(Vector3 p, Vector3 a, Vector3 b, Vector3 c)
        {
            Vector3 ab = b - a, ac = c - a, ap = p - a;
            float d1 = Vector3.Dot(ab, ap), d2 = Vector3.Dot(ac, ap);
            if (d1 <= 0f && d2 <= 0f) return a;
            Vector3 bp = p - b;
            float d3 = Vector3.Dot(ab, bp), d4 = Vector3.Dot(ac, bp);
            if (d3 >= 0f && d4 <= d3) return b;
            float vc = d1 * d4 - d3 * d2;
            if (vc <= 0f && d1 >= 0f && d3 <= 0f) return a + ab * (d1 / (d1 - d3));
            Vector3 cp = p - c;
            float d5 = Vector3.Dot(ab, cp), d6 = Vector3.Dot(ac, cp);
            if (d6 >= 0f && d5 <= d6) return c;
            float vb = d5 * d2 - d1 * d6;
            if (vb <= 0f && d2 >= 0f && d6 <= 0f) return a + ac * (d2 / (d2 - d6));
            float va = d3 * d6 - d5 * d4;
            if (va <= 0f && d4 - d3 >= 0f && d5 - d6 >= 0f) return b + (c - b) * ((d4 - d3) / ((d4 - d3) + (d5 - d6)));
            float denom = 1f / (va + vb + vc);
            return a + ab * (vb * denom) + ac * (vc * denom);
        }
    }
}
