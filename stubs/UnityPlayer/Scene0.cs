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

        static Assembly Game { get { return Assembly.Load("Assembly-CSharp"); } }

        /// <summary>Builds scene 0; the server URL, when given, goes to GameMain.ServerURL before its Start runs.</summary>
        public static void Build(string serverUrl)
        {
            foreach (var (path, scripts) in Layout)
            {
                var parts = path.Split('/');
                var go = new GameObject(parts[parts.Length - 1]);
                if (parts.Length > 1) go.transform.SetParent(GameObject.Find(string.Join("/", parts.Take(parts.Length - 1))).transform, false);
                foreach (var name in scripts)
                {
                    var type = Game.GetType(name) ?? typeof(GameObject).Assembly.GetType(name)
                               ?? Game.GetTypes().FirstOrDefault(t => t.Name == name.Split('.').Last() && typeof(Component).IsAssignableFrom(t));
                    if (type == null) { UnityEngine.Debug.LogWarning("The referenced script (" + name + ") on " + path + " is missing!"); continue; }
                    var c = go.AddComponent(type);
                    // GameMain.ServerURL: the server setting, handed over before the main's Start runs.
                    var url = type.GetProperty("ServerURL");
                    if (url != null && serverUrl != null) url.SetValue(c, serverUrl);
                }
            }
        }
    }
}
