/*
 * Shows and keeps the best score of one arcade game, picked by _key in the inspector. Start reads
 * the stored value from GlobalSave under that game's key, falls back to the game's default if none
 * is stored, and writes it into _highscoreText. TrySetHighScore later saves and shows any higher
 * value. The static Instance points to whichever component ran Awake last and is cleared when that
 * component is destroyed.
 */
using UnityEngine;
using TMPro;

public class ArcadeHighscore : MonoBehaviour
{
    public static ArcadeHighscore Instance;
    private enum ArcadeKey
    {
        Helpules,
        Puzzle,
        Skeeball,
        SpaceShooter,
        CometShooter,
        RoadCrossing,
    }

    [SerializeField] private ArcadeKey _key;
    [SerializeField] private TMP_Text _highscoreText;
    [SerializeField] private string _textFormat;
    [SerializeField] private string _prefixText;
    [SerializeField] private string _suffixText;
    /// <summary>
    /// In-memory copy of the saved score that TrySetHighScore compares against, so Start must load
    /// it before any new score is offered; until then it is 0 and any positive value counts as a
    /// record.
    /// </summary>
    private float _highscore;

    private const string HELPULES_HIGHSCORE_KEY = "HELPULES_HIGHSCORE_KEY";
    private const string PUZZLE_HIGHSCORE_KEY = "PUZZLE_HIGHSCORE_KEY";
    private const string SKEEBALL_HIGHSCORE_KEY = "SKEEBALL_HIGHSCORE_KEY";
    private const string SPACESHOOTER_HIGHSCORE_KEY = "SPACESHOOTER_HIGHSCORE_KEY";
    private const string COMETSHOOTER_HIGHSCORE_KEY = "COMETSHOOTER_HIGHSCORE_KEY";
    private const string ROADCROSSING_HIGHSCORE_KEY = "ROADCROSSING_HIGHSCORE_KEY";

    private const float HELPULES_HIGHSCORE_DEFAULT = 0f;
    private const float PUZZLE_HIGHSCORE_DEFAULT = 0f;
    private const float SKEEBALL_HIGHSCORE_DEFAULT = 0f;
    private const float SPACESHOOTER_HIGHSCORE_DEFAULT = 0f;
    private const float COMETSHOOTER_HIGHSCORE_DEFAULT = 0f;
    private const float ROADCROSSING_HIGHSCORE_DEFAULT = 0f;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        _highscore = GetHighScore();
        UpdateHighScoreText();
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    private void UpdateHighScoreText()
    {
        switch (_key)
        {
            // Puzzle scores are treated as seconds and split into hours, minutes and seconds, e.g.
            // 3725 gives 1, 2 and 5, so _textFormat must be a composite format using {0}, {1} and
            // {2}.
            case ArcadeKey.Puzzle:

                int hours = Mathf.FloorToInt(_highscore / 3600);
                int minutes = Mathf.FloorToInt((_highscore % 3600) / 60);
                int seconds = Mathf.FloorToInt(_highscore % 60);

                _highscoreText.text = string.Format(_textFormat, hours, minutes, seconds);

                break;
            default:
                // The other games use _textFormat as a numeric format string for the float, placed
                // between the prefix and suffix texts.
                _highscoreText.text = _prefixText + _highscore.ToString(_textFormat) + _suffixText;
                break;
        }

    }

    private float GetHighScore()
    {
        return GlobalSave.Current.GetFloat(GetHighScoreKey(), GetHighScoreDefault());
    }

    /// <summary>
    /// Saves and shows the value only when it is strictly higher than the current score; an equal
    /// score writes nothing and returns false.
    /// </summary>
    public bool TrySetHighScore(float value)
    {
        if (_highscore < value)
        {
            GlobalSave.Current.SetFloat(GetHighScoreKey(), value);
            _highscore = value;
            UpdateHighScoreText();
            return true;
        }

        return false;
    }

    private string GetHighScoreKey()
    {
        switch (_key)
        {
            case ArcadeKey.Helpules:
                return HELPULES_HIGHSCORE_KEY;
            case ArcadeKey.Puzzle:
                return PUZZLE_HIGHSCORE_KEY;
            case ArcadeKey.Skeeball:
                return SKEEBALL_HIGHSCORE_KEY;
            case ArcadeKey.SpaceShooter:
                return SPACESHOOTER_HIGHSCORE_KEY;
            case ArcadeKey.CometShooter:
                return COMETSHOOTER_HIGHSCORE_KEY;
            case ArcadeKey.RoadCrossing:
                return ROADCROSSING_HIGHSCORE_KEY;
            // An enum value outside the listed cases gives a null key, and GetHighScoreDefault
            // gives 0 for it.
            default:
                return null;
        }
    }

    private float GetHighScoreDefault()
    {
        switch (_key)
        {
            case ArcadeKey.Helpules:
                return HELPULES_HIGHSCORE_DEFAULT;
            case ArcadeKey.Puzzle:
                return PUZZLE_HIGHSCORE_DEFAULT;
            case ArcadeKey.Skeeball:
                return SKEEBALL_HIGHSCORE_DEFAULT;
            case ArcadeKey.SpaceShooter:
                return SPACESHOOTER_HIGHSCORE_DEFAULT;
            case ArcadeKey.CometShooter:
                return COMETSHOOTER_HIGHSCORE_DEFAULT;
            case ArcadeKey.RoadCrossing:
                return ROADCROSSING_HIGHSCORE_DEFAULT;
            default:
                return 0;
        }
    }
}
