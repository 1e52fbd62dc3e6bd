/*
 * On Start, fires each configured minigame's success event when its FNAF/Minigames flag in the
 * global save equals 1, and its fail event otherwise, so each entry fires exactly one of the two.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using System.Collections.Generic;

[System.Serializable]
public class MiniGameEvent
{
    public string identifier;
    public UnityEvent onEventSuccess;
    public UnityEvent onEventFail;
}

public class ExtrasMiniGameChecker : MonoBehaviour
{
    [SerializeField] private List<MiniGameEvent> miniGameEvents;

    private void Start()
    {
        foreach (var miniGameEvent in miniGameEvents)
        {
            // Matches the key written by ExtraMenuManager's minigame transfer.
            string prefsKey = $"{ExtraMenuManager.MINIGAMES_PREFIX}/{miniGameEvent.identifier}";

            // Retrieve the stored value from GlobalSave.Current.
            int miniGameValue = GlobalSave.Current.GetInt(prefsKey, 0);

            if (GlobalSave.Current.HasInt(prefsKey) && miniGameValue == 1)
            {
                miniGameEvent.onEventSuccess?.Invoke();
            }
            else
            {
                miniGameEvent.onEventFail?.Invoke();
            }
        }
    }
}
