/*
 * Moves a flashlight transform to configured positions on chosen animation frames and can mirror
 * this object by facing direction. At Start, each frame entry registers a callback with the
 * related animator, so positions then follow the animation with no further calls. UpdatePosition
 * applies one entry directly. Facing comes from the AdventureCharacter first, then the
 * CustomAnimator, and falls back to East.
 */
using System.Linq;
using UnityEngine;

public class FlashlightMovement : MonoBehaviour
{
    [SerializeField] private Transform Flashlight;
    [SerializeField] private CustomAnimator RelatedAnimator;
    [System.Serializable] struct FrameGroup
    {
        public string action;
        public PositionByFrame[] positionByFrames;
    }

    [System.Serializable]
    struct PositionByFrame
    {
        public int frame;
        public bool isLocal;
        public Vector3 position;
    }
    [SerializeField] private FrameGroup[] FrameGroups;

    private AbsoluteDirection CurrentDirection => DirectionListener ? (AbsoluteDirection)DirectionListener.FacingDirection : DirectionListener2 ? DirectionListener2.FacingDirection : AbsoluteDirection.East;

    [SerializeField] private AdventureCharacter DirectionListener;
    [SerializeField] private CustomAnimator DirectionListener2;

    [SerializeField] private bool AutoScaleXByDirection;

    protected void Update()
    {
        if(AutoScaleXByDirection)
        {
            // A positive X keeps scale 1, while zero or negative X flips to -1.
            if(CurrentDirection.GetVector.x > 0)
            {
                transform.localScale = new Vector3(1, 1, 1);
            }
            else
            {
                transform.localScale = new Vector3(-1, 1, 1);

            }
        }

    }
    protected void Start()
    {
        // Callbacks are registered only here, so groups changed after Start are not picked up; a
        // group whose action is an empty string is skipped.
        if (FrameGroups != null && RelatedAnimator && Flashlight)
        {
            foreach (var frameGroup in FrameGroups)
            {
                if (frameGroup.positionByFrames != null && frameGroup.action != string.Empty)
                {
                    foreach (var autoPosInfo in frameGroup.positionByFrames)
                    {
                        // Each callback captures its own entry, so isLocal picks local versus
                        // world position per entry.
                        RelatedAnimator.OnFrameExtend(frameGroup.action, autoPosInfo.frame, delegate { if (autoPosInfo.isLocal) Flashlight.localPosition = autoPosInfo.position; else Flashlight.position = autoPosInfo.position; });
                    }
                }
            }
        }
    }

    public void UpdatePosition(string action, int frame)
    {
        if (FrameGroups != null && RelatedAnimator && Flashlight)
        {
            // SingleOrDefault throws when two groups share the action or two entries share the
            // frame. An unmatched action leaves positionByFrames null, so Where throws, and an
            // unmatched frame yields a default entry that places the flashlight at the world
            // origin.
            var targetFrameInfo = FrameGroups.Where(group => group.action == action).SingleOrDefault().positionByFrames.Where(posInfo => posInfo.frame == frame).SingleOrDefault();

            if (targetFrameInfo.isLocal)
            {
                Flashlight.localPosition = targetFrameInfo.position;
            }
            else
            {
                Flashlight.position = targetFrameInfo.position;
            }
        }
    }
}
