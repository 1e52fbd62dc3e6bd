// The game's own component: fires its event once, the first time it is enabled (HiddenItemMinigame enables it on the item clicked).
using UnityEngine;
using UnityEngine.Events;

public class AutoSingleEvent : MonoBehaviour
{
    [SerializeField] UnityEvent OnEvent;

    bool hasFired;

    void OnEnable()
    {
        if (hasFired)
            return;

        hasFired = true;
        OnEvent?.Invoke();
    }
}
