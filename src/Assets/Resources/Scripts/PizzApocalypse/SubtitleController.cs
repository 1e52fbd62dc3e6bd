/*
 * Shows subtitle lines timed against a playing voice AudioSource, through a static Singleton that
 * PhoneGuyController uses. begin slides the panel on screen and starts a coroutine that moves to
 * each next line once the voice's playback time passes that line's timestamp. end slides the panel
 * off screen. Alpha is set from outside, so the panel fades with the voice volume.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SubtitleController : MonoBehaviour
{
    [SerializeField]
    private GameObject ui;

    [SerializeField]
    private TMP_Text messageText;

    [SerializeField]
    private LeanTweenType tweenType;
    [SerializeField]
    private float tweenTime = 0.5f;
    [SerializeField]
    private float visiblePosition;
    [SerializeField]
    private float hiddenPosition;


    [SerializeField]
    private Subtitle[] currentSubtitles;
    [SerializeField]
    private CanvasGroup Group;
    [SerializeField]
    private GameObject targetPosition;
    [SerializeField]
    private GameObject offscreenPosition;

    private int index = 0;
    private float waitTime = 0f;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy; the static wrappers do nothing while it is null.
    /// </summary>
    public static SubtitleController Singleton;
    public void Awake()
    {
        SubtitleController.Singleton = this;
    }

    public void OnDestroy()
    {
        SubtitleController.Singleton = null;
    }

    public static void beginStatic(Subtitle[] subtitles, AudioSource voice)
    {
        Singleton?.begin(subtitles, voice);
    }

    public static void endStatic()
    {
        Singleton?.end();
    }

    public void ShowSubtitles()
    {
        if (ui == null) return;
        ui.SetActive(true);
    }

    public void HideSubtitles()
    {
        if (ui == null) return;
        ui.SetActive(false);
    }

    public void begin(Subtitle[] subtitles, AudioSource voice)
    {
        index = 0;
        currentSubtitles = subtitles;
        // Stops any earlier display run so that two sequences never write the text at once.
        StopAllCoroutines();
        StartCoroutine(display(voice));
        LeanTween.move(ui, targetPosition.transform.position, tweenTime).setEase(tweenType);
        ShowSubtitles();
        setAlpha(1f);

    }

    public void end()
    {
        // Only moves the panel; the display coroutine keeps running until it reaches its last
        // line.
        LeanTween.move(ui, offscreenPosition.transform.position, tweenTime).setEase(tweenType);

    }

    IEnumerator display(AudioSource voice)
    {
        // Timestamps must ascend: with 0, 3.5 and 7, the second line appears when voice.time
        // reaches 3.5 and the third at 7, after which the coroutine ends with the last line shown.
        while (index < currentSubtitles.Length - 1)
        {
            updateSubtitle();

            // Checked every frame, so a paused voice holds the current line.
            yield return new WaitUntil(() => (voice.time >= currentSubtitles[index + 1].timestamp));
            index++;
        }
        updateSubtitle();
    }

    private void updateSubtitle()
    {
        messageText.text = currentSubtitles[index].text;
    }

    public static void setAlphStatic(float v)
    {
        if (Singleton != null)
            Singleton.setAlpha(v);
    }
    public void setAlpha(float v)
    {
        Group.alpha = v;
    }

    public void generatorDeactivate()
    {
        // Snaps the panel offscreen without a tween.
        ui.transform.position = offscreenPosition.transform.position;

    }

    public void generatorActivate()
    {
    }
}
