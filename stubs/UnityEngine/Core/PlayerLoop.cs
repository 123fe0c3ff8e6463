// Stand-in for the Unity player loop: Awake/OnEnable/Start/Update/LateUpdate, coroutines, Invoke and deferred Destroy.
// The host (stubs/UnityPlayer, or a test) calls RunFrame once a frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal class Invocation { public string method; public float at; public float repeat; }

        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<KeyValuePair<Object, float>> timedDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
        internal static readonly List<Coroutine> endOfFrame = new List<Coroutine>();
        internal static Action afterFrame;

        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static MethodInfo FindMethod(Type type, string name)
        {
            var key = type.FullName + "::" + name;
            MethodInfo m;
            if (methodCache.TryGetValue(key, out m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(Flags | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition);
            methodCache[key] = m;
            return m;
        }

        internal static object CallMethod(Object c, string name, object arg = null)
        {
            var m = FindMethod(c.GetType(), name);
            if (m == null) return null;
            try
            {
                var result = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
                var e = result as System.Collections.IEnumerator;
                if (e != null && c is MonoBehaviour) ((MonoBehaviour)c).StartCoroutine(e);
                return result;
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            catch (Exception ex) { Debug.LogException(ex); }
            return null;
        }

        internal static void Awaken(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb == null || c.destroyed) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                behaviours.Add(mb);
                CallMethod(mb, "Awake");
            }
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Enable(mb);
        }

        internal static void Enable(Behaviour b)
        {
            var mb = b as MonoBehaviour;
            if (mb == null) return;
            if (!mb.awoken) { Awaken(mb); return; }
            if (mb.onEnabledCalled) return;
            mb.onEnabledCalled = true;
            CallMethod(mb, "OnEnable");
        }

        internal static void Disable(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb == null || !mb.onEnabledCalled) return;
            mb.onEnabledCalled = false;
            // Every call stops this behaviour's coroutines; Unity stops them when the GameObject
            // is deactivated but keeps them running when only enabled is set to false.
            foreach (var co in mb.coroutines.ToList()) co.Stop();
            CallMethod(mb, "OnDisable");
        }

        internal static void DestroyComponent(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb != null && mb.awoken) CallMethod(mb, "OnDestroy");
            c.destroyed = true;
            behaviours.Remove(mb);
            if (c.gameObject != null) c.gameObject.components.Remove(c);
        }

        internal static void QueueDestroy(Object o) { if (!destroyQueue.Contains(o)) destroyQueue.Add(o); }
        internal static void QueueDestroyAt(Object o, float at) { timedDestroy.Add(new KeyValuePair<Object, float>(o, at)); }

        /// <summary>Runs one frame: Start, Update, coroutines, Invoke, LateUpdate, end-of-frame, then deferred destroys.</summary>
        public static void RunFrame()
        {
            Time.Advance();
            foreach (var mb in behaviours.ToList())
            {
                if (!Runs(mb) || mb.started) continue;
                mb.started = true;
                CallMethod(mb, "Start");
            }
            foreach (var mb in behaviours.ToList()) if (Runs(mb) && mb.started) CallMethod(mb, "Update");
            foreach (var mb in behaviours.ToList())
            {
                if (mb.destroyed || !mb.gameObject.activeInHierarchy) continue;
                foreach (var inv in mb.invocations.Where(i => i.at <= Time.time).ToList())
                {
                    if (inv.repeat >= 0) inv.at += Math.Max(inv.repeat, 0.0001f); else mb.invocations.Remove(inv);
                    CallMethod(mb, inv.method);
                }
                foreach (var co in mb.coroutines.ToList()) if (co.WaitsForFrame) co.Step();
            }
            foreach (var mb in behaviours.ToList()) if (Runs(mb) && mb.started) CallMethod(mb, "LateUpdate");
            var eof = endOfFrame.ToList();
            endOfFrame.Clear();
            foreach (var co in eof) co.Step();
            FlushDestroys();
            var after = afterFrame;
            afterFrame = null;
            if (after != null) after();
        }

        static bool Runs(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.gameObject != null && mb.gameObject.activeInHierarchy; }

        internal static void FlushDestroys()
        {
            foreach (var kv in timedDestroy.Where(kv => kv.Value <= Time.time).ToList()) { timedDestroy.Remove(kv); QueueDestroy(kv.Key); }
            var list = destroyQueue.ToList();
            destroyQueue.Clear();
            foreach (var o in list) o.DestroyNow();
        }

        /// <summary>Sends OnApplicationPause(paused) to every live behaviour, as the player does when the app goes to the background.</summary>
        public static void SendApplicationPause(bool paused)
        {
            foreach (var mb in behaviours.ToList()) if (!mb.destroyed) CallMethod(mb, "OnApplicationPause", paused);
        }

        /// <summary>Destroys every object not marked DontDestroyOnLoad (a scene change).</summary>
        public static void UnloadScene()
        {
            foreach (var go in GameObject.All().Where(g => g.transform.parent == null && !g.dontDestroyOnLoad).ToList()) go.DestroyNow();
        }

        /// <summary>Destroys every object, DontDestroyOnLoad ones too, and resets the clock (a fresh player).</summary>
        public static void Reset()
        {
            foreach (var go in GameObject.All().Where(g => g.transform.parent == null).ToList()) go.DestroyNow();
            behaviours.Clear();
            destroyQueue.Clear();
            timedDestroy.Clear();
            endOfFrame.Clear();
            Application.isQuitting = false;
            Time.ResetClock();
        }
    }
}
