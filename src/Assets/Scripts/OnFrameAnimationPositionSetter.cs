/*
 * Moves a transform to stored positions when a CustomAnimator reaches given frames of given
 * actions. The serialized data nests animator entries, then per-action frame groups, then
 * per-frame positions. Start turns every stored position into a frame callback and then fires
 * OnEventsRegistered. SavePositionLocal records the target's current local position under the
 * animator's current action and frame, so it must be called before Start registers callbacks for
 * the new entry to take effect.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UIElements;

public class OnFrameAnimationPositionSetter : MonoBehaviour
{
    /*
     * Requirements
     * Determine if target is derived from transform or referencing another transform
     * Resolve animation name by action dictionary
     * 
     * Case 1:
     * Someone sets position by directly setting position in Transform
     * How gets resolved: .OnFrameExtend to collect target position on certain frame
     */
    [SerializeField] Transform target;
    [SerializeField] bool targetSelf = true;
    /// <summary>
    /// Target is resolved on each access, so the callbacks use whichever transform is current when
    /// the frame is reached.
    /// </summary>
    public Transform Target => targetSelf ? transform : target;

    [Serializable]
    struct OnFramePositionInfo
    {
        public CustomAnimator relatedAnimator;
        public FrameGroup[] frameGroups;
    }

    [Serializable]
    struct FrameGroup
    {
        public string action;
        public PositionByFrame[] positionByFrames;
    }
    
    [Serializable]
    struct PositionByFrame
    {
        public int frame;
        public bool isLocal;
        public Vector3 position;
    }
    [SerializeField] OnFramePositionInfo[] onFramePositionInfo;
    public UnityEvent OnEventsRegistered;

    protected void SavePositionLocal(int idx)
    {
        // An index outside the array, a missing animator or a missing target skips the save
        // without error.
        if (onFramePositionInfo != null && idx >= 0 && idx < onFramePositionInfo.Length && onFramePositionInfo[idx].relatedAnimator != null &&
            Target != null)
        {
            // With no groups yet, one group is made for the current action holding only this
            // frame, and the method returns.
            if (onFramePositionInfo[idx].frameGroups == null || onFramePositionInfo[idx].frameGroups.Length < 1)
            {
                onFramePositionInfo[idx].frameGroups = new[]
                {
                    new FrameGroup()
                    {
                        action = onFramePositionInfo[idx].relatedAnimator.Action,
                        positionByFrames = new[]
                        {
                            new PositionByFrame()
                            {
                                frame = onFramePositionInfo[idx].relatedAnimator.Frame,
                                isLocal = true,
                                position = Target.localPosition
                            }
                        }
                    }
                };
                return;
            }

            // Each group whose action matches the current one gets the new entry, and entries stay
            // sorted by frame. For example, saving frame 12 into frames [4, 20] gives [4, 12, 20].
            // If no group matches, nothing is saved.
            for (int i = 0; i < onFramePositionInfo[idx].frameGroups.Length; i++)
            {
                if (onFramePositionInfo[idx].frameGroups[i].action == onFramePositionInfo[idx].relatedAnimator.Action)
                {
                    onFramePositionInfo[idx].frameGroups[i].positionByFrames = onFramePositionInfo[idx].frameGroups[i].positionByFrames.Append(new PositionByFrame()
                        {
                            frame = onFramePositionInfo[idx].relatedAnimator.Frame,
                            isLocal = true,
                            position = Target.localPosition
                        })
                        .OrderBy(s => s.frame).ToArray();
                }
            }
        }
    }

    protected void Start()
    {
        if (onFramePositionInfo != null)
        {
            foreach (OnFramePositionInfo positionInfo in onFramePositionInfo)
                foreach (FrameGroup frameGroup in positionInfo.frameGroups)
                    if (frameGroup.positionByFrames != null && frameGroup.action != string.Empty)
                        foreach (PositionByFrame autoPosInfo in frameGroup.positionByFrames)
                            positionInfo.relatedAnimator.OnFrameExtend(frameGroup.action, autoPosInfo.frame, () =>
                            {
                                // Each lambda keeps its own copy of the position entry. The
                                // isLocal flag chooses between a local and a world position.
                                if (autoPosInfo.isLocal)
                                    Target.localPosition = autoPosInfo.position;
                                else
                                    Target.position = autoPosInfo.position;
                            });
            // This fires only after all callbacks are registered, and not at all when no position
            // data exists.
            OnEventsRegistered?.Invoke();
        }
    }
}
