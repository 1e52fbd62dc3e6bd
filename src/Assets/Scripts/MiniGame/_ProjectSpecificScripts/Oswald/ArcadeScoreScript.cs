/*
 * Shows an integer score in a TextMeshPro label, capped at MaxValue and formatted with textFormat,
 * optionally blinks it, then raises OnValueChanged.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class ArcadeScoreScript : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI scoreText;

    [SerializeField]
    private UnityEvent OnValueChanged;

    [SerializeField]
    private int MaxValue = 999;

    [SerializeField]
    private string textFormat = "";

    [SerializeField]
    private ScoreBlinker Blinker;

    [SerializeField] private bool testValueRandomized;
    [SerializeField] private int testValue;

    public void SetValue(int value, bool blink = false)
    {
        // Caps only the top: with MaxValue 999, 1234 shows as 999, while negatives pass through.
        value = Mathf.Min(value, MaxValue);
        scoreText.text = value.ToString(textFormat);
        if (blink && Blinker) Blinker.Blink();
        OnValueChanged?.Invoke();
    }

    public void TEST_ApplyTestValue()
    {
        SetValue(testValueRandomized ? Random.Range(0, MaxValue) : testValue);
    }
}
