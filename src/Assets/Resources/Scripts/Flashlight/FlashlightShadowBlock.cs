/*
 * Keeps a flashlight shadow blocker against the nearest collider on _RayMask in front of Oswald.
 * Each enable caches Oswald's transform if needed and starts a loop that, about once a frame,
 * casts a horizontal ray on the player's facing side; a hit moves the blocker's local x to the hit
 * point plus that side's offset, a miss returns it to _BlockerDefaultPos. The loop runs at least
 * once and ends when Oswald's flashlight state is Unequipped.
 */
using System.Collections;
using UnityEngine;
using NoxLibrary;

public class FlashlightShadowBlock : MonoBehaviour
{
    [SerializeField] private Transform _FlashlightBlocker;
    [SerializeField] private LayerMask _RayMask;
    [SerializeField] private float _RayLength;
    [SerializeField] private Vector3 _RayOffsetRight;
    [SerializeField] private Vector3 _BlockerDefaultPos;

    Vector3 _RayOffsetLeft;
    [SerializeField] private float _RightblockerOffset;
    [SerializeField] private float _LeftBlockerOffset;

    private Transform _OswaldTransform;
    private RaycastHit _RayHit;

    private void Start()
    {
        // Only y is negated so that subtracting this keeps the right offset's height: with (0.2,
        // 0.5, 0) the left origin is Oswald + (-0.2, 0.5, 0) and the right one Oswald + (0.2, 0.5,
        // 0).
        _RayOffsetLeft = new Vector3(_RayOffsetRight.x, -_RayOffsetRight.y, _RayOffsetRight.z);
    }

    private void OnEnable()
    {
        if(!_OswaldTransform)
        {
            _OswaldTransform =  SingletonMB<GameManager>.Instance.Oswald.transform;
        }

        // Start the shadow blocker control.
        StartCoroutine(ShadowBlockerCoroutine());
    }

    IEnumerator ShadowBlockerCoroutine()
    {
        do
        {
            // Any of the three west-facing directions counts as left; every other direction casts
            // to the right.
            bool facingLeft = (AdventurePC.Instance.FacingDirection == AbsoluteDirectionEnum.West ||
                                AdventurePC.Instance.FacingDirection == AbsoluteDirectionEnum.NorthWest ||
                                AdventurePC.Instance.FacingDirection == AbsoluteDirectionEnum.SouthWest);

            if (facingLeft) // Facing Left
            {
                bool hit = Physics.Raycast(_OswaldTransform.position - _RayOffsetLeft, Vector2.left, out _RayHit, _RayLength, _RayMask);
                if(hit)
                {
                    // The hit point is converted into the blocker's parent space because
                    // localPosition is set there; only x changes.
                    Vector3 thing = _FlashlightBlocker.parent.InverseTransformPoint(_RayHit.point);
                    Vector3 NewPosition = new Vector3(thing.x +  _LeftBlockerOffset, _FlashlightBlocker.localPosition.y, _FlashlightBlocker.localPosition.z);
                    _FlashlightBlocker.localPosition = NewPosition;
                }
                else if (_FlashlightBlocker.localPosition != _BlockerDefaultPos)
                {
                    _FlashlightBlocker.localPosition = _BlockerDefaultPos;
                }
            }
            else if (!facingLeft)
            {
                bool hit = Physics.Raycast(_OswaldTransform.position + _RayOffsetRight, -Vector2.left, out _RayHit, _RayLength, _RayMask);
                if (hit)
                {
                    Vector3 thing = _FlashlightBlocker.parent.InverseTransformPoint(_RayHit.point);
                    Vector3 NewPosition = new Vector3(thing.x + _RightblockerOffset, _FlashlightBlocker.localPosition.y, _FlashlightBlocker.localPosition.z);
                    _FlashlightBlocker.localPosition = NewPosition;
                }
                else if (_FlashlightBlocker.localPosition != _BlockerDefaultPos)
                {
                    _FlashlightBlocker.localPosition = _BlockerDefaultPos;
                }
            }



            // Waiting the last frame's deltaTime gives roughly one pass per frame.
            yield return new WaitForSeconds(Time.deltaTime);
        }
        while (SingletonMB<GameManager>.Instance.Oswald.CurrentFlaslightState != Oswald.FlashlightState.Unequipped);
    }







}
