/// <summary>
/// Sets the platform rich-presence status for each game phase. Each method first chooses a display
/// token, then fills the keys it uses: "difficulty" always, and "number" for days and nights.
/// </summary>
public static class RichPresenceManager
{
    public static void Set_MainMenu()
    {
        MegaSteamRichPresence.SetDisplay("#Status_MainMenu");
    }
    public static void Set_Prologue(GameSave.CustomDifficulties difficulty)
    {
        MegaSteamRichPresence.SetDisplay("#Status_Prologue");
        // The difficulty is sent as the enum member's name, produced by ToString.
        MegaSteamRichPresence.Set("difficulty", difficulty.ToString());
    }
    public static void Set_Day(int number, GameSave.CustomDifficulties difficulty)
    {
        MegaSteamRichPresence.SetDisplay("#Status_Day");
        // Day and Night share the "number" key, so the display token alone tells them apart.
        MegaSteamRichPresence.Set("number", number.ToString());
        MegaSteamRichPresence.Set("difficulty", difficulty.ToString());
    }
    
    public static void Set_Night(int number, GameSave.CustomDifficulties difficulty)
    {
        MegaSteamRichPresence.SetDisplay("#Status_Night");
        MegaSteamRichPresence.Set("number", number.ToString());
        MegaSteamRichPresence.Set("difficulty", difficulty.ToString());
    }
}
