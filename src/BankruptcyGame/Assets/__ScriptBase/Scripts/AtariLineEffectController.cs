/*
 * Animates a shader material's scan-line look with endless coroutines that write random values
 * into its properties at fixed intervals. Start clears the error flag and launches three loops:
 * one sets the line frequencies every miniLinesInterval, and two set the line and dirt colours
 * every three intervals. Error and StopError set the _IsError flag and start or halt one tracked
 * error loop. OnDestroy clears the flag so the material is not left in error mode.
 */
using System.Collections;
using UnityEngine;

public class AtariLineEffectController : MonoBehaviour
{
    /// <summary>
    /// These are the bounds for Random.Range with ints, whose upper bound is exclusive, so
    /// frequency A falls in 27 to 79.
    /// </summary>
    private static readonly int MiniLinesMin = 27;
    private static readonly int MiniLinesMax = 80;

    private static readonly int MiniLinesFrequencyA = Shader.PropertyToID("_MiniLinesFrequencyA");
    private static readonly int MiniLinesFrequencyB = Shader.PropertyToID("_MiniLinesFrequencyB");

    private static readonly int IsError = Shader.PropertyToID("_IsError");

    private static readonly int LineFrequencyError = Shader.PropertyToID("_LineFrequencyError");

    private static readonly int MiniLinesColor = Shader.PropertyToID("_MiniLinesColor");
    private static readonly int DirtColor = Shader.PropertyToID("_DirtColor");

    [SerializeField]
    private Material material;
    [SerializeField]
    private float miniLinesInterval = 0.5f;
    [SerializeField]
    private float errorInterval = 0.5f;

    [SerializeField]
    private Color minimumLinesColor;
    [SerializeField]
    private Color maximumLinesColor;

    [SerializeField]
    private Color minimumDirtColor;
    [SerializeField]
    private Color maximumDirtColor;

    private Coroutine _errorRoutine;
    private Coroutine _errorRandomColorRoutine;


    private void Start()
    {
        material.SetInt(IsError, 0);
        MiniLines();
        StartCoroutine(DirtColorLerp());
    }

    private void MiniLines()
    {
        StartCoroutine(RandomizeLines());
        StartCoroutine(RandomColor());
    }

    public void Error()
    {
        material.SetInt(IsError, 1);

        // Stops any running error loop first so only one loop writes the error frequency; a
        // restart begins the cycle again at 1.
        if (_errorRoutine != null)
        {
            StopCoroutine(_errorRoutine);
        }

        _errorRoutine = StartCoroutine(ErrorRoutine());
    }

    public void StopError()
    {
        material.SetInt(IsError, 0);

        if (_errorRoutine != null)
        {
            StopCoroutine(_errorRoutine);
        }
    }

    private IEnumerator DirtColorLerp()
    {

        while (true)
        {
            // With the default interval of 0.5 s, the dirt colour changes every 1.5 s.
            yield return new WaitForSeconds(miniLinesInterval * 3f);
            // A random t in [0,1] picks a colour on the straight blend between the two inspector
            // colours.
            Color newDirtColor = Color.Lerp(minimumDirtColor, maximumDirtColor, Random.Range(0f, 1f));
            material.SetColor(DirtColor, newDirtColor);
        }
    }

    private IEnumerator RandomizeLines()
    {
        while (true)
        {
            yield return new WaitForSeconds(miniLinesInterval);

            material.SetFloat(
                MiniLinesFrequencyA,
                Random.Range(MiniLinesMin, MiniLinesMax)
            );

            // This is an integer range, so frequency B is one of 3 to 9.
            material.SetFloat(
                MiniLinesFrequencyB,
                Random.Range(3, 10)
            );
        }
    }

    IEnumerator RandomColor()
    {
        while (true)
        {
            yield return new WaitForSeconds(miniLinesInterval * 3f);
            Color newColor = Color.Lerp(minimumLinesColor, maximumLinesColor, Random.Range(0f, 1f));
            material.SetColor(MiniLinesColor, newColor);
        }
    }

    private IEnumerator ErrorRoutine()
    {
        float frequency = 1;
        while (true)
        {
            yield return new WaitForSeconds(errorInterval);

            material.SetFloat(LineFrequencyError, frequency);
            // The written value cycles 1, 2, ... 10: after writing 10, Repeat(10, 10) gives 0 and
            // the increment brings it back to 1.
            frequency = Mathf.Repeat(frequency, 10);
            frequency++;
        }
    }

    private void OnDestroy()
    {
        material.SetInt(IsError, 0);
    }
}
