// Stand-in for UnityEngine.UI.Graphic, MaskableGraphic, Image, RawImage and Text: their values stored and returned, nothing drawn.
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Material m_Material;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public virtual Material material { get { return m_Material; } set { m_Material = value; } }
        public RectTransform rectTransform
        {
            get { var rt = transform as RectTransform; return rt != null ? rt : gameObject.AddComponent<RectTransform>(); }
        }
        public CanvasRenderer canvasRenderer
        {
            get { var cr = GetComponent<CanvasRenderer>(); return cr != null ? cr : gameObject.AddComponent<CanvasRenderer>(); }
        }

        public virtual void SetVerticesDirty() { }
        /// <summary>
        /// Image does not override this here, so it leaves the size alone; Unity's Image sizes its
        /// rect to the sprite.
        /// </summary>
        public virtual void SetNativeSize() { }
        protected virtual void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }

        // No tween runs: the renderer takes the target value at once.
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { canvasRenderer.SetAlpha(alpha); }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        [SerializeField] Sprite m_Sprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Type type { get; set; }
        public bool preserveAspect { get; set; }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        [SerializeField] Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);
        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
        public Rect uvRect { get { return m_UVRect; } set { m_UVRect = value; } }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; }

        // Nothing lays the glyphs out: rich-text tags dropped, an estimate of half the font size for an ASCII character, the full size otherwise.
        string[] Lines() { return Regex.Replace(m_Text, "<[^>]*>", "").Split('\n'); }
        public virtual float preferredWidth
        {
            get
            {
                float best = 0f;
                foreach (var line in Lines())
                {
                    float w = 0f;
                    foreach (var ch in line) w += ch < 128 ? fontSize * 0.5f : fontSize;
                    best = Mathf.Max(best, w);
                }
                return best;
            }
        }
    }
}
