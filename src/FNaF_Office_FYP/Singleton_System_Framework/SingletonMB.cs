// The game's singleton MonoBehaviour: SingletonMB<T>.Instance is the one live T; a second one is rejected or takes over.
using UnityEngine;

public abstract class SingletonMB<T> : MonoBehaviour where T : MonoBehaviour
{
    public enum OnDuplicateBehavior
    {
        Reject,     // the newcomer's object is destroyed and the first instance stays
        Override    // the newcomer becomes the instance
    }

    static T s_Instance;

    // Set in a subclass's Awake before base.Awake() runs.
    protected OnDuplicateBehavior OnDuplicate { get; set; }

    // The live instance; before its Awake has run, the first active one in the loaded scenes. A subclass may
    // take the place itself (or give it up with null), e.g. when it is enabled.
    public static T Instance
    {
        get
        {
            if (s_Instance == null)
                s_Instance = FindObjectOfType<T>();
            return s_Instance;
        }
        protected set => s_Instance = value;
    }

    public static T GetOrCreateInstance()
    {
        T instance = Instance;
        if (instance == null)
            instance = new GameObject(typeof(T).Name).AddComponent<T>();
        return instance;
    }

    protected virtual void Awake()
    {
        if (s_Instance != null && !ReferenceEquals(s_Instance, this) && OnDuplicate == OnDuplicateBehavior.Reject)
        {
            Destroy(gameObject);
            return;
        }
        s_Instance = this as T;
    }

    // Destroys this instance's object, e.g. when its scene is left, and gives up the place.
    protected void OnDestroyInstance()
    {
        if (ReferenceEquals(s_Instance, this))
            s_Instance = null;
        Destroy(gameObject);
    }

    protected virtual void OnDestroy()
    {
        if (ReferenceEquals(s_Instance, this))
            s_Instance = null;
    }
}
