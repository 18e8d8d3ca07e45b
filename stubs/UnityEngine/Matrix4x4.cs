// Stand-in for the Unity engine (Matrix4x4): a real 4x4 transform matrix (TRS), column-major, column vectors.
namespace UnityEngine
{
    public struct Matrix4x4
    {
        public float m00;
        public float m10;
        public float m20;
        public float m30;
        public float m01;
        public float m11;
        public float m21;
        public float m31;
        public float m02;
        public float m12;
        public float m22;
        public float m32;
        public float m03;
        public float m13;
        public float m23;
        public float m33;

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Quaternion n = Quaternion.Normalized(q);
            float x = n.x, y = n.y, z = n.z, w = n.w;
            Matrix4x4 m = new Matrix4x4();
            m.m00 = (1f - 2f * (y * y + z * z)) * s.x;
            m.m10 = 2f * (x * y + z * w) * s.x;
            m.m20 = 2f * (x * z - y * w) * s.x;
            m.m01 = 2f * (x * y - z * w) * s.y;
            m.m11 = (1f - 2f * (x * x + z * z)) * s.y;
            m.m21 = 2f * (y * z + x * w) * s.y;
            m.m02 = 2f * (x * z + y * w) * s.z;
            m.m12 = 2f * (y * z - x * w) * s.z;
            m.m22 = (1f - 2f * (x * x + y * y)) * s.z;
            m.m03 = pos.x;
            m.m13 = pos.y;
            m.m23 = pos.z;
            m.m33 = 1f;
            return m;
        }
    }
}
