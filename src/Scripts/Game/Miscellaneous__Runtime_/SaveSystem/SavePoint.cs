/*
 * Serializable row describing one save point: its scene, its row type, the reward used for
 * matching, and the flags that decide whether it saves.
 */
using System;

using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// A class that holds saving data information on what interaction should be saved with what save point 
/// </summary>
[Serializable]
public class SavePoint
{
  [SerializeField] private string descriptor;
  [SerializeField] private int reference;
  [SerializeField] private string sceneName;
  [SerializeField] private bool active;
  [SerializeField] private bool includeInHardMode;

  /// <summary>
  /// Lets values stored under the field name _matchBy still load into rowType.
  /// </summary>
  [FormerlySerializedAs("_matchBy")]
  [SerializeField] private RowType rowType;
  [SerializeField] private Interaction.Reward _reward;

  [SerializeField] private string separatorLabel;
  [SerializeField] private string objectPath;

  public bool Active => active;

  public bool IncludeInHardMode => includeInHardMode;
  public Interaction.Reward Reward => _reward;
  public int Reference { get; set; }
  public RowType RowType => rowType;

  /// <summary>
  /// Saves only when the point is active, and then only if the current save has frequent
  /// checkpoints on or the point is flagged for hard mode.
  /// </summary>
  public bool ShouldSave => Active && (GameSave.Current.Difficulty_FrequentCheckpoints || includeInHardMode);

  public string SceneName
  {
    get => sceneName;
    set => sceneName = value;
  }
}
