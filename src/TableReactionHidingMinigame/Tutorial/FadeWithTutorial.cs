/*
 * Fades a canvas group out once the tutorial ends: on first play it waits for the tutorial
 * manager's OnClosed event, otherwise it fades by itself after the manager's Duration; clearing
 * isActive stops the fade.
 */
using UnityEngine;

public class FadeWithTutorial : MonoBehaviour
{
    [SerializeField] private CanvasGroup CanvasGroup;
    [SerializeField] private HidingGameTutorialManager TutorialManager;
    [SerializeField] private bool isFirstTutorial;

    [SerializeField] private bool isActive = true;

    public void Awake()
    {
        isFirstTutorial = TutorialManager.IsTutorialNeeded();

        if (isFirstTutorial)
            HidingGameTutorialManager.OnClosed += fade;
        else
            StartCoroutine(SelfTiming());
    }

    /// <summary>
    /// Unsubscribes only when Awake subscribed, following the same branch.
    /// </summary>
    public void OnDestroy()
    {
        if (isFirstTutorial)
            HidingGameTutorialManager.OnClosed -= fade;
    }

    private void fade()
    {
        if (!isActive)
            return;

        HidingGameTutorialManager.FadeAway(CanvasGroup);
    }

    private System.Collections.IEnumerator SelfTiming()
    {
        yield return new WaitForSeconds(TutorialManager.Duration);
        fade();
    }
}
