/*
 * On Start, shows the notification icons for the quest log and log book panels, listens for icon
 * toggles, and starts a timer that deactivates this object after activeDuration seconds. While the
 * object is active, hiding either of those two icons invokes onFinished.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class QuestAndStoryLogsReminder : MonoBehaviour
{
    [SerializeField] TMP_Text text;
    [SerializeField] float activeDuration;

    [SerializeField] UnityEvent onFinished;
    bool _questDone;
    bool _logDone;

    private void OnDisable()
    {
        // Deactivation by the timer also ends listening here. Start runs only once, so re-enabling
        // the object does not subscribe again.
        MenuNotifyIcon.OnAnyToggle -= CheckIfConditionsMet;
    }
    void Start()
    {
        MenuNotifyIcon.ToggleShow(PauseMenu.PausePanels.Questlog, true);
        MenuNotifyIcon.ToggleShow(PauseMenu.PausePanels.LogBook, true);

        MenuNotifyIcon.OnAnyToggle += CheckIfConditionsMet;
        StartCoroutine(DisplayTimer());
    }

    void CheckIfConditionsMet(PauseMenu.PausePanels panel, bool flag)
    {
        // Only a hide (flag false) of one of the two panels counts, so hiding both invokes
        // onFinished twice.
        if (!gameObject.activeSelf || flag || (panel != PauseMenu.PausePanels.Questlog && panel != PauseMenu.PausePanels.LogBook))
        {
            return;
        }
        onFinished?.Invoke();
    }

    IEnumerator DisplayTimer()
    {
        yield return new WaitForSeconds(activeDuration);
        gameObject.SetActive(false);
    }
}
