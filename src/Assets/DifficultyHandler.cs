/*
 * Cycles a two-choice difficulty locally and hands it to the settings class only on save; AsString
 * gives the displayed name.
 */
using TMPro;
using UnityEngine;

public static class DifficultyHandlerExtension
{
    /// <summary>
    /// Hard is shown as "Nightmare"; any other value, including unlisted ones, falls back to
    /// "Normal".
    /// </summary>
    public static string AsString(this AdventureDifficulty difficulty)
    {
        switch (difficulty)
        {
            case AdventureDifficulty.Normal: return "Normal";
            case AdventureDifficulty.Hard: return "Nightmare";
        }

        return "Normal";
    }
}

public class DifficultyHandler : MonoBehaviour
{
    #region VARIABLES
    [SerializeField] TMP_Text Text;
    private int _difficultyIndex = 0;
    #endregion

    #region INIT
    public void Initialize()
    {
        _difficultyIndex = (int)FNAFSettings.CurrentDifficulty();
        SetText();
    }
    #endregion

    #region SET TEXT
    public void SetText()
    {
        Text.text = ((AdventureDifficulty)_difficultyIndex).AsString();
    }
    #endregion

    #region CHANGE DIFFICULTY
    /// <summary>
    /// Wraps over two indices: 0 becomes 1 and 1 becomes 0, so up and down give the same result.
    /// </summary>
    public void ChangeDifficultyUp()
    {
        _difficultyIndex = (_difficultyIndex + 1 + 2) % 2;
        SetText();
    }

    public void ChangeDifficultyDown()
    {
        _difficultyIndex = (_difficultyIndex - 1 + 2) % 2;
        SetText();
    }
    #endregion

    #region ON SAVE
    /// <summary>
    /// Only here is the chosen index cast back and submitted.
    /// </summary>
    public void SaveSettings()
    {
        FNAFSettings.TrySetDifficulty((AdventureDifficulty)_difficultyIndex);
    }
    #endregion
}
