/*
 * On enable, checks whether the recorded active minigame name contains minigameName. If it does,
 * it clears that name so the result is handled once, then fires the success or failure event
 * according to ActiveMinigameSuccess.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class AutoMinigameEndEvent : MonoBehaviour
{
    [SerializeField] string minigameName;

    [SerializeField] UnityEvent OnMinigameEndFailure;
    [SerializeField] UnityEvent OnMinigameEndSuccess;


    protected void OnEnable()
    {
        if (minigameName == null)
            return;

        if (BaseMinigame.ActiveMinigameName != null && BaseMinigame.ActiveMinigameName.Contains(minigameName))
        {
            BaseMinigame.ActiveMinigameName = null;

            if (BaseMinigame.ActiveMinigameSuccess)
                OnMinigameEndSuccess?.Invoke();
            else
                OnMinigameEndFailure?.Invoke();
        }
    }
}
