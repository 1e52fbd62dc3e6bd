/*
 * Caches quest assets by identifier, loading each from the Resources folder Quests on first
 * request, and stores the tracked quest as an identifier in the current save.
 */
using System.Collections.Generic;
using MoreLinq;
using UnityEngine;

public static class QuestManager
{
    private static readonly Dictionary<string, Quest> quests = new Dictionary<string, Quest>();
    
    public static Quest TrackingQuest
    {
        // Null when there is no save, no tracked identifier or no quest by that name; setting null
        // clears the saved identifier.
        get => TryGetQuest(GameSave.Current?.TrackingQuest, out Quest quest) ? quest : null;
        set => GameSave.Current.TrackingQuest = value ? value.Identifier : null;
    }

    public static bool TryGetQuest(string town, string subIdentifier, out Quest quest) => TryGetQuest($"{town}/{subIdentifier}", out quest);

    public static bool TryGetQuest(string identifier, out Quest quest)
    {
        if (string.IsNullOrEmpty(identifier))
        {
            quest = null;
            return false;
        }
        
        if (quests.TryGetValue(identifier, out quest)) return true;

        // A failed load is not cached, so the next request tries Resources again.
        if (TryLoadQuest(identifier, out quest))
        {
            quests[identifier] = quest;
            return true;
        }

        return false;
    }

    private static bool TryLoadQuest(string identifier, out Quest quest)
        => quest = Resources.Load<Quest>($"Quests/{identifier}");

    public static void LoadAllQuests()
    {
        Quest[] q = Resources.LoadAll<Quest>("Quests");
        q.ForEach(quest => quests[quest.Identifier] = quest);
    }

    public static bool HasLoadedQuests()
    {
        return quests.Count > 0;
    }

    public static IEnumerable<Quest> GetKnownQuests()
    {
        return quests.Values;
    }
}
