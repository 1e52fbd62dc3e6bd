/*
 * Shows one of six level icons according to a slider's position and hides the others.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AnimatronicIconUpdate : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> levelIcons = new List<GameObject>();

    public void IconChange()
    {
        // Maps the slider to 0..1 and picks the sixth it falls in. On a 0–10 slider, 5 gives 0.5,
        // which is not below 3/6, so icon 3. A value of 7 gives 0.7, which is at least 4/6 and
        // below 5/6, so icon 4.
        float normalizedValue = (animatronicSlider.value - animatronicSlider.minValue) / (animatronicSlider.maxValue - animatronicSlider.minValue);

        if (normalizedValue < 4f / 6f)
        {
            if (normalizedValue < 2f / 6f)
            {
                if (normalizedValue < 1f / 6f)
                {
                    UpdateIcon(0);
                }
                else
                {
                    UpdateIcon(1);
                }
            }
            else if (normalizedValue < 3f / 6f)
            {
                UpdateIcon(2);
            }
            else
            {
                UpdateIcon(3);
            }
        }
        else if (normalizedValue < 5f / 6f)
        {
            UpdateIcon(4);
        }
        else
        {
            UpdateIcon(5);
        }
    }

    public Slider animatronicSlider;

    /// <summary>
    /// Activates only the icon at iconIndex; an index outside the list hides all of them. Showing
    /// every band needs six entries.
    /// </summary>
    public void UpdateIcon(int iconIndex)
    {
        for (int i = 0; i < levelIcons.Count; i++)
        {
            levelIcons[i].SetActive(i == iconIndex);
        }
    }
}
