/*
 * Plays the AI side of a turn-based skee-ball game and routes scores and dialogue. The minigame's
 * canInteract flag marks whose turn it is. When it is true, the shoot UI and Oswald arrow show and
 * scores go to OnOswaldScored. When it is false, the Mike arrow shows, scores go to OnMikeScored,
 * and a coroutine chain steps the AI through its states with pauses between them. Dialogue objects
 * are activated from the front of a list that callers shrink, and a score check picks a low, mid
 * or high event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class SkeeballAI : MonoBehaviour
{
    SkeeBallMinigame skeeballMinigame;
    SkeeballAIState aiState;

    public UnityEvent<int> OnOswaldScored;
    public UnityEvent<int> OnMikeScored;

    int currentOswaldScore;

    [SerializeField]
    List<GameObject> dialogues = new List<GameObject>();

    bool isBranchedDialogue = false;

    public bool BranchedDialogueBool 
    {
        get => isBranchedDialogue;
        set => isBranchedDialogue = value;
    }

    [SerializeField]
    bool hasDialogueSequence = false;

    bool noNextDialogue = false;

    public bool SetNoNextDialogueBool 
    {
        get => noNextDialogue;
        set => noNextDialogue = value;
    }

    public UnityEvent OnLowScore;
    public UnityEvent OnMidScore;
    public UnityEvent OnHighScore;
    public UnityEvent OnNoDialogueEvent;

    [SerializeField]
    GameObject shootUI;

    [SerializeField]
    Animator oshArrowAnim;

    [SerializeField]
    Animator mikeArrowAnim;

    // Startup
    void Start()
    {
        // The minigame must be in the scene when this starts, since both score subscriptions go
        // through it.
        skeeballMinigame = FindObjectOfType<SkeeBallMinigame>();
        aiState = SkeeballAIState.Idle;
        skeeballMinigame.OnScored.AddListener(GetCurrentScore);
        skeeballMinigame.OnScoreUpdate.AddListener(ScoreUpdate);
    }

    void Update()
    {
        shootUI.SetActive(skeeballMinigame.canInteract);
        oshArrowAnim.SetBool("Enabled", skeeballMinigame.canInteract);
        mikeArrowAnim.SetBool("Enabled", !skeeballMinigame.canInteract);
    }

    /// <summary>
    /// Toggles the turn. Giving it to the AI starts the first action after a fixed 5 s. Giving it
    /// back needs nothing more, because ChangeState stops scheduling once canInteract is true.
    /// </summary>
    public void SetTurn()
    {
        if (skeeballMinigame.canInteract)
        {
            skeeballMinigame.canInteract = false;
            StartCoroutine(RandomActionTime(5f));
        }
        else
        {
            skeeballMinigame.canInteract = true;
        }
    }

    IEnumerator RandomActionTime(float delay)
    {
        yield return new WaitForSeconds(delay);
        switch (aiState)
        {
            case SkeeballAIState.Idle:
                skeeballMinigame.ReloadBall();
                break;
            case SkeeballAIState.Charge:
                skeeballMinigame.DoCharge();
                break;
            case SkeeballAIState.TakeAim:
                skeeballMinigame.TakeAim();
                break;
            case SkeeballAIState.Shoot:
                skeeballMinigame.ShootBall();
                break;
        }
        ChangeState();
    }

    private void ChangeState()
    {
        // Advances to the next state in the order Enum.GetValues returns them (by underlying
        // value), wrapping to the first. The state persists across turns, so a new turn resumes
        // where the last one stopped.
        SkeeballAIState[] states = (SkeeballAIState[])Enum.GetValues(typeof(SkeeballAIState));
        int currentIndex = Array.IndexOf(states, aiState);
        int nextIndex = (currentIndex + 1) % states.Length;

        aiState = states[nextIndex];

        if (skeeballMinigame.canInteract)
        {
            return;
        }

        // Each further step waits a random 1 to 5 s.
        StartCoroutine(RandomActionTime(GetRandomDelay()));
    }

    void ScoreUpdate(int score)
    {
        if (skeeballMinigame.canInteract)
        {
            OnOswaldScored?.Invoke(score);
            currentOswaldScore = score;
        }
        else
        {
            OnMikeScored?.Invoke(score);
        }
    }

    void GetCurrentScore(int score)
    {
        currentOswaldScore = score;
        // The branch is taken once, because RecentScoreChecker clears the flag.
        if (isBranchedDialogue)
        {
            RecentScoreChecker();
        }
    }

    float GetRandomDelay()
    {
        return UnityEngine.Random.Range(1.0f, 5f);
    }

    public void RemoveDialogueSequence(GameObject removeDialogue)
    {
        dialogues.Remove(removeDialogue);
    }

    public void CheckDialogueSequence()
    {
        // One-shot flag: it is cleared here and its event is raised instead of advancing dialogue.
        if (noNextDialogue)
        {
            noNextDialogue = false;
            OnNoDialogueEvent?.Invoke();
            return;
        }

        if (!isBranchedDialogue)
        {
            StartCoroutine(DelayDialogueBox(0));
        }
    }

    IEnumerator DelaySetTurn(float delay)
    {
        yield return new WaitForSeconds(delay);
        SetTurn();
    }

    IEnumerator DelayDialogueBox(float delay)
    {
        yield return new WaitForSeconds(delay);
        // Always shows the front entry; the list advances only when RemoveDialogueSequence removes
        // entries. If it is the AI's turn, the turn is handed back.
        if (dialogues != null && dialogues.Count > 0)
        {
            dialogues[0].SetActive(true);
            if (!skeeballMinigame.canInteract)
            {
                SetTurn();
            }
        }   
    }

    public void RecentScoreChecker()
    {
        // Exactly 10 is low, 11 to 49 is mid, and everything else, including values below 10 and
        // values of 50 or more, is high; for example, 30 raises OnMidScore.
        if (currentOswaldScore == 10)
        {
            OnLowScore?.Invoke();
        }
        else if (currentOswaldScore > 10 && currentOswaldScore < 50)
        {
            OnMidScore?.Invoke();
        }
        else
        {
            OnHighScore?.Invoke();
        }
        isBranchedDialogue = false;
    }

}
