/*
 * Base class for points-based arcade minigames, with game-specific data kept in _GameData.
 * AddScore adds to the float score and shows it cut to an int. The end sequences wait, write the
 * score text, report the int score through PointsGameEnd, fire _OnEndMinigame and open the
 * endscreen. The first interact press while inactive fades the UI and starts the game.
 */
using System.Collections;

using TMPro;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

public abstract class Minigame_PointsArcadeGame<T> : BaseMinigame where T : MinigameData
{
    [SerializeField] private MinigameEndscreenControl ArcadeEndscreen;

    [SerializeField] private CanvasGroup        _FooterUI;
    [SerializeField] private CanvasGroup        _GameOverPanel;
    [SerializeField] private CanvasGroup        _ControlsUI;

    [SerializeField] private TMP_Text           _PointsText_Tmp;
    [SerializeField] private ArcadeScoreScript  Scorer;

    [SerializeField] private UnityEvent         _OnEndMinigame;

    [SerializeField] protected T                _GameData;

    protected abstract void InitializeMiniGame();

    protected abstract IEnumerator Start();

    protected void AddScore(float additional)
    {
        _GameData.currentScore += additional;
        // The cast truncates, so 12.7 shows as 12.
        Scorer.SetValue((int)_GameData.currentScore, false);
    }

    protected virtual void TriggerEndscreen()
    {
        PointsGameEnd((int)_GameData.currentScore);

        _OnEndMinigame?.Invoke();

        ArcadeEndscreen.Begin();
    }

    protected IEnumerator EndSequence()
    {
        yield return new WaitForSeconds(0.5f);
        // The text shows the raw float, such as 12.7, while the endscreen receives 12.
        _PointsText_Tmp.text = _GameData.currentScore.ToString();

        TriggerEndscreen();
    }

    protected IEnumerator EndSequenceCustomDelay(float delay)
    {
        yield return new WaitForSeconds(delay);

        _PointsText_Tmp.text = _GameData.currentScore.ToString();

        TriggerEndscreen();
    }

    public override bool OnInteractInput(InputAction.CallbackContext context)
    {
        // Only the started phase while inactive counts, so held or repeated presses cannot restart
        // the game.
        if (context.started && gameState == MiniGameState.Inactive)
        {
            // Both fades take one second.
            LeanTween.alphaCanvas(_FooterUI, 0, 1);
            LeanTween.alphaCanvas(_ControlsUI, 1, 1);

            gameState = MiniGameState.Active;
            OnStartMinigame();

            return true;
        }

        return false;
    }
}
