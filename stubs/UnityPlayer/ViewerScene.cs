// Stand-in for the viewer tool's Unity scene: the GameObjects and scripts the viewer looks up, built by script name.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace UnityPlayer
{
    public static class ViewerScene
    {
        // Each object of the viewer scene (path, tag) and the scripts on it, as the viewer finds them:
        // ViewerInitializer on "ViewerMainCamera", the ViewerObjects under "ViewerObjects",
        // Camera.main by the MainCamera tag, OverallEffect by its tag.
        static readonly (string path, string tag, string[] scripts)[] Layout =
        {
            ("ViewerMainCamera", "MainCamera", new[] { "UnityEngine.Camera", "MapCamera", "Jalsato.Viewer.ViewerInitializer" }),
            ("ViewerMainCamera/OverallEffect", "OverallEffect", new[] { "Jalsato.Service.Noraneco.Map.OverallEffect" }),
            ("ViewerObjects", null, new string[0]),
            ("ViewerObjects/ControlObject", null, new[] { "Jalsato.Viewer.ViewerObject" }),
            ("ViewerObjects/TargetObject", null, new[] { "Jalsato.Viewer.ViewerObject" }),
            ("ViewerMain", null, new[] { "Jalsato.Viewer.ViewerMain", "Jalsato.Viewer.ViewerStage" }),
        };

        // The scene's references between scripts: (object, script, field) = (object, script).
        static readonly (string path, string script, string field, string targetPath, string targetScript)[] Links =
        {
            ("ViewerMain", "Jalsato.Viewer.ViewerMain", "Stage", "ViewerMain", "Jalsato.Viewer.ViewerStage"),
            ("ViewerMain", "Jalsato.Viewer.ViewerMain", "ControlObject", "ViewerObjects/ControlObject", "Jalsato.Viewer.ViewerObject"),
            ("ViewerMain", "Jalsato.Viewer.ViewerMain", "TargetObject", "ViewerObjects/TargetObject", "Jalsato.Viewer.ViewerObject"),
        };

        static Assembly Game { get { return Assembly.Load("Assembly-CSharp"); } }

        static Type Find(string name)
        {
            return Game.GetType(name) ?? typeof(GameObject).Assembly.GetType(name)
                   ?? Game.GetTypes().FirstOrDefault(t => t.Name == name.Split('.').Last() && typeof(Component).IsAssignableFrom(t));
        }

        /// <summary>Builds the viewer's scene.</summary>
        public static void Build()
        {
            foreach (var (path, tag, scripts) in Layout)
            {
                var parts = path.Split('/');
                var go = new GameObject(parts[parts.Length - 1]);
                if (tag != null) go.tag = tag;
                if (parts.Length > 1) go.transform.SetParent(GameObject.Find(string.Join("/", parts.Take(parts.Length - 1))).transform, false);
                foreach (var name in scripts)
                {
                    var type = Find(name);
                    if (type == null) { UnityEngine.Debug.LogWarning("The referenced script (" + name + ") on " + path + " is missing!"); continue; }
                    go.AddComponent(type);
                }
            }
            foreach (var (path, script, field, targetPath, targetScript) in Links)
            {
                Type owner = Find(script), target = Find(targetScript);
                if (owner == null || target == null) continue;
                var c = GameObject.Find(path).GetComponent(owner);
                var value = GameObject.Find(targetPath).GetComponent(target);
                if (c != null) owner.GetField(field).SetValue(c, value);
            }
        }
    }
}
