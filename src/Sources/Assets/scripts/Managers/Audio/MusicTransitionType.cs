// The game's own missing type: how one music track fades into the next.
public enum MusicTransitionType
{
    LINEAR
}
