/*
 * Shows a list of dialogue choices through DialogueChoicesUI and runs the chosen one's
 * interaction. Execute fires BeforeChoices, then hands the UI one tuple per choice plus a
 * callback. The selected index comes back through OnChoiceSelected, which either executes that
 * choice and advances the TextBox, or warns and calls the callback directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NoxLibrary;
using UnityEngine;
using UnityEngine.Events;

public class DialogueChoices : MonoBehaviour {
	#region Classes
	[Serializable]
	public class DialogueChoice {
		public string Title;
		[Range(0, 60)]
		public float TimeLimit;
		public Interaction Interaction;

		public string Text => Interaction?.Dialogue?.FirstOrDefault()?.text;
		public bool ConditionsFulfilled => Interaction?.ConditionsFulfilled ?? false;
	}
	#endregion

	#region Events
	public UnityEvent BeforeChoices;
	#endregion
	#region Serialized
	[SerializeField]
	protected List<DialogueChoice> choices = new List<DialogueChoice>();
	#endregion

	#region Properties
	protected bool AllChoicesHaveConditions => choices?.All(c => c?.Interaction?.NoConditions == false) == true;
	protected bool LessThanTwoChoices => choices == null || choices.Count < 2;
	protected bool MoreThanFourChoices => choices?.Count > 4;
	protected bool AnyEmptyDialgoueChoice => choices?.Any(c => (c?.Interaction?.Dialogue?.Count ?? 0) == 0) == true;
	/// <summary>
	/// AnyEmptyDialgoueChoice is true for a null choice, a null interaction or empty dialogue, so
	/// testing it first keeps First() from failing. The speaker test counts only a live speaker
	/// that is not the player.
	/// </summary>
	protected bool AnyNonPlayerResponse => !AnyEmptyDialgoueChoice && choices?.Any(c => c.Interaction.Dialogue.First().speaker is var speaker && speaker && speaker is not AdventurePC) == true;
	#endregion

	#region Methods
	public void Execute(TextBox.Message question, Action callback = null) {
		if (choices == null)
			return;
		BeforeChoices?.Invoke();
		// Tuples are built in list order, so the index the UI returns lines up with choices.
		DialogueChoicesUI.Show(question, i => OnChoiceSelected(i, callback), choices.Select(c => GetInteractionText(c)).ToArray());
	}
	protected void OnChoiceSelected(int index, Action callback = null) {

		// A bad index and an unfulfilled choice both fall to the else branch.
		if (index.IsIndexOf(choices) && choices[index].ConditionsFulfilled) {
			choices[index].Interaction?.Execute(callback);
			if (SingletonMB<TextBox>.Instance)
				SingletonMB<TextBox>.Instance.DisplayNext();
		} else {
			if (index < 0)
				Log.Warning($"DialogueChoice.OnChoiceSelected({index}): index should not be negative.");
			else
				Log.Warning($"DialogueChoice.OnChoiceSelected({index}): index should not be larger than choice count ({choices?.Count})");
			// The callback still runs, so the caller is not left waiting when nothing executes.
			callback?.Invoke();
		}

	}
	/// <summary>
	/// A null choice yields (null, null, false, 0).
	/// </summary>
	protected static (string title, string text, bool conditionsFulfilled, float timeLimit) GetInteractionText(DialogueChoice choice)
		=> (choice?.Title, choice?.Text, choice?.ConditionsFulfilled ?? false, choice?.TimeLimit ?? 0);
	#endregion
}
