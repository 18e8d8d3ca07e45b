// Stand-in for the Unity engine (Rigidbody and its enums): a body that holds its state; forces change its
// velocities at once (nothing is simulated), and position and rotation are the transform's.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, VelocityChange = 2, Acceleration = 5 }

    // The game only copies these from one body to another, so no value is named here.
    [Flags]
    public enum RigidbodyConstraints { }

    public enum RigidbodyInterpolation { }

    public enum CollisionDetectionMode { }

    public class Rigidbody : Component
    {
        [NonSerialized] Vector3 m_Velocity;
        [NonSerialized] Vector3 m_AngularVelocity;
        [NonSerialized] bool sleeping;
        float m_Mass = 1f;
        float m_Drag;
        float m_AngularDrag = 0.05f;
        bool m_UseGravity = true;
        bool m_IsKinematic;
        float m_SleepVelocity = 0.14f;
        RigidbodyConstraints m_Constraints;
        RigidbodyInterpolation m_Interpolation;
        CollisionDetectionMode m_CollisionDetection;

        public Vector3 velocity
        {
            get { return m_Velocity; }
            set
            {
                m_Velocity = value;
                if (value != Vector3.zero) sleeping = false;
            }
        }

        public Vector3 angularVelocity
        {
            get { return m_AngularVelocity; }
            set
            {
                m_AngularVelocity = value;
                if (value != Vector3.zero) sleeping = false;
            }
        }

        public float mass { get { return m_Mass; } set { m_Mass = value; } }
        public float drag { get { return m_Drag; } set { m_Drag = value; } }
        public float angularDrag { get { return m_AngularDrag; } set { m_AngularDrag = value; } }
        public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
        public float sleepVelocity { get { return m_SleepVelocity; } set { m_SleepVelocity = value; } }
        public RigidbodyConstraints constraints { get { return m_Constraints; } set { m_Constraints = value; } }
        public RigidbodyInterpolation interpolation { get { return m_Interpolation; } set { m_Interpolation = value; } }
        public CollisionDetectionMode collisionDetectionMode { get { return m_CollisionDetection; } set { m_CollisionDetection = value; } }

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        /// <summary>
        /// MovePosition and MoveRotation set the transform at once here; Unity applies them during
        /// the next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }

        // A body put to sleep is at rest until something wakes it.
        public void Sleep()
        {
            sleeping = true;
            m_Velocity = Vector3.zero;
            m_AngularVelocity = Vector3.zero;
        }

        public void WakeUp() { sleeping = false; }
        public bool IsSleeping() { return sleeping; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (m_IsKinematic) return;
            Vector3 change = Change(force, mode, m_Mass);
            if (change == Vector3.zero) return;
            m_Velocity += change;
            sleeping = false;
        }

        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            if (m_IsKinematic) return;
            Vector3 change = Change(torque, mode, 1f);
            if (mode == ForceMode.Force)
            {
                // Inertia here is that of a solid box over the colliders' world bounds, so it
                // changes as the body turns; Unity's inertiaTensor comes from the colliders'
                // shapes in the body's own axes.
                Vector3 inertia = Inertia();
                change = new Vector3(change.x / inertia.x, change.y / inertia.y, change.z / inertia.z);
            }
            if (change == Vector3.zero) return;
            m_AngularVelocity += change;
            sleeping = false;
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - transform.position, force), mode);
        }

        // The push of an explosion: away from its centre (lowered by upwardsModifier for the direction),
        // fading linearly to nothing at the radius; a radius of 0 means full force at any distance.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 center = transform.position;
            float distance = Vector3.Distance(center, explosionPosition);
            if (explosionRadius > 0f && distance > explosionRadius) return;
            Vector3 dir = (center - (explosionPosition - Vector3.up * upwardsModifier)).normalized;
            if (dir == Vector3.zero) dir = Vector3.up;
            float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            AddForce(dir * (explosionForce * falloff), mode);
        }

        static Vector3 Change(Vector3 amount, ForceMode mode, float massOrOne)
        {
            switch (mode)
            {
                case ForceMode.Force: return amount * (Time.fixedDeltaTime / massOrOne);
                case ForceMode.Acceleration: return amount * Time.fixedDeltaTime;
                default: return amount;
            }
        }

        // Moments of inertia of a solid box filling the body's colliders (a unit cube without any).
        Vector3 Inertia()
        {
            Vector3 size = Vector3.one;
            bool any = false;
            Bounds all = new Bounds();
            foreach (Collider c in GetComponentsInChildren<Collider>())
            {
                if (c.attachedRigidbody != this) continue;
                Bounds b = c.WorldBounds();
                if (any) all.Encapsulate(b);
                else all = b;
                any = true;
            }
            if (any && all.size.x > 0f && all.size.y > 0f && all.size.z > 0f) size = all.size;
            float k = m_Mass / 12f;
            return new Vector3(
                k * (size.y * size.y + size.z * size.z),
                k * (size.x * size.x + size.z * size.z),
                k * (size.x * size.x + size.y * size.y));
        }
    }
}
