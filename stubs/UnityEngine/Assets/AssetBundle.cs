// Stand-in for UnityEngine.AssetBundle and AssetBundleRequest: a bundle is a plain JSON file of named assets.
//
// Bundle file format (UTF-8 JSON, one document):
//   { "assets": [
//       { "name": "source_hash",   "type": "TextAsset", "text": "..." },            // or "base64": "..." for binary data
//       { "name": "assets/master/master_Weapon.asset",
//         "type": "Jalsato.Service.Noraneco.Master.Weapon",                          // full type name of a ScriptableObject
//         "fields": { "list": [ { "id": 1, "name": "..." } ] } },                    // its serialised fields (public, [SerializeField])
//       { "name": "AssetBundleManifest", "type": "AssetBundleManifest",
//         "bundles": { "master/master.unity3d": { "hash": "<32 hex>", "dependencies": [], "variant": false } } },
//       { "name": "some_prefab", "type": "GameObject" }                              // art: listed, loads as null
//   ] }
// - A requested name matches an entry's whole name, or its last path segment without extension, case-insensitively
//   ("master_weapon" and "Assets/.../master_Weapon.asset" both find the entry above). The loaded object's name is that segment.
// - Fields: numbers, strings, bools, enums (number or name), arrays and List<> of those, and nested plain classes/structs
//   as JSON objects; keys that are absent keep the field's initial value; references to other assets stay null.
// - Any other type (prefab, texture, sprite, audio, mesh, material, unknown) loads as null, as Unity gives for a missing asset.
//   A file that is not such a document is not a bundle: loading it gives a null bundle and logs an error, as Unity does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        class Entry { public string name; public JsonElement json; public bool made; public Object obj; }
        readonly List<Entry> entries = new List<Entry>();

        AssetBundle() { }

        /// <summary>Reads a bundle document, or returns null when data is not one.</summary>
        internal static AssetBundle Parse(byte[] data, string source)
        {
            if (data == null) return null;
            try
            {
                using (var doc = JsonDocument.Parse(data))
                {
                    JsonElement assets;
                    if (doc.RootElement.ValueKind != JsonValueKind.Object || !doc.RootElement.TryGetProperty("assets", out assets) || assets.ValueKind != JsonValueKind.Array)
                        return null;
                    var b = new AssetBundle { name = source == null ? "" : Path.GetFileName(source) };
                    foreach (var a in assets.EnumerateArray())
                    {
                        JsonElement n;
                        var name = a.ValueKind == JsonValueKind.Object && a.TryGetProperty("name", out n) && n.ValueKind == JsonValueKind.String ? n.GetString() : "";
                        b.entries.Add(new Entry { name = name, json = a.Clone() });
                    }
                    return b;
                }
            }
            catch (JsonException) { return null; }
        }

        /// <summary>True when data is a bundle document (checked off the main thread, before any object is made).</summary>
        internal static bool IsBundleData(byte[] data)
        {
            if (data == null) return false;
            try
            {
                using (var doc = JsonDocument.Parse(data))
                {
                    JsonElement assets;
                    return doc.RootElement.ValueKind == JsonValueKind.Object && doc.RootElement.TryGetProperty("assets", out assets) && assets.ValueKind == JsonValueKind.Array;
                }
            }
            catch (JsonException) { return false; }
        }

        /// <summary>Reads a bundle from bytes, checking the CRC-32 when crc is not 0; logs Unity's errors and returns null on failure.</summary>
        internal static AssetBundle FromBytes(byte[] data, uint crc, string source)
        {
            if (crc != 0)
            {
                var actual = Crc32.Compute(data);
                if (actual != crc)
                {
                    Debug.LogError(CrcMismatch(crc, actual, source));
                    return null;
                }
            }
            var b = Parse(data, source);
            if (b == null) Debug.LogError(NotABundle(source));
            return b;
        }
        internal static string CrcMismatch(uint expected, uint actual, string source)
        {
            return "CRC Mismatch. Provided " + expected + ", calculated " + actual + " from data. Will not load AssetBundle '" + source + "'";
        }
        internal static string NotABundle(string source)
        {
            return "The AssetBundle '" + source + "' can't be loaded because it was not built with the right version or build target.";
        }

        bool Usable()
        {
            if (!destroyed) return true;
            Debug.LogError("The AssetBundle '" + name + "' has been unloaded.");
            return false;
        }

        Object Make(Entry e)
        {
            if (!e.made) { e.obj = AssetJson.Create(e.json); e.made = true; }
            return e.obj != null && e.obj.destroyed ? null : e.obj;
        }

        public Object LoadAsset(string name, Type type)
        {
            if (name == null) throw new NullReferenceException("The input asset name cannot be null.");
            if (!Usable()) return null;
            foreach (var e in entries.Where(e => AssetJson.NameMatches(e.name, name)))
            {
                var o = Make(e);
                if (o != null && (type == null || type.IsInstanceOfType(o))) return o;
            }
            return null;
        }

        public Object[] LoadAssetWithSubAssets(string name, Type type)
        {
            var o = LoadAsset(name, type);
            return o == null ? new Object[0] : new[] { o };
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) { return LoadAssetAsync(name, typeof(T)); }
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            var o = LoadAsset(name, type);
            return new AssetBundleRequest(o, o == null ? new Object[0] : new[] { o });
        }
        public AssetBundleRequest LoadAssetWithSubAssetsAsync<T>(string name) { return LoadAssetWithSubAssetsAsync(name, typeof(T)); }
        public AssetBundleRequest LoadAssetWithSubAssetsAsync(string name, Type type)
        {
            var all = LoadAssetWithSubAssets(name, type);
            return new AssetBundleRequest(all.FirstOrDefault(), all);
        }

        /// <summary>Releases the bundle; with true it also destroys the objects loaded from it, with false they stay usable.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (destroyed) return;
            if (unloadAllLoadedObjects)
                foreach (var e in entries) if (e.obj != null) e.obj.DestroyNow();
            destroyed = true;
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        readonly Object assetValue;
        readonly Object[] allAssetsValue;
        internal AssetBundleRequest(Object asset, Object[] allAssets) { assetValue = asset; allAssetsValue = allAssets; }
        public Object asset { get { return assetValue; } }
        public Object[] allAssets { get { return allAssetsValue; } }
    }
}
