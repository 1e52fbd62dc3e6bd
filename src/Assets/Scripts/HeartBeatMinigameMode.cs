// The game's own type: which way the heartbeat minigame's tempo runs.
public enum HeartBeatMinigameMode
{
    FastToSlow,
    SlowToFast,
}
