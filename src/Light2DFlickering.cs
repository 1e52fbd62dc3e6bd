/*
 * Holds flicker settings for a 2D light: duration and intensity ranges, the target light and
 * sprite, companion lights with saved intensities, and start and end events. Enabling the
 * component calls OnFlickerStart. The duration setters let UnityEvents retune the range.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering.Universal;
using LazyMagic.LazyClasses;
using System;

public class Light2DFlickering : MonoBehaviour
{
    [SerializeField] FloatRange duration = new FloatRange(0.25f, 0.5f);
    [SerializeField] FloatRange intensity = new FloatRange(10f, 25f);

    [SerializeField] private Light2D associatedLight;
    [SerializeField] private SpriteRenderer associatedSprite;
    [SerializeField] private Light2DSavedIntensity[] accompaniedLights;
    Timer flickeringTimer;
    bool endLit;
    float savedIntensity;
    [SerializeField] private UnityEvent onFlickerStartEvent, onFlickerEndEvent, onFlickerEndEventOff, onFlickerEndEventOn;

    protected MixedAudioClip flickerSound;

    /// <summary>
    /// Private shortcuts that request a flicker ending lit or ending dark.
    /// </summary>
    private void Btn_FlickerOn() => DoFlicker(true);

    private void Btn_FlickerOff() => DoFlicker(false);

    [Serializable]
    private struct Light2DSavedIntensity
    {
        public Light2D light;
        public float intensity;
    }

    public void DoFlicker(bool endIsLit)
    {
    }

    protected void Awake()
    {
    }


    protected void OnEnable()
    {
        OnFlickerStart();
    }

    protected void Update()
    {
    }

    protected void OnFlickerStart()
    {
    }

    protected void OnFlickerEnd()
    {
    }

    protected void OnValidate()
    {
    }

    public void SetDurationMin(float min) => duration.Min = min;

    public void SetDurationMax(float max) => duration.Max = max;

    /// <summary>
    /// Collapses the range to one value: SetDuration(0.3f) makes both Min and Max 0.3.
    /// </summary>
    public void SetDuration(float val) => duration.Min = duration.Max = val;
}
