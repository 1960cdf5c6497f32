// Stand-in for Unity's UnityEngine.Object and ScriptableObject, written from the project's callers:
// names, Unity's null (a destroyed object equals null and is false), Destroy at the end of the frame,
// DontDestroyOnLoad, Instantiate (hierarchy clone with serialized fields) and FindObjectOfType.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private static int s_nextId = 1;
        private readonly int m_instanceId = s_nextId++;
        internal bool m_destroyed;
        internal bool m_dontDestroyOnLoad;

        public virtual string name { get; set; } = "";

        internal static bool IsAlive(Object o) => !ReferenceEquals(o, null) && !o.m_destroyed;

        public static implicit operator bool(Object o) => IsAlive(o);

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !IsAlive(a), bNull = !IsAlive(b);
            if (aNull || bNull) { return aNull && bNull; }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : (other == null && !IsAlive(this));
        public override int GetHashCode() => m_instanceId;
        public override string ToString() => $"{name} ({GetType().FullName})";

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj)) { return; }
            if (t > 0f) { StandInEngine.ScheduleDestroy(obj, Time.time + t); return; }
            StandInEngine.ScheduleDestroy(obj, -1f);
        }

        public static void DestroyImmediate(Object obj) => StandInEngine.DestroyNow(obj);

        /// <summary>
        /// For a GameObject that has a parent, or a component on one, Unity ignores the call and
        /// only logs a warning; this stub instead sets the flag on the root of that hierarchy, so
        /// the whole hierarchy is marked.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) { go.transform.root.gameObject.m_dontDestroyOnLoad = true; }
            else if (IsAlive(target)) { target.m_dontDestroyOnLoad = true; }
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();

        public static Object[] FindObjectsOfType(Type type)
        {
            var result = new List<Object>();
            foreach (GameObject go in StandInEngine.AllGameObjects())
            {
                if (!go.activeInHierarchy) { continue; }
                if (type.IsInstanceOfType(go)) { result.Add(go); }
                foreach (Component c in go.m_components)
                {
                    if (type.IsInstanceOfType(c) && IsAlive(c)) { result.Add(c); }
                }
            }
            return result.ToArray();
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
            => (T)Cloner.Clone(original, parent, worldPositionStays, null, null);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            Serialization.SerializedFields.FillDefaults(so);
            StandInEngine.SendMessageTo(so, "Awake");
            StandInEngine.SendMessageTo(so, "OnEnable");
            return so;
        }
    }
}
