/*
 * Runs the power meter. A LeanTween value tween sweeps UnitPower from 0 to 1 and back, and each
 * step rescales, recolours and moves the mask of the meter graphics. Choose stops the sweep and
 * returns UnitPower mapped onto PowerRange; getCurrentPower reads the same value without stopping.
 */
using System.Collections;
using UnityEngine;

public class SkeeballPower : MonoBehaviour
{
    [SerializeField] private float OscillateSeconds = 1.5f;
    [SerializeField] private FloatRange PowerRange = new FloatRange(20, 120);
    [SerializeField] private float MinScale = .698f, MaxScale = 1.1f;
    [SerializeField] private float maskMaxPosition = .035f, maskMinPosition = 1.352f;

    [SerializeField] private LeanTweenType Ease;
    [SerializeField] private Color MaxColor;
    [SerializeField] private Color MinColor;

    [SerializeField] private SpriteRenderer Sprite;
    [SerializeField] private GameObject Mask;

    [SerializeField] private bool isDirectionIncreasing;
    [SerializeField] private float UnitPower;

    /// <summary>
    /// Resets UnitPower and the graphics to 0 but leaves any running sweep going.
    /// </summary>
    public void Clear() => SetPower(0);

    public float Choose()
    {
        StopAllCoroutines();
        LeanTween.cancel(gameObject);

        // With the default range of 20..120, a UnitPower of 0.5 gives 70.
        return Mathf.Lerp(PowerRange.Min, PowerRange.Max, UnitPower);
    }

    public float getCurrentPower()
    {
        return Mathf.Lerp(PowerRange.Min, PowerRange.Max, UnitPower);
    }

    public void Oscillate() => StartCoroutine(RepeatOscillation());

    private IEnumerator RepeatOscillation()
    {
        SetPower(0);

        isDirectionIncreasing = true;

        var Sequence = OscillateIncrease;

        while (true)
        {
            // Each finished tween is followed by one in the other direction, because reading
            // OscillateIncrease or OscillateDecrease starts it.
            yield return new WaitUntil(() => !LeanTween.isTweening(gameObject));

            if (isDirectionIncreasing) Sequence = OscillateDecrease;
            else Sequence = OscillateIncrease;

            isDirectionIncreasing = !isDirectionIncreasing;
        }
    }

    private LTDescr OscillateIncrease => LeanTween.value(gameObject, SetPower, 0, 1, OscillateSeconds).setEase(Ease);
    private LTDescr OscillateDecrease => LeanTween.value(gameObject, SetPower, 1, 0, OscillateSeconds).setEase(Ease);

    private void SetPower(float f)
    {
        UnitPower = f;

        transform.localScale = new Vector3(Mathf.Lerp(MinScale, MaxScale, f), transform.localScale.y, transform.localScale.z);

        Sprite.color = Color.Lerp(MinColor, MaxColor, f);

        // By default the mask's y moves from 1.352 at zero power to 0.035 at full power.
        Mask.transform.localPosition = new Vector3(Mask.transform.localPosition.x,
            Mathf.Lerp(maskMinPosition, maskMaxPosition, f),
            Mask.transform.localPosition.z);
    }
}
