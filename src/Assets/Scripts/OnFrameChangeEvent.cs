/*
 * Fires events when a CustomAnimator changes action. Each entry matches either one action name or,
 * when inverted, every other action. It subscribes on enable and unsubscribes on disable.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class OnFrameChangeEvent : MonoBehaviour
{
    [SerializeField] CustomAnimator reference;
    public int ReferenceFrameEventsCount => reference?.FrameEvents?.Count ?? 0;

    [Serializable]
    class AnimationInfo
    {
        public string action;

        //note: this is to obtain value of 'val' of 'OnActionChanged' event listener
        //if true, call 'onFrameEvent', otherwise do not.
        public bool isNot = false;
        
        public UnityEvent onFrameEvent;
    }
    [SerializeField] AnimationInfo[] AnimationInfoList;

    void OnEnable()
    {
        // With no reference or an empty list, the listener is not subscribed at all.
        if (reference && AnimationInfoList != null && AnimationInfoList.Length > 0)
            reference.onActionChanged.AddListener(InvokeEvent);
    }

    void InvokeEvent(string val)
    {
        // The && checks bind before the ||. With action "Walk" and isNot true, a change to "Run"
        // fires the event and a change to "Walk" does not.
        foreach (var info in AnimationInfoList)
            if (!info.isNot && val == info.action || info.isNot && val != info.action)
                info.onFrameEvent?.Invoke();
    }

    void OnDisable()
    {
        // The removal runs even if the listener was never added.
        if (reference)
            reference.onActionChanged.RemoveListener(InvokeEvent);
    }
}
