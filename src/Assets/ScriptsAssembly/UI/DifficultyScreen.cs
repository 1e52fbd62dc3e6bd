/*
 * A difficulty menu that listens for input at a fixed priority. Choosing a difficulty fades the
 * scene out and starts a new game with that index. Cancel raises OnDifficultyClose.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Events;

public class DifficultyScreen : SingletonInputListener<DifficultyScreen>
{
    public override int Priority => 600000;

    public override bool DefaultInputConsumption => false;

    public void SelectDifficulty(int index)
    {
        // When no SceneFader exists, the fade is skipped and the game still starts.
        SingletonMB<SceneFader>.Instance?.FadeOut();
        GameManager.StartNewGame(index);
    }

    public override bool OnCancelInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started)
        {
            CloseDifficultyScreen();
        }

        // Returns false, so cancel is not reported as consumed.
        return DefaultInputConsumption;
    }

    public void CloseDifficultyScreen()
    {
        OnDifficultyClose?.Invoke();
    }

    public UnityEvent OnDifficultyClose;
}
