// Stand-in for Unity's player loop internals: the scene's objects, the script lifecycle messages (called by
// reflection as Unity does), destroying, and one frame (Start, Update, coroutines, LateUpdate, animators, end of frame).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// The scene lives in static lists: objects and roots for GameObjects, behaviours and animators
    /// for what Frame drives, and destroys for pending Destroy calls. Build runs the scene code
    /// with loading set, so no Awake or OnEnable is sent until FinishLoad activates each active
    /// root; after that, AddComponent and Activate send them at once. Messages go by reflection
    /// through Send, which caches the method per type, name and argument count and logs an
    /// exception from the script instead of passing it on. Destroyed scripts and animators leave
    /// the lists at the end of each Frame.
    /// </summary>
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Animator> animators = new List<Animator>();
        private static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        internal static bool loading;

        // Code page 949 (the CSVs) decodes as in Unity, from the moment this assembly loads
#pragma warning disable CA2255
        [ModuleInitializer]
        internal static void Init()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }
#pragma warning restore CA2255

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            roots.Add(go);
        }

        // ---- components ----
        internal static Component AddComponent(GameObject go, Type type)
        {
            if (go.destroyed)
            {
                throw new MissingReferenceException("The object of type 'GameObject' has been destroyed.");
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (rc.m_Type0 != null && !rc.m_Type0.IsAbstract && go.GetComponent(rc.m_Type0) == null)
                {
                    AddComponent(go, rc.m_Type0);
                }
            }
            Component c = CreateComponent(go, type);
            if (!loading && go.activeInHierarchy && !(c is Transform))
            {
                DoAwake(c);
                if (!c.destroyed && go.activeInHierarchy)
                {
                    DoEnable(c);
                }
            }
            return c;
        }

        internal static Component CreateComponent(GameObject go, Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(go.transformValue is RectTransform))
                {
                    Transform old = go.transformValue;
                    var rt = new RectTransform { go = go, awoken = old.awoken, enableCalled = old.enableCalled };
                    rt.CopyValues(old);
                    rt.parentValue = old.parentValue;
                    if (old.parentValue != null)
                    {
                        old.parentValue.children[old.parentValue.children.IndexOf(old)] = rt;
                    }
                    rt.children.AddRange(old.children);
                    rt.children.ForEach(c => c.parentValue = rt);
                    go.components[go.components.IndexOf(old)] = rt;
                    go.transformValue = rt;
                    old.destroyed = true;
                }
                return go.transformValue;
            }
            var component = (Component)Activator.CreateInstance(type, true);
            component.go = go;
            go.components.Add(component);
            if (component is MonoBehaviour mb)
            {
                behaviours.Add(mb);
            }
            if (component is Animator a)
            {
                animators.Add(a);
            }
            return component;
        }

        // ---- lifecycle ----
        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            string key = type.FullName + ":" + name + ":" + parameters;
            lock (methods)
            {
                if (!methods.TryGetValue(key, out MethodInfo m))
                {
                    for (Type t = type; t != null && m == null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                    {
                        m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                            .FirstOrDefault(x => x.Name == name && !x.IsGenericMethodDefinition
                                && (parameters < 0 ? x.GetParameters().Length <= 1 : x.GetParameters().Length == parameters));
                    }
                    methods[key] = m;
                }
                return m;
            }
        }

        internal static object Send(object target, string name, params object[] args)
        {
            MethodInfo m = FindMethod(target.GetType(), name, args.Length);
            if (m == null)
            {
                return null;
            }
            try
            {
                return m.Invoke(target, args.Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal static void DoAwake(Component c)
        {
            if (c.awoken || c.destroyed)
            {
                return;
            }
            c.awoken = true;
            if (c is MonoBehaviour)
            {
                Send(c, "Awake");
            }
        }

        internal static void DoEnable(Component c)
        {
            if (c.enableCalled || c.destroyed || !c.awoken || (c is Behaviour b && !b.enabledValue))
            {
                return;
            }
            c.enableCalled = true;
            c.EngineEnable();
            if (c is MonoBehaviour)
            {
                Send(c, "OnEnable");
            }
        }

        internal static void DoDisable(Component c)
        {
            if (!c.enableCalled)
            {
                return;
            }
            c.enableCalled = false;
            c.EngineDisable();
            if (c is MonoBehaviour)
            {
                Send(c, "OnDisable");
            }
        }

        // go has just become active in the hierarchy: Awake (first time) and OnEnable, object by object
        internal static void Activate(GameObject go)
        {
            if (loading)
            {
                return;
            }
            foreach (GameObject g in GameObject.Below(go, false).ToList())
            {
                foreach (Component c in g.components.ToList())
                {
                    if (!c.destroyed && g.activeInHierarchy)
                    {
                        DoAwake(c);
                        if (!c.destroyed && g.activeInHierarchy)
                        {
                            DoEnable(c);
                        }
                    }
                }
            }
        }

        // go has just stopped being active in the hierarchy: OnDisable, and its scripts' coroutines stop
        internal static void Deactivate(GameObject go)
        {
            if (loading)
            {
                return;
            }
            foreach (GameObject g in Subtree(go, true).ToList())
            {
                foreach (Component c in g.components.ToList())
                {
                    DoDisable(c);
                    if (c is MonoBehaviour mb)
                    {
                        Coroutines.Stop(mb, x => true);
                    }
                }
            }
        }

        // The object and its descendants; with activeOnly, descends only through objects whose activeSelf is set
        private static IEnumerable<GameObject> Subtree(GameObject go, bool activeOnly)
        {
            yield return go;
            foreach (Transform child in go.transformValue.children.ToList())
            {
                if (!activeOnly || child.go.activeSelfValue)
                {
                    foreach (GameObject g in Subtree(child.go, activeOnly))
                    {
                        yield return g;
                    }
                }
            }
        }

        internal static void FinishLoad()
        {
            loading = false;
            foreach (GameObject root in roots.ToList())
            {
                if (!root.destroyed && root.activeSelf)
                {
                    Activate(root);
                }
            }
        }

        // ---- destroying ----
        internal static void ScheduleDestroy(Object obj, float delay)
        {
            destroys.Add(new KeyValuePair<Object, double>(obj, Time.timeValue + Math.Max(0f, delay)));
        }

        internal static void ProcessDestroys(bool dueOnly)
        {
            var due = destroys.Where(d => !dueOnly || d.Value <= Time.timeValue + 1e-6).ToList();
            destroys.RemoveAll(due.Contains);
            due.ForEach(d => DestroyNow(d.Key));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                {
                    Deactivate(go);
                }
                List<GameObject> all = Subtree(go, false).ToList();
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.components.ToList())
                    {
                        EndComponent(c);
                    }
                }
                if (go.transformValue.parentValue != null)
                {
                    go.transformValue.parentValue.children.Remove(go.transformValue);
                }
                foreach (GameObject g in all)
                {
                    g.destroyed = true;
                    g.components.ForEach(c => c.destroyed = true);
                    objects.Remove(g);
                    roots.Remove(g);
                }
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                DoDisable(c);
                EndComponent(c);
                c.go.components.Remove(c);
                c.destroyed = true;
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void EndComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                Coroutines.Stop(mb, x => true);
                if (c.awoken)
                {
                    Send(c, "OnDestroy");
                }
            }
        }

        // ---- queries ----
        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            foreach (GameObject g in objects.ToList())
            {
                if (g.destroyed || (!includeInactive && !g.activeInHierarchy))
                {
                    continue;
                }
                if (type.IsInstanceOfType(g))
                {
                    yield return g;
                }
                foreach (Component c in g.components.ToList())
                {
                    if (!c.destroyed && type.IsInstanceOfType(c) && (includeInactive || !(c is Behaviour b) || b.enabledValue))
                    {
                        yield return c;
                    }
                }
            }
        }

        // ---- the scene ----
        // Destroys everything without callbacks (a fresh start of the program)
        internal static void Reset()
        {
            foreach (GameObject g in objects)
            {
                g.destroyed = true;
                g.components.ForEach(c => c.destroyed = true);
            }
            objects.Clear();
            roots.Clear();
            behaviours.Clear();
            animators.Clear();
            destroys.Clear();
            Coroutines.Clear();
        }

        internal static void Build(Action buildScene)
        {
            loading = true;
            try
            {
                buildScene?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                FinishLoad();
            }
        }

        // ---- one frame ----
        internal static void Frame(float unscaledDelta)
        {
            Time.BeginFrame(unscaledDelta);
            Input.BeginFrame();
            foreach (MonoBehaviour mb in behaviours.ToList())
            {
                if (!mb.started && mb.awoken && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    if (Send(mb, "Start") is System.Collections.IEnumerator routine)
                    {
                        Coroutines.Start(mb, routine);
                    }
                }
            }
            foreach (MonoBehaviour mb in behaviours.ToList())
            {
                if (mb.started && mb.isActiveAndEnabled)
                {
                    Send(mb, "Update");
                }
            }
            Coroutines.Tick(false);
            foreach (MonoBehaviour mb in behaviours.ToList())
            {
                if (mb.started && mb.isActiveAndEnabled)
                {
                    Send(mb, "LateUpdate");
                }
            }
            // Unity updates animators between Update and LateUpdate, so LateUpdate can override
            // them; here they tick after LateUpdate.
            foreach (Animator a in animators.ToList())
            {
                if (a.isActiveAndEnabled)
                {
                    a.Tick(Time.deltaTime);
                }
            }
            Coroutines.Tick(true);
            ProcessDestroys(true);
            behaviours.RemoveAll(b => b.destroyed);
            animators.RemoveAll(a => a.destroyed);
        }

        // Every live script whose object is active in the hierarchy (OnApplicationPause / OnApplicationQuit)
        internal static void Broadcast(string message, params object[] args)
        {
            foreach (MonoBehaviour mb in behaviours.ToList())
            {
                if (!mb.destroyed && mb.go.activeInHierarchy)
                {
                    Send(mb, message, args);
                }
            }
        }
    }
}
