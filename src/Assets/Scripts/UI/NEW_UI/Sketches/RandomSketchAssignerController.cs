/*
 * On enable, refreshes the image list of every sketch group except the one named
 * "Sketches-Settings", shuffles the groups and lets each fill its images in that random order from
 * the shared sketch data. Handed-out sketches are marked used, so earlier groups get first pick.
 * OnDisable clears the marks so the next opening starts fresh.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RandomSketchAssignerController : MonoBehaviour
{
    [SerializeField] private PauseMenuSketchesData sketchesData;
    [SerializeField] private List<RandomSketchAssigner> sketchAssigners = new List<RandomSketchAssigner>();

    private void OnEnable()
    {
        int totalImages = 0;

        foreach (var assigner in sketchAssigners)
        {
            if (!assigner.gameObject.name.Equals("Sketches-Settings"))
            {
                totalImages += assigner.GetChildSpriteRenderers();
            }
        }

        ShuffleList(sketchAssigners);
        
        foreach (var sketchAssigner in sketchAssigners)
        {
            if (!sketchAssigner.gameObject.name.Equals("Sketches-Settings"))
            {
                sketchAssigner.AssignSpritesToRenderers();
            }
        }
    }
    
    void ShuffleList(List<RandomSketchAssigner> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            // Fisher–Yates shuffle; the bound is i + 1 because the int upper bound is exclusive.
            int randomIndex = Random.Range(0, i + 1);
            RandomSketchAssigner temp = list[i];
            list[i] = list[randomIndex];
            list[randomIndex] = temp;
        }
    }

    private void OnDisable()
    {
        sketchesData.ResetAllSketchUsage();
    }
}
