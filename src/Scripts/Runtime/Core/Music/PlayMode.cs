// The game's own missing type: how one clip is picked from several (the first, at random, at random by weight), or none is played.
public enum PlayMode
{
    SingleFirst,
    SingleFromMultipleRandom,
    SingleFromMultipleRandomByWeight,
    StopAll
}
