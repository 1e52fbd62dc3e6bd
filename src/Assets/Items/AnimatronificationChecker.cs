/*
 * On enable, fires OnTrue if the current save's completed events contain the animatronification
 * key, otherwise OnFalse; the two public methods add the key through a partial save or remove it
 * from the current save.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class AnimatronificationChecker : MonoBehaviour
{
    [SerializeField] protected UnityEvent OnTrue;
    [SerializeField] protected UnityEvent OnFalse;

    private void OnEnable()
    {
        if (GameSave.Current.EventsCompleted.Contains("Secret/Animatronification"))
            OnTrue?.Invoke();
        else
            OnFalse?.Invoke();
    }
    public void SetAnimatronification()
    {
        GameLoader.PartialSaveEvent(new[] { "Secret/Animatronification" });
    }
    /// <summary>
    /// Removing the key changes nothing already fired; the result is only re-checked on the next
    /// OnEnable.
    /// </summary>
    public void SetAnimatronificationZero()
    {
        GameSave.Current.EventsCompleted.Remove("Secret/Animatronification");
    }


}
