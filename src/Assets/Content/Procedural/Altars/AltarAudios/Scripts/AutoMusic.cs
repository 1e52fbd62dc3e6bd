/*
 * Decides when a set of music commands should run and runs them. Each Condition chooses one check
 * through Requires, reads Identifier (split on slashes for quest and score checks) and, for one
 * type, Amount, then inverts the result when Not is set. ConditionsFulfilled requires every
 * condition to pass against the current save, quest and scene state. Execute runs the commands and
 * does not consult the conditions, so any gating has to happen before it is called. The protected
 * quick-drag and dropdown members fill Identifier from a picked component, quest, objective, level
 * or location.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZALRIVAN;
using UnityEngine;

[Serializable]
public class AutoMusic
{
    [Serializable]
    public class Condition
    {
        public enum Type
        {
            Nothing,
            HasInteractedWith,
            OwnsItem,
            CurrentQuestObjective,
            QuestObjectiveCompleted,
            PreviousScene,
            HighScore,
            EventCompleted,
            HasSeen,
            TaskCompleted,
            SecretDiscovered,
            CurrentLevel,
            CurrentLocation,
            OwnsItemAmount
        }

        public Type Requires;
        [Tooltip("The target of the requirement, as follows:\n\nHasInteractedWith:\n<SceneName/ObjectName>\n\nOwnsItem:\n<ItemName>\n\nItemEquipped:\n<ItemName>\n\nCurrentQuestObjective:\n<QuestName/ObjectiveName>\n\nQuestObjectiveCompleted:\n<QuestName/ObjectiveName>\n\nStat:\n<StatName/MinValue>\n\nTimeOfDay:\n<Day or Night>\n\nCurrentEpisode:\n<Number>\n\nEpisodeCompleted:\n<Number>\n\nPreviousScene:\n<Name>\n\nHighScore:\n<Game/Score>\n\nTickets:\n<Number>\n\nEventCompleted:\n<SceneName/ObjectName>\n\nHasFortune:\n<EffectMessage/\"Any\">TaskCompleted:\n<SceneName/ObjectName>\n\n")]
        public string Identifier;
        [Tooltip("Reverses the condition")]
        public bool Not;

        public bool RequiresNothing => Requires == Type.Nothing;
        public bool IdentifierEmpty => string.IsNullOrEmpty(Identifier);

        /// <summary>
        /// Read only by OwnsItemAmount, which tests for exact equality: owning 3 with Amount 2
        /// fails.
        /// </summary>
        public int Amount = 1;

        public bool ShowAmount => Requires == Type.OwnsItemAmount;

        #region QuickDrag
        [Tooltip("Allows you to quickly get an identifier from any interactable on any scene.\n\nThis field is not serialized!")]
        protected Component quickDragObject;

        protected bool ShowQuickDragObject
        {
            get
            {
                return Requires == Type.HasInteractedWith
                    || Requires == Type.EventCompleted
                    || Requires == Type.TaskCompleted
                    || Requires == Type.HasSeen;
            }
        }

        /// <summary>
        /// Builds the identifier as scene name, a slash, then object name, for example
        /// "Town/Altar", the same form the interaction, event, task and seen checks look up.
        /// </summary>
        protected void OnQuickDragObject()
        {
            if (quickDragObject)
            {
                Identifier = quickDragObject.gameObject.scene.name + "/" + quickDragObject.gameObject.name;
            }
            else
            {
                quickDragObject = null;
            }
        }

        [Tooltip("Allows you to quickly get an identifier from any quest.\n\nThis field is not serialized!")]
        protected Quest quickDragQuest;
        [Tooltip("Allows you to quickly get an identifier from any quest objective.\n\nThis field is not serialized!")]
        protected string quickDragQuestObjective;

        protected bool ShowQuickDragQuest { get { return Requires == Type.CurrentQuestObjective || Requires == Type.QuestObjectiveCompleted; } }
        protected void OnQuickDragQuest()
        {
            if (quickDragQuest)
            {
                // Writes only the quest part with a trailing slash; the objective is appended
                // later by OnQuickDragQuestObjective.
                Identifier = quickDragQuest.Identifier + "/";
            }
            else
            {
                quickDragQuest = null;
            }
            // Clears the objective choice so one picked for a previous quest is not carried over.
            quickDragQuestObjective = null;
        }

        protected List<string> QuestObjectives
        {
            get
            {
                // Null means no quest is picked or it has no objective list.
                if (!quickDragQuest) return null;
                if (quickDragQuest.AllObjectives == null) return null;
                return quickDragQuest.AllObjectives.Select(o => o.Identifier).ToList();
            }
        }

        protected void OnQuickDragQuestObjective()
        {
            if (quickDragQuest)
            {
                // Gives "quest/objective". Fulfilled splits the result into exactly three parts
                // and passes the first two to QuestManager.TryGetQuest, so the quest identifier
                // must supply two of them.
                Identifier = quickDragQuest.Identifier + "/" + quickDragQuestObjective;
            }
            else
            {
                quickDragQuest = null;
            }
        }

        [Tooltip("Allows you to quickly select between correct name of the playable locations. \n\nNot serialized!")]
        protected string quickDropdownLevels;

        protected List<string> LevelIdentifiers => LevelConstants.StringsCollection.ToList();

        protected bool ShowQuickDropdownLevels { get { return Requires == Type.CurrentLevel; } }

        protected void OnQuickDropdownLevels()
        {
            Identifier = quickDropdownLevels;
        }

        [Tooltip("Allows you to quickly select between correct name of the playable locations. \n\nNot serialized!")]
        protected string quickDropdownLocations;

        /// <summary>
        /// Takes the dictionary's values, so the stored identifier is the value string and not the
        /// key.
        /// </summary>
        protected List<string> PlayableLocations => LocationConstants.StringsCollection.Values.ToList();

        protected bool ShowQuickDropdownLocations { get { return Requires == Type.CurrentLocation; } }

        protected void OnQuickDropdownLocations()
        {
            Identifier = quickDropdownLocations;
        }

        #endregion

        public bool Fulfilled
        {
            get
            {
                // An empty Identifier short-circuits before the switch: only Nothing passes.
                // Because Not is applied afterwards, an empty non-Nothing condition with Not set
                // counts as fulfilled.
                bool Get()
                {
                    if (IdentifierEmpty)
                    {
                        return Requires == Type.Nothing;
                    }

                    string[] split;

                    switch (Requires)
                    {
                        case Type.Nothing:
                            return true;

                        case Type.HasSeen:
                            return GameSave.Current.SeenObjects.Contains(Identifier);

                        case Type.HasInteractedWith:
                            return GameSave.Current.InteractedObjects.Contains(Identifier);

                        case Type.OwnsItemAmount:
                            // Checks exact equality with Amount rather than a minimum.
                            return GameSave.Current.GetOwnedAmount(Identifier) == Amount;

                        case Type.OwnsItem:
                            return GameSave.Current.GetOwnedAmount(Identifier) > 0;

                        case Type.CurrentQuestObjective:
                            split = Identifier.Split('/');
                            // For "A/B/obj", passes only when quest A/B exists, has a current
                            // objective and that objective's identifier is "obj". Any other number
                            // of parts returns false.
                            return split.Length == 3 && QuestManager.TryGetQuest(split[0], split[1], out var foundQuest1) && foundQuest1.TryGetCurrentObjective(out var currentObjective) && currentObjective.Identifier == split[2];

                        case Type.QuestObjectiveCompleted:
                            split = Identifier.Split('/');
                            // The objective counts as completed once the quest's CurrentStep is
                            // past the objective's step. If the objective is step 2, CurrentStep 3
                            // passes and CurrentStep 2 fails.
                            return split.Length == 3 && QuestManager.TryGetQuest(split[0], split[1], out var foundQuest2) && foundQuest2.TryGetObjectiveStep(split[2], out var step) && foundQuest2.CurrentStep > step;

                        case Type.PreviousScene:
                            return Identifier == SceneFader.PreviousSceneName;

                        case Type.HighScore:
                            split = Identifier.Split('/');
                            // For "Game/500", passes when the saved high score for "Game" is at
                            // least 500. A non-numeric score or a missing slash returns false.
                            return split.Length == 2 && int.TryParse(split[1], out int score) && GameSave.Current.GetHighScore(split[0]) >= score;

                        case Type.EventCompleted:
                            return GameSave.Current.EventsCompleted.Contains(Identifier);

                        case Type.SecretDiscovered:
                            return GameSave.Current.DiscoveredSecrets.Contains(Identifier);
                        case Type.TaskCompleted:
                            return GameSave.Current.TasksCompleted.Contains(Identifier);

                        case Type.CurrentLevel:
                            return GameSave.Current.LevelIdentifier == Identifier;
                        case Type.CurrentLocation:
                            return GameSave.Current.Location == Identifier;
                    }

                    // Reached only when Requires holds a value that the switch does not list.
                    Log.Warning($"Interaction.Condition.Fulfilled reached unhandled state: {Requires}");
                    return false;
                }

                // Inversion wraps every path of Get, including the empty-identifier and warning
                // cases, so those become true when Not is set.
                if (Not)
                {
                    return !Get();
                }

                return Get();
            }
        }
    }

    #region AUTOMUSIC
    public bool ConditionsFulfilled
    {
        get
        {
            // All returns true on an empty list, so a null or empty list both count as fulfilled.
            if (Conditions != null)
            {
                return Conditions.All(c => c.Fulfilled);
            }
            return true;
        }
    }

    /// <summary>
    /// True when the list is null or empty, or when every entry is of type Nothing, even if some
    /// carry identifiers.
    /// </summary>
    public bool NoConditions
    {
        get
        {
            if (Conditions != null)
            {
                return Conditions.All(c => c.RequiresNothing);
            }
            return true;
        }
    }

    public List<Condition> Conditions = new List<Condition>();

    public List<MusicCommands> Audios = new List<MusicCommands>();

    public void Execute(Action callbackWhenDone = null)
    {
        // Commands run in list order, one after another, within this call.
        foreach (var v in Audios)
        {
            v.Execute();
        }
    }
    #endregion
}
