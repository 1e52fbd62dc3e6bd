/*
 * Localizes its TMP_Text once in Awake and caches the result. While the object is active, it adds
 * a dot every interval seconds and puts the cached text back after the third.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class StringEllipsisAnimation : MonoBehaviour
{
    [SerializeField]
    private float interval = 1;

    private TMP_Text relatedText = null;
    private string cachedString;

    void Awake()
    {
        // An assignment inside the condition, tested with Unity's bool conversion. Without a
        // TMP_Text, relatedText stays null and the coroutine exits at once.
        if (relatedText = GetComponent<TMP_Text>())
        {
            relatedText.text = RenveDor.Localization.LocalizationManager.Get(relatedText.text);
            cachedString = relatedText.text;
        }
    }

    private void OnEnable()
    {
        StartCoroutine(DoBlinkEllipsis(interval));
    }

    IEnumerator DoBlinkEllipsis(float _interval)
    {
        if (!relatedText)
            yield break;

        int counter = 0;
        while (gameObject.activeSelf)
        {
            relatedText.text += ".";
            yield return new WaitForSeconds(interval);
            // The cycle shows the text with one, two and then three dots, each for one interval.
            // The reset is followed at once by the next dot, so the bare text never stays on
            // screen.
            if (++counter >= 3)
            {
                relatedText.text = cachedString;
                counter = 0;
            }
        }
    }
}
