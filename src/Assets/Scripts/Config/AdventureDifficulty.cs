// The game's own missing type: the adventure's difficulty (Hard is shown as "Nightmare").
public enum AdventureDifficulty
{
    Normal,
    Hard
}
