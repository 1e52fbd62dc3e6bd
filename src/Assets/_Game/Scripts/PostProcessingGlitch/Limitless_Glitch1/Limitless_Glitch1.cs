/*
 * Declares two post-processing volume components that appear under the Limitless Glitch menu and
 * only hold settings. Glitch10 holds an outline width, a fade and a mask texture. Glitch11 holds
 * an amount, a noise toggle, a floating-lines count, a line speed and a mask texture. Each
 * component reports itself active only through its enable toggle, and neither is tile compatible.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

[VolumeComponentMenu("Limitless Glitch/Glitch10")]
public class LimitlessGlitch10 : VolumeComponent, IPostProcessComponent
{
    public BoolParameter enable = new BoolParameter(false);

    [Tooltip("Outline width")]
    public ClampedFloatParameter width = new ClampedFloatParameter(0.3f, 0f, 0.5f);

    [Tooltip("Effect fade")]
    public ClampedFloatParameter fade = new ClampedFloatParameter(1f, 0f, 1f);

    [Space]
    [Tooltip("Mask texture")]
    public TextureParameter mask = new TextureParameter(null);

    /// <summary>
    /// The active state depends only on enable, so a nonzero width or fade alone does not turn the
    /// effect on.
    /// </summary>
    public bool IsActive() => enable;

    public bool IsTileCompatible() => false;
}

[VolumeComponentMenu("Limitless Glitch/Glitch11")]
public class LimitlessGlitch11 : VolumeComponent, IPostProcessComponent
{
    public BoolParameter enable = new BoolParameter(false);

    [Tooltip("Effect amount")]
    public ClampedFloatParameter amount = new ClampedFloatParameter(0.0021f, 0f, 0.02f);

    [Tooltip("Noise ")]
    public BoolParameter Noise = new BoolParameter(true);

    [Tooltip("Floating Lines Amount")]
    public ClampedFloatParameter linesAmount = new ClampedFloatParameter(1f, 0f, 10f);

    [Tooltip("Lines speed")]
    public ClampedFloatParameter speed = new ClampedFloatParameter(1f, 0f, 10f);

    [Space]
    [Tooltip("Mask texture")]
    public TextureParameter mask = new TextureParameter(null);

    public bool IsActive() => enable;

    public bool IsTileCompatible() => false;
}
