// Stand-in for UnityEngine.GameObject: components, activation with Awake/OnEnable/OnDisable, lookup by name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool dontDestroyOnLoad;
        bool activeSelfValue = true;
        Transform transformValue;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            all.Add(this);
            transformValue = new Transform();
            Attach(transformValue);
            foreach (var t in components) AddComponent(t);
        }
        GameObject(bool raw) { all.Add(this); }

        internal static IEnumerable<GameObject> All() { return all.Where(g => !g.destroyed).ToList(); }

        public Transform transform { get { return transformValue; } }
        public GameObject gameObject { get { return this; } }
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// An undefined tag just compares false here; Unity reports that the tag is not defined.
        /// </summary>
        public bool CompareTag(string t) { return tag == t; }
        public bool activeSelf { get { return activeSelfValue; } }
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !activeSelfValue) return false;
                var p = transformValue.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }
        /// <summary>
        /// Always the active scene here; Unity gives the scene the object belongs to.
        /// </summary>
        public SceneManagement.Scene scene { get { return SceneManagement.SceneManager.GetActiveScene(); } }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            bool wasActive = activeInHierarchy;
            activeSelfValue = value;
            bool isActive = activeInHierarchy;
            if (!wasActive && isActive) AwakeTree();
            else if (wasActive && !isActive) DisableTree();
        }

        void Attach(Component c)
        {
            c.gameObjectValue = this;
            if (c is Transform) transformValue = (Transform)c;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && !(transformValue is RectTransform))
            {
                var rt = new RectTransform();
                transformValue.CopyTo(rt);
                components.Remove(transformValue);
                var old = transformValue;
                Attach(rt);
                old.ReplaceWith(rt);
                return rt;
            }
            // DisallowMultipleComponent is not checked here; Unity refuses to add a second such
            // component.
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (rt != null && GetComponent(rt) == null) AddComponent(rt);
            if (activeInHierarchy) PlayerLoop.Awaken(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
        public Component GetComponent(string type) { return components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type); }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }
        public Component[] GetComponents(Type type) { return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            Collect(this, type, includeInactive, list);
            return list.ToArray();
        }
        static void Collect(GameObject go, Type type, bool includeInactive, List<Component> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents(type));
            foreach (var child in go.transform.children.ToList()) Collect(child.gameObject, type, includeInactive, list);
        }
        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        public Component GetComponentInParent(Type type)
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.Trim('/').Split('/');
                foreach (var root in All().Where(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy))
                {
                    var t = root.transform.Find(string.Join("/", parts.Skip(1)));
                    if (parts.Length == 1) return root;
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return All().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        /// <summary>
        /// An undefined tag gives null here; Unity throws, saying the tag is not defined.
        /// </summary>
        public static GameObject FindWithTag(string tag) { return All().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return All().Where(g => g.tag == tag && g.activeInHierarchy).ToArray(); }

        internal void AwakeTree()
        {
            if (!activeInHierarchy) return;
            foreach (var c in components.ToList()) PlayerLoop.Awaken(c);
            foreach (var child in transform.children.ToList()) child.gameObject.AwakeTree();
        }
        void DisableTree()
        {
            foreach (var c in components.ToList()) PlayerLoop.Disable(c);
            foreach (var child in transform.children.ToList()) if (child.gameObject.activeSelf) child.gameObject.DisableTree();
        }

        internal GameObject CloneHierarchy(Dictionary<Object, Object> map)
        {
            var go = new GameObject(true);
            go.name = name;
            go.layer = layer;
            go.tag = tag;
            go.activeSelfValue = activeSelfValue;
            map[this] = go;
            foreach (var c in components)
            {
                if (c.destroyed) continue;
                var copy = c.CloneFor(go);
                map[c] = copy;
                if (c is Transform) go.transformValue = (Transform)copy;
                go.components.Add(copy);
            }
            foreach (var child in transform.children)
            {
                var cc = child.gameObject.CloneHierarchy(map);
                cc.transform.SetParentRaw(go.transform);
            }
            return go;
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            foreach (var child in transform.children.ToList()) child.gameObject.DestroyNow();
            bool wasActive = activeInHierarchy;
            foreach (var c in components.ToList())
            {
                if (wasActive) PlayerLoop.Disable(c);
                PlayerLoop.DestroyComponent(c);
            }
            transform.SetParentRaw(null);
            destroyed = true;
            all.Remove(this);
        }
    }
}
