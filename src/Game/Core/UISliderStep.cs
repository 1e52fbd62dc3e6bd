/*
 * Snaps a Slider to evenly spaced values. Start turns StepSize into a whole number of steps across
 * the range and back into a step that divides it exactly: a range of 0 to 1 with StepSize 0.3
 * gives 3 steps of about 0.333. ClampSliderValue then rounds each new value to its nearest step.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Slider))]
public class UISliderStep : MonoBehaviour
{
    [Tooltip("The desired difference between neighbouring values of the Slider component.")]
    [SerializeField]
    [Min(0.0001f)]
    private float StepSize = 0.05f;

    [SerializeField]
    private float adjustedStepSize;

    [SerializeField]
    private int numberOfSteps;

    private Slider _slider;

    private void Start()
    {
        if (TryGetComponent<Slider>(out _slider))
        {
            _slider.onValueChanged.AddListener(ClampSliderValue);
        }
        else
        {
            Destroy(this);
        }

        // Number of steps
        this.numberOfSteps = Mathf.RoundToInt((_slider.maxValue - _slider.minValue)/this.StepSize);

        // Step size based off number of steps.
        this.adjustedStepSize = (_slider.maxValue - _slider.minValue) / this.numberOfSteps;
    }

    public void ClampSliderValue(float value)
    {
        float value2 = Mathf.Round((value - _slider.minValue) / adjustedStepSize) * adjustedStepSize + _slider.minValue;
        // Setting the value fires onValueChanged again, so this check stops the listener from
        // writing once the value already sits on a step.
        if (value2 != _slider.value)
            _slider.value = value2;
    }
}
