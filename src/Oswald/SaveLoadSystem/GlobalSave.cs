// The game's save of what outlives a playthrough (stars, unlocked extras, achievements): one file for every save slot.
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// Keeps one GlobalSave.json for every slot: Current loads it through KeyedSave.Load, rereading
/// only when the data folder changes and starting empty without a file, and GameLoader writes it
/// with each save. Beside the keyed values it keeps unlocked achievements and their progress
/// counts.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class GlobalSave : KeyedSave
{
    const string FileName = "GlobalSave.json";

    static GlobalSave s_Current;
    static string s_LoadedFrom;

    public static GlobalSave Current => Load(ref s_Current, ref s_LoadedFrom, FileName);

    public static string FilePath => PathOf(FileName);

    [JsonProperty] public HashSet<string> AchievementsUnlocked { get; private set; } = new HashSet<string>();

    [JsonProperty] Dictionary<string, int> achievementData = new Dictionary<string, int>();

    /// <summary>
    /// A key counts when any of the three stores holds it; DeleteKey removes it from all three.
    /// </summary>
    public bool HasKey(string key) => ints.ContainsKey(key) || floats.ContainsKey(key) || strings.ContainsKey(key);

    public void DeleteKey(string key)
    {
        ints.Remove(key);
        floats.Remove(key);
        strings.Remove(key);
    }

    public void ClearInts() => ints.Clear();
    public void ClearFloats() => floats.Clear();
    public void ClearStrings() => strings.Clear();

    // An achievement's progress so far.
    public int GetAchievementData(string key) => achievementData.TryGetValue(key, out int amount) ? amount : 0;
    public void SetAchievementData(string key, int amount) => achievementData[key] = amount;
}
