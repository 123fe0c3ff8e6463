// Stand-in for the Unity player's scene 0: the GameObjects and scripts the game looks up, built by script name.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace UnityPlayer
{
    public static class Scene0
    {
        // Each root object of scene 0 and the scripts on it, as the game finds them
        // (GameObject.Find by name, FindObjectOfType for the singletons).
        static readonly (string path, string[] scripts)[] Layout =
        {
            ("Main Root", new[] { "Jalsato.Service.Noraneco.GameSceneManager", "Jalsato.Service.Noraneco.AssetLoader", "Jalsato.Service.Noraneco.UIEventManager",
                                  "Jalsato.Service.Noraneco.Master.MasterManager", "Jalsato.Service.Noraneco.ErrorReporter", "Jalsato.Service.Noraneco.DebugSetting", "Ads" }),
            ("Utilities", new[] { "NoranecoMain" }),
            ("UIContainer", new string[0]),
            ("UIContainer/UICharacterCache", new[] { "Jalsato.Service.Noraneco.UICharacterCache" }),
            ("CameraFade", new[] { "CameraFade" }),
            ("CameraUI", new[] { "UnityEngine.Camera" }),
            ("Background3D", new string[0]),
        };

        // Children that a script's field links to, as the editor links them (Ads switches its trackers on in Awake).
        static readonly (string path, string child, string field, string script)[] Links =
        {
            ("Main Root", "AdFox", "adFox", null),
            ("Main Root", "AdAdjust", "adAdjust", "com.adjust.sdk.Adjust"),
        };

        static Assembly Game { get { return Assembly.Load("Assembly-CSharp"); } }

        /// <summary>Builds scene 0; the server URL, when given, goes to GameMain.ServerURL before its Start runs.</summary>
        public static void Build(string serverUrl)
        {
            // As a scene loads: every object and link is in place before the first Awake, which runs on activation.
            var roots = new System.Collections.Generic.List<GameObject>();
            foreach (var (path, scripts) in Layout)
            {
                var parts = path.Split('/');
                var go = new GameObject(parts[parts.Length - 1]);
                if (parts.Length == 1) { go.SetActive(false); roots.Add(go); }
                else go.transform.SetParent(Find(roots, parts.Take(parts.Length - 1)), false);
                foreach (var name in scripts)
                {
                    var type = Script(name);
                    if (type == null) { UnityEngine.Debug.LogWarning("The referenced script (" + name + ") on " + path + " is missing!"); continue; }
                    var c = go.AddComponent(type);
                    // GameMain.ServerURL: the server setting, handed over before the main's Start runs.
                    var url = type.GetProperty("ServerURL");
                    if (url != null && serverUrl != null) url.SetValue(c, serverUrl);
                }
            }
            foreach (var (path, child, field, script) in Links)
            {
                var parent = Find(roots, path.Split('/')).gameObject;
                var go = new GameObject(child);
                go.SetActive(false);
                go.transform.SetParent(parent.transform, false);
                if (script != null) go.AddComponent(Script(script));
                var owner = parent.GetComponents<Component>().First(c => c.GetType().GetField(field) != null);
                owner.GetType().GetField(field).SetValue(owner, go);
            }
            foreach (var go in roots) go.SetActive(true);
        }

        static Transform Find(System.Collections.Generic.List<GameObject> roots, System.Collections.Generic.IEnumerable<string> path)
        {
            var t = roots.First(r => r.name == path.First()).transform;
            foreach (var part in path.Skip(1)) t = t.Find(part);
            return t;
        }

        static Type Script(string name)
        {
            return Game.GetType(name) ?? typeof(GameObject).Assembly.GetType(name) ?? Assembly.Load("Plugins").GetType(name)
                   ?? Game.GetTypes().FirstOrDefault(t => t.Name == name.Split('.').Last() && typeof(Component).IsAssignableFrom(t));
        }
    }
}
