// The game's collections in the sound database (SoundDatabaseDataScript).
public enum AudioDatabaseType
{
    Environment,
    Music,
    HidingMinigame,
    Loop
}
