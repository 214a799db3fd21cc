// Stand-in for the engine's Object and ScriptableObject: names, Unity's null rule, Destroy, Instantiate, Find.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        internal bool destroyed;
        string _name = "";

        public virtual string name { get { return _name; } set { _name = value; } }

        /// <summary>
        /// IDs here count up from 1 in creation order, unlike Unity, where objects made at run time
        /// get negative IDs.
        /// </summary>
        public int GetInstanceID() { return id; }

        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }

        public override int GetHashCode() { return id; }

        public override string ToString() { return destroyed ? "null" : name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t) { if (!IsNull(obj)) Engine.QueueDestroy(obj, t); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keptOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectOfType<T>(false); }

        public static T FindObjectOfType<T>(bool includeInactive) where T : Object { return Engine.Find(typeof(T), includeInactive).OfType<T>().FirstOrDefault(); }

        public static Object FindObjectOfType(Type type) { return Engine.Find(type, false).FirstOrDefault(); }

        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType<T>(false); }

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object { return Engine.Find(typeof(T), includeInactive).OfType<T>().ToArray(); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null, false); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Engine.Clone(original, parent, false); }

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object { return (T)Engine.Clone(original, parent, instantiateInWorldSpace); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return Instantiate(original, position, rotation, null); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            T copy = (T)Engine.Clone(original, parent, true, position, rotation);
            return copy;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            // A type that cannot be constructed, or is not a ScriptableObject, throws here, unlike
            // Unity, which logs an error and returns null.
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            Engine.Register(so);
            Engine.SendMessageTo(so, "Awake");
            Engine.SendMessageTo(so, "OnEnable");
            return so;
        }
    }
}
