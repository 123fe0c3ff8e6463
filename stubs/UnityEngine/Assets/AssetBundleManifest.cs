// Stand-in for UnityEngine.AssetBundleManifest: bundle names, hashes and dependencies read from the "bundles" object of a manifest asset.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public class AssetBundleManifest : Object
    {
        class Entry { public Hash128 hash; public string[] dependencies = new string[0]; public bool variant; }
        readonly Dictionary<string, Entry> bundles = new Dictionary<string, Entry>();
        readonly List<string> order = new List<string>();

        internal AssetBundleManifest(JsonElement json)
        {
            if (json.ValueKind != JsonValueKind.Object) return;
            foreach (var p in json.EnumerateObject())
            {
                var e = new Entry();
                JsonElement v;
                if (p.Value.TryGetProperty("hash", out v) && v.ValueKind == JsonValueKind.String) e.hash = Hash128.Parse(v.GetString());
                if (p.Value.TryGetProperty("dependencies", out v) && v.ValueKind == JsonValueKind.Array) e.dependencies = v.EnumerateArray().Select(x => x.GetString()).ToArray();
                if (p.Value.TryGetProperty("variant", out v)) e.variant = v.ValueKind == JsonValueKind.True;
                if (!bundles.ContainsKey(p.Name)) order.Add(p.Name);
                bundles[p.Name] = e;
            }
        }

        public string[] GetAllAssetBundlesWithVariant() { return order.Where(n => bundles[n].variant).ToArray(); }

        /// <summary>The bundle's hash; an invalid (zero) hash for a bundle the manifest does not list.</summary>
        public Hash128 GetAssetBundleHash(string assetBundleName)
        {
            Entry e;
            return assetBundleName != null && bundles.TryGetValue(assetBundleName, out e) ? e.hash : new Hash128();
        }

        public string[] GetDirectDependencies(string assetBundleName)
        {
            Entry e;
            return assetBundleName != null && bundles.TryGetValue(assetBundleName, out e) ? (string[])e.dependencies.Clone() : new string[0];
        }

        /// <summary>Every bundle the given one needs, directly or through others.</summary>
        public string[] GetAllDependencies(string assetBundleName)
        {
            var result = new List<string>();
            var stack = new Stack<string>(GetDirectDependencies(assetBundleName).Reverse());
            while (stack.Count > 0)
            {
                var d = stack.Pop();
                if (d == assetBundleName || result.Contains(d)) continue;
                result.Add(d);
                foreach (var x in GetDirectDependencies(d).Reverse()) stack.Push(x);
            }
            return result.ToArray();
        }
    }
}
