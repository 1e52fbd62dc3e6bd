// The game's own types: the debug "jump states", a list of quests and their objectives with what the save holds by each.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JumpStateDebug
{
    // Which list of the save a jump state (or the quest exporter) fills.
    public enum PopulateType
    {
        SeenObjects,
        InteractedObjects,
        EventsCompleted,
        DiscoveredSecrets,
        TasksCompleted,
    }

    [Serializable]
    public class ItemInJumpState
    {
        public string itemName;
        public int amount;

        public ItemInJumpState(string itemName, int amount)
        {
            this.itemName = itemName;
            this.amount = amount;
        }
    }

    // What the save holds once an objective is done.
    [Serializable]
    public class QuestDataLists
    {
        public List<string> seenObjects = new List<string>();
        public List<string> interactedObjects = new List<string>();
        public List<string> eventsCompleted = new List<string>();
        public List<string> discoveredSecrets = new List<string>();
        public List<string> tasksCompleted = new List<string>();
        public List<ItemInJumpState> items = new List<ItemInJumpState>();
    }

    [Serializable]
    public class JumpStateObjective
    {
        public string identifier;
        public int questObjectiveID;
        public QuestDataLists data = new QuestDataLists();
    }

    [Serializable]
    public class JumpStateQuest
    {
        public Quest quest;
        public string levelDatabasePrefix;
        public List<JumpStateObjective> questDataList = new List<JumpStateObjective>();
    }

    [CreateAssetMenu(fileName = "JumpStateContainer", menuName = "Debug/Jump State Container")]
    public class JumpStateContainer : ScriptableObject
    {
        public List<JumpStateQuest> stateList = new List<JumpStateQuest>();
    }
}
