// Stand-in for Unity's serializer (stand-in only, no public Unity counterpart): on AddComponent,
// CreateInstance and Instantiate a null serialized field of a serializable class type gets an empty
// instance, and Instantiate copies serialized fields into the clone, with references inside the
// cloned hierarchy pointing into the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Serialization
{
    internal static class SerializedFields
    {
        private static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] Of(Type type)
        {
            if (!s_fields.TryGetValue(type, out FieldInfo[] fields))
            {
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) { continue; }
                        if (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) { list.Add(f); }
                    }
                }
                fields = list.ToArray();
                s_fields[type] = fields;
            }
            return fields;
        }

        // What Instantiate copies: the serialized fields, and all settings of the engine's own components.
        internal static FieldInfo[] ForClone(Type type)
        {
            if (!s_cloneFields.TryGetValue(type, out FieldInfo[] fields))
            {
                var list = new List<FieldInfo>(Of(type));
                for (Type t = type; t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                {
                    if (t.Assembly != typeof(Object).Assembly) { continue; }
                    list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => !f.IsInitOnly && !list.Contains(f)));
                }
                fields = list.ToArray();
                s_cloneFields[type] = fields;
            }
            return fields;
        }

        private static readonly Dictionary<Type, FieldInfo[]> s_cloneFields = new Dictionary<Type, FieldInfo[]>();

        internal static bool IsSerializableClass(Type t)
            => t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
               && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;

        internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        internal static void FillDefaults(object target, int depth = 0)
        {
            // Filling stops below eight nested levels (depth 0 to 7). Unity's serializer has a
            // depth limit of 10.
            if (depth > 7) { return; }
            foreach (FieldInfo f in Of(target.GetType()))
            {
                object value = f.GetValue(target);
                Type t = f.FieldType;
                if (value == null)
                {
                    if (t == typeof(string)) { value = ""; }
                    else if (t.IsArray) { value = Array.CreateInstance(t.GetElementType(), 0); }
                    else if (IsList(t)) { value = Activator.CreateInstance(t); }
                    else if (IsSerializableClass(t)) { value = Activator.CreateInstance(t, true); }
                    else { continue; }
                    f.SetValue(target, value);
                }
                if (IsSerializableClass(t)) { FillDefaults(value, depth + 1); }
            }
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.Serialization;

    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                var soMap = new Dictionary<object, object> { { so, copy } };
                CopyFields(so, copy, soMap);
                copy.name = so.name + "(Clone)";
                SerializedFields.FillDefaults(copy);
                StandInEngine.SendMessageTo(copy, "Awake");
                StandInEngine.SendMessageTo(copy, "OnEnable");
                return copy;
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>();
            GameObject clone = CreateHierarchy(source, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map.ToArray())
            {
                if (pair.Key is Component from && !(from is Transform)) { CopyFields(from, pair.Value, map); }
            }
            // Parent while inactive, so the messages are sent once the clone is complete.
            bool active = clone.m_activeSelf;
            clone.m_activeSelf = false;
            if (parent != null) { clone.transform.SetParent(parent, worldPositionStays); }
            if (position.HasValue) { clone.transform.position = position.Value; }
            if (rotation.HasValue) { clone.transform.rotation = rotation.Value; }
            foreach (object o in map.Values)
            {
                if (o is Component c && !(c is Transform)) { SerializedFields.FillDefaults(c); StandInEngine.Register(c); }
            }
            clone.SetActive(active);
            return (Object)map[original];
        }

        private static GameObject CreateHierarchy(GameObject source, Dictionary<object, object> map)
        {
            var clone = new GameObject(source.name, source.transform.GetType(), source.m_activeSelf)
            {
                layer = source.layer,
                tag = source.tag,
            };
            map[source] = clone;
            Transform from = source.transform, to = clone.transform;
            map[from] = to;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            if (from is RectTransform rf && to is RectTransform rt)
            {
                rt.sizeDelta = rf.sizeDelta;
                rt.pivot = rf.pivot;
                rt.anchorMin = rf.anchorMin;
                rt.anchorMax = rf.anchorMax;
            }
            foreach (Component c in source.m_components)
            {
                if (c is Transform || c.m_destroyed) { continue; }
                Component copy = clone.AttachComponent(c.GetType());
                if (c is Behaviour b) { ((Behaviour)copy).SetEnabledSilently(b.enabled); }
                map[c] = copy;
            }
            foreach (Transform child in from.m_children)
            {
                GameObject childClone = CreateHierarchy(child.gameObject, map);
                childClone.transform.m_parent = to;
                to.m_children.Add(childClone.transform);
            }
            return clone;
        }

        private static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in from is Component ? SerializedFields.ForClone(from.GetType()) : SerializedFields.Of(from.GetType()))
            {
                f.SetValue(to, CopyValue(f.GetValue(from), map));
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object obj: return map.TryGetValue(obj, out object mapped) ? mapped : obj;
                case string _: return value;
                case Array array:
                    Array newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) { newArray.SetValue(CopyValue(array.GetValue(i), map), i); }
                    return newArray;
            }
            Type t = value.GetType();
            if (SerializedFields.IsList(t))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) { list.Add(CopyValue(item, map)); }
                return list;
            }
            if (SerializedFields.IsSerializableClass(t))
            {
                object copy = Activator.CreateInstance(t, true);
                CopyFields(value, copy, map);
                return copy;
            }
            // A value of any other type, such as a Dictionary, goes into the clone as the same
            // shared reference. Unity does not serialize such fields, so its clone keeps whatever
            // its own initializer gives.
            return value;
        }
    }
}
