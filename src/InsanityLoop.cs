// The game's looping sound of the insanity system, playing while the insanity level is at or above its own.
using System;

[Serializable]
public class InsanityLoop
{
    public InsanityLevels level;
    public MixedAudioPlayer audioPlayer;
}
