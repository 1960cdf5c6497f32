// Stand-in for Unity's GameObject, Component, Behaviour and MonoBehaviour, written from the project's
// callers: components by type and by type name, activation with its messages, SendMessage, coroutines
// and Invoke (run by StandInEngine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        private Transform m_transform;

        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_transform = (Transform)AttachComponent(typeof(Transform));
            StandInEngine.Register(this);
            foreach (Type t in components) { AddComponent(t); }
        }

        // Used by the cloner: a bare object whose components it adds itself.
        internal GameObject(string name, Type transformType, bool active)
        {
            this.name = name;
            m_activeSelf = active;
            m_transform = (Transform)AttachComponent(transformType);
            StandInEngine.Register(this);
        }

        public Transform transform => m_transform;
        /// <summary>
        /// Any int is kept in this stub, unlike Unity, which only accepts layers 0 to 31 and logs
        /// an error for any other value.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
        /// not defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => m_activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (m_destroyed || !m_activeSelf) { return false; }
                Transform parent = m_transform.parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (value == m_activeSelf || m_destroyed) { return; }
            bool before = activeInHierarchy;
            m_activeSelf = value;
            bool after = activeInHierarchy;
            if (before != after) { StandInEngine.HierarchyActiveChanged(this, after); }
        }

        internal Component AttachComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.m_gameObject = this;
            m_components.Add(component);
            if (component is Transform t) { m_transform = t; }
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (req.m_Type0 != null && GetComponent(req.m_Type0) == null) { AddComponent(req.m_Type0); }
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return ReplaceTransform(type);
            }
            Component component = AttachComponent(type);
            Serialization.SerializedFields.FillDefaults(component);
            StandInEngine.Register(component);
            if (activeInHierarchy) { StandInEngine.Activate(component); }
            return component;
        }

        private Transform ReplaceTransform(Type type)
        {
            Transform old = m_transform;
            if (old.GetType() == type) { return old; }
            var replacement = (Transform)Activator.CreateInstance(type, true);
            replacement.m_gameObject = this;
            replacement.CopyFrom(old);
            m_components[m_components.IndexOf(old)] = replacement;
            m_transform = replacement;
            old.m_destroyed = true;
            return replacement;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => m_components.FirstOrDefault(c => type.IsInstanceOfType(c) && IsAlive(c));

        public Component GetComponent(string typeName) => m_components.FirstOrDefault(c => IsAlive(c) && c.GetType().Name == typeName);

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null && !component.Equals(null);
        }

        public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();

        public Component[] GetComponents(Type type) => m_components.Where(c => type.IsInstanceOfType(c) && IsAlive(c)).ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
            => GetComponentsInChildren(type, includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var result = new List<Component>();
            CollectInChildren(transform, type, includeInactive, result);
            return result.ToArray();
        }

        private static void CollectInChildren(Transform t, Type type, bool includeInactive, List<Component> result)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) { return; }
            result.AddRange(t.gameObject.GetComponents(type));
            foreach (Transform child in t.m_children.ToArray()) { CollectInChildren(child, type, includeInactive, result); }
        }

        public T GetComponentInParent<T>(bool includeInactive = false) => (T)(object)GetComponentInParent(typeof(T), includeInactive);

        public Component GetComponentInParent(Type type, bool includeInactive = false)
            => GetComponentsInParent(type, includeInactive).FirstOrDefault();

        public Component[] GetComponentsInParent(Type type, bool includeInactive = false)
        {
            var result = new List<Component>();
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy) { result.AddRange(t.gameObject.GetComponents(type)); }
            }
            return result.ToArray();
        }

        public void SendMessage(string methodName)
        {
            bool received = false;
            foreach (Component c in m_components.ToArray())
            {
                if (c is MonoBehaviour && IsAlive(c))
                {
                    received |= StandInEngine.SendMessageTo(c, methodName);
                }
            }
            if (!received)
            {
                Debug.LogError($"SendMessage {methodName} has no receiver!");
            }
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;
        internal bool m_awoken;
        internal bool m_started;

        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject.transform;

        public override string name
        {
            get => m_gameObject != null ? m_gameObject.name : base.name;
            set { if (m_gameObject != null) { m_gameObject.name = value; } else { base.name = value; } }
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(string typeName) => gameObject.GetComponent(typeName);
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => gameObject.GetComponentInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        private bool m_enabled = true;

        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (value == m_enabled) { return; }
                m_enabled = value;
                if (m_awoken && !m_destroyed && gameObject.activeInHierarchy)
                {
                    if (value) { StandInEngine.SendMessageTo(this, "OnEnable"); OnStandInEnable(); }
                    else { StandInEngine.SendMessageTo(this, "OnDisable"); }
                }
            }
        }

        internal void SetEnabledSilently(bool value) => m_enabled = value;

        public bool isActiveAndEnabled => m_enabled && !m_destroyed && m_awoken && gameObject.activeInHierarchy;

        // Stand-in-only: lets engine components (such as AudioSource) react when enabled.
        internal virtual void OnStandInEnable() { }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => StandInEngine.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine) => StandInEngine.StopCoroutine(routine);

        public void Invoke(string methodName, float time) => StandInEngine.AddInvoke(this, methodName, time);
    }
}
