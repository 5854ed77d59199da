// Stand-in for Unity's UnityEngine.Object: names, Instantiate, Destroy, Find, and the destroyed-equals-null rule.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool _destroyed;
        string _name;

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }
        internal virtual string GetName() { return _name; }
        internal virtual void SetName(string value) { _name = value; }

        /// <summary>
        /// The id here is the runtime hash of the reference, which two live objects can share;
        /// Unity's instance ids are unique among loaded objects.
        /// </summary>
        public int GetInstanceID() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        /// <summary>
        /// This gives the short type name, while Unity writes the full one, as in "Cube
        /// (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        static bool IsNull(Object o) { return (object)o == null || o._destroyed; }

        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return other is Object o ? this == o : (other == null && IsNull(this)); }
        public override int GetHashCode() { return GetInstanceID(); }

        // ---- Instantiate ----
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Engine.Instantiate(original, null, false, null, null);
        }
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Engine.Instantiate(original, parent, false, null, null);
        }
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            return (T)Engine.Instantiate(original, parent, instantiateInWorldSpace, null, null);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Engine.Instantiate(original, null, true, position, rotation);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Engine.Instantiate(original, parent, true, position, rotation);
        }
        public static Object Instantiate(Object original)
        {
            return Engine.Instantiate(original, null, false, null, null);
        }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Engine.Instantiate(original, null, true, position, rotation);
        }

        // ---- Destroy ----
        public static void Destroy(Object obj) { Engine.ScheduleDestroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { Engine.ScheduleDestroy(obj, t); }
        public static void DontDestroyOnLoad(Object target) { Engine.KeepOnLoad(target); }

        // ---- Find ----
        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.FindActive(typeof(T)).Cast<T>().ToArray();
        }
        public static Object FindObjectOfType(Type type)
        {
            return Engine.FindActive(type).FirstOrDefault();
        }
        public static Object[] FindObjectsOfType(Type type)
        {
            return Engine.FindActive(type).ToArray();
        }
    }
}
