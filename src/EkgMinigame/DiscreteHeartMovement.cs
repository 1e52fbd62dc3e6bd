/*
 * Snaps the EKG heart between three discrete heights. The start of an input picks PEAK or VALLEY,
 * release returns to FLAT, and each change tweens the local y to startingY plus or minus the peak
 * distance from FeedbackEffects. OnMove is raised with the new state before the tween starts,
 * which is how GoalManager scores moves. AutoTweenTo lets autoplay drive the same path.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;

namespace EkgMinigame
{
    public class DiscreteHeartMovement : MonoBehaviour
    {
        [SerializeField]
        private float InterpoaltionSpeed = 1f;

        [SerializeField]
        private WaveType m_currentState = WaveType.FLAT;

        public WaveType CurrentState => m_currentState;

        [SerializeField]
        private bool isDeactivated = false;

        [SerializeField]
        private WaveManager WaveManager; 

        [SerializeField]
        private FeedbackEffects Graphics;

        [SerializeField]
        private float startingY;

        public Action<WaveType> OnMove;

        public void Deactivate()
        {
            isDeactivated = true;
        }

        public void Start()
        {
            // This is captured once, so all three heights are offsets from the scene placement;
            // the peak distance itself can grow later as amplitude rises.
            startingY = transform.localPosition.y;
        }


        public void OnInput(InputAction.CallbackContext ctx)
        {
            // Only player input is blocked; AutoTweenTo does not check this flag, so autoplay
            // still moves the heart.
            if(isDeactivated)
            {
                return;
            }

            if (ctx.started)
            {
                // Only an exact y of 1 means PEAK; any other value at start, including a partial
                // stick tilt, means VALLEY. Performed events are ignored.
                if (ctx.ReadValue<Vector2>().y == 1f)
                {
                    m_currentState = WaveType.PEAK;
                }
                else
                {
                    m_currentState = WaveType.VALLEY;
                }

                TweenToTarget();
            }
            else if(ctx.canceled)
            {
                m_currentState = WaveType.FLAT;
                TweenToTarget();
            }
        }

        private void TweenToTarget()
        {
            OnMove?.Invoke(m_currentState);
            int direction = 0;
            if(m_currentState == WaveType.FLAT)
            {
                direction = 0;
            }
            else if(m_currentState == WaveType.PEAK)
            {
                direction = 1;
            }
            else if(m_currentState == WaveType.VALLEY)
            {
                direction = -1;
            }

            // With the default 84.375 factor at scale 1, PEAK targets startingY + 84.375 and
            // VALLEY targets startingY - 84.375.
            float targetY = startingY + (Graphics.getPeakDistance() * direction );

            float distance = Mathf.Abs(transform.localPosition.y - targetY);
            // Duration is distance divided by speed, so the heart moves at a constant rate
            // whatever the distance; a heart already at the target gets a zero-length tween.
            float time = distance/InterpoaltionSpeed;

            // Cancelling first keeps an earlier tween from fighting the new target when input
            // changes mid-move.
            LeanTween.cancel(this.gameObject);
            LeanTween.moveLocalY(this.gameObject, targetY, time);
        }

        public void AutoTweenTo(WaveType altitude)
        {
            m_currentState = altitude;
            TweenToTarget();
        }
    }

}
