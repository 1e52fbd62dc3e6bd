// The game's settings save (graphics, audio, controls, accessibility): one file for every save slot.
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class SettingsSave : KeyedSave
{
    const string FileName = "SettingsSave.json";

    static SettingsSave s_Current;
    static string s_LoadedFrom;

    public static SettingsSave Current => Load(ref s_Current, ref s_LoadedFrom, FileName);

    public static string FilePath => PathOf(FileName);
}
