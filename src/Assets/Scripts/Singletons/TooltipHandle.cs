/*
 * Slides one tooltip panel between a hidden base position and a shown target position, queueing
 * messages that arrive while it is busy. The last instance to wake becomes the static handle every
 * static call uses. OpenTooltip acts only from Idle: it sets the text, tweens to the target over 1
 * s, then after the message's duration calls CloseTooltip. CloseTooltip tweens back and, on
 * arrival, returns to Idle and opens the oldest queued message, so queued messages show one after
 * another in arrival order.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class TooltipHandle : MonoBehaviour
{
    private static TooltipHandle _h;
    public static TooltipHandle ActiveHandle => _h;

    [SerializeField] private RectTransform tooltipRect;
    [SerializeField] private RectTransform tooltipBase;

    [SerializeField] private RectTransform tooltipTarget;

    [SerializeField] private float duration = 1;

    [System.Serializable]
    public struct QueuedMessage
    {
        public string message;
        public float duration;

        public QueuedMessage(string msg, float dur)
        {
            message = msg;
            duration = dur;
        }
    }

    private List<QueuedMessage> QueuedMessageList;

    private enum TooltipMessageState
    {
        Idle,
        Opening,
        Opened,
        Closing
    }

    private TooltipMessageState State;

    void Awake()
    {
        _h = this;
    }

    void Start()
    {
        State = TooltipMessageState.Idle;
        QueuedMessageList = new List<QueuedMessage>();
    }

    public static void SetDuration(float duration)
    {
        if (_h)
        {
            _h.duration = duration;
        }
    }

    public static void SetCacheAndOpenTooltip(string text)
    {
        OpenTooltip(text);
    }

    public static void OpenTooltip(string text)
    {
        OpenTooltip(text, _h.duration);
    }

    public static void OpenTooltip(string text, float duration)
    {
        if (_h && _h.tooltipRect && _h.tooltipTarget && _h.tooltipBase)
        {
            // Any state other than Idle, including Closing, queues the message instead.
            if (_h.State == TooltipMessageState.Idle)
            {
                _h.State = TooltipMessageState.Opening;

                // The search includes inactive children; when the text carries a
                // ConvertStringInputScript, the raw text is cached in it and parsed.
                if (_h.tooltipRect.GetComponentInChildren<TMP_Text>(true) is TMP_Text text_ui)
                {
                    text_ui.text = text;
                    if (text_ui.GetComponent<ConvertStringInputScript>() is ConvertStringInputScript convert)
                    {
                        convert.SetCachedText(text);
                        convert.Parse();
                    }
                }

                LeanTween.cancel(_h.tooltipRect.gameObject);
                // Time scale is ignored, so the tooltip moves and times out even while the game is
                // paused at time scale zero.
                LeanTween.moveLocal(_h.tooltipRect.gameObject, _h.tooltipTarget.localPosition, 1).setIgnoreTimeScale(true).setEaseInOutCirc()
                    .setOnComplete(() =>
                    {
                        _h.State = TooltipMessageState.Opened;
                        LeanTween.delayedCall(duration, () =>
                        {
                            CloseTooltip();
                        }).setIgnoreTimeScale(true);
                    });
            }
            else
            {
                _h.QueuedMessageList.Add(new QueuedMessage(text, duration));
            }
        }
    }

    public static void CloseTooltip()
    {
        CloseTooltip(1);
    }

    public static void CloseTooltip(float duration)
    {
        if (_h && _h.tooltipRect && _h.tooltipTarget && _h.tooltipBase)
        {
            // Set at once, so messages sent during the close are queued rather than shown.
            _h.State = TooltipMessageState.Closing;
            LeanTween.moveLocal(_h.tooltipRect.gameObject, _h.tooltipBase.localPosition, duration).setEaseInOutCirc().setIgnoreTimeScale(true)
                .setOnComplete(() =>
                {
                    _h.State = TooltipMessageState.Idle;
                    // Only one queued message is taken; the next waits for that message's own
                    // close.
                    if (_h.QueuedMessageList.Count > 0)
                    {
                        QueuedMessage queudMessage = _h.QueuedMessageList[0];
                        _h.QueuedMessageList.RemoveAt(0);
                        OpenTooltip(queudMessage.message, queudMessage.duration);
                    }
                });
        }
    }
}
