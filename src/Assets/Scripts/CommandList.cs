/*
 * Defines the developer console commands: each public static method carries a NoxCommand attribute
 * with an alias and acts on game singletons such as GameManager, BonnieController, LocationManager
 * and SaveLoadManager, or on the save data in GameLoader and GameSave. Nearly every command first
 * checks devMode and otherwise prints the same invalid-command text, so a locked command looks
 * like one that doesn't exist. The level-loading commands share one path: write the save fields,
 * look up a level key such as PIZ_Night3 in LevelInfoCollectionScript, call Save, then pause the
 * music and load that level's main scene inside the save callback. IsUnstucking is the only
 * private state kept between calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZALRIVAN;
using ZALRIVAN.AI;
using UnityEngine.SceneManagement;

/// <summary>
/// This class holds all the commands that FNAF : VR - Adventure supports.
/// </summary>
public static class NoxCommandList
{
    /// <summary>
    /// Printed when devMode is off, and by several commands for arguments they don't accept, so a
    /// locked command and a misspelled argument produce the same text.
    /// </summary>
    private const string NOT_VALID_COMMAND_MSG = "Not a valid command";

    /// <summary>
    /// The default save slot used for debug backups.
    /// </summary>
    public const string DEBUG_KEY = "20";

    /// <summary>
    /// Enable dev mode
    /// </summary>
    public static bool devMode = true;


    /// <summary>
    /// Set while an unstuck teleport is waiting for the player and room to exist; later unstuck
    /// calls return early until that callback clears it, so only one teleport is queued at a time.
    /// </summary>
    private static bool IsUnstucking = false;

    /// <summary>
    /// Enables dev mode.
    /// </summary>
    [NoxCommand(Alias = "iamlazyaf", Description = "allow the usage of weird debug powers")]
    public static void DevModeEnable()
    {
        devMode = true;
    }

    /// <summary>
    /// Only the first space-separated token decides the outcome: "-l" calls LoseGame, and anything
    /// else calls EndGame, including an empty string, which splits into one empty token. The break
    /// stops after that token, so "x -l" still ends with Oswald winning.
    /// </summary>
    [NoxCommand(Alias = "endgame", Description = "ends the current game")]
    public static void GameEnd(string arguments)
    {
        // Each command except iamlazyaf begins with this gate; loadosh and loadpiz reach it
        // through Load.
        if (!devMode)
        {
            NoxConsole.Write(NOT_VALID_COMMAND_MSG);
            return;
        }

        foreach (var par in arguments.Split(' '))
        {
            if (par == "-l")
            {
                GameManagerCommands.LoseGame();
                NoxConsole.Write("Ending the game... Status: Oswald Captured");
            }
            else
            {
                GameManagerCommands.EndGame();
                NoxConsole.Write("Ending the game... Status: Oswald Wins");
            }

            break;
        }
    }

    /// <summary>
    /// Always loads the pizzeria. The episode number falls back to 1 when it is empty or unparsable
    /// and is clamped to 1-3, so "7" loads episode 3 with the level key PIZ_Episode3.
    /// </summary>
    [NoxCommand(Alias = "episode", Description = "Loads the episodes \"episode 1-3\"")]
    public static void LoadEpisode(string episode_number)
    {
        if (!devMode)
        {
            NoxConsole.Write(NOT_VALID_COMMAND_MSG);
            return;
        }
        
        
        int nightInt = 1;

        if (episode_number != string.Empty && int.TryParse(episode_number, out int val))
        {
            nightInt = Mathf.Clamp(val, 1, 3);
        }

        // Slot 0 is replaced with a fresh save before the fields below are set, so any earlier
        // data in that slot is lost.
        GameLoader.GameSaves[0] = new GameSave(Application.version);

        GameSave.Current.DayNumber = nightInt.ToString();
        GameSave.Current.TimePrefix = "Episode";
        GameSave.Current.Location = "Pizzeria";
        GameSave.Current.LocationShort = "PIZ";

        
        // Both singletons must exist and the level key must be registered; the music pause and
        // scene load run only inside the callback passed to Save.
        if (SingletonMB<SaveLoadManager>.Instance != null && SingletonSO<LevelInfoCollectionScript>.Instance != null &&
            SingletonSO<LevelInfoCollectionScript>.Instance.TryGetLevel($"PIZ_{GameSave.Current.TimePrefix}{GameSave.Current.DayNumber}", out int id, out NightInfoDataScript levelData))
        {
            GameSave.Current.LevelID = id;
            SingletonMB<SaveLoadManager>.Instance.Save(true, () =>
            {
                SingletonMB<AudioManager>.Instance?.PausePlayingMusic();
                SceneFader.LoadScene(levelData.mainScene);
            });
        }
        else
        {
            NoxConsole.Write("No map loaded");
        }
        
        // Printed whether or not a level was found, so on failure it follows the "No map loaded"
        // message.
        NoxConsole.Write("Loading the map of " + GameSave.Current.Location + " of Night " + GameSave.Current.DayNumber);
    }

    /// <summary>
    /// Passes the map code and "night" straight to Load, so the night argument follows Load's
    /// parsing and its 1-6 clamp.
    /// </summary>
    [NoxCommand(Alias = "loadosh", Description = "Loads the night number \"loadnight 1-5\"")]
    public static void LoadOSH(string night_number)
    {
        Load("osh", "night", night_number);
    }
    
    [NoxCommand(Alias = "loadpiz", Description = "Loads the night number \"loadnight 1-5\"")]
    public static void LoadPIZ(string night_number)
    {
        Load("piz", "night", night_number);
    }

    /// <summary>
    /// Builds the level key from its parts: map "osh", time "night" and night "3" give OSH_Night3.
    /// time must hold at least one character, because its first letter is taken with Substring.
    /// shouldSave chooses whether the scene loads after a save or at once, and shouldClearSaveData
    /// chooses whether slot 0 is reset first.
    /// </summary>
    [NoxCommand(Alias = "load", Description = "Loads the map and the night number \"load osh/piz 1-5\"")]
    public static void Load(string map_type, string time, string night_number, bool shouldSave = true, bool shouldClearSaveData = true)
    {
        if (!devMode)
        {
            NoxConsole.Write(NOT_VALID_COMMAND_MSG);
            return;
        }

        // Stays -1 when the night text is empty or unparsable, which gives a key ending in "-1";
        // parsed values are clamped to 1-6.
        var nightInt = -1;

        if (night_number != string.Empty && int.TryParse(night_number, out int val))
        {
            nightInt = Mathf.Clamp(val, 1, 6);
        }

        // Runs on the save that is current before slot 0 may be replaced below.
        GameSave.Current.ClearHUDSaveState();
        if (shouldClearSaveData)
        {
            GameLoader.GameSaves[0] = new GameSave(Application.version);
        }
        
        GameSave.Current.DayNumber = nightInt.ToString();
        
        // Only the first letter changes case: "night" becomes "Night", while "NIGHT" stays
        // "NIGHT".
        var timeString = time.Substring(0, 1).ToUpper() + time.Substring(1);
        GameSave.Current.TimePrefix = timeString;

        if (SingletonMB<SaveLoadManager>.Instance != null && SingletonSO<LevelInfoCollectionScript>.Instance != null &&
            SingletonSO<LevelInfoCollectionScript>.Instance.TryGetLevel($"{map_type.ToUpper()}_{GameSave.Current.TimePrefix}{GameSave.Current.DayNumber}", out int id, out NightInfoDataScript levelData))
        {
            GameSave.Current.LevelID = id;
            // With shouldSave, the music pause and scene load wait inside the Save callback;
            // without it, they happen immediately on the fields just set.
            if (shouldSave)
            {
                SingletonMB<SaveLoadManager>.Instance.Save(true, () =>
                {
                    SingletonMB<AudioManager>.Instance?.PausePlayingMusic();
                    SceneFader.LoadScene(levelData.mainScene);
                }); 
            }
            else
            {
                SingletonMB<AudioManager>.Instance?.PausePlayingMusic();
                SceneFader.LoadScene(levelData.mainScene);
            }

        }
        // Unlike LoadEpisode, no message is printed when the level key isn't found; this line is
        // written either way.
        NoxConsole.Write("Loading the map of " + GameSave.Current.Location + " of Night " + GameSave.Current.DayNumber);
    }
    
    /// <summary>
    /// Accepts "on" or "off" in any letter case. doTurnOn alone can't tell "off" from other text,
    /// hence the second check.
    /// </summary>
    [NoxCommand(Alias = "lights-all", Description = "Toggles all room lights on/off")]
    public static void ToggleLight(string flag)
    {
        if (!devMode)
        {
            NoxConsole.Write(NOT_VALID_COMMAND_MSG);
            return;
        }

        var doTurnOn = flag.Equals("on", StringComparison.OrdinalIgnoreCase);
        if (doTurnOn || flag.Equals("off", StringComparison.OrdinalIgnoreCase))
        {
            NoxConsole.Write($"Turning all lights {flag}");
            
            LocationManager.SetAllLights(doTurnOn);
        }
        else
        {
            NoxConsole.Write(NOT_VALID_COMMAND_MSG);
        }

    }
    
    /// <summary>
    /// Uses the same parsing as lights-all, but acts only on the room named by LocationManager's
    /// VisibleRoomName.
    /// </summary>
    [NoxCommand(Alias = "lights", Description = "Toggles lights of the current visible room on/off")]
    public static void ToggleLightCurrent(string flag)
    {
        if (!devMode)
        {
            NoxConsole.Write(NOT_VALID_COMMAND_MSG);
            return;
        }

        var doTurnOn = flag.Equals("on", StringComparison.OrdinalIgnoreCase);
        if (doTurnOn || flag.Equals("off", StringComparison.OrdinalIgnoreCase))
        {
            NoxConsole.Write($"Turning the current room's lights {flag}");
            
            LocationManager.SetLight(SingletonMB<LocationManager>.Instance.VisibleRoomName, doTurnOn);
        }
        else
        {
            NoxConsole.Write(NOT_VALID_COMMAND_MSG);
        }

    }

    [NoxCommand(Alias = "addbattery", Description = "Adds a real value amount of battery")]
    public static void AddBattery(string value)
    {
        if (!devMode)
        {
            NoxConsole.Write(NOT_VALID_COMMAND_MSG);
            return;
        }

        // The message is written before the add, and the add is skipped silently when no
        // BatterySystem exists.
        if (float.TryParse(value, out float num))
        {

            NoxConsole.Write($"Added a battery with an amount of {num}");
            SingletonMB<BatterySystem>.Instance?.AddBattery(num);
        }
        else
        {
            NoxConsole.Write("The value is not a valid number");
        }
    }
    
    [NoxCommand(Alias = "set-bonnie-inactive", Description = "Sets bonnie inactive")]
    public static void SetBonnieInactive()
    {
        if (!devMode)
        {
            NoxConsole.Write(NOT_VALID_COMMAND_MSG);
            return;
        }

        // Requires a queued action whose first entry is not already IdleBusy, then puts an
        // IdleBusy priority action with the duration 10000000000 in front. set-bonnie-active looks
        // for this exact duration to undo it.
        if (SingletonMB<GameManager>.Instance != null && SingletonMB<BonnieController>.Instance.HasQueuedAction && SingletonMB<BonnieController>.Instance.QueuedActions[0].actions != AIActions.IdleBusy)
        {
            SingletonMB<BonnieController>.Instance.AddPriorityAction(new AIActionInfo(AIActions.IdleBusy, 10000000000, 0), true);
        }
    }

    [NoxCommand(Alias = "set-bonnie-active", Description = "Sets bonnie active")]
    public static void SetBonnieActive()
    {
        if (!devMode)
        {
            NoxConsole.Write(NOT_VALID_COMMAND_MSG);
            return;
        }

        // Removes the first action only when it is IdleBusy with the 10000000000 duration queued
        // by set-bonnie-inactive, so an IdleBusy with any other duration is left alone.
        if (SingletonMB<GameManager>.Instance != null && SingletonMB<BonnieController>.Instance.HasQueuedAction && SingletonMB<BonnieController>.Instance.QueuedActions[0].actions == AIActions.IdleBusy &&
            SingletonMB<BonnieController>.Instance.QueuedActions[0].duration == 10000000000)
        {
            SingletonMB<BonnieController>.Instance.RemoveFirstAction();
        }
    }
    
    /// <summary>
    /// Turns a room argument into a full scene name, taking the location and time from the active
    /// scene. With the active scene "PIZ_Night_Stage", the input "Main_Hall_Past" becomes "Main
    /// Hall Past", loses " Past" and gains the suffix, giving "PIZ_Night_Main Hall (Past)". A
    /// trailing Day or Night word is dropped because the time always comes from the active scene.
    /// The active scene's name must contain an underscore for current[1] to exist.
    /// </summary>
    [NoxCommand(Alias = "goto", Description = "Moves to the room")]
    public static void GoToRoom(string value)
    {
        if (!devMode)
        {
            NoxConsole.Write(NOT_VALID_COMMAND_MSG);
            return;
        }

        if (SingletonMB<LocationManager>.Instance != null && SingletonMB<LocationManager>.Instance.VisibleRoom)
        {
            // Underscores stand for spaces, so a multi-word room name fits in one console
            // argument, in the same form listrooms prints.
            value = value.Replace("_", " ");
            var current = SceneManager.GetActiveScene().name.Split('_');
            var strings = value.Split(' ');
            var location = current[0];

            var time = current[1];
            if (strings.Length >= 2)
            {
                var str = strings[strings.Length - 1];

                // Rebuilds the name from every token except the last, e.g. "Main Hall Day" becomes
                // "Main Hall".
                if ("Day" == str || "Night" == str)
                {
                    value = string.Empty;

                    for (int i = 0; i < strings.Length - 1; i++)
                    {
                        value += value == string.Empty ? strings[i] : $" {strings[i]}";
                    }
                }
            }

            // Also cuts from the last " Day" or " Night" to the end of the text.
            if (value.LastIndexOf(" Day") >= 0)
            {
                value = value.Remove(value.LastIndexOf(" Day"));
            }
            else if (value.LastIndexOf(" Night") >= 0)
            {
                value = value.Remove(value.LastIndexOf(" Night"));
            }

            var extraCode = string.Empty;
            // " Past" is matched at its last occurrence anywhere in the text, while " Future" must
            // end it; either one becomes a parenthesised suffix.
            if (value.LastIndexOf(" Past") >= 0)
            {
                value = value.Remove(value.LastIndexOf(" Past"));
                extraCode = "(Past)";
            }
            else if (value.EndsWith(" Future"))
            {
                value = value.Remove(value.LastIndexOf(" Future"));
                extraCode = "(Future)";
            }

            // A space precedes the suffix only when a suffix exists, so a plain room gives
            // "PIZ_Night_Main Hall".
            value = $"{location}_{time}_{value}{(extraCode != string.Empty ? $" {extraCode}" : extraCode)}";

            NoxConsole.Write(
                $"Going to room {value}"
            );

            SingletonMB<SceneFader>.Instance.FadeToScene(value);
        }
    }

    [NoxCommand(Alias = "listrooms", Description = "Lists all available rooms")]
    public static void ListRooms()
    {
        if (!devMode)
        {
            NoxConsole.Write(NOT_VALID_COMMAND_MSG);
            return;
        }

        if (SingletonMB<LocationManager>.Instance)
        {
            NoxConsole.Write("==================");
            NoxConsole.Write("List of rooms:");
            // Spaces are printed as underscores so each listed name can be typed back into goto as
            // one argument.
            var locationRooms = SingletonMB<LocationManager>.Instance.CurrentPathfindingData.GetRoomNames;

            for (int i = 0; i < locationRooms.Length; i++)
            {
                NoxConsole.Write($"{i + 1}. {locationRooms[i].Replace(" ", "_")}");
            }

            NoxConsole.Write("==================");
        }
    }

    [NoxCommand(Alias = "minigame", Description = "Mutate the current minigame")]
    public static void EditMinigame(string commands)
    {
        if (!devMode)
        {
            NoxConsole.Write(NOT_VALID_COMMAND_MSG);
            return;
        }

        // Marks the minigame as won and skipped, then waits until its instance is gone before
        // clearing SkipMinigame. ActiveMinigameSuccess is not reset here.
        if (SingletonMB<BaseMinigame>.Instance && SingletonMB<GameManager>.Instance != null)
        {
            BaseMinigame.ActiveMinigameSuccess = true;
            BaseMinigame.SkipMinigame = true;
            SingletonMB<GameManager>.Instance.InvokeDelayed(new WaitUntil(() => SingletonMB<BaseMinigame>.Instance == null), () =>
            {
                BaseMinigame.SkipMinigame = false;
            });
        }
        else
        {
            NoxConsole.Write("Error, can't find any minigame");
        }
    }

    [NoxCommand(Alias = "setinteract", Description = "Mutate the current minigame")]
    public static void SetInteract(string str_val, string str_flag)
    {
        if (!devMode)
        {
            NoxConsole.Write(NOT_VALID_COMMAND_MSG);
            return;
        }

        if (GameSave.TryGetCurrent(out var save))
        {
            // Any flag other than "false" (in any case) or "0" counts as true, so "no" or an empty
            // string adds the object.
            bool newInteracted = !str_flag.Equals("false", StringComparison.OrdinalIgnoreCase) && str_flag != "0";
            // Hyphens stand for spaces in the object name, e.g. "old-door" stores "old door".
            str_val = str_val.Replace('-', ' ');
            if (newInteracted)
            {
                GameSave.Current.InteractedObjects.Add(str_val);
            }
            else
            {
                GameSave.Current.InteractedObjects.Remove(str_val);
            }
        }
    }

    [NoxCommand(Alias = "loadscene", Description = "Loads the required scene (DEV)")]
    public static void LoadScene(string scene)
    {
        if (!devMode)
        {
            NoxConsole.Write(NOT_VALID_COMMAND_MSG);
            return;
        }

        NoxConsole.Write($"Trying to load scene {scene}");

        // Uses the fading transition when a SceneFader instance exists; otherwise loads through
        // the static call.
        if (SingletonMB<SceneFader>.Instance)
        {
            SingletonMB<SceneFader>.Instance.FadeToScene(scene);
        }
        else
        {
            SceneFader.LoadScene(scene);
        }
    }

    [NoxCommand(Alias = "achievements", Description = "Mutates the achievements")]
    public static void MutateAchievements(string command)
    {
        if (!devMode)
        {
            NoxConsole.Write(NOT_VALID_COMMAND_MSG);
            return;
        }

        // Only "clear", compared case-insensitively through ToLower, does anything.
        if (command.ToLower() == "clear")
        {
            NoxConsole.Write("Cleared all achievements");
            SingletonMB<AchievementManager>.Instance?.ClearAchievements();
        }
        else
        {
            NoxConsole.Write("Unable to execute achievement command");
        }
    }

    [NoxCommand(Alias = "godmode", Description = "Renders oswald unable to be captured by Bonnie")]
    public static void OswaldGodMode()
    {
        if (!devMode)
        {
            NoxConsole.Write(NOT_VALID_COMMAND_MSG);
            return;
        }

        // Toggles the setting, so a second call turns god mode off again.
        GameManager.IsGodeMode = !GameManager.IsGodeMode;

        if (GameManager.IsGodeMode)
        {
            NoxConsole.Write("God mode has been enabled.");
        }
        else
        {
            NoxConsole.Write("God mode has been disabled.");
        }
    }

    [NoxCommand(Alias = "readyscare", Description = "Readies any jumpscare triggers once")]
    public static void ReadyScareOnce()
    {
        if (!devMode)
        {
            NoxConsole.Write(NOT_VALID_COMMAND_MSG);
            return;
        }
        
        NoxConsole.Write("A jumpscare trigger is ready.");
        NoxCommandHook.ConsumableEventHookFlag = true;
    }

    [NoxCommand(Alias = "brightness", Description = "Sets the brightness")]
    public static void SetBrightness(float val)
    {
        if (!devMode)
        {
            NoxConsole.Write(NOT_VALID_COMMAND_MSG);
            return;
        }

        NoxConsole.Write($"Brightness set to {val}");
        // The console value is a 0-100 percentage, clamped and then scaled: 40 gives 0.4 and 150
        // gives 1. The message shows the unclamped input.
        SingletonSO<GlobalSettingsScriptable>.Instance?.SetBrightness(Mathf.Clamp(val, 0f, 100f) / 100f);
    }

    [NoxCommand(Alias = "setdiff", Description = "Readies any jumpscare triggers once")]
    public static void SetDifficulty(int val)
    {
        if (!devMode)
        {
            NoxConsole.Write(NOT_VALID_COMMAND_MSG);
            return;
        }

        // The int is cast directly to the difficulty enum, and the save is written at once.
        GameSave.Current.DifficultyLevel = (GameSave.GameDifficulties) val;
        GameLoader.SaveGame(false, false);
    }

    [NoxCommand(Alias = "trigger-chase", Description = "Starts the chase scene")]
    public static void TriggerChase()
    {
        if (!devMode)
        {
            NoxConsole.Write(NOT_VALID_COMMAND_MSG);
            return;
        }

        NoxConsole.Write("Starting a chase");
        SingletonMB<BonnieController>.Instance?.SetState(BonnieState.Chasing, true);
    }

    [NoxCommand(Alias = "trigger-lure", Description = "Lures bonnie")]
    public static void TriggerLure()
    {
        if (!devMode)
        {
            NoxConsole.Write(NOT_VALID_COMMAND_MSG);
            return;
        }
        
        NoxConsole.Write("Luring bonnie, creating artifical noise");
        NoiseSystemCommands.AddNoise(999);
    }

    [NoxCommand(Alias = "maxfps", Description = "Sets max fpx")]
    public static void SetFPS(string val)
    {
        if (!devMode)
        {
            NoxConsole.Write(NOT_VALID_COMMAND_MSG);
            return;
        }

        NoxConsole.Write("Max fps has been set to " + val);

        // A failed parse leaves num at 0. Only values above 5 are applied, so "0", "5" or text
        // leave the frame rate unchanged, though the message still reports them.
        int.TryParse(val, out int num);
        
        if (num > 5)
        {
            Application.targetFrameRate = num;
        }
    }

    /// <summary>
    /// Copies the current save into a backup slot, 20 by default, and writes it by pointing
    /// CurrentSaveSlot at that slot during SaveGame. Slot text that isn't a number from 0 to 255
    /// parses to 0.
    /// </summary>
    [NoxCommand(Alias = "create-backup", Description = "Make a backup of current save")]
    public static void DebugSave(string slotString = DEBUG_KEY)
    {
        if (!devMode)
        {
            NoxConsole.Write(NOT_VALID_COMMAND_MSG);
            return;
        }

        if (SingletonMB<GameManager>.Instance == null)
        {
            return;
        }

        byte.TryParse(slotString, out byte slot);

        // Overwrites an existing backup in that slot instead of adding a duplicate key.
        if (GameLoader.GameSaves.ContainsKey(slot))
        {
            GameLoader.GameSaves[slot] = GameSave.Current.Copy();
        }
        else
        {
            GameLoader.GameSaves.Add(slot, GameSave.Current.Copy());
        }

        byte currentSlot = GameLoader.CurrentSaveSlot;
        GameLoader.CurrentSaveSlot = slot;
        GameLoader.SaveGame(false, false);
        // The original slot is restored only after SaveRunning turns false, so CurrentSaveSlot
        // points at the backup slot for the whole save.
        EasyUnityInternals.EasySingleton.GetInstance.InvokeDelayed(new WaitUntil(() => !GameLoader.SaveRunning), () => GameLoader.CurrentSaveSlot = currentSlot);
    }

    /// <summary>
    /// Copies a backup into the active slot and reloads its level. Does nothing when the slot
    /// doesn't exist, and, like create-backup, reads unparsable text as slot 0.
    /// </summary>
    [NoxCommand(Alias = "load-backup", Description = "Duplicate backup and override current save")]
    public static void DebugLoad(string slotString = DEBUG_KEY)
    {
        if (!devMode)
        {
            NoxConsole.Write(NOT_VALID_COMMAND_MSG);
            return;
        }

        byte.TryParse(slotString, out byte slot);

        if (!GameLoader.GameSaves.ContainsKey(slot))
        {
            return;
        }

        // While CurrentSaveSlot points at the backup, GameSave.Current is read and copied into the
        // original slot; then the original slot is made current again.
        byte currentSlot = GameLoader.CurrentSaveSlot;
        GameLoader.CurrentSaveSlot = slot;

        if (GameLoader.GameSaves.ContainsKey(currentSlot))
        {
            GameLoader.GameSaves[currentSlot] = GameSave.Current.Copy();
        }
        else
        {
            GameLoader.GameSaves.Add(currentSlot, GameSave.Current.Copy());
        }

        GameLoader.CurrentSaveSlot = currentSlot;

        // The level comes from the copied save's LevelID. ConsumeGameSaveHandler is set inside the
        // save callback just before the scene load.
        if (SingletonMB<SaveLoadManager>.Instance != null && SingletonSO<LevelInfoCollectionScript>.Instance != null && SingletonSO<LevelInfoCollectionScript>.Instance.TryGetLevel(GameSave.Current.LevelID, out NightInfoDataScript dat))
        {
            SingletonMB<SaveLoadManager>.Instance.Save(true, () =>
            {
                GameSaveHandler.ConsumeGameSaveHandler = true;
                SingletonMB<AudioManager>.Instance?.PausePlayingMusic();
                SceneFader.LoadScene(dat.mainScene);
            });
        }
        NoxConsole.Write("Loading the map of " + GameSave.Current.Location + " of Night " + GameSave.Current.DayNumber);
    }
    
    [NoxCommand(Alias = "debug-overlay")]
    public static void DebugOverlay()
    {
        if (!devMode)
        {
            NoxConsole.Write(NOT_VALID_COMMAND_MSG);
            return;
        }

        // A missing key reads as 0, so the first call turns the overlay on; each later call flips
        // the value between 1 and 0.
        bool isTurnedOff = GlobalSave.Current.GetInt("FNAFSettings/Debugging/Overlay", 0) == 0;
        GlobalSave.Current.SetInt("FNAFSettings/Debugging/Overlay", isTurnedOff ? 1 : 0);
        NoxConsole.Write($"Debug Overlay has been {(isTurnedOff ? "enabled" : "disabled")}");
    }

    [NoxCommand(Alias = "unstuck")]
    public static void Unstuck()
    {
        if (!devMode)
        {
            NoxConsole.Write(NOT_VALID_COMMAND_MSG);
            return;
        }

        if (IsUnstucking)
        {
            return;
        }
        
        IsUnstucking = true;
        
        // Waits until the player, LocationManager and a visible room all exist, then clears the
        // velocity so the body doesn't keep moving, and places it at the room's Oswald spawn
        // point.
        EasyUnityInternals.EasySingleton.GetInstance.InvokeDelayed(
            new WaitUntil(() => AdventurePC.Instance && SingletonMB<LocationManager>.Instance && SingletonMB<LocationManager>.Instance.VisibleRoom),
            () =>
        {
            AdventurePC.Instance.GetRigidbody.velocity = Vector3.zero;
            AdventurePC.Instance.Position = SingletonMB<LocationManager>.Instance.VisibleRoom.OswaldSpawnLocation;
            IsUnstucking = false;
        });
    }

    [NoxCommand(Alias = "giveitem")]
    public static void GiveItem(string identifier, string strAmount, string sprite)
    {
        if (!devMode)
        {
            NoxConsole.Write(NOT_VALID_COMMAND_MSG);
            return;
        }

        // Both the amount and the sprite name must be valid; a sprite missing from
        // ItemIconDatabase also prints "Invalid amount".
        if (int.TryParse(strAmount, out int amount) && SingletonSO<ItemIconDatabase>.Instance.TryGetSprite(sprite, out Sprite _))
        {
            GameSave.Current.SetOwnedItem(identifier, amount, sprite);    
        }
        else
        {
            NoxConsole.Write("Invalid amount");
        }
    }

    [NoxCommand(Alias = "useitem")]
    public static void UseItem(string identifier)
    {
        if (!devMode)
        {
            NoxConsole.Write(NOT_VALID_COMMAND_MSG);
            return;
        }

        MenuControllerUtility.OpenItemMenu(identifier);
    }

    [NoxCommand(Alias = "extraspeed")]
    public static void DoExtraSpeed()
    {
        if (!devMode)
        {
            NoxConsole.Write(NOT_VALID_COMMAND_MSG);
            return;
        }

        GameManager.DevPlayerSpeed = 1f;
    }

    [NoxCommand(Alias = "chicasearchme")]
    public static void DoChicaSearchSelf()
    {
        if (!devMode)
        {
            NoxConsole.Write(NOT_VALID_COMMAND_MSG);
            return;
        }
        
        SingletonMB<ChicaController>.Instance?.SearchAtPlayerPosition();
    }
    
    [NoxCommand(Alias = "enablebonnie")]
    public static void SetBonnieEnabled()
    {
        if (!devMode)
        {
            NoxConsole.Write(NOT_VALID_COMMAND_MSG);
            return;
        }
        
        // Enables the AI before trying to run it; both calls are skipped when no BonnieController
        // exists.
        SingletonMB<BonnieController>.Instance?.EnableAI();
        SingletonMB<BonnieController>.Instance?.TryRun();
    }
}
