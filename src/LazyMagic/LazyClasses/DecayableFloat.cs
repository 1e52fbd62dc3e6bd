// LazyMagic (the maker's own library): LazyClasses.DecayableFloat, a float that its owner lets decay
// toward a target each frame at a fixed rate (units per second); it reads and assigns as a plain float.
using System;
using UnityEngine;

namespace LazyMagic.LazyClasses
{
    [Serializable]
    public struct DecayableFloat
    {
        const float DefaultDecayRate = 1f;

        [SerializeField] float value;
        [SerializeField] float decayRate;

        public DecayableFloat(float value, float decayRate)
        {
            this.value = value;
            this.decayRate = decayRate;
        }

        // Moves the value toward the target by one frame's share of the decay rate.
        public void DecayTo(float target) => value = Mathf.MoveTowards(value, target, decayRate * Time.deltaTime);

        public static implicit operator float(DecayableFloat decayable) => decayable.value;

        public static implicit operator DecayableFloat(float value) => new DecayableFloat(value, DefaultDecayRate);
    }
}
