/*
 * Finds the hint for the tracked quest's current objective. Each quest's hint asset is loaded from
 * Resources at Hints/<quest identifier> and cached by that identifier. TryGetHint first looks for
 * a hint matching both the objective and the save's current sub-objective, then falls back to one
 * matching the objective alone.
 */
using System.Collections.Generic;
using UnityEngine;

public static class HintsManager
{
    private static readonly Dictionary<string, QuestHintsSO> questHintsSOs = new Dictionary<string, QuestHintsSO>();

    public static bool TryGetQuestHints(string questIdentifier, out QuestHintsSO questHintsSO)
    {
        if (string.IsNullOrEmpty(questIdentifier))
        {
            questHintsSO = null;
            return false;
        }

        if(questHintsSOs.TryGetValue(questIdentifier, out questHintsSO))
        {
            return true;
        }

        if(TryLoadQuestHints(questIdentifier, out questHintsSO))
        {
            // Only successful loads are cached; a missing asset is looked up again from Resources
            // on every call.
            questHintsSOs[questIdentifier] = questHintsSO;
            return true;
        }

        return false;
    }

    public static bool TryLoadQuestHints(string questIdentifier, out QuestHintsSO questHintsSO)
    {
        // Unity's bool conversion of an Object is false when the load returned null.
        return (bool)(questHintsSO = Resources.Load<QuestHintsSO>($"Hints/{questIdentifier}"));
    }

    public static bool TryGetHint(out string hintText)
    {
        hintText = null;

        Quest trackedQuest = QuestManager.TrackingQuest;
        // Short-circuits: no quest, no current objective or no asset returns false with hintText
        // left null.
        return trackedQuest && trackedQuest.TryGetCurrentObjective(out Quest.Objective objective) && TryGetQuestHints(trackedQuest.Identifier, out QuestHintsSO questHints) && (questHints.TryGetHint(objective.Identifier, GameSave.Current.CurrentSubObjective, out hintText) || questHints.TryGetHint(objective.Identifier, out hintText));
    }
}
