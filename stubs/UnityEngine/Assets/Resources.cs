// Stand-in for UnityEngine.Resources and ResourceRequest: reads real files under a Resources folder that a setting names.
// "path" (no extension) finds, case-insensitively, path.asset (one asset entry in the bundle format of AssetBundle.cs, or a
// whole bundle document whose first asset is taken) or a text file (.txt .json .bytes .csv .xml .html) as a TextAsset; a
// .json file that holds an asset entry gives that asset unless a TextAsset is asked for. Art (prefabs, sprites, textures,
// sounds) has no file here and loads as null, as Unity gives for a missing asset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>The Resources folder; when null, env UNITY_RESOURCES_PATH; when neither is set, every load gives null.</summary>
        public static string root;

        static readonly string[] extensions = { ".asset", ".txt", ".json", ".bytes", ".csv", ".xml", ".html" };
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static readonly Dictionary<string, Object> placed = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Not engine API: a test places at path an object that no file can hold (a prefab or mixer built in code);
        /// Load gives it before any file. null removes it.</summary>
        public static void Place(string path, Object asset) { if (asset == null) placed.Remove(path); else placed[path] = asset; }

        static string Root
        {
            get
            {
                var r = root ?? Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
                return string.IsNullOrEmpty(r) || !Directory.Exists(r) ? null : Path.GetFullPath(r);
            }
        }

        /// <summary>Finds a directory below root by path segments, ignoring case.</summary>
        static string FindDirectory(string rootDir, IEnumerable<string> segments)
        {
            var dir = rootDir;
            foreach (var seg in segments)
            {
                if (seg.Length == 0) continue;
                var exact = Path.Combine(dir, seg);
                if (Directory.Exists(exact)) { dir = exact; continue; }
                dir = Directory.EnumerateDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), seg, StringComparison.OrdinalIgnoreCase));
                if (dir == null) return null;
            }
            return dir;
        }

        static IEnumerable<string> FilesFor(string path)
        {
            var r = Root;
            if (r == null || string.IsNullOrEmpty(path)) return Enumerable.Empty<string>();
            var segs = path.Replace('\\', '/').Split('/');
            var dir = FindDirectory(r, segs.Take(segs.Length - 1));
            if (dir == null) return Enumerable.Empty<string>();
            var last = segs[segs.Length - 1];
            return Directory.EnumerateFiles(dir)
                .Where(f => string.Equals(Path.GetFileNameWithoutExtension(f), last, StringComparison.OrdinalIgnoreCase))
                .Where(f => extensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .OrderBy(f => Array.IndexOf(extensions, Path.GetExtension(f).ToLowerInvariant()));
        }

        static Object LoadFile(string file, Type type)
        {
            var ext = Path.GetExtension(file).ToLowerInvariant();
            bool asText = ext != ".asset" && (type == typeof(TextAsset) || ext != ".json" || !IsAssetEntry(file));
            var key = file + (asText ? "|text" : "|asset");
            Object o;
            if (loaded.TryGetValue(key, out o) && o) return o;
            if (asText)
                o = new TextAsset(File.ReadAllBytes(file));
            else
            {
                o = ReadAsset(file);
                if (o == null) return null;
            }
            if (string.IsNullOrEmpty(o.name)) o.name = Path.GetFileNameWithoutExtension(file);
            loaded[key] = o;
            return o;
        }

        static JsonElement? Entry(string file)
        {
            try
            {
                using (var doc = JsonDocument.Parse(File.ReadAllBytes(file)))
                {
                    var e = doc.RootElement;
                    if (e.ValueKind != JsonValueKind.Object) return null;
                    JsonElement assets;
                    if (e.TryGetProperty("assets", out assets) && assets.ValueKind == JsonValueKind.Array)
                        return assets.GetArrayLength() > 0 ? assets[0].Clone() : (JsonElement?)null;
                    return e.TryGetProperty("type", out assets) ? e.Clone() : (JsonElement?)null;
                }
            }
            catch (JsonException) { return null; }
        }
        static bool IsAssetEntry(string file) { return Entry(file).HasValue; }
        static Object ReadAsset(string file)
        {
            var e = Entry(file);
            return e.HasValue ? AssetJson.Create(e.Value) : null;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance)
        {
            var type = systemTypeInstance ?? typeof(Object);
            Object p;
            if (path != null && placed.TryGetValue(path, out p) && p && type.IsInstanceOfType(p)) return p;
            foreach (var f in FilesFor(path))
            {
                var o = LoadFile(f, type);
                if (o != null && type.IsInstanceOfType(o)) return o;
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
        /// <summary>Every asset of the type in the folder at path and its subfolders, or the asset at path when it names a file.</summary>
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var type = systemTypeInstance ?? typeof(Object);
            var r = Root;
            if (r == null || path == null) return new Object[0];
            var dir = FindDirectory(r, path.Replace('\\', '/').Split('/'));
            if (dir == null)
            {
                var one = Load(path, type);
                return one == null ? new Object[0] : new[] { one };
            }
            return Directory.EnumerateFiles(dir, "*", SearchOption.AllDirectories)
                .Where(f => extensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => LoadFile(f, type))
                .Where(o => o != null && type.IsInstanceOfType(o))
                .ToArray();
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest(Load(path, type)); }

        /// <summary>Unity frees unreferenced assets here; nothing is held that needs freeing, so the operation is done at once.</summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

        /// <summary>Drops the asset from memory: the next Load reads its file again.</summary>
        public static void UnloadAsset(Object assetToUnload)
        {
            if (assetToUnload is GameObject || assetToUnload is Component || assetToUnload is AssetBundle)
            {
                Debug.LogError("UnloadAsset may only be used on individual assets and can not be used on GameObject's / Components / AssetBundles or GameManagers");
                return;
            }
            foreach (var k in loaded.Where(kv => ReferenceEquals(kv.Value, assetToUnload)).Select(kv => kv.Key).ToList()) loaded.Remove(k);
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        readonly Object assetValue;
        internal ResourceRequest(Object asset) { assetValue = asset; }
        public Object asset { get { return assetValue; } }
    }
}
