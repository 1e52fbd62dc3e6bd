/*
 * Makes a button usable only when at least one save slot holds data. After GameLoader reports
 * loading complete, the button is made non-interactable and dimmed to alpha 0.15 through its
 * CanvasGroup, if it has one. The slots are then checked. If any is filled, the button gets full
 * alpha, becomes interactable and fires OnSaveAvailable. Otherwise it stays dimmed and
 * OnSaveUnavailable fires. CheckSaveAvailable runs at Start and can be called again to re-check.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class AutoOnSaveAvailable : MonoBehaviour
{
    [SerializeField]
    private Button ButtonReference;

    [SerializeField]
    private UnityEvent OnSaveAvailable;

    [SerializeField]
    private UnityEvent OnSaveUnavailable;

    /// <summary>
    /// Editor validation assigns the Button on this same GameObject.
    /// </summary>
    private void OnValidate()
    {
        ButtonReference = GetComponent<Button>();
    }

    private void Start()
    {
        CheckSaveAvailable();
    }

    public void CheckSaveAvailable()
    {
        StartCoroutine(CheckSaveAvailableCoroutine());
    }

    private IEnumerator CheckSaveAvailableCoroutine()
    {
        // Nothing changes on the button until GameLoader.LoadingComplete is true.
        yield return new WaitUntil(() => GameLoader.LoadingComplete);
        ButtonReference.interactable = false;
        var diableGroup = ButtonReference.GetComponent<CanvasGroup>();
        if (diableGroup != null)
        {
            diableGroup.alpha = 0.15f;
        }
        this.InvokeDelayed(new WaitUntil(() => GameLoader.LoadingComplete), 
        () => {
            // HasAllSlotsEmpty false means at least one slot is filled.
            if (!GameLoader.HasAllSlotsEmpty())
            {
                Log.Message("Game Save Available");
                ButtonReference.interactable = true;
                var canvasGroup = ButtonReference.GetComponent<CanvasGroup>();
                if (canvasGroup != null)
                {
                    canvasGroup.alpha = 1f;
                }
                OnSaveAvailable?.Invoke();
            }
            else
            {
                Log.Message("Game Save Unavailable");
                OnSaveUnavailable?.Invoke();
            }
        });
    }
}
