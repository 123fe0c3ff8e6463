// Stand-in for Unity's asset deserialisation: makes TextAssets, manifests and ScriptableObjects from the JSON asset entries that bundles and Resources files hold.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    internal static class AssetJson
    {
        // A name that finds no type is looked up again once more assemblies are loaded.
        static readonly Dictionary<string, KeyValuePair<Type, int>> typeCache = new Dictionary<string, KeyValuePair<Type, int>>();

        /// <summary>The name Unity gives an asset: the last path segment without its extension.</summary>
        internal static string Stem(string path)
        {
            if (path == null) return "";
            var s = path.Replace('\\', '/');
            var slash = s.LastIndexOf('/');
            if (slash >= 0) s = s.Substring(slash + 1);
            var dot = s.LastIndexOf('.');
            return dot > 0 ? s.Substring(0, dot) : s;
        }

        /// <summary>True when a requested name names this entry: the whole name or the last segment, case-insensitively.</summary>
        internal static bool NameMatches(string entryName, string query)
        {
            if (entryName == null || query == null) return false;
            return string.Equals(entryName, query, StringComparison.OrdinalIgnoreCase)
                || string.Equals(Stem(entryName), Stem(query), StringComparison.OrdinalIgnoreCase);
        }

        static string Str(JsonElement e, string key)
        {
            JsonElement v;
            return e.ValueKind == JsonValueKind.Object && e.TryGetProperty(key, out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
        }

        /// <summary>Makes the object an asset entry describes, or null for art, unknown types and bad entries (as Unity gives for a missing asset).</summary>
        internal static Object Create(JsonElement entry)
        {
            if (entry.ValueKind != JsonValueKind.Object) return null;
            var typeName = Str(entry, "type");
            var name = Stem(Str(entry, "name"));
            try
            {
                if (typeName == "TextAsset" || typeName == "UnityEngine.TextAsset")
                {
                    var b64 = Str(entry, "base64");
                    var bytes = b64 != null ? System.Convert.FromBase64String(b64) : System.Text.Encoding.UTF8.GetBytes(Str(entry, "text") ?? "");
                    return new TextAsset(bytes) { name = name };
                }
                if (typeName == "AssetBundleManifest" || typeName == "UnityEngine.AssetBundleManifest")
                {
                    JsonElement bundles;
                    entry.TryGetProperty("bundles", out bundles);
                    return new AssetBundleManifest(bundles) { name = name };
                }
                var type = FindType(typeName);
                if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract || type.ContainsGenericParameters) return null;
                JsonElement fields;
                bool hasFields = entry.TryGetProperty("fields", out fields) && fields.ValueKind == JsonValueKind.Object;
                return ScriptableObject.CreateInstance(type, so =>
                {
                    so.name = name;
                    if (hasFields) Fill(so, fields);
                });
            }
            catch (Exception ex)
            {
                Debug.LogError("failed to read asset '" + name + "' of type " + typeName + ": " + ex.Message);
                return null;
            }
        }

        /// <summary>Finds a type by full name (nested types with '+' or '.') in the loaded assemblies; else by simple name when only one ScriptableObject has it.</summary>
        internal static Type FindType(string typeName)
        {
            if (string.IsNullOrEmpty(typeName)) return null;
            Type t = null;
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            KeyValuePair<Type, int> cached;
            lock (typeCache)
                if (typeCache.TryGetValue(typeName, out cached) && (cached.Key != null || cached.Value == assemblies.Length)) return cached.Key;
            foreach (var a in assemblies)
            {
                t = a.GetType(typeName, false);
                if (t != null) break;
            }
            if (t == null)
            {
                var all = assemblies.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException ex) { return ex.Types.Where(x => x != null).ToArray(); } }).ToList();
                t = all.FirstOrDefault(x => x.FullName != null && x.FullName.Replace('+', '.') == typeName);
                if (t == null)
                {
                    var byName = all.Where(x => x.Name == typeName && typeof(ScriptableObject).IsAssignableFrom(x)).ToList();
                    if (byName.Count == 1) t = byName[0];
                }
            }
            lock (typeCache) typeCache[typeName] = new KeyValuePair<Type, int>(t, assemblies.Length);
            return t;
        }

        /// <summary>The fields Unity serialises: public ones and [SerializeField] private ones, not static, const, readonly or [NonSerialized].</summary>
        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            var seen = new HashSet<string>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ScriptableObject); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && !f.GetCustomAttributes(true).Any(a => a.GetType().Name == "SerializeField")) continue;
                    if (seen.Add(f.Name)) yield return f;
                }
        }

        /// <summary>Sets the serialised fields of target from a JSON object; keys that are absent keep the field's initial value.</summary>
        internal static void Fill(object target, JsonElement obj)
        {
            foreach (var f in SerializedFields(target.GetType()))
            {
                JsonElement v;
                if (!obj.TryGetProperty(f.Name, out v))
                {
                    // Falls back to a case-insensitive key match in this stub; Unity's serialiser
                    // matches field names exactly.
                    bool found = false;
                    foreach (var p in obj.EnumerateObject())
                        if (string.Equals(p.Name, f.Name, StringComparison.OrdinalIgnoreCase)) { v = p.Value; found = true; break; }
                    if (!found) continue;
                }
                f.SetValue(target, Convert(v, f.FieldType, f.Name));
            }
        }

        static object Convert(JsonElement v, Type type, string where)
        {
            if (typeof(Object).IsAssignableFrom(type)) return null; // references to other assets are not kept
            if (v.ValueKind == JsonValueKind.Null)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (type.IsEnum)
            {
                if (v.ValueKind == JsonValueKind.String) return Enum.Parse(type, v.GetString(), true);
                return Enum.ToObject(type, v.GetInt64());
            }
            if (type == typeof(bool)) return v.ValueKind == JsonValueKind.Number ? v.GetInt32() != 0 : v.GetBoolean();
            if (type.IsPrimitive || type == typeof(decimal))
            {
                if (type == typeof(char)) return v.ValueKind == JsonValueKind.String ? v.GetString()[0] : (char)v.GetInt32();
                var raw = v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
                object n = type == typeof(float) || type == typeof(double)
                    ? (object)double.Parse(raw, NumberStyles.Float, CultureInfo.InvariantCulture)
                    : decimal.Parse(raw, NumberStyles.Float, CultureInfo.InvariantCulture);
                return System.Convert.ChangeType(n, type, CultureInfo.InvariantCulture);
            }
            if (type.IsArray)
            {
                var et = type.GetElementType();
                var items = v.EnumerateArray().Select(x => Convert(x, et, where)).ToList();
                var arr = Array.CreateInstance(et, items.Count);
                for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                return arr;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(type);
                foreach (var x in v.EnumerateArray()) list.Add(Convert(x, et, where));
                return list;
            }
            // Any non-abstract class is filled here, with or without [Serializable], unlike Unity,
            // which serialises only custom classes marked [Serializable].
            if (v.ValueKind == JsonValueKind.Object && !type.IsAbstract && !type.IsInterface)
            {
                var o = Activator.CreateInstance(type, true);
                Fill(o, v);
                return o;
            }
            throw new FormatException("field " + where + ": cannot read " + v.ValueKind + " as " + type.Name);
        }
    }
}
