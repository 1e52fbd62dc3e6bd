/*
 * Rewrites the candy machine's first dialogue line on each HandleDialogue call, giving a different
 * line on every tenth call.
 */
using System.Collections.Generic;
using UnityEngine;

public class CandyMachineScript : MonoBehaviour
{
    [SerializeField] private List<string> stringList = new List<string>();

    [SerializeField] private AdventureInteractable InteractableReference;

    private int dialogueIndex;

    private int candyMachineCounter;

    const int crazyDialogIndex = 9;

    public void HandleDialogue()
    {
        // With the counter at 0 to 8 the call writes stringList[dialogueIndex] and counts up; at 9
        // it writes the next entry and resets, so calls 10, 20 and so on get it.
        if (candyMachineCounter < crazyDialogIndex)
        {
            InteractableReference.GetInteractions[0].Dialogue[0].text = stringList[dialogueIndex];
            candyMachineCounter++;
        }
        else
        {
            InteractableReference.GetInteractions[0].Dialogue[0].text = stringList[dialogueIndex + 1];
            candyMachineCounter = 0;
        }

        Debug.LogError("Candy Machine Count:" + candyMachineCounter);
    }
}
