// Stand-in for UnityEngine.Material: a table of shader properties (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        Dictionary<int, object> props = new Dictionary<int, object>();
        int renderQueueValue = -1;

        public Material(Shader shader) { this.shader = shader; name = shader == null ? "" : shader.name; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            props = new Dictionary<int, object>(source.props);
            renderQueueValue = source.renderQueueValue;
        }
        internal override Object CloneObject() { return new Material(this); }

        public Shader shader { get; set; }
        /// <summary>The queue set on the material, or the shader's when none is set (as Unity reports it).</summary>
        public int renderQueue
        {
            get { return renderQueueValue >= 0 ? renderQueueValue : shader != null ? shader.renderQueue : 2000; }
            set { renderQueueValue = value; }
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        static int Id(string name) { return Shader.PropertyToID(name); }
        T Get<T>(int id, T fallback) { object v; return props.TryGetValue(id, out v) && v is T ? (T)v : fallback; }

        /// <summary>True when the property has been given a value (there is no shader source to read it from).</summary>
        public bool HasProperty(string name) { return HasProperty(Id(name)); }
        public bool HasProperty(int nameID)
        {
            if (props.ContainsKey(nameID)) return true;
            var n = Shader.IDToName(nameID);
            return n != null && props.ContainsKey(Id(n + "_Offset"));
        }

        public void SetFloat(string name, float value) { props[Id(name)] = value; }
        public float GetFloat(string name) { return Get(Id(name), 0f); }
        public void SetColor(string name, Color value) { props[Id(name)] = value; }
        public Color GetColor(string name) { return Get(Id(name), default(Color)); }
        public void SetTexture(string name, Texture value) { props[Id(name)] = value; }
        public Texture GetTexture(string name) { return Get<Texture>(Id(name), null); }
        public void SetTextureOffset(string name, Vector2 value) { props[Id(name + "_Offset")] = value; }

        /// <summary>
        /// Keywords are not recorded here; Unity keeps them on the material.
        /// </summary>
        public void EnableKeyword(string keyword) { }
        public void DisableKeyword(string keyword) { }

        /// <summary>
        /// The tag is dropped here; Unity stores it for GetTag.
        /// </summary>
        public void SetOverrideTag(string tag, string val) { }
    }
}
