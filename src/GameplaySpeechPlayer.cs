// The game's own type: the text-to-speech voice; a new dialogue line cuts the one being read, popups wait their turn.
using System.Collections.Generic;
using UnityEngine;

public class GameplaySpeechPlayer : MonoBehaviour
{
    [Tooltip("Reading speed, used for how long a line takes")]
    [SerializeField] private float wordsPerSecond = 2.5f;

    private readonly Queue<string> popups = new Queue<string>();
    private string pendingDialogue;
    private string speaking;
    private bool speakingDialogue;
    private float remainingSeconds;

    public void ReceiveDialogueText(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
            return;

        if (speakingDialogue)
            Speak(text, true);
        else
            pendingDialogue = text;
    }

    public void ReceivePopupText(string text)
    {
        if (!string.IsNullOrWhiteSpace(text))
            popups.Enqueue(text);
    }

    public void StopAllDialogue()
    {
        pendingDialogue = null;
        if (speakingDialogue)
        {
            speaking = null;
            speakingDialogue = false;
            remainingSeconds = 0f;
        }
    }

    private void Update()
    {
        if (speaking != null)
        {
            remainingSeconds -= Time.unscaledDeltaTime;
            if (remainingSeconds > 0f)
                return;
            speaking = null;
            speakingDialogue = false;
        }

        if (pendingDialogue != null)
        {
            Speak(pendingDialogue, true);
            pendingDialogue = null;
        }
        else if (popups.Count > 0)
            Speak(popups.Dequeue(), false);
    }

    private void Speak(string text, bool isDialogue)
    {
        speaking = text;
        speakingDialogue = isDialogue;
        int words = text.Split(new[] { ' ', '\n', '\t' }, System.StringSplitOptions.RemoveEmptyEntries).Length;
        remainingSeconds = Mathf.Max(1, words) / Mathf.Max(0.1f, wordsPerSecond);
    }
}
