// Stand-in for the Unity engine (Camera): settings and real projection of points and rays; rendering draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        float fov = 60f;
        float near = 0.3f;
        // Whether the scene made the camera orthographic (the host or a test sets it with Engine.Set).
        bool ortho = false;
        float orthoSize = 5f;
        float aspectValue;
        bool aspectSet;
        int mask = -1;
        Color background = new Color(49f / 255f, 77f / 255f, 121f / 255f, 5f / 255f);
        Rect viewport = new Rect(0f, 0f, 1f, 1f);
        RenderTexture target;
        float[] cullDistances = new float[32];

        public float fieldOfView { get { return fov; } set { fov = value; } }
        public float orthographicSize { get { return orthoSize; } set { orthoSize = value; } }
        public int cullingMask { get { return mask; } set { mask = value; } }
        public Color backgroundColor { get { return background; } set { background = value; } }
        public RenderTexture targetTexture { get { return target; } set { target = value; } }

        public float[] layerCullDistances
        {
            get { return (float[])cullDistances.Clone(); }
            set { cullDistances = (float[])value.Clone(); }
        }

        // Width over height of the pixel rect, unless set.
        public float aspect
        {
            get
            {
                if (aspectSet) return aspectValue;
                Rect r = pixelRect;
                return r.height > 0f ? r.width / r.height : 1f;
            }
            set { aspectValue = value; aspectSet = true; }
        }

        // Normalised viewport on the target, clamped to 0..1.
        public Rect rect
        {
            get { return viewport; }
            set
            {
                float x0 = Mathf.Clamp01(value.xMin), y0 = Mathf.Clamp01(value.yMin);
                float x1 = Mathf.Clamp01(value.xMax), y1 = Mathf.Clamp01(value.yMax);
                viewport = new Rect(x0, y0, Mathf.Max(0f, x1 - x0), Mathf.Max(0f, y1 - y0));
            }
        }

        // The viewport in pixels of the target texture, or of the screen.
        public Rect pixelRect
        {
            get
            {
                float w = target != null ? target.width : Screen.width;
                float h = target != null ? target.height : Screen.height;
                return new Rect(viewport.x * w, viewport.y * h, viewport.width * w, viewport.height * h);
            }
            set
            {
                float w = target != null ? target.width : Screen.width;
                float h = target != null ? target.height : Screen.height;
                rect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h);
            }
        }

        public static Camera main
        {
            get
            {
                foreach (Object o in Engine.LiveObjectsOfType(typeof(Camera)))
                {
                    Camera c = (Camera)o;
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                }
                return null;
            }
        }

        public static Camera[] allCameras
        {
            get
            {
                List<Camera> list = new List<Camera>();
                foreach (Object o in Engine.LiveObjectsOfType(typeof(Camera)))
                    if (((Camera)o).enabled) list.Add((Camera)o);
                return list.ToArray();
            }
        }

        // Nothing is drawn.
        public void Render() { }

        // Takes over the other camera's settings, its transform's place and its layer.
        public void CopyFrom(Camera other)
        {
            fov = other.fov;
            near = other.near;
            ortho = other.ortho;
            orthoSize = other.orthoSize;
            aspectValue = other.aspectValue;
            aspectSet = other.aspectSet;
            mask = other.mask;
            background = other.background;
            viewport = other.viewport;
            target = other.target;
            cullDistances = (float[])other.cullDistances.Clone();
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
            gameObject.layer = other.gameObject.layer;
        }

        // Camera space: x right, y up, z forward along the camera's view (scale does not count).
        Vector3 ToCameraSpace(Vector3 world) { return Quaternion.Inverse(transform.rotation) * (world - transform.position); }
        Vector3 FromCameraSpace(Vector3 local) { return transform.position + transform.rotation * local; }

        // Half the view's height and width at one unit in front (perspective) or in world units (orthographic).
        float HalfHeight { get { return ortho ? orthoSize : Mathf.Tan(fov * 0.5f * Mathf.Deg2Rad); } }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = ToCameraSpace(position);
            float halfH = HalfHeight, halfW = halfH * aspect;
            float w = ortho ? 1f : p.z;
            if (w == 0f) w = 1e-7f;
            return new Vector3(0.5f + 0.5f * p.x / (halfW * w), 0.5f + 0.5f * p.y / (halfH * w), p.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfH = HalfHeight, halfW = halfH * aspect;
            float scale = ortho ? 1f : position.z;
            Vector3 local = new Vector3((2f * position.x - 1f) * halfW * scale, (2f * position.y - 1f) * halfH * scale, position.z);
            return FromCameraSpace(local);
        }

        /// <summary>
        /// Private in this stub, whereas Unity's ViewportToScreenPoint and ScreenToViewportPoint
        /// are public members of Camera.
        /// </summary>
        Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.width != 0f ? (position.x - r.x) / r.width : 0f, r.height != 0f ? (position.y - r.y) / r.height : 0f, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }

        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

        // From the near plane, through the point.
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, near));
            Vector3 direction = ortho ? transform.rotation * Vector3.forward : (origin - transform.position).normalized;
            return new Ray(origin, direction);
        }

        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
    }
}
