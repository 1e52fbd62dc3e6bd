/*
 * Builds the logbook page from the current save's day and night dialogues, using pooled boxes
 * under the template's parent with a divider between the two groups. Each enable rebuilds the list
 * and chains the boxes' explicit up/down navigation in the order they are added. If nothing
 * visible is selected, it then selects the first Selectable child.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Text;
using UnityEngine.UIElements;
using TMPro;
using RenveDor.Localization;

public class Logbook : MonoBehaviour
{
    [SerializeField] protected LogbookBox templateBox;
    [SerializeField] protected TMP_Text dayNumberText;
    [SerializeField] protected Transform dayNightDivider;
    [SerializeField] private SelectionManager selectionManager;
    [SerializeField] private UnityEngine.UIElements.ScrollView scrollbar;
    public static int DayNumber = 1;
    EasyPool<LogbookBox> boxes;

    /// <summary>
    /// Holds every dialogue shown since the last disable. A dialogue already in the set is skipped
    /// until OnDisable clears it.
    /// </summary>
    private HashSet<TextBox.Dialogue> _dialogues = new HashSet<TextBox.Dialogue>();

    /// <summary>
    /// Holds the first, last and second-to-last boxes added, which carry the navigation chain
    /// during a rebuild. They are reset to null at its end, so each rebuild starts a fresh chain.
    /// </summary>
    private Selectable firstSelectable;
    private Selectable previousSelectable;
    private Selectable previousPreviousSelectable;

    private void Awake()
    {
        boxes = new EasyPool<LogbookBox>(templateBox, templateBox.transform.parent);
    }

    private void OnEnable()
    {
        UpdateBoxes();

        if (selectionManager.Selected == null || !selectionManager.Selected.gameObject.activeInHierarchy)
        {
            selectionManager.Select(GetComponentInChildren<Selectable>());
        }
    }

    public void SetScrollBarDown()
    {
        // A normalized vertical position of 0 scrolls to the bottom of the ScrollRect above the
        // boxes' parent.
        templateBox.transform.parent.GetComponentInParent<UnityEngine.UI.ScrollRect>().verticalNormalizedPosition = 0;
    }

    private void OnDisable()
    {
        _dialogues.Clear();
    }

    protected void UpdateBoxes()
    {
        DayNumber = GameManager.GetCurrentNight();
        dayNumberText.text = GameManager.GetCurrentNight().ToString();

        boxes.ReturnAll();

		AddDialogueBoxes(GameSave.Current.GetDayDialogues());

		// Moves the divider to the last child after the day boxes and before any night box is
		// added.
		dayNightDivider.SetSiblingIndex(dayNightDivider.parent.childCount - 1);
        
		AddDialogueBoxes(GameSave.Current.GetNightDialogues());

        // Finishes the chain. The last box gets its up link here, because AddDialogueBox only sets
        // a box's links once a later box arrives. With boxes A, B and C, A is up null and down B,
        // B is up A and down C, and C gets up B here.
        if (previousSelectable == null) return;
        var navigation = previousSelectable.navigation;
        
        navigation.selectOnUp = previousPreviousSelectable;
        
        previousSelectable.navigation = navigation;
        
        firstSelectable = null;
        previousSelectable = null;
        previousPreviousSelectable = null;
	}

	void AddDialogueBoxes(IEnumerable<TextBox.Dialogue> dialogues)
	{
		foreach (var dialogue in dialogues)
		{
			AddDialogueBox(dialogue);
		}
	}

	void AddDialogueBox(TextBox.Dialogue dialogue)
	{
		if (ShouldExcludeDialogue(dialogue)) return;
		
		var box = boxes.Get();
		box.SetTexts(GetDialogueText(dialogue));
		
		if (firstSelectable == null) {
			firstSelectable = box.selectable;
			previousSelectable = box.selectable;
			return;
		}

		var navigation = previousSelectable.navigation;
		navigation.selectOnUp = previousPreviousSelectable;
		navigation.selectOnDown = box.selectable;

		previousSelectable.navigation = navigation;

		previousPreviousSelectable = previousSelectable;
		previousSelectable = box.selectable;
	}

	/// <summary>
	/// Locked-door dialogues return before the set is touched, so they are never recorded. For any
	/// other dialogue, Add returns false when the set already holds it, which marks it for
	/// exclusion.
	/// </summary>
	bool ShouldExcludeDialogue(TextBox.Dialogue dialogue)
	{
		foreach (var message in dialogue)
		{
			if (message.Text.Contains("This door is locked!")) return true;
		}
		return !(_dialogues.Add(dialogue));
	}
	
    static string GetDialogueText(TextBox.Dialogue dialogue)
    {
        var builder = new StringBuilder();

        foreach (var message in dialogue)
        {
            // A message without a speaker gets only its localized text, or an empty line when the
            // lookup gives null. A spoken message becomes "<b>Speaker:</b> text" in TextMeshPro
            // rich text, and each message takes one line.
            if (string.IsNullOrEmpty(message.Speaker))
            {
                builder.AppendLine(LocalizationManager.Get(message.Text) ?? "");
                continue;
            }
            builder.AppendLine($"<b>{LocalizationManager.Get(message.Speaker)}:</b> {LocalizationManager.Get(message.Text)}");
        }

        return builder.ToString();
    }
}
