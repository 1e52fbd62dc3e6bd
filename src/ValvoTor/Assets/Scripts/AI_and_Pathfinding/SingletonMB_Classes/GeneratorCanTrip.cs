/*
 * Scene singleton whose presence lets the generator trip timer advance. Its HaltTimer flag pauses
 * that timer, and it can set the generator's global time scale on Awake.
 */
using UnityEngine;

public class GeneratorCanTrip : SingletonMB<GeneratorCanTrip>
{
    public bool HaltTimer { get; set; }
    public bool SetTimeScaleOnAwake { get; set; }
    public float OnAwakeSetTimeScale { get; set; } = 1.0f;

    protected override void Awake()
    {
        // Chosen before base.Awake runs, so the base singleton setup sees it.
        OnDuplicate = SingletonMB<GeneratorCanTrip>.OnDuplicateBehavior.Override;
        base.Awake();
        if (SetTimeScaleOnAwake)
            GeneratorSystem.TimeScale = OnAwakeSetTimeScale;
    }
}
