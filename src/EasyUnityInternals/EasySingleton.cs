// EasyUnityInternals (the maker's own library): EasySingleton, an object that lives across scenes and hosts
// the coroutines of code that has no MonoBehaviour of its own (delayed calls, EasyCoroutine).
using UnityEngine;

namespace EasyUnityInternals
{
    public class EasySingleton : MonoBehaviour
    {
        static EasySingleton s_Instance;

        // The instance if there is one.
        public static EasySingleton Instance => s_Instance;

        // The instance, made (and kept across scene loads) on first use.
        public static EasySingleton GetInstance
        {
            get
            {
                if (s_Instance == null)
                {
                    var host = new GameObject(nameof(EasySingleton));
                    DontDestroyOnLoad(host);
                    s_Instance = host.AddComponent<EasySingleton>();
                }
                return s_Instance;
            }
        }
    }
}
