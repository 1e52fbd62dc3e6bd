using UnityEngine;

/// <summary>
/// Component for esay access in <see cref="BaseUnityEvent"/>.
/// </summary>
public class BonnieProximityHelper : MonoBehaviour
{
	/// <summary>
	/// Used to add <see cref="GameSave.EventsCompleted"/>.
	/// </summary>
	public string TaskIdentifier = string.Empty;

	/// <summary>
	/// While Bonnie is near, the task is counted as a completed event and interactables are
	/// refreshed. An empty identifier does nothing.
	/// </summary>
	public void BonnieEntered()
	{
		if (TaskIdentifier != string.Empty)
		{
			GameSave.Current.EventsCompleted.Add(TaskIdentifier);
			QuestObjectiveExporter.TryAddToList(JumpStateDebug.PopulateType.EventsCompleted, TaskIdentifier);
			AdventureInteractable.UpdateAllStates();
		}
	}

	public void BonnieExited()
	{
		if (TaskIdentifier != string.Empty)
		{
			// Removing the event on exit makes it hold only while Bonnie stays in range.
			GameSave.Current.EventsCompleted.Remove(TaskIdentifier);
			AdventureInteractable.UpdateAllStates();
		}
	}
}
