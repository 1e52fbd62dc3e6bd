/*
 * Holds 2D directional audio tuning as a SingletonSO asset and turns a horizontal offset into a
 * stereo pan. GetAdjustedStereoPan normalizes the offset against MAX_PAN_THRESHOLD, shapes it with
 * an ease-out curve, scales it and restores the side, also reporting how far the offset went past
 * the threshold.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Object Singleton/Directional Audio 2D Curve Data")]
public class DirectionalAudio2DCurveData : SingletonSO<DirectionalAudio2DCurveData>
{
    public enum ValueCurveType
    {
        EaseOutCubic,
        EaseOutCirc,
        EaseOutSine, 
        EaseOutQuint,
    }

    /// <summary>
    /// Get Adjusted Stereo Pan. Uses the type argument in the singleton. 
    /// If not uses the default for the current singleton.
    /// </summary>
    public AdjustedValue GetAdjustedStereoPan(Vector3 offsetPosition, Vector3 origin, ValueCurveType? type = null)
    {
        // Only x counts, so vertical and depth offsets never change the pan; the value is positive
        // when the object's x exceeds origin's.
        var unclampedValue = offsetPosition.x - origin.x;                       //getting the distance between the object and the player


        // calculate excess.
        var absUnclampedValue = Mathf.Abs(unclampedValue);
        // Example: threshold 10 and an offset of 14 give excess 4; offsets within the threshold
        // give 0.
        var excess = absUnclampedValue > MAX_PAN_THRESHOLD ? absUnclampedValue - MAX_PAN_THRESHOLD : 0;

        // Example: offset -5 with threshold 10 normalizes to 0.5, EaseOutCubic makes 0.875, and
        // the sign step below yields -0.875 times the scale.
        var adjustedValue = Mathf.Clamp(Mathf.Abs(unclampedValue), float.Epsilon, MAX_PAN_THRESHOLD) / MAX_PAN_THRESHOLD;    //Normalize it

        // A null type uses the serialized CurveType; any unlisted value falls through to
        // EaseOutCubic.
        switch(type ?? CurveType)     // selecting the curve to tweak the pan value.
        {
            default:
            case ValueCurveType.EaseOutCubic:
                adjustedValue = this.easeOutCubic(adjustedValue) * _STEREO_PAN_SCALE;
                break;
            case ValueCurveType.EaseOutCirc:
                adjustedValue = this.easeOutCirc(adjustedValue) * _STEREO_PAN_SCALE;
                break;
            case ValueCurveType.EaseOutSine:
                adjustedValue = this.easeOutSine(adjustedValue) * _STEREO_PAN_SCALE;
                break;
            case ValueCurveType.EaseOutQuint:
                adjustedValue = this.easeOutQuint(adjustedValue) * _STEREO_PAN_SCALE;
                break;
        }

        // An offset of exactly zero takes the negative branch; its curve input is float.Epsilon,
        // so the pan is tiny and negative.
        adjustedValue = unclampedValue > 0 ? adjustedValue : -adjustedValue;              // flipping the value based on the direction.

        return new AdjustedValue(adjustedValue, excess);
    }

    /// <summary>
    /// Callers may rewrite the pan; the excess is fixed at construction.
    /// </summary>
    public struct AdjustedValue
    {
        public static AdjustedValue Default => new(DEFAULT_PAN, DEFAULT_EXC);       //Defaults to Zero.
        private const float DEFAULT_PAN = 0;
        private const float DEFAULT_EXC = 0;

        private float pan;
        private float exc;

        public float adjustedPan { get => pan; set => pan = value; }

        public float excess => exc;

        public AdjustedValue(float pan, float exc)
        {
            this.pan = pan;
            this.exc = exc;
        }
    }

    #region PanSetting
    [SerializeField] private ValueCurveType CurveType;

    [Tooltip("The maximum pan value threshold where it descides if it is panned to full left-right or within the range of the threshold.")]
    [SerializeField] private float _MAX_PAN_THRESHOLD;
    [SerializeField] private float _STEREO_PAN_SCALE;

    public float MAX_PAN_THRESHOLD => _MAX_PAN_THRESHOLD;

    //Other type of curve.
    private float easeOutCubic(float input)
    {
        return 1 - Mathf.Pow(1 - input, 3);
    }

    private float easeOutCirc(float input)
    {
        return Mathf.Sqrt(1 - Mathf.Pow((input - 1), 2));
    }

    private float easeOutSine(float input)
    {
        return Mathf.Sin((input * Mathf.PI) / 2);
    }

    private float easeOutQuint(float input)
    {
        return 1 - Mathf.Pow(1 - input, 5);
    }

    #endregion
}
