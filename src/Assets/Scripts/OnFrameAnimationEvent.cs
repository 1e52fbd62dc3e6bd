/*
 * Attaches inspector-set events to frames of a CustomAnimator's actions. An entry can target a
 * given frame, the first frame or the last frame. The callbacks are registered once at Start and
 * can optionally be removed from the animator's frame-event table on disable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class OnFrameAnimationEvent : MonoBehaviour
{
    [SerializeField] CustomAnimator reference;

    [SerializeField] bool deregisterOnDisable;
    /// <summary>
    /// This is 0 when there is no reference or no frame-event table.
    /// </summary>
    public int ReferenceFrameEventsCount => reference?.FrameEvents?.Count ?? 0;

    public CustomAnimator Reference
    {
        get => reference;
        set => reference = value;
    }

    [Serializable]
    struct AnimationInfo
    {
        public string action;

        [SerializeField] FrameType type;
        /// <summary>
        /// Exactly one of these is true for each entry, chosen in the inspector.
        /// </summary>
        public bool isTypeAtFrame => type == FrameType.AtFrame;
        public bool isTypeAtFirst => type == FrameType.AtFirst;
        public bool isTypeAtLast => type == FrameType.AtLast;
        //to maintain backward compatibility, the order of this enum should not be changed.
        enum FrameType { AtFrame, AtFirst, AtLast }
        
        public int frame;
        public UnityEvent onFrameEvent;
    }
    [SerializeField] AnimationInfo[] AnimationInfoList;

    void Start()
    {
        // Start runs once per component, so events removed in OnDisable are not registered again
        // when the object is re-enabled. For AtLast, an action with 8 frames in its first
        // direction registers at frame 7.
        if(reference)
            foreach (var info in AnimationInfoList)
                if (info.isTypeAtFrame)
                    reference.OnFrameExtend(info.action, info.frame, () => { info.onFrameEvent?.Invoke(); });
                else if (info.isTypeAtFirst)
                    reference.OnFrameExtend(info.action, 0, () => { info.onFrameEvent?.Invoke(); });
                else if (info.isTypeAtLast)
                    reference.OnFrameExtend(info.action, reference.GetActionFrameCount(info.action, reference.GetActionDirections(info.action).FirstOrDefault()) - 1, () => { info.onFrameEvent?.Invoke(); });
    }

    void OnDisable()
    {
        // Keys are rebuilt the same way they were registered, as (action, first direction, frame),
        // and only existing keys are removed.
        if (deregisterOnDisable && reference)
            foreach (var info in AnimationInfoList)
                if (info.isTypeAtFrame && reference.FrameEvents.ContainsKey((info.action, reference.GetActionDirections(info.action).FirstOrDefault(), info.frame)))
                    reference.FrameEvents.Remove((info.action, reference.GetActionDirections(info.action).FirstOrDefault(), info.frame));
                else if (info.isTypeAtFirst && reference.FrameEvents.ContainsKey((info.action, reference.GetActionDirections(info.action).FirstOrDefault(), 0)))
                    reference.FrameEvents.Remove((info.action, reference.GetActionDirections(info.action).FirstOrDefault(), 0));
                else if (info.isTypeAtLast && reference.FrameEvents.ContainsKey((info.action, reference.GetActionDirections(info.action).FirstOrDefault(), reference.GetActionFrameCount(info.action, reference.GetActionDirections(info.action).FirstOrDefault()) - 1)))
                    reference.FrameEvents.Remove((info.action, reference.GetActionDirections(info.action).FirstOrDefault(), reference.GetActionFrameCount(info.action, reference.GetActionDirections(info.action).FirstOrDefault()) - 1));
    }
}
