/*
 * Public hooks that advance skee-ball dialogue and scoring. ActivateNextDialogue asks the AI to
 * move the dialogue on, then adds the stored score to the minigame.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkeeballAnimEvents : MonoBehaviour
{
    [SerializeField]
    SkeeballAI skeeballAI;

    [SerializeField]
    List<GameObject> noDialogueCallsEvents;

    [SerializeField]
    SkeeBallMinigame skeeBallMinigame;

    public int scoreToAdd;

    Animator animator;

    // Startup
    void Start()
    {
        animator = GetComponent<Animator>();
    }

    public void ActivateNextDialogue()
    {
        skeeballAI.CheckDialogueSequence();
        skeeBallMinigame.AddScore(scoreToAdd);
    }

    public void CallNoDialogueEvents()
    {
        // Activates only the front entry; RemoveNoDialogueEvent advances the list.
        if (noDialogueCallsEvents != null && noDialogueCallsEvents.Count > 0)
        {
            noDialogueCallsEvents[0].SetActive(true);
        }
    }

    public void RemoveNoDialogueEvent(GameObject noDialogueEvent)
    {
        noDialogueCallsEvents.Remove(noDialogueEvent);
    }

    public void MikeAddScore(int score)
    {
        // Stored, not applied; it is added on every later ActivateNextDialogue until replaced.
        scoreToAdd = score;
    }

    public void PlayDefaultAnim()
    {
        animator.Play("Default");
    }
}
