/*
 * Plays a failure shake on a UI element. It tints the images with the fail color, shows the canvas
 * group, and swings the transform sideways on a sine wave for duration seconds. It then restores
 * position, color and alpha and sets isDone, which callers poll to learn that the shake has ended.
 * It can run on unscaled time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ButtonFailShake : MonoBehaviour
{
    [SerializeField] private float speed = 35f;
    [SerializeField] private float distance = 4f;
    [SerializeField] private float duration = .5f;

    public bool playUnscaled = false;

    [SerializeField]
    private Color FailColor = Color.red;
    [SerializeField]
    private Color NormalColor = Color.red;

    public Vector3 startPosition;

    public Image[] MyImages;
    public RectTransform MyTransform;
    public CanvasGroup CanvasGroup;

    public bool isDone = false;

    private bool isShaking = false;

    void OnValidate()
    {
        if (!MyTransform)
        {
            MyTransform = this.GetRectTransform();
        }
    }

    private void Start()
    {
    }

    /// <summary>
    /// The rest position is captured only when no shake is running, so restarting mid-shake returns
    /// to the original spot rather than to a displaced one. StopAllCoroutines ends the earlier
    /// shake first.
    /// </summary>
    public void ShakeIt()
    {
        if (!isShaking)
        {
            startPosition = MyTransform.localPosition;
        }
        isShaking = true;
        StopAllCoroutines();
        StartCoroutine(FailShakeButton());
    }

    private IEnumerator FailShakeButton()
    {
        isDone = false;

        float startTime = getTime();
        foreach (var image in MyImages)
        {
            image.color = FailColor;
        }
        if(CanvasGroup != null)
        {
            CanvasGroup.alpha = 1;
        }
        for (; getTime() - startTime <= duration;)
        {
            // With speed 35, one full swing lasts about 0.18 s, so the default 0.5 s duration
            // gives under three swings of up to 4 units each way.
            MyTransform.localPosition = startPosition + new Vector3(Mathf.Sin((getTime() - startTime) * speed) * distance, 0f, 0f);

            if (playUnscaled)
            {
                yield return new WaitForSecondsRealtime(0.0167f);
            }
            else
            {
                yield return null;
            }
        }
        MyTransform.localPosition = startPosition;

        foreach (var image in MyImages)
        {
            image.color = NormalColor;
        }
        if(CanvasGroup != null)
        {
            CanvasGroup.alpha = 0;
        }

        isShaking = false;
        isDone = true;
    }

    /// <summary>
    /// The start time and the loop condition both read this clock, so playUnscaled needs to stay
    /// the same for the whole shake.
    /// </summary>
    float getTime()
    {
        if (playUnscaled)
            return Time.realtimeSinceStartup;

        return Time.time;
    }
}
