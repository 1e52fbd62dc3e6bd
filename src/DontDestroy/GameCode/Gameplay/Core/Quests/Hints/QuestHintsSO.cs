/*
 * Asset holding a quest identifier and its hint list. Each lookup takes the first hint whose
 * identifiers match and succeeds only when that hint's text is not empty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class QuestHintsSO : ScriptableObject
{
    [SerializeField]
    protected string questIdentifier;

    [SerializeField]
    protected List<Hint> hints = new List<Hint>();

    public string QuestIdentifier => questIdentifier;

    public IEnumerable<Hint> Hints => hints;

    public bool TryGetHint(string objectiveIdentifier, out string hintText)
    {
        // Hint is a struct, so when nothing matches, FirstOrDefault yields a default Hint whose
        // Text is null, and the method returns false.
        hintText = hints?.FirstOrDefault(h => h.Objective == objectiveIdentifier).Text;
        return !string.IsNullOrEmpty(hintText);
    }
    public bool TryGetHint(string objectiveIdentifier, string subObjectiveIdentifier, out string hintText)
    {
        // Entries are checked in list order; a later duplicate objective and sub-objective pair is
        // never returned.
        hintText = hints?.FirstOrDefault(h => h.Objective == objectiveIdentifier && h.SubObjective ==subObjectiveIdentifier).Text;
        return !string.IsNullOrEmpty(hintText);
    }
}
