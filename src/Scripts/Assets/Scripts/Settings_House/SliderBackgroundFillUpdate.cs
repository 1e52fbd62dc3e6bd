/*
 * Sets an Image's fill to the part of the slider range above the current value, shifted by
 * sliderNegativeAmount.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderBackgroundFillUpdate : MonoBehaviour
{
    [SerializeField] private float sliderMaxValue = 1;

    [SerializeField] private Image image;

    [SerializeField] private float sliderNegativeAmount;

    private void Awake()
    {
        if (!image)
            image = GetComponent<Image>();
    }

    public void UpdateValue(float value)
    {
        // With max 1, negative amount 0.4 and value 0.1, the fill is (1 - 0.5) / 1 = 0.5.
        image.fillAmount = (sliderMaxValue - (value + sliderNegativeAmount)) / sliderMaxValue;
    }
}
