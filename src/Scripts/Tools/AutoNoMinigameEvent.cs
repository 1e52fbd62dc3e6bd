/*
 * Fires OnNoMinigameEvent on enable, but only when no active minigame name is recorded.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class AutoNoMinigameEvent : MonoBehaviour
{
    [SerializeField] UnityEvent OnNoMinigameEvent;

    protected void OnEnable()
    {
        if (BaseMinigame.ActiveMinigameName == null)
            OnNoMinigameEvent?.Invoke();
    }
}
