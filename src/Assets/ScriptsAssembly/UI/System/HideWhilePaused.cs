/*
 * Fades this object's CanvasGroup to invisible when the pause menu pauses or a jumpscare happens,
 * and makes it visible again on unpause. The alpha is switched at once, with no fade.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class HideWhilePaused : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup canvasGroup;

    public static System.Action HideAll;
    public static System.Action ShowAll;

    private void Hide()
    {
        if (canvasGroup == null)
        {
            Log.Error("Need CanvasGroup to disappear while paused.");
            return;
        }

        canvasGroup.alpha = 0.0f;
    }

    private void Show() 
    {
        if (canvasGroup == null)
        {
            return;
        }

        canvasGroup.alpha = 1.0f;
    }

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable keeps disabled or destroyed objects off the
    /// events. A PauseMenu instance must already exist when this component is enabled.
    /// </summary>
    private void OnEnable()
    {
        SingletonMB<PauseMenu>.Instance.OnPause += Hide;
        // A jumpscare only hides the object; it becomes visible again on the next unpause.
        GameManager.OnJumpscare += Hide;
        SingletonMB<PauseMenu>.Instance.OnUnPause += Show;
    }

    private void OnDisable()
    {
        SingletonMB<PauseMenu>.Instance.OnPause -= Hide;
        GameManager.OnJumpscare -= Hide;
        SingletonMB<PauseMenu>.Instance.OnUnPause -= Show;
    }
}
