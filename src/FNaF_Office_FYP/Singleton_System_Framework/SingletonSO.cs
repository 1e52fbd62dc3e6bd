// The game's singleton ScriptableObject: SingletonSO<T>.Instance is the asset of type T loaded from Resources under T's name
// (src/Resources/<T>.json), or the one loaded or made before it.
using UnityEngine;

public abstract class SingletonSO<T> : ScriptableObject where T : ScriptableObject
{
    static T s_Instance;

    // Null when the game ships no such asset; callers check for it.
    public static T Instance
    {
        get
        {
            if (s_Instance == null)
                s_Instance = Resources.Load<T>(typeof(T).Name);
            return s_Instance;
        }
    }

    protected virtual void Awake()
    {
        if (s_Instance == null && this is T self)
            s_Instance = self;
    }

    protected virtual void OnDestroy()
    {
        if (ReferenceEquals(s_Instance, this))
            s_Instance = null;
    }
}
