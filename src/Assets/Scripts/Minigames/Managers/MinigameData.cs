/// <summary>
/// Holds the running score that arcade minigames accumulate.
/// </summary>
public class MinigameData
{
    public float currentScore;
}
