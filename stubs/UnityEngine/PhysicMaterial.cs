// Stand-in for the Unity engine (PhysicMaterial, PhysicMaterialCombine): the surface settings a collider holds.
namespace UnityEngine
{
    public enum PhysicMaterialCombine { Average = 0, Multiply = 1, Minimum = 2, Maximum = 3 }

    public class PhysicMaterial : Object
    {
        float m_DynamicFriction = 0.6f;
        float m_Bounciness;
        PhysicMaterialCombine m_FrictionCombine;
        PhysicMaterialCombine m_BounceCombine;

        public PhysicMaterial() { name = ""; }

        public float dynamicFriction { get { return m_DynamicFriction; } set { m_DynamicFriction = value; } }
        public float bounciness { get { return m_Bounciness; } set { m_Bounciness = value; } }
        public PhysicMaterialCombine frictionCombine { get { return m_FrictionCombine; } set { m_FrictionCombine = value; } }
        public PhysicMaterialCombine bounceCombine { get { return m_BounceCombine; } set { m_BounceCombine = value; } }
    }
}
