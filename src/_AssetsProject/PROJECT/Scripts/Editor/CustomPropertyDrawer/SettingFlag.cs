/*
 * Serializable condition that converts to bool. Its type selects whether it reads a stored flag, a
 * completed-event entry in the current save, or quest objective state through QuestManager, and
 * Not inverts the outcome. Two helper fields fill the objective string from a chosen quest and are
 * not serialized.
 */
using LazyMagic;
using LazyMagic.Property.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

/// <summary>
/// Flags that are used on various objects within the scene <br/>
/// Only houses quest system-related flags as of June 4, 2021
/// </summary>
[Serializable]
public struct SettingFlag {
  [Serializable]
  public enum FlagType {
    Boolean,
    EventCompleted,
    CurrentObjective,
    ObjectiveCompleted
  }

  [SerializeField] private FlagType _type;
  [SerializeField] private bool _flag;
  [SerializeField] private string _event;
  [SerializeField] private string _objective;

  [SerializeField] private bool Not;

  [Tooltip("Allows you to quickly get an identifier from any quest." +
    "\n\nThis field is not serialized!")]
  private Quest quickDragQuest;

  [Tooltip("Allows you to quickly get an identifier from any quest objective.\n\nThis field is not serialized!")]
  private string quickDragQuestObjective;

  private bool isTypeBoolean
    => _type.Equals(FlagType.Boolean);

  private bool isTypeEventCompleted
    => _type.Equals(FlagType.EventCompleted);

  private bool isTypeCurrentObjective
    => _type.Equals(FlagType.CurrentObjective);

  private bool isTypeObjectiveCompleted
    => _type.Equals(FlagType.ObjectiveCompleted);

  private bool IsTypeObjective
    => isTypeCurrentObjective || isTypeObjectiveCompleted;

  /// <summary>
  /// The objective types need _objective to split on '/' into exactly three parts. The first two
  /// parts select the quest and the third names an objective. For "A/B/C", CurrentObjective holds
  /// when C is the quest's current objective, and ObjectiveCompleted holds when the quest's
  /// CurrentStep is past C's step.
  /// </summary>
  private bool ConditionsMet => _type switch
  {
    FlagType.Boolean => _flag,
    FlagType.EventCompleted => GameSave.Current.EventsCompleted.Contains(_event),
    FlagType.CurrentObjective => _objective.Split('/') is { Length: 3} and {} questObjective && QuestManager.TryGetQuest(questObjective[0], questObjective[1], out var quest) &&
      quest.TryGetCurrentObjective(out var cur) && cur.Identifier == questObjective[2],
    FlagType.ObjectiveCompleted => _objective.Split('/') is { Length: 3} and {} questObjective2 && QuestManager.TryGetQuest(questObjective2[0], questObjective2[1], out var quest2) &&
      quest2.TryGetObjectiveStep(questObjective2[2], out var step) && quest2.CurrentStep > step,
    _ => false,
  };

  /// <summary>
  /// When a quest is set, this prefills the objective string with the quest's identifier and a
  /// slash and lists its objective identifiers. Otherwise both are cleared. The chosen objective is
  /// reset in either case.
  /// </summary>
  private void OnQuickDragQuest()
  {
    if (quickDragQuest)
    {
      this._objective = quickDragQuest.Identifier + '/';
      QuestObjectives = quickDragQuest.GetObjectives.Select(o => o.Identifier).ToList();
    }
    else
    {
      quickDragQuest = null;
      QuestObjectives = null;
    }

    quickDragQuestObjective = null;
  }

  private List<string> QuestObjectives { get; set; }

  private void OnQuickDragQuestObjective()
  {
    if (quickDragQuest)
      this._objective = quickDragQuest.Identifier + '/' + quickDragQuestObjective;
    else quickDragQuest = null;
  }

  /// <summary>
  /// Makes it so that any bool value can be converted into this struct with a basic bool flag
  /// </summary>
  /// <param name="flag">A bool value user wants to convert into this struct</param>
  /// <returns>Copy of a new struct</returns>
  public static implicit operator SettingFlag(bool flag) => new() { _type = FlagType.Boolean, _flag = flag };

  /// <summary>
  /// Not flips the result, so a Boolean flag of false with Not set reads as true. A flag built from
  /// a bool has Not false and reads back as that same bool.
  /// </summary>
  public static implicit operator bool(SettingFlag flag) => 
    flag.Not ? !flag.ConditionsMet : flag.ConditionsMet;

}
