// The game's own type: moves one bit of the vent minigame's wave leftwards and beats when a bend reaches the heart.
using System;
using UnityEngine;

namespace EkgMinigame
{
    public class WaveMover : MonoBehaviour
    {
        public static Action PlayBeat;

        public WaveManager Manager;

        [SerializeField] private WaveBitSettings Bit;

        [Tooltip("Local x of the heart: a bend that reaches it makes a heartbeat")]
        [SerializeField] private float beatX = 0f;

        private bool hasBeaten;

        private void Update()
        {
            if (Manager == null || !Manager.IsRunning)
                return;

            transform.localPosition += Vector3.left * Manager.scrollSpeed * Time.deltaTime;

            if (!hasBeaten && Bit != null && Bit.BendType != null && Bit.BendType.Type != WaveType.FLAT
                && transform.localPosition.x <= beatX)
            {
                hasBeaten = true;
                PlayBeat?.Invoke();
            }
        }
    }
}
