// Stand-in for the Unity engine (Collision, ContactPoint): what a contact message carries. Nothing is simulated,
// so the host and tests build them with the public constructors and send them (OnCollisionEnter, ...).
namespace UnityEngine
{
    public class Collision
    {
        readonly Collider m_Collider;
        readonly Vector3 m_RelativeVelocity;
        readonly ContactPoint[] m_Contacts;

        // Stand-in: a contact with `collider` (the other one), as the receiving object sees it.
        public Collision(Collider collider, Vector3 relativeVelocity, params ContactPoint[] contacts)
        {
            m_Collider = collider;
            m_RelativeVelocity = relativeVelocity;
            m_Contacts = contacts;
        }

        public Collider collider { get { return m_Collider; } }
        public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
        public Vector3 relativeVelocity { get { return m_RelativeVelocity; } }
        public ContactPoint[] contacts { get { return m_Contacts; } }

        public Transform transform
        {
            get
            {
                Rigidbody body = rigidbody;
                if (body != null) return body.transform;
                return m_Collider != null ? m_Collider.transform : null;
            }
        }

        public GameObject gameObject
        {
            get
            {
                Transform t = transform;
                return t != null ? t.gameObject : null;
            }
        }
    }

    public struct ContactPoint
    {
        Vector3 m_Point;
        Vector3 m_Normal;
        Collider m_OtherCollider;

        // Stand-in: made by the host and tests for the Collision they send.
        public ContactPoint(Vector3 point, Vector3 normal, Collider otherCollider)
        {
            m_Point = point;
            m_Normal = normal;
            m_OtherCollider = otherCollider;
        }

        public Vector3 point { get { return m_Point; } }
        public Vector3 normal { get { return m_Normal; } }
        public Collider otherCollider { get { return m_OtherCollider; } }
    }
}
