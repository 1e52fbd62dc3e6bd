/*
 * Extension methods on a list of Interaction: they find the first entry whose ConditionsFulfilled
 * is true, report it, or run it. A null list or null entries give no match, and
 * ExecuteFirstFulfilled returns false when nothing ran.
 */
using System.Collections.Generic;
using System.Linq;

public static class InteractionHelper
{
    public static Interaction GetFirstFulfilled(this List<Interaction> list)
    {
        if (list == null)
            return null;
        return list.FirstOrDefault(i => i?.ConditionsFulfilled == true);
    }

    public static bool TryGetFirstFulfilled(this List<Interaction> list, out Interaction interaction)
    {
        return (interaction = list.GetFirstFulfilled()) != null;
    }

    public static bool ExecuteFirstFulfilled(this List<Interaction> list, System.Action callbackWhenDone = null)
    {
        if(list.TryGetFirstFulfilled(out Interaction i))
        {
            // Only the first fulfilled entry runs; the callback goes to it unchanged.
            i.Execute(callbackWhenDone);
            return true;
        }
        return false;
    }
}
