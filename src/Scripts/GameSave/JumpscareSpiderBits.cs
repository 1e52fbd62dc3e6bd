/*
 * On each enable, finds the child Bezier path, randomizes it with a factor of 0.5 if enabled,
 * initializes it and starts the movement.
 */
using DentedPixel.LTExamples;
using UnityEngine;

public class JumpscareSpiderBits : MonoBehaviour
{
    private PathBezier bezier;
    [SerializeField] private bool randomize;

    private void OnEnable()
    {
        bezier = GetComponentInChildren<PathBezier>();
        if (randomize)
            bezier.Randomize(0.5f);
        bezier.InitPath();
        bezier.Move(true);
    }
}
