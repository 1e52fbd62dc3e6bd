/*
 * Holds failure-timing settings for the vent game and fires UnityEvents as an accumulated failure
 * time crosses thresholds; its outputs are the heart icon sprite and the heart animator. Start
 * registers four heart-value events at fractions of maximumFailureSeconds. EventOnThresholdReached
 * takes the failure time before and after a change and invokes every threshold crossed upward.
 * updateState switches the heart animation and stamps exitLineTime when the state turns bad.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace EkgMinigame
{
    public class VentGameSuccessDetection : MonoBehaviour
    {
        [Header("Basic")]
        [SerializeField] [Tooltip("If off the line for this many seconds at once, you may lose")]
        private float missDurationTilFailure = 0.35f;

        [Header("Standard Failure")]
        [SerializeField]
        private float totalFailureSeconds = 0f;

        [SerializeField]
        private bool hasFailed = false;

        [Header("Far Height Failure")]

        [SerializeField] [Tooltip("Add the current height to the above sum when exceeding this")]
        private float farHeightTolerance = 80f;

        [SerializeField] [Tooltip("Incline tolerance no longer matters once the lifetime total exceeds this")]
        private float farHeightMaxSum = 35f;

        [SerializeField] [Tooltip("Player can't lose until the above exceeds this")]
        private float maximumFailureSeconds = 1.5f;

        
        [SerializeField]
        private WaveManager WaveManager;

        [SerializeField]
        public Animator HeartAnim;

        [SerializeField]
        private float exitLineTime = -10f;

        [SerializeField]
        private bool isWithinDistance = true;

        public SerializableDictionary<float, UnityEvent> thresholdEvents = new SerializableDictionary<float, UnityEvent>();

        public UnityEvent OnFail;
        public UnityEvent MAX_HEART_VALUE;
        public UnityEvent HIGH_HEART_VALUE;
        public UnityEvent MID_HEART_VALUE;
        public UnityEvent LOW_HEART_VALUE;

        //Add health to UI Image
        [SerializeField]
        private Image heartIcon;

        private bool tempIsOnLine = true;

        private void Start()
        {
            // Add sprite updates to the event thresholds
            thresholdEvents.Add(0f, MAX_HEART_VALUE);
            // With the default maximumFailureSeconds of 1.5 the keys are 0, 0.45, 0.9 and 1.5,
            // added to any entries set in the inspector.
            thresholdEvents.Add(maximumFailureSeconds*0.3f, HIGH_HEART_VALUE);
            thresholdEvents.Add(maximumFailureSeconds*0.6f, MID_HEART_VALUE);
            thresholdEvents.Add(maximumFailureSeconds, LOW_HEART_VALUE);

        }

        private void FixedUpdate()
        {
            
        }

        /// <summary>
        /// Plays the Good or Bad animation state; only the bad state records the current time in
        /// exitLineTime.
        /// </summary>
        private void updateState(bool isGood)
        {
            if(isGood)
            {
                HeartAnim.Play("Good");
            }
            else
            {
                HeartAnim.Play("Bad");
            }
            
            if(!isGood)
            {
               exitLineTime = Time.time;
            }
        }

        public void EventOnThresholdReached(float previousFailSec, float currentFailSec)
        {
            foreach (var kvp in thresholdEvents)
            {
                float threshold = kvp.Key;
                UnityEvent unityEvent = kvp.Value;

                // An event fires only when previous is below its key and current has reached it.
                // So one call can fire several thresholds (0.4 to 1.0 with the defaults fires 0.45
                // and 0.9), a decrease fires none, and key 0 fires only if previous was negative.
                // Null events are skipped.
                if (currentFailSec >= threshold && previousFailSec < threshold && unityEvent != null)
                {
                    unityEvent.Invoke();
                }
            }

        }

        public void HeartIconChange(Sprite sprite) { 
            heartIcon.sprite = sprite;
        }
    }
}
