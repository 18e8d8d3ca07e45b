/*
 * Legacy display animation for Switcher. Each SwitcherDisplayer stores the local off and on poses
 * of one child transform. It blends between them while a smoothed value moves toward the 0 or 1
 * chosen by Set.
 */
using UnityEngine;

public partial class Switcher {
    [System.Serializable]
    public class TransformParams {
        public Vector3 pos;
        public Quaternion rot;
        public Vector3 scale;

        public void SetTo(Transform t) {
            t.localPosition = pos;
            t.localRotation = rot;
            t.localScale = scale;
        }

        public void GetFrom(Transform t) {
            pos = t.localPosition;
            rot = t.localRotation;
            scale = t.localScale;
        }

        /// <summary>
        /// percent 0 gives this pose and 1 gives ones. Position and scale use Vector3.Slerp rather
        /// than a straight lerp.
        /// </summary>
        public void BlendTo(TransformParams ones, float percent, Transform t) {
            t.localPosition = Vector3.Slerp(pos, ones.pos, percent);
            t.localRotation = Quaternion.Slerp(rot, ones.rot, percent);
            t.localScale = Vector3.Slerp(scale, ones.scale, percent);
        }
    }

    [System.Serializable]
    public class SwitcherDisplayer {
        /// <summary>
        /// Both poses start as the current pose, so nothing moves until one of them is edited.
        /// </summary>
        public SwitcherDisplayer(Transform transform) {
            t = transform;

            off.GetFrom(t);
            on.GetFrom(t);
        }

        public Transform t;
        public TransformParams off = new TransformParams();
        public TransformParams on = new TransformParams();

        public FloatSmooth v = new FloatSmooth(1f);

        public void Update(float dt) {
            v.Update(dt);

            if(v.value != v.target || v.isFinishedNow)
                off.BlendTo(on, v.value, t);
        }

        public void Set(bool on) {
            v.target = on ? 1 : 0;
        }
    }
}
