// Stand-in for UnityEngine.ScriptableObject: CreateInstance calls Awake and OnEnable as Unity does; Destroy calls OnDisable and OnDestroy.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type) { return CreateInstance(type, null); }

        /// <summary>Creates the object, lets a loader set its serialised fields (before Awake, as Unity deserialises first), then calls Awake and OnEnable.</summary>
        internal static ScriptableObject CreateInstance(Type type, Action<ScriptableObject> deserialize)
        {
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("Instance of " + type + " couldn't be created because it is not a ScriptableObject type.");
                return null;
            }
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            if (deserialize != null) deserialize(so);
            PlayerLoop.CallMethod(so, "Awake");
            PlayerLoop.CallMethod(so, "OnEnable");
            return so;
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            PlayerLoop.CallMethod(this, "OnDisable");
            PlayerLoop.CallMethod(this, "OnDestroy");
            base.DestroyNow();
        }
    }
}
