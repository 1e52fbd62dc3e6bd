/*
 * Turns game events into feedback on the wave display. Mistakes flash the wave color, raise the
 * amplitude with a scale pulse, speed up the scroll and pick a more broken heart sprite; each beat
 * from WaveMover plays a heartbeat sound. Amplitude is kept in CurrentScale and handed to
 * WaveManager once the pulse ends. getPeakDistance exposes it to DiscreteHeartMovement so the
 * heart's peak and valley heights follow the drawn wave. Speed is written straight into
 * WaveManager.scrollSpeed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace EkgMinigame
{
    public class FeedbackEffects : MonoBehaviour
    {
        #region Amplitude

        [Header("Amplitude")]
        [SerializeField]
        private float AmplitudeScaleIncrease = 0.35f;

        [Tooltip("Used for moving the player to the right distance for a hit detection")]
        [SerializeField]
        private float amplitudeDistanceFactor= 84.375f;

        [SerializeField]
        private float MaxScale = 3f;

        [SerializeField]
        private float CurrentScale = 1f;

        [SerializeField]
        private LeanTweenType AmplitudeEasing = LeanTweenType.punch;

        [SerializeField]
        private float amplitudeChangeSeconds = 0.5f;

        #endregion

        #region Color

        [Header("Color")]
        [SerializeField]
        private Color GoodColor = Color.green;

        [SerializeField]
        private Color BadColor = Color.red;

        #endregion

        #region Sprites

        [Header("Heart Sprite")]
        [SerializeField] private Sprite[] HeartHealthSprites;
        [SerializeField] private Image HeartRenderer;

        #endregion

        #region Sounds

        [Header("Sound")]
        [SerializeField] private AudioSource HeartbeatSfx;

        #endregion

        #region Speed

        [Header("Speed")]
        [SerializeField]
        private float SpeedIncrease = 10f;

        [SerializeField]
        public float MaxSpeed = 200f;

        private float standardSpeed = 100f;

        /// <summary>
        /// Scroll speed relative to 100, so 150 gives 1.5; GoalManager divides its autoplay delay
        /// by this.
        /// </summary>
        public float CurrentSpeedFactor => Manager.scrollSpeed / standardSpeed;

        #endregion


        [SerializeField]
        private WaveManager Manager;



        private void Start()
        {
            // PlayBeat is static, so the handler is removed in OnDestroy to stop beats from
            // reaching a destroyed component.
            WaveMover.PlayBeat += PlayHeartbeat;
        }

        private void OnDestroy()
        {
            WaveMover.PlayBeat -= PlayHeartbeat;
        }

        #region Amplitude

        public void IncrementAmplitude()
        {
            CurrentScale += AmplitudeScaleIncrease;
            // Scale is capped at MaxScale: starting from 1 with the 0.35 step, it runs 1.35, 1.7,
            // 2.05, 2.4, 2.75 and then stays at 3.
            if (CurrentScale > MaxScale)
            {
                CurrentScale = MaxScale;
            }
            // A running effect is stopped so that two pulses never reset scales or apply amplitude
            // out of order.
            StopAllCoroutines();
            StartCoroutine(AmplitudeIncreaseEffect());
        }

        public float getPeakDistance()
        {
            // For example, 84.375 × 1.35 ≈ 113.9 after one increase.
            return amplitudeDistanceFactor*CurrentScale;
        }

        private IEnumerator AmplitudeIncreaseEffect()
        {
            LeanTween.cancel(Manager.Spawner.PeaksParent);
            LeanTween.cancel(Manager.Spawner.ValleysParent);
            ScaleTween(Manager.Spawner.PeaksParent);
            ScaleTween(Manager.Spawner.ValleysParent);
            // This waits on the valleys tween only, since both tweens start together with the same
            // duration. Afterwards the temporary scale is dropped, the new amplitude is applied
            // through WaveManager and the color returns to GoodColor.
            yield return new WaitUntil(() => !LeanTween.isTweening(Manager.Spawner.ValleysParent));
            Manager.Spawner.PeaksParent.transform.localScale = Vector3.one;
            Manager.Spawner.ValleysParent.transform.localScale = Vector3.one;
            Manager.SetAmplitudeFactor(CurrentScale);
            Manager.Spawner.SetColor(GoodColor);
        }

        private LTDescr ScaleTween(GameObject G)
        {
            // Scales y by the new scale over the old one, e.g. 1.35/1 = 1.35, so the pulse
            // previews the new amplitude on the current shapes.
            return LeanTween.scaleY(G, CurrentScale/(CurrentScale- AmplitudeScaleIncrease), amplitudeChangeSeconds).setEase(AmplitudeEasing);
        }

        #endregion

        #region Speed

        public void IncreaseSpeed()
        {
            // Adds SpeedIncrease, capped at MaxSpeed, which VentHidingMinigame sets per
            // difficulty.
            Manager.scrollSpeed += SpeedIncrease;
            if (Manager.scrollSpeed > MaxSpeed)
            {
                Manager.scrollSpeed = MaxSpeed;
            }
        }

        #endregion
        public void BreakHeart(int numMistakes,  int maxMistakes)
        {
            int spriteIndex = 0;
            // Maps the mistake ratio onto sprite indices and truncates: 4 of 8 mistakes with 5
            // sprites gives 0.5 × 4 = 2. The clamp covers counts above maxMistakes, which
            // GoalManager reaches on the failing mistake.
            spriteIndex = (int)((float)(numMistakes) / (float)(maxMistakes) * (HeartHealthSprites.Length-1));

            spriteIndex = Mathf.Clamp(spriteIndex, 0, HeartHealthSprites.Length-1);
            HeartRenderer.sprite = HeartHealthSprites[spriteIndex];
        }

        public void GeneralMistake()
        {
            // Cancelling first restarts the flash instead of stacking tweens on the manager
            // object.
            LeanTween.cancel(Manager.gameObject);
            LeanTween.value(Manager.gameObject, ColorTweenUpdate, 0f, 1f, amplitudeChangeSeconds);
        }

        private void ColorTweenUpdate(float percent)
        {
            // In the first half the color moves from GoodColor to BadColor. From the midpoint on,
            // percent/0.5 is at least 1 and is clamped to 1, so GoodColor is set.
            if (percent < 0.5f)
            {
                Manager.Spawner.SetColor(Color.Lerp(GoodColor, BadColor, percent/0.5f));
            }
            else
            {
                Manager.Spawner.SetColor(Color.Lerp(BadColor, GoodColor, Mathf.Clamp01(percent/0.5f)));
            }
        }

        #region Sound

        private void PlayHeartbeat()
        {
            HeartbeatSfx.PlayOneShot(HeartbeatSfx.clip);
        }

        #endregion

    }

}
