/*
 * Controls the heartbeat audio for the vent game. Start asks the AudioManager singleton to fade
 * out playing music and sets the standard volume. Each frame, the heartbeat source from MixedAudio
 * gets either its standard or its failure volume. SetProgress maps a 0-to-1 progress onto scroll
 * speed and pitch. The latest playing source is kept in audioSource so that OnDie can stop and
 * remove it.
 */
using UnityEngine;

namespace EkgMinigame
{
    public class VentMinigameAnxietyEffects : MonoBehaviour
    {
        public FloatRange ScrollSpeed  = new FloatRange(50,80);
        public FloatRange HeartbeatPitch = new FloatRange(1,2);
        public float failureIncreasePitch = 0.25f;
        public FloatRange HeartbeatVolume = new FloatRange(0.75f,1f);
        public AnimationCurve curve;
        public float duration = 15f;

        [SerializeField]
        private WaveManager WaveManager;

        [SerializeField]
        private MixedAudioPlayer MixedAudio;

        public AudioSource audioSource;

        [SerializeField]
        private float passedTime;
        
        public void Start()
        {
            SingletonMB<AudioManager>.Instance.FadeOutPlayingMusic(2f);
            StandardVolume();
        }
        private bool isInFailState = false;

        private void Update()
        {
            
            // FailureVolume and StandardVolume both set isInFailState, so one external call keeps
            // its volume applied every frame until the other is called.
            if(isInFailState)
            {
                FailureVolume();
            }
            else
            {
                StandardVolume();
            }

            passedTime += Time.deltaTime;
            // passedTime is shaped by curve over duration; for example, 7.5 of 15 s evaluates the
            // curve at 0.5.
            float progressPercent = curve.Evaluate(Mathf.Clamp01(passedTime/ duration));

            if(MixedAudio.mixedAudio != null && MixedAudio.mixedAudio.PlayingSource != null)
            {
                // Kept current so that OnDie acts on the source that played last, and only while
                // one exists.
                audioSource = MixedAudio.mixedAudio.PlayingSource;
            }
        }

        public void OnDie()
        {
            //Destroy heartbeat sound
            audioSource.Stop();
            // Destroy here removes only the AudioSource component, not its GameObject.
            Destroy(audioSource);
        }

        private void SetProgress(float percent)
        {
            // For example, percent 0.5 gives scroll speed 65 and pitch 1.5, or 1.75 in the fail
            // state; the scroll speed is set even when no source is playing.
            WaveManager.scrollSpeed = Mathf.Lerp(ScrollSpeed.Min, ScrollSpeed.Max, percent);
            if (MixedAudio.mixedAudio.PlayingSource == null) return;
            MixedAudio.mixedAudio.PlayingSource.pitch = Mathf.Lerp(HeartbeatPitch.Min, HeartbeatPitch.Max,percent);

            if (isInFailState)
            {
                MixedAudio.mixedAudio.PlayingSource.pitch += failureIncreasePitch;
            }
        }

        public void FailureVolume()
        {
            isInFailState = true;
            // The null checks let these methods run before MixedAudio has a source.
            if(MixedAudio.mixedAudio != null && MixedAudio.mixedAudio.PlayingSource != null)
                MixedAudio.mixedAudio.PlayingSource.volume = HeartbeatVolume.Max;
        }

        public void StandardVolume()
        {
            isInFailState = false;
            if (MixedAudio.mixedAudio != null && MixedAudio.mixedAudio.PlayingSource != null)
                MixedAudio.mixedAudio.PlayingSource.volume = HeartbeatVolume.Min;
        }
    }
}
