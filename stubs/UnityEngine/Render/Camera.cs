// Stand-in for UnityEngine.Camera: settings stored, point conversions as plain projection arithmetic; nothing is rendered.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        float? aspectValue;

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0f);
        public RenderTexture targetTexture { get; set; }
        public bool useOcclusionCulling { get; set; } = true;
        /// <summary>The viewport rectangle, in 0..1 of the target.</summary>
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        /// <summary>Width over height of the view, unless set.</summary>
        public float aspect { get { return aspectValue ?? (pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight); } set { aspectValue = value; } }
        public int pixelWidth { get { return (int)(TargetSize().x * rect.width); } }
        public int pixelHeight { get { return (int)(TargetSize().y * rect.height); } }
        Rect pixelRect { get { var s = TargetSize(); return new Rect(rect.x * s.x, rect.y * s.y, pixelWidth, pixelHeight); } }

        /// <summary>The screen size: the Screen stand-in's width and height when it has them (read by name, as it is
        /// written in its own file), else 1280x720. The host may replace this.</summary>
        public static Func<Vector2> screenSize = () =>
        {
            object w = ScreenValue("width"), h = ScreenValue("height");
            return w != null && h != null ? new Vector2(Convert.ToSingle(w), Convert.ToSingle(h)) : new Vector2(1280f, 720f);
        };
        static object ScreenValue(string member)
        {
            var t = typeof(Camera).Assembly.GetType("UnityEngine.Screen");
            var p = t == null ? null : t.GetProperty(member);
            if (p != null) return p.GetValue(null);
            var f = t == null ? null : t.GetField(member);
            return f == null ? null : f.GetValue(null);
        }
        Vector2 TargetSize() { return targetTexture != null ? new Vector2(targetTexture.width, targetTexture.height) : screenSize(); }

        static Camera[] Enabled() { return FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray(); }
        /// <summary>The first enabled camera tagged MainCamera, else the first enabled camera.</summary>
        public static Camera main
        {
            get { var all = Enabled(); return all.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? all.FirstOrDefault(); }
        }
        public static Camera[] allCameras { get { return Enabled(); } }

        /// <summary>
        /// Draws nothing here; Unity renders the camera's view.
        /// </summary>
        public void Render() { }

        // Half the view's extent at distance 1 (perspective) or in world units (orthographic).
        Vector2 HalfExtent(float z)
        {
            float h = orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(h * aspect, h);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var e = HalfExtent(local.z);
            float nx = e.x == 0f ? 0f : local.x / e.x, ny = e.y == 0f ? 0f : local.y / e.y;
            return new Vector3((nx + 1f) * 0.5f, (ny + 1f) * 0.5f, local.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var e = HalfExtent(position.z);
            var local = new Vector3((position.x * 2f - 1f) * e.x, (position.y * 2f - 1f) * e.y, position.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 ViewportToScreenPoint(Vector3 p) { var r = pixelRect; return new Vector3(r.x + p.x * r.width, r.y + p.y * r.height, p.z); }
        public Vector3 ScreenToViewportPoint(Vector3 p)
        {
            var r = pixelRect;
            return new Vector3(r.width == 0f ? 0f : (p.x - r.x) / r.width, r.height == 0f ? 0f : (p.y - r.y) / r.height, p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
    }
}
