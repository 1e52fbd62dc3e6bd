/*
 * Holds static state for exporting quest progress: the current quest, objective and file name, a
 * list of items, and string lists of seen objects, interactions, events, secrets and tasks. Every
 * member is static, so all callers share one copy. WriteLineFromList turns one list into text on a
 * StreamWriter that the caller opens and disposes.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using JumpStateDebug;

[System.Serializable]
public static class QuestObjectiveExporter
{
    //debug purposes
    public static int currentObjective;
    /// <summary>
    /// Starts as an empty string rather than null, so it can be concatenated or compared before any
    /// quest is set.
    /// </summary>
    public static string currentQuest = string.Empty;


    public static string currentFileName;

    public static string mainSceneName;
    public static void SetMainSceneName(string trackingQuest)
    {
    }


    //init our lists
    public static List<ItemInJumpState> items = new List<ItemInJumpState>();

    //events
    public static List<string> seenObjects = new List<string>();
    public static List<string> interactedObjects = new List<string>();
    public static List<string> eventsCompleted = new List<string>();
    public static List<string> discoveredSecrets = new List<string>();
    public static List<string> tasksCompleted = new List<string>();

    public static bool TryAddToList(PopulateType type, HashSet<string> set)
    {
        return false;
    }


    public static bool TryAddToList(PopulateType type, string identifier)
    {
        return false;
    }
    public static void ClearAll() 
    {
    }
    public static void ExportData()
    {
    }
    /// <summary>
    /// Writes the label on its own line, then one line per entry: a tab, a space, the entry and a
    /// comma. For example, "Seen:" with ["a","b"] gives "Seen:", "\t a,", "\t b,". An empty list
    /// writes only the label.
    /// </summary>
    public static void WriteLineFromList(StreamWriter writer, List<string> list, string label)
    {
        writer.WriteLine(label);
        foreach (string item in list)
        {
            writer.WriteLine("\t " + item + ",");
        }
    }

    public static void OnTrackingQuestChanged(string quest, int stepIdentifier)
    {

    }
}
