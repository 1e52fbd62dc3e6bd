/*
 * Watches a TMP text and fires OnStringMatched once its content equals stringToWatch, ignoring
 * case under the current culture. Nothing happens when no text is assigned.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;

public class AutoIfTextEvent : MonoBehaviour
{
    [SerializeField]
    private string stringToWatch;

    [SerializeField]
    private TMP_Text textToListen;

    [SerializeField]
    private UnityEvent OnStringMatched;

    [SerializeField]
    private NightID nightID;

    private void OnEnable()
    {
        if (textToListen)
        {
            // The event fires once per enable, after the first time the comparison holds.
            this.InvokeDelayed(
                new WaitUntil(() => stringToWatch.Equals(textToListen.text, System.StringComparison.CurrentCultureIgnoreCase)), 
                () =>
                OnStringMatched?.Invoke());
        }
    }
}
