/*
 * Scores the EKG game by matching the heart's moves against the wave zone it is in.
 * CurrentWaveType enter and exit events set CurrentTarget to the zone's type or back to FLAT, and
 * DiscreteHeartMovement's OnMove events are compared against it. Two flags per bend record whether
 * the bend was hit and whether it was already penalized, so the bend checks charge each bend at
 * most once. Mistakes after the grace period drive FeedbackEffects and end the game through
 * VentHidingMinigame.Fail once the count passes maxMistakes. In autoplay the enter events move the
 * heart instead of being scored.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace EkgMinigame
{
    public class GoalManager : MonoBehaviour
    {
        [SerializeField]
        private bool isAutoPlay = false;

        [SerializeField]
        private bool useDebugLogs;

        [SerializeField]
        private float graceSeconds = 3f;

        /// <summary>
        /// Set in Awake; the grace period is measured from this time.
        /// </summary>
        [SerializeField]
        private float startTime;

        [SerializeField]
        private UnityEvent onMistake;


        /// <summary>
        /// Number of mistakes the player may make; one more makes them lose
        /// </summary>
        [SerializeField]
        public int maxMistakes = 8;
        [SerializeField]
        private int currentMistakes = 0;

        [SerializeField]
        private WaveType CurrentTarget;
        [SerializeField]
        private CurrentWaveType CurrentWave;

        [SerializeField]
        private bool hasPlayerHitTarget = false;

        [SerializeField]
        private bool hasPenalizedOnBend = false;

        [SerializeField]
        private DiscreteHeartMovement HeartMove;
        [SerializeField]
        private FeedbackEffects Graphics;

        [SerializeField]
        private VentHidingMinigame VentGameManager;

        public void SetAutoPlay()
        {
            isAutoPlay = true;
        }


        private void Awake()
        {
            CurrentTarget = WaveType.FLAT;
            startTime = Time.time;
            // These events are static, so this manager hears every zone; all three subscriptions
            // are undone in OnDestroy.
            CurrentWaveType.OnEnter += ListenEnter;
            CurrentWaveType.OnExit += ListenExit;
            HeartMove.OnMove += ListenMove;
        }

        private void OnDestroy()
        {
            CurrentWaveType.OnEnter -= ListenEnter;
            CurrentWaveType.OnExit -= ListenExit;
            HeartMove.OnMove -= ListenMove;
        }

        private void ListenEnter(WaveType Entered, CurrentWaveType Wave)
        {

            if(isAutoPlay)
            {
                // Autoplay follows each zone, then a delayed coroutine returns the heart to FLAT;
                // restarting the coroutine means only the latest zone's delay counts.
                HeartMove.AutoTweenTo(Entered);
                StopAllCoroutines();
                StartCoroutine(delayAutoCenter());
                return;
            }

            // Entering a new zone while still targeting a bend settles that bend first, before its
            // flags are reset for the new one.
            if (CurrentTarget != WaveType.FLAT)
            {
                exitedBendTarget();
            }

            CurrentWave = Wave;
            CurrentTarget = Entered;

            hasPlayerHitTarget = false;
            hasPenalizedOnBend = false;

            // Already holding the entered direction counts as a hit, since no OnMove event will
            // arrive for it.
            if (HeartMove.CurrentState == Entered)
            {
                Debug.Log("~~ Success: Player hit bend, because they were on it prematurely (should have already been penalized for that.");
                hasPlayerHitTarget = true;
            }
        }

        private void ListenExit(WaveType Exited, CurrentWaveType Wave)
        {
            if(isAutoPlay)
            {
                return;
            }

            // Exits from any zone other than the current one are ignored, so a zone that ends
            // after the next one has begun cannot clear the new target.
            if (Wave == CurrentWave)
            {
                CurrentTarget = WaveType.FLAT;
                exitedBendTarget();
            }
        }

        private IEnumerator delayAutoCenter()
        {
            // The delay shrinks as the scroll speeds up: at scroll speed 200 the factor is 2 and
            // the wait is 0.318 s.
            yield return new WaitForSeconds(0.636f / Graphics.CurrentSpeedFactor);
            
            if(CurrentTarget == WaveType.FLAT)
            {
                HeartMove.AutoTweenTo(WaveType.FLAT);
            }
        }

        private void exitedBendTarget()
        {
            // At most one penalty per bend: there is none if the heart reached the bend or a
            // wrong-direction move was already charged.
            if (!hasPlayerHitTarget && !hasPenalizedOnBend)
            {
                Log("~~ MISTAKE: Never hit this target");
                Mistake();
                hasPenalizedOnBend = true;
                return;
            }
        }

        private void ListenMove(WaveType MovedToPosition)
        {
            if(isAutoPlay)
            {
                return;
            }

            // Matching the target is a success; on a bend it marks the hit so exitedBendTarget
            // will not penalize.
            if (MovedToPosition == CurrentTarget)
            {
                if (CurrentTarget != WaveType.FLAT)
                {
                    hasPlayerHitTarget = true;
                    Log("~~ Success: Player hit bend target");
                    return;
                }
                else
                {
                    Log("~~ Success: Player moved back to flat");
                    return;
                }
            }
            else if (CurrentTarget != WaveType.FLAT)
            {
                // On a bend, moving the opposite way is a mistake and marks the bend as penalized
                // so leaving it adds no second one; moving to FLAT is allowed.
                if(MovedToPosition != WaveType.FLAT && MovedToPosition != CurrentTarget)
                {
                    Log("~~ MISTAKE: Moved opposite direction");
                    Mistake();
                    hasPenalizedOnBend = true;
                    return;
                } else if(MovedToPosition == WaveType.FLAT)
                {
                    Log("~~ Allowed: Moved to flat while on bend");
                    return;
                } else
                {
                    Log("~~ Success: Player moved to bend target");
                    hasPlayerHitTarget = true;
                }

            }
            // CurrentTarget == WaveType.FLAT
            else if(MovedToPosition != WaveType.FLAT)
            {
                Log("~~ MISTAKE: Moved on flat");
                Mistake();
            }
            else
            {
                Log("~~ Allowed: Moved to flat while on flat");
            }

        }

        private void Mistake()
        {
            // The color flash plays even during the grace period, though nothing is counted.
            Graphics.GeneralMistake();
            // The player can't lose within the grace period
            if (Time.time - startTime < graceSeconds)
            {
                Log("~~ Mistake within grace period");
                return;
            }
            // onMistake fires before the count rises; feedback then grows amplitude, speed and
            // heart damage.
            onMistake?.Invoke();
            currentMistakes += 1;
            Graphics.IncrementAmplitude();
            Graphics.IncreaseSpeed();
            Graphics.BreakHeart(currentMistakes, maxMistakes);

            // The comparison is strict: with maxMistakes 8, the ninth counted mistake fails.
            if (currentMistakes > maxMistakes)
            {
                VentGameManager.Fail();
            }
        }

        private void Log(string s)
        {
            if(useDebugLogs)
                Debug.Log(s);
        }

    }

}
