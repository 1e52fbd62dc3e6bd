using TMPro;
using UnityEngine;

/// <summary>
/// Counts elapsed play time and shows it as hh:mm:ss.
/// </summary>
public class MiniGame_SlideyTimer : MonoBehaviour
{
    public TextMeshProUGUI timerText;
    public TextMeshProUGUI winText;
    public TextMeshProUGUI loseText;

    private float elapsedTime;
    private bool timerRunning;

    void Start()
    {
        // Initialize the timer
        elapsedTime = 0f;

        // Initialize the UI text
        winText.text = "";
        loseText.text = "";
    }

    void Update()
    {
        if (timerRunning)
        {
            // Update the timer
            elapsedTime += Time.deltaTime;
            UpdateTimerDisplay();
        }
    }

    /// <summary>
    /// Example: 3725.4 seconds shows as 01:02:05.
    /// </summary>
    void UpdateTimerDisplay()
    {
        // Format the timer as hh:mm:ss
        int hours = Mathf.FloorToInt(elapsedTime / 3600);
        int minutes = Mathf.FloorToInt((elapsedTime % 3600) / 60);
        int seconds = Mathf.FloorToInt(elapsedTime % 60);

        timerText.text = $"{hours:00}:{minutes:00}:{seconds:00}";
    }

    public void StartTimer()
    {
        timerRunning = true;
    }

    public void StopTimer()
    {
        timerRunning = false;
    }

    /// <summary>
    /// On a win, the time is offered as a high score before the result text is written. Whichever
    /// of the win or lose text is not used is cleared.
    /// </summary>
    public void StopTimer(bool won)
    {
        if (won)
            ArcadeHighscore.Instance?.TrySetHighScore(elapsedTime);

        timerRunning = false;

        // Calculate the final time
        int finalhours = Mathf.FloorToInt(elapsedTime / 3600);
        int finalminutes = Mathf.FloorToInt((elapsedTime % 3600) / 60);
        int finalseconds = Mathf.FloorToInt(elapsedTime % 60);

        // Format the final time as hh:mm:ss
        string finalTime = $"{RenveDor.Localization.LocalizationManager.Get("Time Accomplished:")} {finalhours:00}:{finalminutes:00}:{finalseconds:00}";

        // Update the UI based on the result
        if (won)
        {
            winText.text = finalTime;
            loseText.text = "";
        }
        else
        {
            loseText.text = finalTime;
            winText.text = "";
        }
    }

    public void ResetTimer()
    {
        // Reset the timer to zero
        elapsedTime = 0f;
        UpdateTimerDisplay();

        // Clear the UI text
        winText.text = "";
        loseText.text = "";
    }
}
