// Stand-in for UnityEngine.SceneManagement (Scene, LoadSceneMode, SceneManager): a load runs at the end of the frame, unloads the scene and asks the host to build the new one.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly int handle;
        internal Scene(int handle) { this.handle = handle; }

        SceneManager.Data Info { get { return SceneManager.Find(handle); } }
        internal int Handle { get { return handle; } }
        public bool IsValid() { return Info != null; }
        public string name { get { var d = Info; return d == null ? null : d.name; } }

        /// <summary>The scene's root objects; objects kept with DontDestroyOnLoad are in no scene.</summary>
        public GameObject[] GetRootGameObjects()
        {
            var d = Info;
            if (d == null) throw new ArgumentException("The scene is invalid.");
            if (!d.loaded || handle != SceneManager.activeHandle) return new GameObject[0];
            return GameObject.All().Where(g => g.transform.parent == null && !g.dontDestroyOnLoad).ToArray();
        }

        public override bool Equals(object obj) { return obj is Scene && ((Scene)obj).handle == handle; }
        public override int GetHashCode() { return handle; }
        public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle; }
        public static bool operator !=(Scene a, Scene b) { return a.handle != b.handle; }
    }

    public static class SceneManager
    {
        internal class Data { public int handle, buildIndex; public string name; public bool loaded; }

        /// <summary>Set by the host: builds the scene of a build index (the host builds scene 0).</summary>
        public static Action<int> sceneBuilder;
        /// <summary>Set by the host: the names of the scenes in the build, by build index (for loads by name).</summary>
        public static string[] scenesInBuild = new string[0];
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        static readonly List<Data> scenes = new List<Data> { new Data { handle = 1, buildIndex = 0, loaded = true } };
        static int nextHandle = 2;
        internal static int activeHandle = 1;

        internal static Data Find(int handle) { return handle == 0 ? null : scenes.FirstOrDefault(s => s.handle == handle); }
        static string NameOf(int buildIndex) { return buildIndex >= 0 && buildIndex < scenesInBuild.Length ? scenesInBuild[buildIndex] : ""; }

        public static int sceneCount { get { return scenes.Count(s => s.loaded); } }

        public static Scene GetActiveScene()
        {
            var d = Find(activeHandle);
            if (d != null && string.IsNullOrEmpty(d.name)) d.name = NameOf(d.buildIndex);
            return new Scene(activeHandle);
        }
        public static Scene GetSceneByName(string name)
        {
            GetActiveScene();
            var d = scenes.FirstOrDefault(s => s.loaded && string.Equals(s.name, name, StringComparison.OrdinalIgnoreCase));
            return new Scene(d == null ? 0 : d.handle);
        }

        public static void LoadScene(int sceneBuildIndex) { LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadSceneAsync(sceneName, mode); }

        /// <summary>A name must be one of scenesInBuild; else Unity's error is logged and null returned.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            int index = Array.FindIndex(scenesInBuild, n => string.Equals(n, sceneName, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            return LoadSceneAsync(index, mode);
        }

        /// <summary>At the end of the current frame: unloads the scene (single mode), has the host build the new one, then fires sceneLoaded.</summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            if (sceneBuildIndex < 0 || (scenesInBuild.Length > 0 && sceneBuildIndex >= scenesInBuild.Length))
            {
                Debug.LogError("Scene with build index: " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var op = new AsyncOperation { isDone = false };
            PlayerLoop.afterFrame += () =>
            {
                if (mode == LoadSceneMode.Single)
                {
                    PlayerLoop.UnloadScene();
                    foreach (var s in scenes) s.loaded = false;
                    scenes.Clear();
                }
                var d = new Data { handle = nextHandle++, buildIndex = sceneBuildIndex, name = NameOf(sceneBuildIndex), loaded = true };
                scenes.Add(d);
                if (mode == LoadSceneMode.Single) activeHandle = d.handle;
                try { if (sceneBuilder != null) sceneBuilder(sceneBuildIndex); }
                catch (Exception ex) { Debug.LogException(ex); }
                op.isDone = true;
                var h = sceneLoaded;
                if (h != null) h(new Scene(d.handle), mode);
            };
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
        /// <summary>Unloads an additive scene; the last loaded scene can't be unloaded (Unity warns and returns null).</summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var d = Find(scene.Handle);
            if (d == null || !d.loaded) throw new ArgumentException("Scene to unload is invalid");
            if (sceneCount <= 1)
            {
                Debug.LogWarning("Unloading the last loaded scene " + d.name + "(build index: " + d.buildIndex + "), is not supported. Please use SceneManager.LoadScene()/EditorSceneManager.OpenScene() to switch to another scene.");
                return null;
            }
            d.loaded = false;
            scenes.Remove(d);
            if (activeHandle == d.handle) activeHandle = scenes.First(s => s.loaded).handle;
            return new AsyncOperation();
        }
    }
}
