// The game's own type: runs the vent minigame's heart monitor (scroll speed, amplitude, its spawner).
using UnityEngine;

namespace EkgMinigame
{
    public class WaveManager : MonoBehaviour
    {
        [Tooltip("Units per second that the wave moves leftwards")]
        public float scrollSpeed = 100f;

        public WaveSpawner Spawner;

        public bool IsRunning { get; private set; }

        public void Begin()
        {
            IsRunning = true;
            Spawner.Fill(this);
        }

        public void SetAmplitudeFactor(float factor)
        {
            Spawner.SetAmplitude(factor);
        }

        private void Update()
        {
            if (IsRunning)
                Spawner.Fill(this);
        }
    }
}
