// Stand-in for UnityEngine.Shader: shaders by name and property ids (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> byName = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();

        Shader(string name) { this.name = name; }

        public int renderQueue { get { return 2000; } }

        /// <summary>The shader with that name (one object per name).</summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            Shader s;
            // Any name gives a shader here; Unity gives null for unknown names.
            if (!byName.TryGetValue(name, out s) || s.destroyed) byName[name] = s = new Shader(name);
            return s;
        }

        public static int PropertyToID(string name)
        {
            int id;
            if (!ids.TryGetValue(name, out id)) { id = ids.Count + 1; ids[name] = id; names[id] = name; }
            return id;
        }
        internal static string IDToName(int id) { string n; return names.TryGetValue(id, out n) ? n : null; }

        public static void EnableKeyword(string keyword) { }
        public static void DisableKeyword(string keyword) { }

        public static void SetGlobalTexture(string name, Texture value) { }

        public static void WarmupAllShaders() { }
    }
}
