// Stand-in for the Unity engine: the host's side. Unity loads the first scene and runs the frame loop;
// here a program (the example, a test) does that through this class.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        // Runs one frame of the player loop: fixed steps, Start, Update, coroutines, Invoke, LateUpdate,
        // scene loads, end of frame and the destroys of the frame.
        public static void Frame(float deltaTime) => PlayerLoop.Frame(deltaTime);

        public static void Frames(int count, float deltaTime)
        {
            for (int i = 0; i < count; i++) Frame(deltaTime);
        }

        // The scenes of the build, by build index, and what builds a scene's objects when it loads.
        public static void SetScenes(Action<Scene> builder, params string[] buildScenes)
        {
            SceneManager.Builder = builder;
            SceneManager.BuildScenes = buildScenes;
        }

        // Where Application.persistentDataPath points.
        public static void SetPersistentDataPath(string path) => Application.persistentDataPath = path;

        // A prefab: an object outside every scene, never awake, for Instantiate.
        public static GameObject Prefab(string name, params Type[] components)
        {
            var go = new GameObject(name, Array.IndexOf(components, typeof(RectTransform)) >= 0, asset: true);
            foreach (var type in components)
                if (type != typeof(RectTransform)) go.AddComponent(type);
            return go;
        }

        // An asset that Resources.Load finds under the path.
        public static void AddResource(string path, Object asset) => Resources.Add(path, asset);

        // Back to a fresh start: every object destroyed, time at zero, one empty scene.
        public static void Reset()
        {
            PlayerLoop.Reset();
            Time.Reset();
            SceneManager.Reset();
            Resources.Clear();
            Application.Reset();
        }
    }
}
