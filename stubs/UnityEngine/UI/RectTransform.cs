// Stand-in for UnityEngine.RectTransform, RectOffset and RectTransformUtility: anchors, size and pivot kept as numbers, rect computed from them.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        Vector2 anchorMinValue = new Vector2(0.5f, 0.5f), anchorMaxValue = new Vector2(0.5f, 0.5f);
        Vector2 sizeDeltaValue = new Vector2(100f, 100f), pivotValue = new Vector2(0.5f, 0.5f);

        Vector2 ParentSize()
        {
            var p = parent as RectTransform;
            return p == null ? Vector2.zero : p.rect.size;
        }
        // Position of this pivot's anchor reference point in the parent's local space.
        Vector2 AnchorReference()
        {
            var p = parent as RectTransform;
            if (p == null) return Vector2.zero;
            var r = p.rect;
            return new Vector2(r.x + Mathf.LerpUnclamped(anchorMinValue.x, anchorMaxValue.x, pivotValue.x) * r.width,
                               r.y + Mathf.LerpUnclamped(anchorMinValue.y, anchorMaxValue.y, pivotValue.y) * r.height);
        }
        // Changes a layout value while anchoredPosition (of this and of child rects) stays as it was, as the engine keeps it.
        void Keep(System.Action change)
        {
            var own = anchoredPosition;
            var kids = children.OfType<RectTransform>().Select(c => new KeyValuePair<RectTransform, Vector2>(c, c.anchoredPosition)).ToList();
            change();
            anchoredPosition = own;
            foreach (var k in kids) k.Key.anchoredPosition = k.Value;
        }

        public Vector2 anchoredPosition
        {
            get { var r = AnchorReference(); return new Vector2(localPosition.x - r.x, localPosition.y - r.y); }
            set { var r = AnchorReference(); localPosition = new Vector3(value.x + r.x, value.y + r.y, localPosition.z); }
        }
        public Vector3 anchoredPosition3D
        {
            get { var a = anchoredPosition; return new Vector3(a.x, a.y, localPosition.z); }
            set { anchoredPosition = value; localPosition = new Vector3(localPosition.x, localPosition.y, value.z); }
        }
        public Vector2 anchorMin { get { return anchorMinValue; } set { Keep(() => anchorMinValue = value); } }
        public Vector2 anchorMax { get { return anchorMaxValue; } set { Keep(() => anchorMaxValue = value); } }
        public Vector2 sizeDelta { get { return sizeDeltaValue; } set { Keep(() => sizeDeltaValue = value); } }
        public Vector2 pivot { get { return pivotValue; } set { Keep(() => pivotValue = value); } }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set
            {
                var offset = value - offsetMin;
                sizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - pivot);
            }
        }
        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set
            {
                var offset = value - offsetMax;
                sizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, pivot);
            }
        }

        public Rect rect
        {
            get
            {
                var size = sizeDeltaValue + Vector2.Scale(anchorMaxValue - anchorMinValue, ParentSize());
                return new Rect(-pivotValue.x * size.x, -pivotValue.y * size.y, size.x, size.y);
            }
        }

    }

    [System.Serializable]
    public class RectOffset
    {
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
    }

    // Nothing is drawn, so there is no projection: a screen point is taken as a point on the canvas plane (overlay canvas).
    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) { return new Vector2(worldPoint.x, worldPoint.y); }
        /// <summary>
        /// Always true here, and the camera is ignored. Unity returns false when the ray through a
        /// camera's screen point misses the rect's plane.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
            return true;
        }
    }
}
