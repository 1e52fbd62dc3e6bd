/*
 * Exposes static InfiniteRunnerMinigame settings as public instance methods, the form a
 * component's UnityEvent can target in the Inspector; each passes its argument straight through.
 */
using UnityEngine;

public class RunnerMinigameUtility : MonoBehaviour
{
    public void ShowTutorial()
    {
        // Show and hide share one static call and differ only in the flag.
        InfiniteRunnerMinigame.ShowTutorial(true);
    }

    public void HideTutorial()
    {
        InfiniteRunnerMinigame.ShowTutorial(false);
    }

    public void SetInfinite(bool flag)
    {
        InfiniteRunnerMinigame.SetInfinite(flag);
    }

    public void SetWinOnly(bool flag)
    {
        InfiniteRunnerMinigame.SetWinOnly(flag);
    }

    public void SetAlternateWin(string alternate)
    {
        InfiniteRunnerMinigame.SetAlternateWin(alternate);
    }

    public void SetGlobalDelta(float val)
    {
        InfiniteRunnerMinigame.SetGlobalDelta(val);
    }

    public void AllowImpossibleObstacle(bool flag)
    {
        InfiniteRunnerMinigame.SetImpossibleObstacleFlag(flag);
    }
}
