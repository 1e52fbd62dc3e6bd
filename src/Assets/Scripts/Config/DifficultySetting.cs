// The game's own missing type: names of the save's difficulty levels; the "Normal" one is Fear (the save calls Creepy the easiest, Fear normal).
namespace ZALRIVAN
{
    public static class DifficultySetting
    {
        public const GameSave.GameDifficulties Normal = GameSave.GameDifficulties.Fear;
    }
}
