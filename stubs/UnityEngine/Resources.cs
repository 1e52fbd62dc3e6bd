// Stand-in for the Unity engine: Resources. A ScriptableObject's data ships with the game as a JSON file
// under src/Resources/ (copied beside the build) and is read into the type; the host can add other assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static void Add(string path, Object asset) => assets[path] = asset;
        internal static void Clear() => assets.Clear();

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type type)
        {
            if (assets.TryGetValue(path, out var asset) && type.IsInstanceOfType(asset) && asset) return asset;
            string file = Path.Combine(Folder, path + ".json");
            // Only ScriptableObject types are read from files here; any other type comes only from
            // assets the host added, whereas Unity loads any asset type from a Resources folder.
            if (!typeof(ScriptableObject).IsAssignableFrom(type) || !File.Exists(file)) return null;
            var so = ScriptableObject.Create(type, created => JsonUtility.FromJsonOverwrite(File.ReadAllText(file), created));
            so.name = Path.GetFileName(path);
            assets[path] = so;
            return so;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var found = new List<T>();
            string folder = Path.Combine(Folder, path);
            if (Directory.Exists(folder))
                foreach (var file in Directory.GetFiles(folder, "*.json").OrderBy(f => f, StringComparer.Ordinal))
                    if (Load<T>(Path.Combine(path, Path.GetFileNameWithoutExtension(file)).Replace('\\', '/')) is T t) found.Add(t);
            foreach (var pair in assets)
                if (pair.Key.StartsWith(path.TrimEnd('/') + "/") && pair.Value is T t && !found.Contains(t)) found.Add(t);
            return found.ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }
}
