// Stand-in for UnityEngine.Renderer and its kinds: materials (per-renderer copies as Unity makes them), sorting and flags; nothing is drawn.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] sharedMaterialsValue = new Material[0];
        bool[] instanced = new bool[0];

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;

        public Material sharedMaterial
        {
            get { return sharedMaterialsValue.Length > 0 ? sharedMaterialsValue[0] : null; }
            set
            {
                if (sharedMaterialsValue.Length == 0) { sharedMaterialsValue = new[] { value }; instanced = new bool[1]; return; }
                var m = (Material[])sharedMaterialsValue.Clone(); m[0] = value;
                var f = (bool[])instanced.Clone(); f[0] = false;
                sharedMaterialsValue = m; instanced = f;
            }
        }

        /// <summary>This renderer's own copy of the first material, made on first use (as Unity does).</summary>
        public Material material
        {
            get { return Instance(0); }
            set { sharedMaterial = value; }
        }

        internal override Component CloneFor(GameObject go)
        {
            var r = (Renderer)base.CloneFor(go);
            r.instanced = new bool[sharedMaterialsValue.Length];
            return r;
        }

        Material Instance(int i)
        {
            if (i >= sharedMaterialsValue.Length || sharedMaterialsValue[i] == null) return null;
            if (!instanced[i])
            {
                var src = sharedMaterialsValue[i];
                var copy = new Material(src);
                copy.name = src.name + " (Instance)";
                var m = (Material[])sharedMaterialsValue.Clone(); m[i] = copy;
                var f = (bool[])instanced.Clone(); f[i] = true;
                sharedMaterialsValue = m; instanced = f;
            }
            return sharedMaterialsValue[i];
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class LineRenderer : Renderer
    {
        public bool useWorldSpace { get; set; } = true;
        public int numPositions { get; set; }

        /// <summary>
        /// Positions are dropped in this stub; Unity stores them and draws the line through them.
        /// </summary>
        public void SetPosition(int index, Vector3 position) { }
        public void SetPositions(Vector3[] newPositions) { }
    }

    public class ParticleSystemRenderer : Renderer { }
}
