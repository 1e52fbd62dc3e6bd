// The game's save slot data (GameSave.cs): a new save for a game version, a deep copy, and empty collections where a save file has none.
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json;

public partial class GameSave
{
    public GameSave(string gameVersion)
    {
        GameVersion = gameVersion;
        FillEmptyCollections();
    }

    [JsonConstructor]
    GameSave()
    {
        FillEmptyCollections();
    }

    // A copy that shares nothing with this save: written out and read back as a save file is.
    public GameSave Copy() => GameLoader.FromJson<GameSave>(GameLoader.ToJson(this));

    [OnDeserialized]
    void OnDeserialized(StreamingContext context) => FillEmptyCollections();

    // Every list, set and dictionary of the save starts empty rather than null, as a fresh save or an older file needs.
    void FillEmptyCollections()
    {
        for (Type type = GetType(); type != null && type != typeof(object); type = type.BaseType)
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (field.GetValue(this) == null && typeof(IEnumerable).IsAssignableFrom(field.FieldType) && field.FieldType != typeof(string)
                    && !field.FieldType.IsArray && !field.FieldType.IsAbstract && !field.FieldType.IsInterface)
                    field.SetValue(this, Activator.CreateInstance(field.FieldType));
    }
}
