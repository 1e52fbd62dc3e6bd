// The game's saves of keyed values (GlobalSave, SettingsSave): ints, floats and strings by key, as PlayerPrefs keeps them,
// kept in a JSON file of the data folder.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

[JsonObject(MemberSerialization.OptIn)]
public abstract class KeyedSave
{
    [JsonProperty] protected Dictionary<string, int> ints = new Dictionary<string, int>();
    [JsonProperty] protected Dictionary<string, float> floats = new Dictionary<string, float>();
    [JsonProperty] protected Dictionary<string, string> strings = new Dictionary<string, string>();

    public int GetInt(string key, int defaultValue = 0) => ints.TryGetValue(key, out int value) ? value : defaultValue;
    public void SetInt(string key, int value) => ints[key] = value;
    public bool HasInt(string key) => ints.ContainsKey(key);

    public float GetFloat(string key, float defaultValue = 0f) => floats.TryGetValue(key, out float value) ? value : defaultValue;
    public void SetFloat(string key, float value) => floats[key] = value;

    public string GetString(string key, string defaultValue = "") => strings.TryGetValue(key, out string value) ? value : defaultValue;
    public void SetString(string key, string value) => strings[key] = value;
    public bool HasString(string key) => strings.ContainsKey(key);

    // The file in the current data folder.
    protected static string PathOf(string fileName) => Path.Combine(Application.persistentDataPath, fileName);

    // The save of this type in the current data folder: read once per folder, a new one when there is no file.
    protected static T Load<T>(ref T current, ref string loadedFrom, string fileName) where T : KeyedSave, new()
    {
        string path = PathOf(fileName);
        if (current == null || loadedFrom != path)
        {
            current = (File.Exists(path) ? GameLoader.TryRead<T>(path) : null) ?? new T();
            loadedFrom = path;
        }
        return current;
    }
}
