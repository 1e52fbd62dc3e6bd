/*
 * Serializable entry pairing an objective and sub-objective identifier with hint text, kept in
 * QuestHintsSO's list.
 */
using System;

[Serializable]
public struct Hint
{
    public string Objective;
    public string SubObjective;
    public string Text;

    public Hint(string objective, string subObjective, string text)
    {
        Objective = objective;
        SubObjective = subObjective;
        Text = text;
    }
}
