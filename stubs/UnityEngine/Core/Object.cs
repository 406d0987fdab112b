// Stand-in for Unity's UnityEngine.Object: identity, destroyed-equals-null, Destroy, Instantiate (deep clone of a
// hierarchy with references inside it remapped) and the scene-wide object queries.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        private static int nextId;
        private int id = ++nextId;
        private string objectName = string.Empty;
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            return other == null ? IsNull(this) : o != null && (ReferenceEquals(this, o) || IsNull(this) && IsNull(o));
        }

        public override int GetHashCode()
        {
            return id;
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        // ---- destroying ----
        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj))
            {
                Engine.ScheduleDestroy(obj, t);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj))
            {
                Engine.DestroyNow(obj);
            }
        }

        // No scene is loaded after the first, so every object stays anyway
        public static void DontDestroyOnLoad(Object target)
        {
        }

        // ---- queries (scene objects; FindObjectOfType: active and enabled only) ----
        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            return Engine.FindAll(type, false).FirstOrDefault();
        }

        // ---- instantiating ----
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Clone(original, parent);
        }

        private static Object Clone(Object original, Transform parent)
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // An object with no GameObject is shallow-copied here, so its reference-type
                // fields stay shared with the original; Unity's Instantiate copies such an object
                // through serialization, which gives the copy its own serializable nested data.
                Object copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                typeof(Object).GetField("id", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(copy, ++nextId);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            bool wasLoading = Engine.loading;
            Engine.loading = true;
            GameObject clone;
            try
            {
                clone = CloneTree(source, map);
                foreach (var pair in map.ToList())
                {
                    if (pair.Key is Component && !(pair.Key is Transform))
                    {
                        CopyFields(pair.Key, pair.Value, map, 0);
                    }
                    if (pair.Key is Behaviour behaviour)
                    {
                        ((Behaviour)pair.Value).enabledValue = behaviour.enabledValue;
                    }
                }
                clone.name = source.name + "(Clone)";
                if (parent != null)
                {
                    clone.transform.SetParent(parent, false);
                }
            }
            finally
            {
                Engine.loading = wasLoading;
            }
            if (!wasLoading && clone.activeInHierarchy)
            {
                Engine.Activate(clone);
            }
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name);
            go.activeSelfValue = source.activeSelf;
            go.tag = source.tag;
            go.layer = source.layer;
            map[source] = go;
            if (source.transform is RectTransform)
            {
                go.AddComponent<RectTransform>();
            }
            go.transform.CopyValues(source.transform);
            map[source.transform] = go.transform;
            foreach (Component c in source.components.ToList())
            {
                if (!(c is Transform) && !c.destroyed)
                {
                    map[c] = Engine.CreateComponent(go, c.GetType());
                }
            }
            for (int i = 0; i < source.transform.childCount; i++)
            {
                GameObject child = CloneTree(source.transform.GetChild(i).gameObject, map);
                child.transform.SetParent(go.transform, false);
            }
            return go;
        }

        private static readonly object Skip = new object();

        // Unity copies serialized fields; the engine stand-ins' own types copy every field of theirs.
        private static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            if (src is ISerializationCallbackReceiver before)
            {
                before.OnBeforeSerialize();
            }
            for (Type t = src.GetType(); t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
                && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!engine && ((!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly))
                    {
                        continue;
                    }
                    object value = CloneValue(f.GetValue(src), map, engine, depth);
                    if (value != Skip)
                    {
                        f.SetValue(dst, value);
                    }
                }
            }
            if (dst is ISerializationCallbackReceiver after)
            {
                after.OnAfterDeserialize();
            }
        }

        private static object CloneValue(object v, Dictionary<Object, Object> map, bool engine, int depth)
        {
            // Null, delegates and every struct come back unchanged. Unity instead gives the clone
            // a new instance for a null field of a plain serializable class, skips delegate fields
            // and structs without [Serializable], and remaps references to the cloned hierarchy
            // inside a serialized struct, which this does not.
            if (v == null || v is string || v is ValueType || v is Delegate)
            {
                return v;
            }
            if (v is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            if (depth > 8)
            {
                return Skip;
            }
            // Whether a class is copied is judged from the value's runtime type, while Unity goes
            // by the field's declared type, so a field declared as object or an interface that
            // holds a [Serializable] class is copied here but not by Unity.
            Type type = v.GetType();
            if (v is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object e = CloneValue(array.GetValue(i), map, engine, depth + 1);
                    copy.SetValue(e == Skip ? null : e, i);
                }
                return copy;
            }
            // plain serializable classes of the game and the stand-ins' own classes are copied; library types are not
            bool serializable = type.Assembly == typeof(Object).Assembly
                || (type.IsDefined(typeof(SerializableAttribute), false) && !(type.Namespace ?? string.Empty).StartsWith("System"));
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object e in (IList)v)
                {
                    object c = CloneValue(e, map, engine, depth + 1);
                    copy.Add(c == Skip ? null : c);
                }
                return copy;
            }
            if (v is IDictionary dict && engine && !(v is ISerializationCallbackReceiver))
            {
                IDictionary copy = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry e in dict)
                {
                    object c = CloneValue(e.Value, map, engine, depth + 1);
                    copy[e.Key] = c == Skip ? null : c;
                }
                return copy;
            }
            if (serializable && !(v is IDictionary && !(v is ISerializationCallbackReceiver)))
            {
                object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(v, copy, map, depth + 1);
                return copy;
            }
            return engine ? v : Skip;
        }
    }
}
