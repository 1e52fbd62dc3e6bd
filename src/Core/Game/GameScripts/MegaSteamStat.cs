// The game's own type: one Steam stat, an int or a float within its range, read and written through MegaSteamStatManager.
using System;

public class MegaSteamStat
{
    public string Name { get; }

    public Type Type { get; }

    public IntRange IntRange { get; }

    public FloatRange FloatRange { get; }

    public MegaSteamStat(string name, IntRange range)
    {
        Name = name;
        Type = typeof(int);
        IntRange = range;
    }

    public MegaSteamStat(string name, FloatRange range)
    {
        Name = name;
        Type = typeof(float);
        FloatRange = range;
    }

    public int IntValue
    {
        get => MegaSteamStatManager.GetStat(Name, out int value) ? value : 0;
        set => MegaSteamStatManager.SetStat(Name, value);
    }

    public float FloatValue
    {
        get => MegaSteamStatManager.GetStat(Name, out float value) ? value : 0f;
        set => MegaSteamStatManager.SetStat(Name, value);
    }
}
