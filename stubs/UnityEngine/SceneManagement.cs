// Stand-in for the Unity engine: scenes. Loading a scene destroys what isn't DontDestroyOnLoad (unless additive),
// makes it active, lets the host build its objects (Host.SceneBuilder; scenes are not written) and raises sceneLoaded.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public enum UnloadSceneOptions { None, UnloadAllEmbeddedSceneObjects }

    public struct LoadSceneParameters
    {
        public LoadSceneMode loadSceneMode;
        public LoadSceneParameters(LoadSceneMode mode) { loadSceneMode = mode; }
    }

    public struct Scene : IEquatable<Scene>
    {
        internal int m_Handle;

        public int handle => m_Handle;
        public string name => SceneManager.Info(this)?.name;
        /// <summary>
        /// The path here always points into Assets/Scenes, wherever the scene asset sits in a Unity
        /// project.
        /// </summary>
        public string path => name == null ? null : $"Assets/Scenes/{name}.unity";
        public int buildIndex => SceneManager.Info(this)?.buildIndex ?? -1;
        public bool isLoaded => SceneManager.Info(this)?.loaded ?? false;
        public int rootCount => GetRootGameObjects().Length;

        public bool IsValid() => SceneManager.Info(this) != null;

        public GameObject[] GetRootGameObjects()
        {
            var self = this;
            return PlayerLoop.LiveGameObjects().Where(go => go.transform.parent == null && go.scene == self).ToArray();
        }

        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            rootGameObjects.AddRange(GetRootGameObjects());
        }

        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
        public bool Equals(Scene other) => m_Handle == other.m_Handle;
        public override bool Equals(object other) => other is Scene s && Equals(s);
        public override int GetHashCode() => m_Handle;
    }

    public static class SceneManager
    {
        internal sealed class SceneInfo
        {
            public string name;
            public int buildIndex;
            public bool loaded;
        }

        static readonly Dictionary<int, SceneInfo> scenes = new Dictionary<int, SceneInfo>();
        static readonly List<int> loadOrder = new List<int>();
        static int nextHandle;
        static Scene active;
        static Scene dontDestroyOnLoad;

        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityEngine.Events.UnityAction<Scene> sceneUnloaded;
        public static event UnityEngine.Events.UnityAction<Scene, Scene> activeSceneChanged;

        static SceneManager() => Reset();

        internal static string[] BuildScenes { get; set; } = new string[0];
        internal static Action<Scene> Builder { get; set; }

        internal static SceneInfo Info(Scene scene) => scenes.TryGetValue(scene.m_Handle, out var info) && info.loaded ? info : null;

        internal static int BuildIndexOf(string sceneName)
        {
            string shortName = sceneName.Split('/').Last().Replace(".unity", "");
            return Array.IndexOf(BuildScenes, shortName);
        }

        static Scene NewScene(string name, int buildIndex)
        {
            var scene = new Scene { m_Handle = ++nextHandle };
            scenes[scene.m_Handle] = new SceneInfo { name = name, buildIndex = buildIndex, loaded = true };
            return scene;
        }

        internal static void Reset()
        {
            scenes.Clear();
            loadOrder.Clear();
            nextHandle = 0;
            dontDestroyOnLoad = NewScene("DontDestroyOnLoad", -1);
            active = NewScene("Untitled", -1);
            loadOrder.Add(active.m_Handle);
        }

        internal static void MoveToDontDestroyOnLoad(GameObject root) => root.m_Scene = dontDestroyOnLoad;

        public static int sceneCount => loadOrder.Count;
        public static int sceneCountInBuildSettings => BuildScenes.Length;

        public static Scene GetActiveScene() => active;

        public static bool SetActiveScene(Scene scene)
        {
            if (Info(scene) == null) return false;
            Scene previous = active;
            active = scene;
            if (previous != scene) activeSceneChanged?.Invoke(previous, scene);
            return true;
        }

        public static Scene GetSceneAt(int index) => new Scene { m_Handle = loadOrder[index] };

        public static Scene GetSceneByName(string name)
        {
            // Only the name is compared here; Unity also accepts a scene's path.
            foreach (int handle in loadOrder)
                if (scenes[handle].name == name) return new Scene { m_Handle = handle };
            return default;
        }

        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            foreach (int handle in loadOrder)
                if (scenes[handle].buildIndex == buildIndex) return new Scene { m_Handle = handle };
            return default;
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go.transform.parent == null && Info(scene) != null) go.m_Scene = scene;
        }

        // Loading

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadScene(NameOf(sceneBuildIndex), mode);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Request(sceneName, mode, new AsyncOperation());

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(NameOf(sceneBuildIndex), LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => LoadSceneAsync(NameOf(sceneBuildIndex), mode);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneParameters parameters) => LoadSceneAsync(sceneName, parameters.loadSceneMode);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            // For a scene not in the build list, Request logs an error and schedules nothing, so
            // this returns an operation that never completes; Unity returns null instead.
            Request(sceneName, mode, op);
            return op;
        }

        static string NameOf(int buildIndex) => buildIndex >= 0 && buildIndex < BuildScenes.Length ? BuildScenes[buildIndex] : null;

        // The load completes at the end of the frame (of the next one when asked outside a frame),
        // and waits for allowSceneActivation.
        static void Request(string sceneName, LoadSceneMode mode, AsyncOperation op)
        {
            if (sceneName == null || BuildIndexOf(sceneName) < 0)
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            op.m_OnActivate = () =>
            {
                if (op.isDone || !op.allowSceneActivation) return;
                Load(sceneName.Split('/').Last().Replace(".unity", ""), mode);
                op.Complete();
            };
            PlayerLoop.Schedule(op.m_OnActivate);
        }

        static void Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (int handle in loadOrder.ToArray()) Unload(new Scene { m_Handle = handle });
            Scene scene = NewScene(sceneName, BuildIndexOf(sceneName));
            loadOrder.Add(scene.m_Handle);
            if (mode == LoadSceneMode.Single)
            {
                SetActiveScene(scene);
                Time.levelLoadTime = Time.time;
            }
            Scene previous = active;
            active = scene;
            Builder?.Invoke(scene);
            active = mode == LoadSceneMode.Single ? scene : previous;
            sceneLoaded?.Invoke(scene, mode);
        }

        static void Unload(Scene scene)
        {
            foreach (var root in scene.GetRootGameObjects()) PlayerLoop.DestroyNow(root);
            scenes[scene.m_Handle].loaded = false;
            loadOrder.Remove(scene.m_Handle);
            sceneUnloaded?.Invoke(scene);
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));
        /// <summary>
        /// The options are ignored here.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene, UnloadSceneOptions options) => UnloadSceneAsync(scene);

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (Info(scene) == null || loadOrder.Count <= 1) return null;
            var op = new AsyncOperation();
            PlayerLoop.Schedule(() =>
            {
                if (Info(scene) == null) return;
                Unload(scene);
                if (active == scene) SetActiveScene(GetSceneAt(0));
                op.Complete();
            });
            return op;
        }
    }
}
