/*
 * Overwrites one dialogue line of the referenced AdventureInteractable with a random entry from
 * Dialogues; InteractionIndex picks the interaction and DialogueIndex the line within it.
 * NeedsSequence and DialogueSequences are not read by the methods here.
 */
using System.Collections.Generic;
using UnityEngine;

public class DialogueRandomizer : MonoBehaviour
{
    [Tooltip("The index where you select from the list of dialogues (under a certain interaction) that are currently in the AdventureInteractable script")]
    [SerializeField] private int DialogueIndex;
    [Tooltip("The index of the interaction that you are trying to modify.")]
    [SerializeField] private int InteractionIndex;
    [Tooltip("Reference to your Adventure Interactable script.")]
    [SerializeField] private AdventureInteractable AdventureInteractableReference;
    [SerializeField] private bool NeedsSequence;

    [Tooltip("The dialogues that needed to be played in sequence and not in one showing.")]
    [SerializeField] private List<DialogueSequence> DialogueSequences = new List<DialogueSequence>();
    [SerializeField] private List<string> Dialogues = new List<string>();

    private void Update()
    {
    }


    public void RandomizeDialogue()
    {
        // The int overload of Random.Range excludes its maximum, so every index from 0 to Count-1
        // can come up; an empty Dialogues list makes the lookup throw.
        AdventureInteractableReference.GetInteractions[InteractionIndex].Dialogue[DialogueIndex].text = Dialogues[Random.Range(0, Dialogues.Count)];
    }

    public void PlayDialogueSequence()
    {
    }
}

/// <summary>
/// Serializable so each sequence's strings can be edited in the Inspector.
/// </summary>
[System.Serializable]
public class DialogueSequence
{
    public List<string> Sequence;
}
