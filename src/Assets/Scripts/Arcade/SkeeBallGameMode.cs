// The game's own type: whether the skeeball arcade game is played alone or against Oswald.
public enum SkeeBallGameMode
{
    Solo,
    VsAI,
}
