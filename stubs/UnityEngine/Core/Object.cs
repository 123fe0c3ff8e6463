// Stand-in for UnityEngine.Object: names, destroy state with Unity's null semantics, Instantiate as a deep copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId = 1;
        readonly int instanceId = nextId++;
        string objectName = "";
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }
        public HideFlags hideFlags { get; set; }
        public override int GetHashCode() { return instanceId; }
        public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && destroyed); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (IsNull(a) && IsNull(b)) return true;
            return false;
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        internal Object ShallowClone() { var o = (Object)MemberwiseClone(); o.SetNewId(); return o; }
        /// <summary>The copy Instantiate makes of an object that is not a GameObject or Component; types holding tables override it.</summary>
        internal virtual Object CloneObject() { return ShallowClone(); }
        void SetNewId() { typeof(Object).GetField("instanceId", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(this, nextId++); }

        internal virtual void DestroyNow() { destroyed = true; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (t <= 0f) PlayerLoop.QueueDestroy(obj);
            else PlayerLoop.QueueDestroyAt(obj, Time.time + t);
        }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) obj.DestroyNow(); }
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var list = new List<Object>();
            foreach (var go in GameObject.All())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) list.Add(go);
                foreach (var c in go.components)
                    if (type.IsInstanceOfType(c) && !c.destroyed) list.Add(c);
            }
            return list.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var o = (T)Clone(original, null, false, null);
            var t = TransformOf(o);
            if (t != null) { t.position = position; t.rotation = rotation; }
            return o;
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var o = (T)Clone(original, parent, false, null);
            var t = TransformOf(o);
            if (t != null) { t.position = position; t.rotation = rotation; }
            return o;
        }
        public static Object Instantiate(Object original) { return Clone(original, null, false, null); }

        static Transform TransformOf(Object o) { return (o as GameObject)?.transform ?? (o as Component)?.transform; }

        static Object Clone(Object original, Transform parent, bool worldPositionStays, object unused)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = original.CloneObject();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var cloneGo = srcGo.CloneHierarchy(map);
            cloneGo.name = srcGo.name + "(Clone)";
            foreach (var kv in map) RemapFields(kv.Value, map);
            if (parent != null) cloneGo.transform.SetParent(parent, worldPositionStays);
            cloneGo.AwakeTree();
            return original is GameObject ? (Object)cloneGo : map[original];
        }

        static void RemapFields(Object target, Dictionary<Object, Object> map)
        {
            if (target is GameObject || target is Transform) return;
            for (var t = target.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                if (t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) continue;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var v = f.GetValue(target);
                    if (v == null) continue;
                    var ov = v as Object;
                    if (ov != null) { Object m; if (map.TryGetValue(ov, out m)) f.SetValue(target, m); continue; }
                    var arr = v as Array;
                    if (arr != null && typeof(Object).IsAssignableFrom(arr.GetType().GetElementType()))
                    {
                        var na = (Array)arr.Clone();
                        for (int i = 0; i < na.Length; i++) { var e = na.GetValue(i) as Object; Object m; if (e != null && map.TryGetValue(e, out m)) na.SetValue(m, i); }
                        f.SetValue(target, na);
                        continue;
                    }
                    var ft = v.GetType();
                    if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && typeof(Object).IsAssignableFrom(ft.GetGenericArguments()[0]))
                    {
                        var nl = (IList)Activator.CreateInstance(ft);
                        foreach (var e in (IList)v) { var eo = e as Object; Object m; nl.Add(eo != null && map.TryGetValue(eo, out m) ? m : e); }
                        f.SetValue(target, nl);
                    }
                }
            }
        }
    }
}
