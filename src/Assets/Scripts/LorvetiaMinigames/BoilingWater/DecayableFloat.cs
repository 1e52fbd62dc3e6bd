// The game's float that decays: DecayTo moves it toward a target each frame, exponentially at its decay rate (per second).
using System;
using UnityEngine;

[Serializable]
public struct DecayableFloat
{
    // The rate of a value that was assigned a plain float.
    const float DefaultDecayRate = 1f;

    [SerializeField] float value;
    [SerializeField] float decayRate;

    public DecayableFloat(float value, float decayRate)
    {
        this.value = value;
        this.decayRate = decayRate;
    }

    public void DecayTo(float target)
    {
        value = target + (value - target) * Mathf.Exp(-decayRate * Time.deltaTime);
        if (Mathf.Approximately(value, target)) value = target;
    }

    public static implicit operator float(DecayableFloat decayable) => decayable.value;

    public static implicit operator DecayableFloat(float value) => new DecayableFloat(value, DefaultDecayRate);
}
