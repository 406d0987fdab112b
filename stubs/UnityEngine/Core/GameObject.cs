// Stand-in for Unity's UnityEngine.GameObject: components, active state, tags and the name/path/tag searches.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal Transform transformValue;

        public GameObject(string name)
        {
            this.name = name;
            transformValue = new Transform();
            transformValue.go = this;
            components.Add(transformValue);
            Engine.Register(this);
        }

        public Transform transform
        {
            get { return transformValue; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any int is stored here, while Unity rejects a layer outside 0 to 31 with an error.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// Any string is kept here, while Unity throws when the tag is not one defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed)
                {
                    return false;
                }
                for (Transform t = transformValue; t != null; t = t.parentValue)
                {
                    if (!t.go.activeSelfValue)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            // A destroyed object silently ignores the call here, while Unity throws
            // MissingReferenceException when a destroyed GameObject is used.
            if (activeSelfValue == value || destroyed)
            {
                return;
            }
            bool before = activeInHierarchy;
            activeSelfValue = value;
            if (before != activeInHierarchy)
            {
                if (value)
                {
                    Engine.Activate(this);
                }
                else
                {
                    Engine.Deactivate(this);
                }
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)Engine.AddComponent(this, typeof(T));
        }

        // ---- component queries ----
        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        }

        public Component GetComponent(string type)
        {
            return components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type);
        }

        public T[] GetComponents<T>()
        {
            return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Searched(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
        }

        // The object itself is always searched (as Unity documents); its children only when active or includeInactive
        private IEnumerable<GameObject> Searched(bool includeInactive)
        {
            return includeInactive || activeInHierarchy ? Below(this, includeInactive) : new[] { this };
        }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            return GetComponentsInParent<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (Transform t = transformValue; t != null; t = t.parentValue)
            {
                if (includeInactive || t.go.activeInHierarchy)
                {
                    list.AddRange(t.go.GetComponents<T>());
                }
            }
            return list.ToArray();
        }

        // Pre-order walk of this object and its descendants (active ones only unless includeInactive)
        internal static IEnumerable<GameObject> Below(GameObject go, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                yield break;
            }
            var stack = new Stack<Transform>();
            stack.Push(go.transformValue);
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                if (t.go.destroyed || (!includeInactive && !t.go.activeSelfValue))
                {
                    continue;
                }
                yield return t.go;
                for (int i = t.children.Count - 1; i >= 0; i--)
                {
                    stack.Push(t.children[i]);
                }
            }
        }

        // ---- scene searches (active objects only) ----
        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            bool rooted = name.StartsWith("/");
            string first = rooted ? parts[1] : parts[0];
            string rest = string.Join("/", parts.Skip(rooted ? 2 : 1));
            foreach (GameObject go in Engine.objects.ToList())
            {
                if (go.destroyed || go.name != first || (rooted && go.transformValue.parentValue != null))
                {
                    continue;
                }
                Transform found = rest.Length == 0 ? go.transformValue : go.transformValue.Find(rest);
                if (found != null && found.go.activeInHierarchy)
                {
                    return found.go;
                }
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that no active object carries gives an empty array here whether or not it is
            // defined, while Unity throws for a tag that is not defined.
            return Engine.roots.ToList().SelectMany(r => Below(r, false)).Where(g => g.tag == tag).ToArray();
        }
    }
}
