/*
 * Runs one of four inspector-assigned event lists based on the game's difficulty level. This
 * happens when the object is enabled, when it is disabled, or when DifficultyCheck is called
 * directly. The level comes from the current save unless a test override is set.
 * DeleteCurrentGameSave erases the active save slot only when the save is on Nightmare.
 */
using UnityEngine;
using UnityEngine.Events;

public class GameDifficultyUtilities : MonoBehaviour
{
    [SerializeField] bool _OnEnable = true;
    [SerializeField] bool _OnDisable = false;
    [SerializeField, Header("Purely for testing purposes")] int _DifficultyOverride = -1;
    [SerializeField] UnityEvent _OnEasyDifficulty;
    [SerializeField] UnityEvent _OnNormalDifficulty;
    [SerializeField] UnityEvent _OnHardDifficulty;
    [SerializeField] UnityEvent _OnNightmareDifficulty;

    private void OnEnable()
    {
        if (_OnEnable) { DifficultyCheck(); }
    }

    private void OnDisable()
    {
        if (_OnDisable) { DifficultyCheck(); }
    }

    public void DifficultyCheck()
    {
        int _Difficulty = 0;
        // An override of -1 means no override, so the save's level is used instead.
        if (_DifficultyOverride != -1)
        {
            _Difficulty = _DifficultyOverride;
        }
        else
        {
            _Difficulty = (int)GameSave.Current.DifficultyLevel;
        }

        // Values -1, 0, 1 and 2 map to easy, normal, hard and nightmare. Any other value invokes
        // nothing.
        switch (_Difficulty)
        {
            case -1: { _OnEasyDifficulty?.Invoke(); } break;
            case 0: { _OnNormalDifficulty?.Invoke(); } break;
            case 1: { _OnHardDifficulty?.Invoke(); } break;
            case 2: { _OnNightmareDifficulty?.Invoke(); break; }
            default: break;
        }
    }

    public void DeleteCurrentGameSave()
    {
        if (GameSave.Current.DifficultyLevel == GameSave.GameDifficulties.Nightmare)
            GameLoader.DeleteGame(GameLoader.CurrentSaveSlot);
    }
}
