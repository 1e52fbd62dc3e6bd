/*
 * Plays saving-indicator animator triggers when a full save starts or completes, and ignores
 * partial saves. The GameLoader event handlers only set Trigger flags, which Update turns into
 * animator triggers; the handlers stay subscribed only while this component is enabled.
 */
using NoxLibrary;
using UnityEngine;

public class SavingUI : MonoBehaviour
{
    [SerializeField]
    Animator animator;

    void OnEnable()
    {
        GameLoader.OnSaveGameStarted += OnSaveStarted;
        GameLoader.OnSaveGameCompleted += OnSaveCompleted;
    }
    void OnDisable()
    {
        GameLoader.OnSaveGameStarted -= OnSaveStarted;
        GameLoader.OnSaveGameCompleted -= OnSaveCompleted;
    }

    readonly Trigger saveStarted = new(false), saveCompleted = new(false);
    void Update()
    {
        if (saveStarted.Get()) { animator.SetTrigger("SavingStarted"); }
        if (saveCompleted.Get()) { animator.SetTrigger("SavingCompleted"); }
    }
    public void OnSaveStarted()
    {
        if (!GameLoader.IsSavingPartially)
        {
            saveStarted.Set();
        }
    }
    public void OnSaveCompleted()
    {
        if (!GameLoader.IsSavingPartially)
        {
            saveCompleted.Set();
        }
    }
}
