// The game's own type: lays the vent minigame's wave bits end to end, a flat between two bends, and drops those that scrolled off.
using System.Collections.Generic;
using UnityEngine;

namespace EkgMinigame
{
    /// <summary>
    /// Keeps the vent minigame's wave filled from left to right, with WaveManager calling Fill on
    /// Begin and then once per frame while it runs. Each Fill drops the bits whose right end has
    /// passed despawnEdgeX, then lays new bits after the last one until the wave reaches
    /// spawnEdgeX. The nextIsFlat flag alternates flats with bends, and each bend is a peak or a
    /// valley at random. The current amplitude and color apply both to bits already in the list and
    /// to each new bit.
    /// </summary>
    public class WaveSpawner : MonoBehaviour
    {
        public GameObject PeaksParent;
        public GameObject ValleysParent;

        [SerializeField] private WaveBitSettings FlatPrefab;
        [SerializeField] private WaveBitSettings PeakPrefab;
        [SerializeField] private WaveBitSettings ValleyPrefab;

        [Tooltip("New bits are laid until the wave reaches this local x")]
        [SerializeField] private float spawnEdgeX = 600f;
        [Tooltip("Bits whose right end passed this local x are removed")]
        [SerializeField] private float despawnEdgeX = -600f;

        private readonly List<WaveBitSettings> bits = new List<WaveBitSettings>();
        private float flatWidthFactor = 1f;
        private float amplitude = 1f;
        private Color color = Color.green;
        private bool nextIsFlat = true;

        public void SetFlatWidthFactor(float factor) => flatWidthFactor = factor;

        public void SetColor(Color c)
        {
            color = c;
            foreach (var bit in bits)
                if (bit.LineRenderer != null)
                    bit.LineRenderer.color = c;
        }

        public void SetAmplitude(float factor)
        {
            amplitude = factor;
            foreach (var bit in bits)
                if (bit.BendType != null && bit.BendType.Type != WaveType.FLAT)
                    bit.CustomizeAmplitude(factor);
        }

        // Removes the bits that left the screen and lays new ones until the wave reaches the spawn edge.
        public void Fill(WaveManager manager)
        {
            // Walks backwards so that RemoveAt does not skip the next entry; entries already
            // destroyed elsewhere are dropped too.
            for (int i = bits.Count - 1; i >= 0; i--)
            {
                if (bits[i] == null)
                    bits.RemoveAt(i);
                else if (RightEnd(bits[i]) < despawnEdgeX)
                {
                    Destroy(bits[i].gameObject);
                    bits.RemoveAt(i);
                }
            }

            // With no bits, laying starts at despawnEdgeX, so with the defaults the first Fill
            // covers -600 up to at least 600.
            float x = bits.Count > 0 ? RightEnd(bits[bits.Count - 1]) : despawnEdgeX;
            while (x < spawnEdgeX)
            {
                var bit = Spawn(manager, x);
                float width = bit.GetTrueWidth();
                // A bit of zero or negative width would never move x forward, so the loop stops
                // instead of spinning.
                if (width <= 0f)
                    break;
                x += width;
            }
        }

        private WaveBitSettings Spawn(WaveManager manager, float x)
        {
            WaveBitSettings prefab;
            Transform parent;
            if (nextIsFlat)
            {
                prefab = FlatPrefab;
                parent = transform;
            }
            else if (Random.value < 0.5f)
            {
                prefab = PeakPrefab;
                parent = PeaksParent.transform;
            }
            else
            {
                prefab = ValleyPrefab;
                parent = ValleysParent.transform;
            }

            var bit = Instantiate(prefab, parent);
            // A flat gets 1 as its second value, and a bend gets the current amplitude, which
            // SetAmplitude also applies to bends already laid.
            bit.Customize(1f, nextIsFlat ? 1f : amplitude);
            if (nextIsFlat)
                bit.ApplyWidthFactor(flatWidthFactor);
            bit.transform.localPosition = new Vector3(x, 0f, 0f);
            if (bit.LineRenderer != null)
                bit.LineRenderer.color = color;
            if (bit.Movement != null)
                bit.Movement.Manager = manager;

            bits.Add(bit);
            // Flipping the flag here gives flat, bend, flat, bend… however many bits one Fill
            // lays.
            nextIsFlat = !nextIsFlat;
            return bit;
        }

        /// <summary>
        /// Used both to find bits off screen and to place each new bit flush against the last one.
        /// </summary>
        private static float RightEnd(WaveBitSettings bit) => bit.transform.localPosition.x + bit.GetTrueWidth();
    }
}
