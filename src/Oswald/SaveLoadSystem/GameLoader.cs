// The game's save system: the GameSave slots, the GlobalSave and the SettingsSave, written to and read from JSON files
// in Application.persistentDataPath with Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class GameLoader
{
    // The slots the player picks from; slots above them (50, 99) hold the debug and extras games.
    const int PlayerSlotCount = 5;

    const string SlotFilePrefix = "GameSave_";
    const string SaveFileExtension = ".json";

    static readonly JsonSerializerSettings settings = new JsonSerializerSettings
    {
        Formatting = Formatting.Indented,
        ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        MissingMemberHandling = MissingMemberHandling.Ignore,
    };

    public static Dictionary<byte, GameSave> GameSaves { get; private set; } = new Dictionary<byte, GameSave>();

    public static byte CurrentSaveSlot { get; set; }

    public static bool SaveRunning { get; private set; }
    public static bool ClearSaveRunning { get; private set; }
    public static bool IsSavingPartially { get; private set; }
    public static bool LoadingComplete { get; private set; }

    // True when a save file could not be read or written.
    public static bool SaveIssues { get; private set; }

    public static event Action OnSaveGameStarted;
    public static event Action OnSaveGameCompleted;

    public static string GameLogPath => Path.Combine(Application.persistentDataPath, "Game.log");

    public static string ToJson(object value) => JsonConvert.SerializeObject(value, settings);

    public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, settings);

    static string SlotPath(int slot) => Path.Combine(Application.persistentDataPath, SlotFilePrefix + slot.ToString(CultureInfo.InvariantCulture) + SaveFileExtension);

    // Reads every slot file of the data folder: GameSaves then holds exactly the saves on disk.
    public static IEnumerator LoadAllAsync()
    {
        LoadingComplete = false;
        var saves = new Dictionary<byte, GameSave>();
        foreach (string file in Directory.GetFiles(Application.persistentDataPath, SlotFilePrefix + "*" + SaveFileExtension).OrderBy(f => f, StringComparer.Ordinal))
        {
            string number = Path.GetFileNameWithoutExtension(file).Substring(SlotFilePrefix.Length);
            if (!byte.TryParse(number, NumberStyles.None, CultureInfo.InvariantCulture, out byte slot)) continue;
            GameSave save = TryRead<GameSave>(file);
            if (save != null) saves[slot] = save;
            yield return null;
        }
        GameSaves = saves;
        LoadingComplete = true;
    }

    // Writes the current slot, with the scene and, unless told not to, the player's place in it; the GlobalSave goes with it.
    // A partial save is a quiet one: the saving indicator stays hidden.
    public static void SaveGame(bool dontSavePosition = false, bool partial = false)
    {
        GameSave save = GameSave.Current;
        if (save == null)
        {
            Debug.LogWarning($"[GameLoader] No game in save slot {CurrentSaveSlot} to save.");
            return;
        }

        SaveRunning = true;
        IsSavingPartially = partial;
        OnSaveGameStarted?.Invoke();
        try
        {
            string scene = SceneManager.GetActiveScene().name;
            save.SceneName = scene;
            if (!dontSavePosition && AdventurePC.Instance)
                save.SetPositionInScene(scene, AdventurePC.Instance.Position);
            save.SaveDate = DateTime.Now;
            save.Successful = true;
            TryWrite(SlotPath(CurrentSaveSlot), save);
            TrySaveGlobalSave();
        }
        finally
        {
            SaveRunning = false;
            OnSaveGameCompleted?.Invoke();
            IsSavingPartially = false;
        }
    }

    // Marks events as completed in the current game and in its file at once, keeping the rest of the file as it was saved.
    public static void PartialSaveEvent(params string[] events)
    {
        GameSave current = GameSave.Current;
        if (current == null) return;
        foreach (string e in events) current.EventsCompleted.Add(e);

        SaveRunning = IsSavingPartially = true;
        OnSaveGameStarted?.Invoke();
        try
        {
            string path = SlotPath(CurrentSaveSlot);
            GameSave onDisk = File.Exists(path) ? TryRead<GameSave>(path) : null;
            if (onDisk != null)
            {
                foreach (string e in events) onDisk.EventsCompleted.Add(e);
                TryWrite(path, onDisk);
            }
        }
        finally
        {
            SaveRunning = false;
            OnSaveGameCompleted?.Invoke();
            IsSavingPartially = false;
        }
    }

    public static void DeleteGame(int slot)
    {
        ClearSaveRunning = true;
        try
        {
            if (slot >= byte.MinValue && slot <= byte.MaxValue) GameSaves.Remove((byte)slot);
            string path = SlotPath(slot);
            if (File.Exists(path)) File.Delete(path);
        }
        catch (IOException e)
        {
            SaveIssues = true;
            Debug.LogException(e);
        }
        finally
        {
            ClearSaveRunning = false;
        }
    }

    public static bool HasAllSlotsEmpty() => !GameSaves.Any(pair => pair.Key < PlayerSlotCount && pair.Value != null);

    public static bool TrySaveGlobalSave() => TryWrite(GlobalSave.FilePath, GlobalSave.Current);

    public static bool TrySaveSettings() => TryWrite(SettingsSave.FilePath, SettingsSave.Current);

    // A save file, or null (and a save issue) when it is missing or can't be read.
    internal static T TryRead<T>(string path) where T : class
    {
        try
        {
            return FromJson<T>(File.ReadAllText(path));
        }
        catch (Exception e) when (e is IOException || e is JsonException || e is UnauthorizedAccessException)
        {
            SaveIssues = true;
            Debug.LogError($"[GameLoader] Could not read {path}: {e.Message}");
            return null;
        }
    }

    // Writes beside the file first, so a failed write leaves the old file whole.
    static bool TryWrite(string path, object value)
    {
        try
        {
            string temporary = path + ".tmp";
            File.WriteAllText(temporary, ToJson(value));
            File.Move(temporary, path, true);
            return true;
        }
        catch (Exception e) when (e is IOException || e is JsonException || e is UnauthorizedAccessException)
        {
            SaveIssues = true;
            Debug.LogError($"[GameLoader] Could not write {path}: {e.Message}");
            return false;
        }
    }
}
