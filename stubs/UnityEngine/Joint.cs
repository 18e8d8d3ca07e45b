// Stand-in for the Unity engine (Joint, HingeJoint, JointMotor): joints hold their settings; nothing is simulated.
namespace UnityEngine
{
    public class Joint : Component
    {
    }

    public class HingeJoint : Joint
    {
        JointMotor m_Motor;

        public JointMotor motor { get { return m_Motor; } set { m_Motor = value; } }
    }

    public struct JointMotor
    {
        float m_TargetVelocity;

        public float targetVelocity { get { return m_TargetVelocity; } set { m_TargetVelocity = value; } }
    }
}
