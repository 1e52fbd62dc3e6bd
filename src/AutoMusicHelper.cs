using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Helper class for using Auto Music lists.
/// </summary>
public static class AutoMusicHelper
{
    /// <summary>
    /// Gets the first fulfilled AutoMusic of a list of AutoMusic entries.
    /// </summary>
    public static AutoMusic GetFirstFulfilled(this List<AutoMusic> list) =>
        list?.FirstOrDefault((i) => i?.ConditionsFulfilled == true);

    /// <summary>
    /// Tries to get the first fulfilled AutoMusic from the list of AutoMusic entries.
    /// </summary>
    public static bool TryGetFirstFulfilled(this List<AutoMusic> list, out AutoMusic interaction) =>
        (interaction = list.GetFirstFulfilled()) != null;

    /// <summary>
    /// Executes the first fulfilled AutoMusic of a list of AutoMusic entries.
    /// </summary>
    public static bool ExecuteFirstFulfilled(this List<AutoMusic> list, Action callbackWhenDone = null)
    {
        // GetFirstFulfilled accepts a null list and skips null entries, so a null or empty list
        // returns false here instead of throwing.
        if (list.TryGetFirstFulfilled(out var autoInteraction))
        {
            // Only the first entry whose conditions hold is executed. Any later fulfilled entries
            // are ignored.
            autoInteraction.Execute(callbackWhenDone);
            return true;
        }

        return false;
    }
}
