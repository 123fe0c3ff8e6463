// Stand-in for UnityEngine.Material: a table of shader properties, keywords and tags (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        Dictionary<int, object> props = new Dictionary<int, object>();
        HashSet<string> keywords = new HashSet<string>();
        Dictionary<string, string> tags = new Dictionary<string, string>();
        int renderQueueValue = -1;

        public Material(Shader shader) { this.shader = shader; name = shader == null ? "" : shader.name; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            props = new Dictionary<int, object>(source.props);
            keywords = new HashSet<string>(source.keywords);
            tags = new Dictionary<string, string>(source.tags);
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
        public void SetFloat(int nameID, float value) { props[nameID] = value; }
        public float GetFloat(string name) { return Get(Id(name), 0f); }
        public float GetFloat(int nameID) { return Get(nameID, 0f); }
        public void SetColor(string name, Color value) { props[Id(name)] = value; }
        public void SetColor(int nameID, Color value) { props[nameID] = value; }
        public Color GetColor(string name) { return Get(Id(name), default(Color)); }
        public Color GetColor(int nameID) { return Get(nameID, default(Color)); }
        public void SetVector(string name, Vector4 value) { props[Id(name)] = value; }
        public void SetVector(int nameID, Vector4 value) { props[nameID] = value; }
        public Vector4 GetVector(string name) { return Get(Id(name), default(Vector4)); }
        public Vector4 GetVector(int nameID) { return Get(nameID, default(Vector4)); }
        public void SetTexture(string name, Texture value) { props[Id(name)] = value; }
        public void SetTexture(int nameID, Texture value) { props[nameID] = value; }
        public Texture GetTexture(string name) { return Get<Texture>(Id(name), null); }
        public Texture GetTexture(int nameID) { return Get<Texture>(nameID, null); }
        public void SetTextureOffset(string name, Vector2 value) { props[Id(name + "_Offset")] = value; }
        public Vector2 GetTextureOffset(string name) { return Get(Id(name + "_Offset"), Vector2.zero); }

        public void EnableKeyword(string keyword) { keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return keywords.Contains(keyword); }

        public void SetOverrideTag(string tag, string val) { if (string.IsNullOrEmpty(val)) tags.Remove(tag); else tags[tag] = val; }
        public string GetTag(string tag, bool searchFallbacks, string defaultValue) { string v; return tags.TryGetValue(tag, out v) ? v : defaultValue; }
    }
}
