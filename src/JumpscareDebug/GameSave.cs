/*
 * Holds one save slot's game state as an object written to and read from JSON through Newtonsoft
 * attributes: scalar progress values, sets of seen and completed things, inventory, per-level AI
 * and generator snapshots, and dialogue and quest logs. Current resolves the active instance from
 * GameLoader's saves by the current slot. Many setters keep storage sparse: a zero, default or
 * null value removes the key, and the matching getter returns the type's default for a missing
 * key, so removing and storing zero read back the same. Several setters also push changes outward
 * into QuestObjectiveExporter, PauseMenu or MenuNotifyIcon, so a write can have effects beyond
 * this object.
 */
using MoreLinq.Extensions;
using Newtonsoft.Json;
using NoxLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using static TextBox;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Newtonsoft.Json.Converters;
using ZALRIVAN;
using static PhoneDirectory;
using JumpStateDebug;

public partial class GameSave
{
    /// <summary>
    /// Looked up again on every read, so changing GameLoader.CurrentSaveSlot changes which save
    /// this returns. It is null both when GameLoader.GameSaves itself is null and when that
    /// collection has no entry for the current slot.
    /// </summary>
    public static GameSave Current
    {
        get
        {
            if (GameLoader.GameSaves != null && GameLoader.GameSaves.TryGetValue(GameLoader.CurrentSaveSlot, out var current))
                return current;
            else
                return null;
        }
    }

    /// <summary>
    /// Reads Current once into the out value and reports true only when that value is non-null, so
    /// callers get the save and the check from a single lookup.
    /// </summary>
    public static bool TryGetCurrent(out GameSave current)
    {
        current = GameSave.Current;
        return current != null;
    }

    /// <summary>
    /// The setter is protected, so only this class and its subclasses assign it in code; the
    /// [JsonProperty] attribute still lets Newtonsoft fill it when a save is loaded.
    /// </summary>
    [JsonProperty]
    public string GameVersion { get; protected set; }

    [JsonProperty]
    public int CapturedAttempts { get; set; }

    [JsonProperty]
    public int CutsceneInteractionCount { get; set; }

    [JsonProperty]
    public float Battery { get; set; }

    [JsonProperty]
    public int LevelID { get; set; }

    [JsonProperty]
    public string TimePrefix { get; set; }

    [JsonProperty]
    public string DayNumber { get; set; }
    [JsonProperty]
    public string Location { get; set; }

    [JsonProperty]
    public string LocationShort { get; set; }

    /// <summary>
    /// Not stored; rebuilt from three stored strings on each read, joined with one underscore after
    /// LocationShort and none between TimePrefix and DayNumber. For example, LocationShort "X",
    /// TimePrefix "N" and DayNumber "3" give "X_N3". A null part becomes an empty piece of the
    /// string.
    /// </summary>
    [JsonIgnore]
    public string LevelIdentifier => $"{LocationShort}_{TimePrefix}{DayNumber}";

    [JsonProperty]
    public float HeartRate { get; set; }

    [JsonProperty]
    public bool AllowedFlashlightReload { get; set; }

    [JsonProperty]
    public byte[] SpeedrunData { get; set; }

    [JsonProperty]
    public float Insanity { get; set; }

    [JsonProperty]
    public bool SpawnedFakeBonnie { get; set; }

    [JsonProperty]
    public bool SpawnedNPCs { get; set; }

    [JsonProperty]
    public bool SpawnedJumpscare { get; set; }

    [JsonProperty]
    public bool SpawnedFakeChase { get; set; }

    [JsonProperty]
    public bool SpawnedFakeTitleCard { get; set; }

    [JsonProperty]
    public bool SpawnedFakeTvShutOff { get; set; }

    [JsonProperty]
    public bool SpawnedIdleGlitch { get; set; }

    [JsonProperty]
    public bool InsanitySystemState { get; set; }

    [JsonProperty]
    public int FakeJumpscareID { get; set; }

    [JsonProperty]
    public GameDifficulties DifficultyLevel { get; set; }

    [JsonProperty]
    public string SceneName { get; set; }

    [JsonProperty]
    public string PreviousSceneName { get; set; }
    [JsonProperty]
    public string NextCinematicRoom { get; set; }

    [JsonProperty]
    public string CurrentSubObjective { get; set; }

    /// <summary>
    /// Backing field for TrackingQuest; it is not marked for JSON itself, so the property carries
    /// the value through serialization.
    /// </summary>
    private string _TrackingQuest;

    [JsonProperty]
    public string TrackingQuest
    {
        get => _TrackingQuest;
        // Every assignment, including one made while a save is deserialized, passes the new value
        // to QuestObjectiveExporter.SetMainSceneName, so assigning here is not free of side
        // effects.
        set
        {
            _TrackingQuest = value;
            QuestObjectiveExporter.SetMainSceneName(_TrackingQuest);
        }

    }

    [JsonProperty]
    public int FlashLightUseCount { get; set; }

    /// <summary>
    /// Play time is persisted as a raw tick count (100-nanosecond units) in this private field;
    /// PlayTime converts to and from TimeSpan on each access.
    /// </summary>
    [JsonProperty]
    private long playtime;
    public TimeSpan PlayTime
    {
        get => TimeSpan.FromTicks(playtime);
        set => playtime = value.Ticks;
    }

    /// <summary>
    /// Stores only DateTime.Ticks, so SaveDate rebuilds the value with an unspecified DateTimeKind;
    /// whether the saved time was local or UTC is not kept.
    /// </summary>
    [JsonProperty]
    private long saveDate;
    public DateTime SaveDate
    {
        get => new DateTime(saveDate);
        set => saveDate = value.Ticks;
    }

    /// <summary>
    /// Backing field for SeenObjects; it can be null until the property is assigned.
    /// </summary>
    private HashSet<string> _SeenObjects;

    [JsonProperty]
    public HashSet<string> SeenObjects
    {
        // When the backing field is null this returns a new empty set on every call, one that the
        // save does not hold, so adding to it stores nothing; the set is kept only by assigning
        // through the setter.
        get => _SeenObjects ?? new HashSet<string>();
        // Each assignment stores the set and also hands it to QuestObjectiveExporter.TryAddToList
        // under the matching PopulateType. DiscoveredSecrets, InteractedObjects, EventsCompleted
        // and TasksCompleted below follow this same getter and setter pattern.
        set
        {
            _SeenObjects = value;
            QuestObjectiveExporter.TryAddToList(JumpStateDebug.PopulateType.SeenObjects, value);
        }
    }

    private HashSet<string> _DiscoveredSecrets;

    [JsonProperty]
    public HashSet<string> DiscoveredSecrets
    {
        get => _DiscoveredSecrets ?? new HashSet<string>();
        set
        {
            _DiscoveredSecrets = value;
            QuestObjectiveExporter.TryAddToList(JumpStateDebug.PopulateType.DiscoveredSecrets, value);
        }
    }

    private HashSet<string> _InteractedObjects;

    [JsonProperty]
    public HashSet<string> InteractedObjects
    {
        get => _InteractedObjects ?? new HashSet<string>();
        set
        {
            _InteractedObjects = value;
            QuestObjectiveExporter.TryAddToList(JumpStateDebug.PopulateType.InteractedObjects, value);
        }
    }

    private HashSet<string> _EventsCompleted;

    [JsonProperty]
    public HashSet<string> EventsCompleted
    {
        get => _EventsCompleted ?? new HashSet<string>();
        set
        {
            _EventsCompleted = value;
            QuestObjectiveExporter.TryAddToList(JumpStateDebug.PopulateType.EventsCompleted, value);
        }
    }

    /// <summary>
    /// A plain auto-property, unlike the sets above: it has no empty-set fallback and no exporter
    /// call, so it reads null until something assigns it.
    /// </summary>
    [JsonProperty]
    public HashSet<string> AnimatronicPopupExclusions { get; set; }

    private HashSet<string> _TasksCompleted;

    [JsonProperty]
    public HashSet<string> TasksCompleted
    {
        get => _TasksCompleted ?? new HashSet<string>();
        set
        {
            _TasksCompleted = value;
            QuestObjectiveExporter.TryAddToList(JumpStateDebug.PopulateType.TasksCompleted, value);
        }
    }


    /// <summary>
    /// Also a plain auto-property that reads null until assigned.
    /// </summary>
    [JsonProperty]
    public HashSet<string> TutorialsCompleted { get; set; }

    /// <summary>
    /// Contacts keyed by phone number; the value carries the contact's Name and IsWorking flag read
    /// by the methods below.
    /// </summary>
    [JsonProperty]
    private Dictionary<string, PhoneDirectory.RelatedContact> phoneContacts;
    public int GetPhoneContactsCount()
    {
        return phoneContacts.Count;
    }

    /// <summary>
    /// A lazy projection over the live dictionary: it is evaluated only when enumerated, and
    /// contacts added before then appear in the results.
    /// </summary>
    public IEnumerable<(string number, string name, bool isWorking)> GetPhoneContacts()
    {
        return phoneContacts.Select(kvp => (kvp.Key, kvp.Value.Name, kvp.Value.IsWorking));
    }

    /// <summary>
    /// Returns null for a number with no contact, so callers must handle null rather than catch an
    /// exception.
    /// </summary>
    public string GetPhoneContactName(string number)
    {
        if (!phoneContacts.TryGetValue(number, out var contact))
        {
            return null;
        }

        return contact.Name;
    }

    /// <summary>
    /// Uses the indexer, so adding a number that is already present replaces its contact instead of
    /// failing.
    /// </summary>
    public void AddPhoneContact(string number, RelatedContact contact)
    {
        phoneContacts[number] = contact;
    }

    /// <summary>
    /// Only unlit rooms are recorded, grouped by location; any room not listed is treated as lit,
    /// so an empty dictionary means every room everywhere is lit.
    /// </summary>
    [JsonProperty]
    private Dictionary<string, HashSet<string>> unlitRoomsLocations;
    public bool GetIsRoomLit(string location, string room)
    {
        // True when the location has no entry or its set lacks the room. For example, with "A"
        // mapped to {"r1"}, ("A","r1") is unlit while ("A","r2") and ("B","r1") are lit.
        return !unlitRoomsLocations.TryGetValue(location, out var unlitRooms) || !unlitRooms.Contains(room);
    }

    public bool SetRoomLit(string location, string room)
    {
        // True only when the room was actually listed as unlit and is now removed. When that
        // leaves the location's set empty, the location key is removed too, so no empty sets stay
        // in the dictionary: with "A" mapped to {"r1"}, SetRoomLit("A","r1") removes "r1", sees a
        // count of 0, removes "A" and returns true. A second call then returns false.
        return unlitRoomsLocations.TryGetValue(location, out var unlitRooms) && unlitRooms.Remove(room) && (unlitRooms.Count != 0 || unlitRoomsLocations.Remove(location));
    }

    public bool SetRoomUnlit(string location, string room)
    {
        // Creates the location's set on first use and stores it in the dictionary and the local
        // variable together, so the Add below always targets the stored set.
        if (!unlitRoomsLocations.TryGetValue(location, out var unlitRooms))
            unlitRoomsLocations[location] = unlitRooms = new HashSet<string>();

        // Returns false when the room was already unlit, through HashSet.Add.
        return unlitRooms.Add(room);
    }

    [JsonProperty]
    private HashSet<string> exploredRooms;
    /// <summary>
    /// Returns false when the room was already recorded, so the result tells a caller whether this
    /// is the first visit.
    /// </summary>
    public bool AddExploredRoom(string room)
    {
        return exploredRooms.Add(room);
    }

    public bool GetExploredRoom(string room)
    {
        return exploredRooms.Contains(room);
    }

    [JsonProperty]
    private Dictionary<string, bool> IconLockedStates;

    /// <summary>
    /// Inserts or overwrites; either branch leaves the key mapped to the given value.
    /// </summary>
    public void AddIconLockedState(string key, bool value)
    {
        if (IconLockedStates.ContainsKey(key))
            IconLockedStates[key] = value;
        else
            IconLockedStates.Add(key, value);
    }

    /// <summary>
    /// Returns the live dictionary, not a copy, so changes a caller makes to it go straight into
    /// the save.
    /// </summary>
    public Dictionary<string, bool> GetIconLockedStates()
    {
        return IconLockedStates;
    }

    [JsonProperty]
    private Dictionary<string, int> QuestSteps;
    /// <summary>
    /// A quest with no entry reads as step 0.
    /// </summary>
    public int GetQuestStep(string key) => QuestSteps.GetValueOrDefault(key);

    /// <summary>
    /// Only a non-zero step is stored and reported to
    /// QuestObjectiveExporter.OnTrackingQuestChanged; setting step 0 removes the key without any
    /// notification, and a later read returns 0.
    /// </summary>
    public void SetQuestStep(string key, int step)
    {
        if (step != 0)
        {
            QuestSteps[key] = step;
            QuestObjectiveExporter.OnTrackingQuestChanged(key, step);
        }
        else
            QuestSteps.Remove(key);
    }

    [JsonProperty]
    private Dictionary<string, int> QuestBranches;
    /// <summary>
    /// Missing keys read as 0, and SetQuestBranch removes a key set to 0, so branch 0 is never
    /// stored.
    /// </summary>
    public int GetQuestBranch(string key) => QuestBranches.GetValueOrDefault(key);

    public void SetQuestBranch(string key, int branch)
    {
        if (branch != 0)
            QuestBranches[key] = branch;
        else
            QuestBranches.Remove(key);
    }

    //For jumpstates
    public void SetItemIndex(string identifier, int index) => OwnedItems[identifier].indexing = index;
    /// <summary>
    /// Returns the live dictionary, as GetEncounteredItems does, so edits by callers change the
    /// saved inventory directly.
    /// </summary>
    public Dictionary<string, SavedItem> GetOwnedItems() => OwnedItems;
    public Dictionary<string, SavedItem> GetEncounteredItems() => EncounteredItems;

    /// <summary>
    /// One inventory record. A fresh instance has amount 0, the string "null" as its sprite and -1
    /// as its index.
    /// </summary>
    [Serializable]
    public class SavedItem
    {
        public int amount;
        public string sprite = "null";
        public int indexing = -1;
    }

    /// <summary>
    /// Items currently held, keyed by item name; an entry exists only while its amount is above
    /// zero.
    /// </summary>
    [JsonProperty]
    private Dictionary<string, SavedItem> OwnedItems;
    /// <summary>
    /// Items ever held. SetOwnedItem adds an entry once an item reaches a positive amount, and
    /// nothing in this class removes one, so an item stays encountered after it is used up.
    /// </summary>
    [JsonProperty]
    private Dictionary<string, SavedItem> EncounteredItems;

    /// <summary>
    /// A missing key returns a new default SavedItem that is not added to OwnedItems, so changing
    /// the returned object does not add the item.
    /// </summary>
    public SavedItem GetOwnedItem(string key)
    {
        if (!OwnedItems.TryGetValue(key, out var item))
            return new SavedItem();

        return item;
    }

    /// <summary>
    /// A missing item counts as 0; AddOwnedAmount relies on this to start from zero.
    /// </summary>
    public int GetOwnedAmount(string key) => OwnedItems.TryGetValue(key, out var item) ? item.amount : 0;

    public bool ItemEncountered(string key) => EncounteredItems.ContainsKey(key);

    /// <summary>
    /// A zero or negative amount removes the item. An owned item only has its amount changed,
    /// keeping its sprite and index. A new item gets a record, and only in that case is it also
    /// appended to QuestObjectiveExporter.items with its starting amount.
    /// </summary>
    public void SetOwnedItem(string key, int amount)
    {
        if (amount <= 0)
            OwnedItems.Remove(key);
        else if (OwnedItems.TryGetValue(key, out var item))
            item.amount = amount;
        else
        {
            OwnedItems[key] = new SavedItem { amount = amount };
            QuestObjectiveExporter.items.Add(new ItemInJumpState(key, OwnedItems[key].amount));
        }

        // Runs on every call whose key contains "Sketchbook" (case-sensitive), whatever the
        // amount, even one that removes the item; it enables the sketchbook only if
        // PauseMenu.Instance does not already show it as active.
        if (key.Contains("Sketchbook"))
            if (!PauseMenu.Instance.sketchbookActive)
                PauseMenu.Instance.EnableSketchbook();

        // Records the first time the item is held. The amount check keeps removals from marking an
        // item as encountered, and the existence check leaves an existing record untouched.
        if (amount > 0 && !EncounteredItems.TryGetValue(key, out _))
            EncounteredItems[key] = new SavedItem();
    }

    /// <summary>
    /// Same flow as the overload above, except that the sprite is written both when a new record is
    /// made and when an existing one is updated.
    /// </summary>
    public void SetOwnedItem(string key, int amount, string sprite)
    {
        if (amount <= 0)
            OwnedItems.Remove(key);
        else if (OwnedItems.TryGetValue(key, out var item))
        {
            item.amount = amount;
            item.sprite = sprite;
        }
        else
        {
            OwnedItems[key] = new SavedItem { amount = amount, sprite = sprite };
            QuestObjectiveExporter.items.Add(new ItemInJumpState(key, OwnedItems[key].amount));
        }

        if (key.Contains("Sketchbook"))
            if (!PauseMenu.Instance.sketchbookActive)
                PauseMenu.Instance.EnableSketchbook();

        if (amount > 0 && !EncounteredItems.TryGetValue(key, out _))
            EncounteredItems[key] = new SavedItem();
    }

    /// <summary>
    /// Adds to the current count, which can push the total to zero or below and so remove the item:
    /// holding 3 and adding -5 calls SetOwnedItem with -2, which removes the key. This overload
    /// keeps an existing sprite; the next one replaces it.
    /// </summary>
    public void AddOwnedAmount(string key, int addAmount) => SetOwnedItem(key, GetOwnedAmount(key) + addAmount);
    public void AddOwnedAmount(string key, int addAmount, string sprite) => SetOwnedItem(key, GetOwnedAmount(key) + addAmount, sprite);

    [JsonProperty]
    private Dictionary<string, int> JumpscareStatus;

    /// <summary>
    /// A key with no entry reads as 0.
    /// </summary>
    public int GetJumpscareStatusCount(string key) => JumpscareStatus.GetValueOrDefault(key);

    /// <summary>
    /// Storing 0 removes the key, so the dictionary holds only non-zero counts.
    /// </summary>
    public void SetJumpscareStatusCount(string key, int amount)
    {
        if (amount != 0)
            JumpscareStatus[key] = amount;
        else
            JumpscareStatus.Remove(key);
    }

    /// <summary>
    /// Read-modify-write through the two methods above; a running total that comes back to exactly
    /// 0 removes the entry.
    /// </summary>
    public void AddJumpscareStatusCount(string key, int amount) => SetJumpscareStatusCount(key, GetJumpscareStatusCount(key) + amount);

    /// <summary>
    /// Drops every jumpscare count at once; afterwards every key reads as 0.
    /// </summary>
    public void ClearJumpscareStatusCount() => JumpscareStatus.Clear();

    [JsonProperty]
    private Dictionary<string, int> HighScores;

    /// <summary>
    /// A key with no score reads as 0, and SetHighScore removes a key set to 0, so a zero score and
    /// no score are the same.
    /// </summary>
    public int GetHighScore(string key) => HighScores.GetValueOrDefault(key);

    public void SetHighScore(string key, int score)
    {
        if (score != 0)
            HighScores[key] = score;
        else
            HighScores.Remove(key);
    }

    /// <summary>
    /// A plain holder of three float fields used as the stored form of positions in the
    /// dictionaries below.
    /// </summary>
    [Serializable]
    public class SaveVector3
    {
        public float x, y, z;

        public SaveVector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>
        /// Implicit conversions in both directions let the dictionaries store a Vector3 assigned
        /// directly, and let a stored value be handed out as a Vector3 without explicit conversion;
        /// each conversion builds a new object.
        /// </summary>
        public static implicit operator SaveVector3(Vector3 v3) => new SaveVector3(v3.x, v3.y, v3.z);
        public static implicit operator Vector3(SaveVector3 v3) => new Vector3(v3.x, v3.y, v3.z);
    }

    [JsonProperty]
    private Dictionary<string, SaveVector3> ScenePositions;

    /// <summary>
    /// On a miss the out value is the zero vector and the result is false.
    /// </summary>
    public bool TryGetPositionInScene(string sceneName, out Vector3 position)
    {
        if (ScenePositions.TryGetValue(sceneName, out var position2))
        {
            position = position2;
            return true;
        }
        else
        {
            position = default(Vector3);
            return false;
        }
    }

    /// <summary>
    /// The zero vector is treated as "no position" and removes the entry, so a player exactly at
    /// the origin cannot be stored; a later TryGetPositionInScene for that scene returns false.
    /// </summary>
    public void SetPositionInScene(string sceneName, Vector3 position)
    {
        if (position != default(Vector3))
            ScenePositions[sceneName] = position;
        else
            ScenePositions.Remove(sceneName);
    }

    /// <summary>
    /// Flags for four HUD elements, kept as one object assigned as a whole.
    /// </summary>
    [Serializable]
    public class HUDSaveState
    {
        public bool Items;

        public bool Objectives;

        public bool Noise;

        public bool Battery;
    }

    /// <summary>
    /// A public field, unlike the private [JsonProperty] members; it stays null until
    /// SetHUDSaveState assigns it and is null again after ClearHUDSaveState, so GetSavedHUDState
    /// can return null.
    /// </summary>
    public HUDSaveState HUDState;
    public HUDSaveState GetSavedHUDState() => HUDState;
    public void SetHUDSaveState(HUDSaveState new_state) => HUDState = new_state;
    public void ClearHUDSaveState() => HUDState = null;

    /// <summary>
    /// Day dialogues in the order they were added; the last element is the most recent.
    /// </summary>
    [JsonProperty]
    private List<Dialogue> dayDialogues;

    public IEnumerable<Dialogue> GetDayDialogues() => dayDialogues;

    /// <summary>
    /// Reads the last element through the index-from-end operator; the Count check keeps an empty
    /// list from throwing.
    /// </summary>
    public bool TryGetMostRecentDayDialogue(out Dialogue dialogue)
    {
        if (dayDialogues.Count > 0)
        {
            dialogue = dayDialogues[^1];
            return true;
        }
        else
        {
            dialogue = null;
            return false;
        }
    }

    /// <summary>
    /// Skips the dialogue only when it equals the most recent one by the == operator, so a repeat
    /// of an older entry is still appended. Each append also shows the LogBook notification icon
    /// through MenuNotifyIcon.ToggleShow.
    /// </summary>
    public bool AddDayDialogue(Dialogue dialogue)
    {
        if (TryGetMostRecentDayDialogue(out var mostRecent) && dialogue == mostRecent)
            return false;

        dayDialogues.Add(dialogue);
        MenuNotifyIcon.ToggleShow(PauseMenu.PausePanels.LogBook, true);

        return true;
    }

    public void ClearDayDialogues()
    {
        dayDialogues.Clear();
    }

    /// <summary>
    /// Night dialogues, handled exactly like the day list above: last element is most recent,
    /// consecutive repeats are skipped, and each append shows the LogBook icon.
    /// </summary>
    [JsonProperty]
    private List<Dialogue> nightDialogues;

    public IEnumerable<Dialogue> GetNightDialogues() => nightDialogues;

    public bool TryGetMostRecentNightDialogue(out Dialogue dialogue)
    {
        if (nightDialogues.Count > 0)
        {
            dialogue = nightDialogues[^1];
            return true;
        }
        else
        {
            dialogue = null;
            return false;
        }
    }

    public bool AddNightDialogue(Dialogue dialogue)
    {
        if (TryGetMostRecentNightDialogue(out var mostRecent) && dialogue == mostRecent)
            return false;

        nightDialogues.Add(dialogue);
        MenuNotifyIcon.ToggleShow(PauseMenu.PausePanels.LogBook, true);

        return true;
    }

    public void ClearNightDialogues()
    {
        nightDialogues.Clear();
    }

    /// <summary>
    /// Quest log lines in the order they were added; GetSavedQuestlogs returns the live list.
    /// </summary>
    [JsonProperty]
    private List<string> savedquestlogs;
    public List<string> GetSavedQuestlogs() => savedquestlogs;
    public bool TryGetMostRecentQuestlog(out string questlogs)
    {
        if (savedquestlogs.Count > 0)
        {
            questlogs = savedquestlogs[^1];
            return true;
        }
        else
        {
            questlogs = null;
            return false;
        }
    }

    /// <summary>
    /// Because these are strings, == compares text, so a line equal to the last one is skipped even
    /// if it is a different string object. An append shows the Questlog notification icon, not the
    /// LogBook one.
    /// </summary>
    public bool AddQuestlogs(string questlogs)
    {
        if (TryGetMostRecentQuestlog(out var mostRecent) && questlogs == mostRecent)
            return false;

        savedquestlogs.Add(questlogs);
        MenuNotifyIcon.ToggleShow(PauseMenu.PausePanels.Questlog, true);

        return true;
    }

    public void ClearQuestlogs()
    {
        savedquestlogs.Clear();
    }

    /// <summary>
    /// The member order fixes each name's underlying value, starting at 0 with Creepy, so
    /// reordering changes how stored numbers map to names.
    /// </summary>
    public enum CustomDifficulties
    {
        Creepy, // Easy
        Frightening, // Normal
        Terrifying, // Hard
        Nightmare // Hardest
    }

    /// <summary>
    /// A separate enum from CustomDifficulties with the same count of members but different names
    /// for the middle two; DifficultyLevel uses this one and Difficulty_Level the other.
    /// </summary>
    public enum GameDifficulties
    {
        Creepy, // Easiest
        Fear, // Normal
        Terror, // Hard
        Nightmare // Hardest
    }

    [JsonProperty]
    public CustomDifficulties Difficulty_Level { get; set; }

    [JsonProperty]
    public int Difficulty_SpringBonnieAggression { get; set; }

    [JsonProperty]
    public int Difficulty_ChicaAggression { get; set; }

    [JsonProperty]
    public int Difficulty_PurpleBonnieChance { get; set; }

    [JsonProperty]
    public int Difficulty_FreddyChance { get; set; }

    [JsonProperty]
    public int Difficulty_HidingMinigames { get; set; }

    [JsonProperty]
    public bool Difficulty_FrequentCheckpoints { get; set; }

    [JsonProperty]
    public bool Difficulty_GoodBattery { get; set; }

    [JsonProperty]
    public bool Difficulty_BreakableNoiseMakers { get; set; }

    [JsonProperty]
    public bool Difficulty_Permadeath { get; set; }

    /// <summary>
    /// This set and the next are plain auto-properties with no empty-set fallback, so they read
    /// null until assigned.
    /// </summary>
    [JsonProperty]
    public HashSet<string> Difficulty_AvailableHidingSpots { get; set; }

    [JsonProperty]
    public HashSet<string> Difficulty_AvailableNoiseMakers { get; set; }

    // Ai

    [JsonProperty]
    private Dictionary<string, BonnieState> Bonnie_AIStates;

    /// <summary>
    /// Per-level Bonnie AI state, keyed by the level string; the state is stored only when it
    /// differs from BonnieState.UNKNOWN.
    /// </summary>
    public bool Bonnie_HasAIState(string level) => Bonnie_AIStates.ContainsKey(level);

    /// <summary>
    /// A level with no entry returns the enum's default value.
    /// </summary>
    public BonnieState Bonnie_GetAIState(string level)
    {
        return Bonnie_AIStates.GetValueOrDefault(level);
    }

    /// <summary>
    /// Setting UNKNOWN removes the level's entry, so HasAIState afterwards reports false.
    /// </summary>
    public void Bonnie_SetAIState(string level, BonnieState state)
    {
        if (state != BonnieState.UNKNOWN)
            Bonnie_AIStates[level] = state;
        else
            Bonnie_AIStates.Remove(level);
    }

    /// <summary>
    /// Bonnie's last position per level; the zero vector is not stored.
    /// </summary>
    [JsonProperty]
    private Dictionary<string, SaveVector3> Bonnie_AIPositions;

    public bool Bonnie_TryGetAIPosition(string level, out Vector3 aiPosition)
    {
        if (Bonnie_AIPositions.TryGetValue(level, out var position))
        {
            aiPosition = position;
            return true;
        }
        else
        {
            aiPosition = default(Vector3);
            return false;
        }
    }

    /// <summary>
    /// As with scene positions, the zero vector removes the entry, so an AI exactly at the origin
    /// reads back as having no position.
    /// </summary>
    public void Bonnie_SetAIPosition(string level, Vector3 newPosition)
    {
        if (newPosition != default(Vector3))
            Bonnie_AIPositions[level] = newPosition;
        else
            Bonnie_AIPositions.Remove(level);
    }

    /// <summary>
    /// Starts as null in the initializer; the Get and Set methods below dereference it without a
    /// null check.
    /// </summary>
    [JsonProperty]
    private Dictionary<string, NextPatrolState> Bonnie_CurrentNextPatrolStates = null;

    [Serializable]
    public class NextPatrolState
    {
        public bool isReady;

        public bool useTeleport;

        public string identifier;
    }

    /// <summary>
    /// Unlike the other Bonnie getters, a miss gives a null out value together with false.
    /// </summary>
    public bool Bonnie_TryGetNextPatrolState(string level, out NextPatrolState patrolState) => Bonnie_CurrentNextPatrolStates.TryGetValue(level, out patrolState);

    /// <summary>
    /// Always stores a new record, even when every argument is false or null, so the entry cannot
    /// be removed through this method.
    /// </summary>
    public void Bonnie_SetNextPatrolState(string level, bool ready, bool teleport, string id)
    {
        Bonnie_CurrentNextPatrolStates[level] = new NextPatrolState { isReady = ready, useTeleport = teleport, identifier = id };
    }

    [JsonProperty]
    private Dictionary<string, int> Bonnie_PatrolPathIndeces;

    /// <summary>
    /// A missing level reads as index 0, and setting 0 removes the entry, so index 0 and no saved
    /// index are the same.
    /// </summary>
    public int Bonnie_GetPatrolPathIndex(string level) => Bonnie_PatrolPathIndeces.GetValueOrDefault(level);
    public void Bonnie_SetPatrolPathIndex(string level, int id)
    {
        if (id != 0)
            Bonnie_PatrolPathIndeces[level] = id;
        else
            Bonnie_PatrolPathIndeces.Remove(level);
    }

    [JsonProperty]
    private Dictionary<string, float> Bonnie_CurrentActionDurations;

    /// <summary>
    /// A missing level reads as 0, and setting 0 removes the entry.
    /// </summary>
    public float Bonnie_GetCurrentActionDuration(string level) => Bonnie_CurrentActionDurations.GetValueOrDefault(level);

    public void Bonnie_SetCurrentActionDuration(string level, float duration)
    {
        if (duration != 0)
            Bonnie_CurrentActionDurations[level] = duration;
        else
            Bonnie_CurrentActionDurations.Remove(level);
    }

    [JsonProperty]
    private Dictionary<string, AIActionInfo[]> Bonnie_QueuedActionsList;

    public AIActionInfo[] Bonnie_GetQueuedActions(string level) => Bonnie_QueuedActionsList.GetValueOrDefault(level);

    /// <summary>
    /// Stores a new array made by ToArray, so later changes to the caller's array do not reach the
    /// save. A null argument keeps the key with a null value instead of removing it.
    /// </summary>
    public void Bonnie_SetQueuedActions(string level, AIActionInfo[] queuedActions) => Bonnie_QueuedActionsList[level] = queuedActions?.ToArray();

    [JsonProperty]
    private Dictionary<string, SavePatrolPath> Bonnie_SavePatrolPaths;

    public SavePatrolPath Bonnie_GetSavePatrolPath(string level) => Bonnie_SavePatrolPaths.GetValueOrDefault(level);

    /// <summary>
    /// Always writes, including null, so a level can be present with no path; GetValueOrDefault
    /// returns null both then and when the level is missing.
    /// </summary>
    public void Bonnie_SetSavePatrolPath(string level, SavePatrolPath path) => Bonnie_SavePatrolPaths[level] = path;

    /// <summary>
    /// Chica keeps an array of states per level, where Bonnie keeps a single enum value.
    /// </summary>
    [JsonProperty]
    private Dictionary<string, ChicaState[]> Chica_AIStates;

    public bool Chica_HasAIState(string level) => Chica_AIStates.ContainsKey(level);

    public bool Chica_TryGetAIState(string level, out ChicaState[] states) => Chica_AIStates.TryGetValue(level, out states);

    /// <summary>
    /// A null array removes the entry; an empty array is still stored.
    /// </summary>
    public void Chica_SetAIState(string level, ChicaState[] states)
    {
        if (states != null)
            Chica_AIStates[level] = states;
        else
            Chica_AIStates.Remove(level);
    }

    [JsonProperty]
    private Dictionary<string, SaveVector3> Chica_AIPositions;

    /// <summary>
    /// The only position getter that checks whether its dictionary is null, returning false in that
    /// case; it copies the three floats into a new Vector3 rather than using the implicit
    /// conversion.
    /// </summary>
    public bool Chica_TryGetAIPosition(string level, out Vector3 aiPosition)
    {
        if (Chica_AIPositions != null && Chica_AIPositions.TryGetValue(level, out var position))
        {
            aiPosition = new Vector3(x: position.x, y: position.y, z: position.z);
            return true;
        }
        else
        {
            aiPosition = default(Vector3);
            return false;
        }
    }

    /// <summary>
    /// Unlike the other position setters, this stores every position, including the zero vector,
    /// and never removes an entry.
    /// </summary>
    public void Chica_SetAIPosition(string level, Vector3 newPosition)
    {
        Chica_AIPositions[level] = (SaveVector3)newPosition;
    }

    [JsonProperty]
    private Dictionary<string, NextPatrolState> Chica_CurrentNextPatrolStates = null;

    /// <summary>
    /// Same behavior as Bonnie's: false and a null out value on a miss, and the setter below always
    /// stores a record.
    /// </summary>
    public bool Chica_TryGetNextPatrolState(string level, out NextPatrolState patrolState) => Chica_CurrentNextPatrolStates.TryGetValue(level, out patrolState);

    public void Chica_SetNextPatrolState(string level, bool ready, bool teleport, string id)
    {
        Chica_CurrentNextPatrolStates[level] = new NextPatrolState { isReady = ready, useTeleport = teleport, identifier = id };
    }

    [JsonProperty]
    private Dictionary<string, int> Chica_PatrolPathIndeces;

    /// <summary>
    /// Missing or zero index reads as 0; setting 0 removes the entry, as for Bonnie.
    /// </summary>
    public int Chica_GetPatrolPathIndex(string level) => Chica_PatrolPathIndeces.GetValueOrDefault(level);
    public void Chica_SetPatrolPathIndex(string level, int id)
    {
        if (id != 0)
            Chica_PatrolPathIndeces[level] = id;
        else
            Chica_PatrolPathIndeces.Remove(level);
    }

    [JsonProperty]
    private Dictionary<string, float> Chica_CurrentActionDurations;

    public float Chica_GetCurrentActionDuration(string level) => Chica_CurrentActionDurations.GetValueOrDefault(level);

    public void Chica_SetCurrentActionDuration(string level, float duration)
    {
        if (duration != 0)
            Chica_CurrentActionDurations[level] = duration;
        else
            Chica_CurrentActionDurations.Remove(level);
    }

    [JsonProperty]
    private Dictionary<string, AIActionInfo[]> Chica_QueuedActionsList;

    public AIActionInfo[] Chica_GetQueuedActions(string level) => Chica_QueuedActionsList.GetValueOrDefault(level);

    /// <summary>
    /// Stores a copy of the array; a null argument is kept as a null value under the level.
    /// </summary>
    public void Chica_SetQueuedActions(string level, AIActionInfo[] queuedActions) => Chica_QueuedActionsList[level] = queuedActions?.ToArray();

    [JsonProperty]
    private Dictionary<string, SavePatrolPath> Chica_SavePatrolPaths;

    public SavePatrolPath Chica_GetSavePatrolPath(string level) => Chica_SavePatrolPaths.GetValueOrDefault(level);

    /// <summary>
    /// Unlike Bonnie's version, a null path removes the level's entry.
    /// </summary>
    public void Chica_SetSavePatrolPath(string level, SavePatrolPath path)
    {
        if (path != null)
            Chica_SavePatrolPaths[level] = path;
        else
            Chica_SavePatrolPaths.Remove(level);
    }

    /// <summary>
    /// Purple Bonnie's per-level storage follows the Bonnie pattern for its state and positions:
    /// UNKNOWN and the zero vector remove entries, and missing keys read as defaults.
    /// </summary>
    [JsonProperty]
    private Dictionary<string, PurpleBonnieState> PurpleBonnie_AIStates;

    public bool PurpleBonnie_HasAIState(string level) => PurpleBonnie_AIStates.ContainsKey(level);

    public PurpleBonnieState PurpleBonnie_GetAIState(string level)
    {
        return PurpleBonnie_AIStates.GetValueOrDefault(level);
    }

    public void PurpleBonnie_SetAIState(string level, PurpleBonnieState state)
    {
        if (state != PurpleBonnieState.UNKNOWN)
            PurpleBonnie_AIStates[level] = state;
        else
            PurpleBonnie_AIStates.Remove(level);
    }

    [JsonProperty]
    private Dictionary<string, SaveVector3> PurpleBonnie_AIPositions;

    public bool PurpleBonnie_TryGetAIPosition(string level, out Vector3 aiPosition)
    {
        if (PurpleBonnie_AIPositions.TryGetValue(level, out var position))
        {
            aiPosition = position;
            return true;
        }
        else
        {
            aiPosition = default(Vector3);
            return false;
        }
    }

    public void PurpleBonnie_SetAIPosition(string level, Vector3 newPosition)
    {
        if (newPosition != default(Vector3))
            PurpleBonnie_AIPositions[level] = newPosition;
        else
            PurpleBonnie_AIPositions.Remove(level);
    }

    [JsonProperty]
    private Dictionary<string, NextPatrolState> PurpleBonnie_CurrentNextPatrolStates = null;

    public bool PurpleBonnie_TryGetNextPatrolState(string level, out NextPatrolState patrolState) => PurpleBonnie_CurrentNextPatrolStates.TryGetValue(level, out patrolState);

    public void PurpleBonnie_SetNextPatrolState(string level, bool ready, bool teleport, string id)
    {
        PurpleBonnie_CurrentNextPatrolStates[level] = new NextPatrolState { isReady = ready, useTeleport = teleport, identifier = id };
    }

    [JsonProperty]
    private Dictionary<string, int> PurpleBonnie_PatrolPathIndeces;

    public int PurpleBonnie_GetPatrolPathIndex(string level) => PurpleBonnie_PatrolPathIndeces.GetValueOrDefault(level);
    public void PurpleBonnie_SetPatrolPathIndex(string level, int id)
    {
        if (id != 0)
            PurpleBonnie_PatrolPathIndeces[level] = id;
        else
            PurpleBonnie_PatrolPathIndeces.Remove(level);
    }

    [JsonProperty]
    private Dictionary<string, float> PurpleBonnie_CurrentActionDurations;

    public float PurpleBonnie_GetCurrentActionDuration(string level) => PurpleBonnie_CurrentActionDurations.GetValueOrDefault(level);

    public void PurpleBonnie_SetCurrentActionDuration(string level, float duration)
    {
        if (duration != 0)
            PurpleBonnie_CurrentActionDurations[level] = duration;
        else
            PurpleBonnie_CurrentActionDurations.Remove(level);
    }

    [JsonProperty]
    private Dictionary<string, AIActionInfo[]> PurpleBonnie_QueuedActionsList;

    public AIActionInfo[] PurpleBonnie_GetQueuedActions(string level) => PurpleBonnie_QueuedActionsList.GetValueOrDefault(level);

    /// <summary>
    /// Stores a new array copy; null is kept under the key.
    /// </summary>
    public void PurpleBonnie_SetQueuedActions(string level, AIActionInfo[] queuedActions) => PurpleBonnie_QueuedActionsList[level] = queuedActions?.ToArray();

    [JsonProperty]
    private Dictionary<string, SavePatrolPath> PurpleBonnie_SavePatrolPaths;

    public SavePatrolPath PurpleBonnie_GetSavePatrolPath(string level) => PurpleBonnie_SavePatrolPaths.GetValueOrDefault(level);

    /// <summary>
    /// A null path removes the entry, matching Chica's version rather than Bonnie's.
    /// </summary>
    public void PurpleBonnie_SetSavePatrolPath(string level, SavePatrolPath path)
    {
        if (path != null)
            PurpleBonnie_SavePatrolPaths[level] = path;
        else
            PurpleBonnie_SavePatrolPaths.Remove(level);
    }

    /// <summary>
    /// NPCs keep an array of states per level; a null array removes the entry.
    /// </summary>
    [JsonProperty]
    private Dictionary<string, NPCState[]> NPC_AIStates;

    public bool NPC_HasAIState(string level) => NPC_AIStates.ContainsKey(level);

    public bool NPC_TryGetAIState(string level, out NPCState[] states) => NPC_AIStates.TryGetValue(level, out states);

    public void NPC_SetAIState(string level, NPCState[] states)
    {
        if (states != null)
            NPC_AIStates[level] = states;
        else
            NPC_AIStates.Remove(level);
    }

    [JsonProperty]
    private Dictionary<string, SaveVector3> NPC_AIPositions;

    public bool NPC_TryGetAIPosition(string level, out Vector3 aiPosition)
    {
        if (NPC_AIPositions.TryGetValue(level, out var position))
        {
            aiPosition = position;
            return true;
        }
        else
        {
            aiPosition = default(Vector3);
            return false;
        }
    }

    public void NPC_SetAIPosition(string level, Vector3 newPosition)
    {
        // The zero vector removes the entry, as for Bonnie and Purple Bonnie.
        if (newPosition != default(Vector3))
            NPC_AIPositions[level] = (SaveVector3)newPosition;
        else
            NPC_AIPositions.Remove(level);
    }

    [JsonProperty]
    private Dictionary<string, NextPatrolState> NPC_CurrentNextPatrolStates = null;

    public bool NPC_TryGetNextPatrolState(string level, out NextPatrolState patrolState) => NPC_CurrentNextPatrolStates.TryGetValue(level, out patrolState);

    /// <summary>
    /// The only next-patrol setter that removes an entry: when ready and teleport are both false
    /// and id is null, the level's record is dropped instead of stored, so
    /// NPC_TryGetNextPatrolState then returns false.
    /// </summary>
    public void NPC_SetNextPatrolState(string level, bool ready, bool teleport, string id)
    {
        if (ready || teleport || id != null)
            NPC_CurrentNextPatrolStates[level] = new NextPatrolState { isReady = ready, useTeleport = teleport, identifier = id };
        else
            NPC_CurrentNextPatrolStates.Remove(level);
    }

    [JsonProperty]
    private Dictionary<string, int> NPC_PatrolPathIndeces;

    public int NPC_GetPatrolPathIndex(string level) => NPC_PatrolPathIndeces.GetValueOrDefault(level);
    public void NPC_SetPatrolPathIndex(string level, int id)
    {
        if (id != 0)
            NPC_PatrolPathIndeces[level] = id;
        else
            NPC_PatrolPathIndeces.Remove(level);
    }

    [JsonProperty]
    private Dictionary<string, float> NPC_CurrentActionDurations;

    public float NPC_GetCurrentActionDuration(string level) => NPC_CurrentActionDurations.GetValueOrDefault(level);

    public void NPC_SetCurrentActionDuration(string level, float duration)
    {
        if (duration != 0)
            NPC_CurrentActionDurations[level] = duration;
        else
            NPC_CurrentActionDurations.Remove(level);
    }

    [JsonProperty]
    private Dictionary<string, AIActionInfo[]> NPC_QueuedActionsList;

    public AIActionInfo[] NPC_GetQueuedActions(string level) => NPC_QueuedActionsList.GetValueOrDefault(level);

    /// <summary>
    /// Stores a new array copy; null is kept under the key.
    /// </summary>
    public void NPC_SetQueuedActions(string level, AIActionInfo[] queuedActions) => NPC_QueuedActionsList[level] = queuedActions?.ToArray();

    [JsonProperty]
    private Dictionary<string, SavePatrolPath> NPC_SavePatrolPaths;

    public SavePatrolPath NPC_GetSavePatrolPath(string level) => NPC_SavePatrolPaths.GetValueOrDefault(level);

    public void NPC_SetSavePatrolPath(string level, SavePatrolPath path)
    {
        if (path != null)
            NPC_SavePatrolPaths[level] = path;
        else
            NPC_SavePatrolPaths.Remove(level);
    }

    /// <summary>
    /// One level's generator snapshot: whether it runs and the trip timer's elapsed and maximum
    /// values.
    /// </summary>
    [Serializable]
    public class GeneratorSaveState
    {
        public bool IsActive;

        public float TripElapsed;

        public float TripMaxElapsed;
    }

    [JsonProperty]
    private Dictionary<string, GeneratorSaveState> m_GeneratorSystemState;

    /// <summary>
    /// Replaces the level's record with a new object on every call; there is no path that removes a
    /// level.
    /// </summary>
    public void SetGeneratorState(string level, bool is_active, float tripElapsed, float tripMaxElapsed)
    {
        m_GeneratorSystemState[level] = new GeneratorSaveState
        {
            IsActive = is_active,
            TripElapsed = tripElapsed,
            TripMaxElapsed = tripMaxElapsed,
        };
    }

    /// <summary>
    /// Returns the stored object itself, so changes to its fields change the save.
    /// </summary>
    public bool TryGetGeneratorSaveState(string level, out GeneratorSaveState saveState) => m_GeneratorSystemState.TryGetValue(level, out saveState);

    [JsonProperty]
    public int GeneratorTrips { get; set; }

    /// <summary>
    /// Spawned item positions keyed by identifier; TryGetSpawnedItems groups them by a shared key
    /// prefix.
    /// </summary>
    [JsonProperty]
    private Dictionary<string, SaveVector3> m_SpawnedItems;

    public bool HasSpawnedItems(string identifier) => m_SpawnedItems.ContainsKey(identifier);

    /// <summary>
    /// The zero vector removes the identifier instead of storing it, so an item spawned exactly at
    /// the origin is not recorded.
    /// </summary>
    public void AddSpawnedItems(string identifier, Vector3 position)
    {
        if (position != default(Vector3))
            m_SpawnedItems[identifier] = position;
        else
            m_SpawnedItems.Remove(identifier);
    }

    public void RemoveSpawnedItems(string identifier) => m_SpawnedItems.Remove(identifier);

    /// <summary>
    /// Collects every entry whose key starts with the prefix, ignoring case under the current
    /// culture. For example, keys "Crate_1", "crate_2" and "Box" with the prefix "CRATE" give two
    /// pairs. With no match, the out value is null and the result is false.
    /// </summary>
    public bool TryGetSpawnedItems(string prefix, out (string, SaveVector3)[] spawnedItems)
    {
        spawnedItems = null;

        // A lazy query: Any below runs it once to test for a match and ToArray runs it again to
        // build the result.
        var elements = m_SpawnedItems
            .Where(i => i.Key.StartsWith(prefix, StringComparison.CurrentCultureIgnoreCase))
            .Select(i => (i.Key, i.Value));

        if (elements.Any())
        {
            spawnedItems = elements.ToArray();
            return true;
        }

        return false;
    }

    [JsonProperty]
    public bool Successful { get; set; }
}
