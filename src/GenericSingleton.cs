/*
 * Gives each component type T one shared instance. The instance getter returns the cached one,
 * else finds one in the scene, else creates a GameObject named after T under a persistent
 * "Singletons" parent.
 */
using UnityEngine;

public class GenericSingletons : MonoBehaviour
{
    protected static GameObject singletonObject { get; set; }
}

public class GenericSingleton<T> : GenericSingletons where T : Component
{
    private static T singletonInstance { get; set; }

    public static T instance
    {
        get
        {
            if (singletonInstance == null)
            {
                singletonInstance = FindObjectOfType<T>();

                if (singletonInstance == null)
                {
                    // avoid creating extra singleton objects
                    if (singletonObject == null)
                    {
                        singletonObject = new GameObject("Singletons");
                        DontDestroyOnLoad(singletonObject);
                    }

                    var singletonObjectName = typeof(T).Name;

                    var singleton = new GameObject(singletonObjectName);
                    singleton.transform.SetParent(singletonObject.transform);
                    singletonInstance = singleton.AddComponent<T>();
                }
            }

            return singletonInstance;
        }
    }

    public virtual void Awake()
    {
        // The first Awake claims the slot, and any later copy destroys its own GameObject. It is
        // kept across scene loads only while no Singletons parent exists yet.
        if (singletonInstance == null)
        {
            singletonInstance = this as T;

            if (singletonObject == null)
            {
                DontDestroyOnLoad(gameObject);
            }
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public virtual void OnDestroy()
    {
        // Clears the slot only if this object owns it, so a destroyed duplicate does not reset the
        // live instance.
        if (singletonInstance == this as T)
            singletonInstance = null;
    }
}
