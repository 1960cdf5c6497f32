// Stand-in for the Unity player loop (stand-in only, no Unity counterpart): it keeps the scene's
// objects, sends the messages by name, runs frames (Start, physics step, Update, coroutines, Invoke
// timers, LateUpdate, end of frame with pending destroys) and resets to a fresh empty scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class StandInEngine
    {
        internal const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private static readonly List<GameObject> s_gameObjects = new List<GameObject>();
        private static readonly List<Component> s_components = new List<Component>();
        private static readonly List<(Object obj, float time)> s_destroyQueue = new List<(Object, float)>();
        private static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        private static readonly List<InvokeTimer> s_invokes = new List<InvokeTimer>();
        private static readonly Dictionary<(Type, string), MethodInfo[]> s_methodCache = new Dictionary<(Type, string), MethodInfo[]>();

        /// <summary>Simulated seconds per frame.</summary>
        public static float FrameTime = 0.02f;

        /// <summary>Hooks for the other parts of the stand-in, run in each frame in this order.</summary>
        public static event Action PhysicsStep;
        public static event Action AfterUpdate;
        public static event Action AfterLateUpdate;
        /// <summary>Run by NewScene so the other parts of the stand-in drop their state.</summary>
        public static event Action SceneReset;

        private class InvokeTimer
        {
            public MonoBehaviour m_target;
            public string m_method;
            public float m_time;
        }

        internal static IEnumerable<GameObject> AllGameObjects() => s_gameObjects.Where(g => !g.m_destroyed).ToArray();

        internal static void Register(GameObject go) => s_gameObjects.Add(go);

        internal static void Register(Component c) => s_components.Add(c);

        // ---------------------------------------------------------------- messages

        internal static MethodInfo[] FindMethods(Type type, string name)
        {
            if (!s_methodCache.TryGetValue((type, name), out MethodInfo[] methods))
            {
                var found = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    found.AddRange(t.GetMethods(AnyInstance | BindingFlags.DeclaredOnly).Where(m => m.Name == name && !m.IsGenericMethodDefinition));
                }
                methods = found.ToArray();
                s_methodCache[(type, name)] = methods;
            }
            return methods;
        }

        /// <summary>Calls the named method on the target whatever its access; exceptions are logged.</summary>
        public static bool SendMessageTo(object target, string name, params object[] args)
        {
            MethodInfo[] methods = FindMethods(target.GetType(), name);
            MethodInfo method = methods.FirstOrDefault(m => m.GetParameters().Length == args.Length && ArgsFit(m, args))
                ?? methods.FirstOrDefault(m => m.GetParameters().Length == 0);
            if (method == null) { return false; }
            try
            {
                object result = method.Invoke(target, method.GetParameters().Length == 0 ? null : args);
                if (result is IEnumerator routine && target is MonoBehaviour mb) { StartCoroutine(mb, routine); }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return true;
        }

        private static bool ArgsFit(MethodInfo m, object[] args)
        {
            ParameterInfo[] ps = m.GetParameters();
            for (int i = 0; i < ps.Length; i++)
            {
                if (args[i] != null && !ps[i].ParameterType.IsInstanceOfType(args[i])) { return false; }
            }
            return true;
        }

        // ---------------------------------------------------------------- activation and destroy

        internal static void Activate(Component c)
        {
            if (!c.m_awoken)
            {
                c.m_awoken = true;
                SendMessageTo(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && !c.m_destroyed && c.gameObject.activeInHierarchy)
            {
                SendMessageTo(c, "OnEnable");
                b.OnStandInEnable();
            }
        }

        internal static void HierarchyActiveChanged(GameObject go, bool active)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (c.m_destroyed) { continue; }
                if (active) { Activate(c); }
                else if (c.m_awoken && c is Behaviour b && b.enabled)
                {
                    SendMessageTo(c, "OnDisable");
                    if (c is MonoBehaviour mb) { StopAllCoroutines(mb); }
                }
            }
            foreach (Transform child in go.transform.m_children.ToArray())
            {
                if (child.gameObject.m_activeSelf) { HierarchyActiveChanged(child.gameObject, active); }
            }
        }

        internal static void ScheduleDestroy(Object obj, float time) => s_destroyQueue.Add((obj, time));

        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj)) { return; }
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.m_children.ToArray()) { DestroyNow(child.gameObject); }
                bool active = go.activeInHierarchy;
                go.m_activeSelf = false; // as in Unity: inactive during its OnDisable and OnDestroy
                foreach (Component c in go.m_components.ToArray()) { DestroyComponent(c, active); }
                go.transform.m_parent?.m_children.Remove(go.transform);
                go.m_destroyed = true;
                s_gameObjects.Remove(go);
            }
            else if (obj is Component comp)
            {
                if (comp is Transform) { DestroyNow(comp.gameObject); return; }
                DestroyComponent(comp, comp.gameObject.activeInHierarchy);
                comp.gameObject.m_components.Remove(comp);
            }
            else
            {
                SendMessageTo(obj, "OnDisable");
                SendMessageTo(obj, "OnDestroy");
                obj.m_destroyed = true;
            }
        }

        private static void DestroyComponent(Component c, bool active)
        {
            if (c.m_destroyed) { return; }
            if (active && c.m_awoken && c is Behaviour b && b.enabled) { SendMessageTo(c, "OnDisable"); }
            if (c.m_awoken) { SendMessageTo(c, "OnDestroy"); }
            if (c is MonoBehaviour mb) { StopAllCoroutines(mb); CancelInvoke(mb); }
            c.m_destroyed = true;
            s_components.Remove(c);
        }

        /// <summary>Destroys every object that DontDestroyOnLoad does not keep (a Single scene load).</summary>
        public static void UnloadSceneObjects()
        {
            foreach (GameObject go in AllGameObjects())
            {
                if (go.transform.parent == null && !go.m_dontDestroyOnLoad) { DestroyNow(go); }
            }
        }

        // ---------------------------------------------------------------- coroutines and Invoke

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) { return null; }
            var coroutine = new Coroutine(owner, routine);
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                coroutine.m_done = true;
                return coroutine;
            }
            s_coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutine(Coroutine coroutine)
        {
            if (coroutine == null) { return; }
            coroutine.m_done = true;
            s_coroutines.Remove(coroutine);
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_coroutines.Where(c => c.m_owner == owner).ToArray()) { StopCoroutine(c); }
        }

        // Runs the coroutine until it yields something to wait for, or ends.
        private static void Step(Coroutine c)
        {
            while (!c.m_done)
            {
                if (!Object.IsAlive(c.m_owner)) { StopCoroutine(c); return; }
                IEnumerator top = c.m_stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    StopCoroutine(c);
                    return;
                }
                if (!moved)
                {
                    c.m_stack.Pop();
                    if (c.m_stack.Count == 0) { StopCoroutine(c); return; }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested) { c.m_stack.Push(nested); continue; }
                c.m_wait = current;
                if (current is WaitForSeconds w) { c.m_resumeTime = Time.time + w.m_seconds; }
                c.m_resumeFrame = Time.frameCount;
                return;
            }
        }

        private static bool ReadyAfterUpdate(Coroutine c)
        {
            switch (c.m_wait)
            {
                case WaitForEndOfFrame _: return false;
                case WaitForSeconds _: return Time.time >= c.m_resumeTime - 1e-5f;
                case Coroutine other: return other.m_done;
                default: return c.m_resumeFrame < Time.frameCount;
            }
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time)
            => s_invokes.Add(new InvokeTimer { m_target = target, m_method = method, m_time = Time.time + time });

        internal static void CancelInvoke(MonoBehaviour target) => s_invokes.RemoveAll(i => i.m_target == target);

        // ---------------------------------------------------------------- frames

        private static IEnumerable<Behaviour> LiveBehaviours()
            => s_components.OfType<Behaviour>().ToArray();

        private static void CallOnActive(string message)
        {
            foreach (Behaviour b in LiveBehaviours())
            {
                if (b.isActiveAndEnabled && b.m_started) { SendMessageTo(b, message); }
            }
        }

        private static void StartNew()
        {
            bool started;
            do
            {
                started = false;
                foreach (Behaviour b in LiveBehaviours())
                {
                    if (!b.m_started && b.isActiveAndEnabled)
                    {
                        b.m_started = true;
                        started = true;
                        if (b is MonoBehaviour) { SendMessageTo(b, "Start"); }
                    }
                }
            } while (started);
        }

        /// <summary>Runs one frame of FrameTime seconds.</summary>
        public static void RunFrame()
        {
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.frameCount++;

            // As in Unity, a new behaviour's Start comes before its first FixedUpdate and physics step.
            StartNew();
            // FixedUpdate and the physics step run exactly once per frame here, whatever FrameTime
            // is. Unity runs them at the fixed timestep, which can mean zero or several times in
            // one frame.
            CallOnActive("FixedUpdate");
            PhysicsStep?.Invoke();
            StartNew();

            CallOnActive("Update");
            foreach (Coroutine c in s_coroutines.ToArray())
            {
                if (!c.m_done && ReadyAfterUpdate(c)) { Step(c); }
            }
            foreach (InvokeTimer timer in s_invokes.ToArray())
            {
                if (Time.time < timer.m_time - 1e-5f || !s_invokes.Contains(timer)) { continue; }
                if (!Object.IsAlive(timer.m_target)) { s_invokes.Remove(timer); continue; }
                s_invokes.Remove(timer);
                if (timer.m_target.gameObject.activeInHierarchy) { SendMessageTo(timer.m_target, timer.m_method); }
            }
            AfterUpdate?.Invoke();
            CallOnActive("LateUpdate");
            AfterLateUpdate?.Invoke();

            foreach (Coroutine c in s_coroutines.ToArray())
            {
                if (!c.m_done && c.m_wait is WaitForEndOfFrame) { c.m_wait = null; Step(c); }
            }
            foreach (var entry in s_destroyQueue.ToArray())
            {
                if (entry.time <= Time.time + 1e-5f)
                {
                    s_destroyQueue.Remove(entry);
                    DestroyNow(entry.obj);
                }
            }

            Time.time += Time.deltaTime;
            Time.unscaledTime += FrameTime;
            // This advances by simulated frame time. In Unity, realtimeSinceStartup follows the
            // real clock.
            Time.realtimeSinceStartup += FrameTime;
            Time.timeSinceLevelLoad += Time.deltaTime;
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) { RunFrame(); }
        }

        /// <summary>Runs frames until the given number of simulated seconds has passed.</summary>
        public static void RunSeconds(float seconds)
        {
            float end = Time.time + seconds - FrameTime * 0.5f;
            while (Time.time < end) { RunFrame(); }
        }

        /// <summary>Drops every object and timer, resets time and runs the RuntimeInitializeOnLoadMethod methods.</summary>
        public static void NewScene()
        {
            // Objects are only marked destroyed: no OnDisable or OnDestroy is sent. Unity sends
            // both to the objects a scene unload removes.
            foreach (GameObject go in s_gameObjects.ToArray())
            {
                go.m_destroyed = true;
                foreach (Component c in go.m_components) { c.m_destroyed = true; }
            }
            s_gameObjects.Clear();
            s_components.Clear();
            s_destroyQueue.Clear();
            s_coroutines.Clear();
            s_invokes.Clear();
            Time.Reset();
            Application.Reset();
            FrameTime = 0.02f;
            SceneReset?.Invoke();
            // Every RuntimeInitializeOnLoadMethod runs on each NewScene call, and the attribute's
            // load type is ignored. Unity runs each such method once at startup, at the point its
            // load type names.
            foreach (MethodInfo m in RuntimeInitializeMethods())
            {
                try { m.Invoke(null, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
        }

        private static List<MethodInfo> s_runtimeInitialize;

        private static List<MethodInfo> RuntimeInitializeMethods()
        {
            if (s_runtimeInitialize != null) { return s_runtimeInitialize; }
            string stubName = typeof(StandInEngine).Assembly.GetName().Name;
            var seen = new HashSet<string>();
            var pending = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            var methods = new List<MethodInfo>();
            while (pending.Count > 0)
            {
                Assembly asm = pending.Dequeue();
                if (asm.IsDynamic || !seen.Add(asm.FullName)) { continue; }
                AssemblyName[] refs = asm.GetReferencedAssemblies();
                if (!refs.Any(r => r.Name == stubName)) { continue; }
                foreach (AssemblyName r in refs)
                {
                    try { pending.Enqueue(Assembly.Load(r)); } catch (Exception) { }
                }
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (Type t in types)
                {
                    methods.AddRange(t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                        .Where(m => m.GetCustomAttributes(typeof(RuntimeInitializeOnLoadMethodAttribute), false).Length > 0));
                }
            }
            s_runtimeInitialize = methods;
            return methods;
        }
    }
}
