/*
 * Defines serializable quest log texts grouped by a day/night ID, kept in an asset that looks up
 * one entry by ID and quest identifier.
 */
using System;
using UnityEngine;


[Serializable]
public class QuestLogText
{
    public string questIdentifier;
    public string contentText;
}
[Serializable]
public class NightNumber
{
    public string nightNumberID;
    public QuestLogText[] questlogs;
}

[CreateAssetMenu(fileName = "QuestlogDataCollection", menuName = "Scriptable Object/QuestlogDataCollection")]
public class QuestlogDataCollection : ScriptableObject
{
    public NightNumber[] nightNumbers;

    /// <summary>
    /// Searches only the first group whose ID matches exactly, and compares identifiers without
    /// regard to case. Returns null when the ID is absent or that group lacks the quest, even if a
    /// later group has the same ID.
    /// </summary>
    public QuestLogText GetQuestlog(string currentNightNumberID, string questIdentifier)
    {
        foreach (var o in nightNumbers)
        {
            if (o.nightNumberID == currentNightNumberID)
            {
                foreach (var i in o.questlogs)
                {
                    if (String.Equals(i.questIdentifier, questIdentifier, StringComparison.OrdinalIgnoreCase))
                    {
                        return i;
                    }
                    
                }

                return null;
            }

            
        }

        return null;
    }
}
