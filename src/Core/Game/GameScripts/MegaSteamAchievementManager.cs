/*
 * Tracks Steam achievements, each optionally tied to a progress stat, in a static registry keyed
 * by name. Reading Earned asks SteamUserStats every time. Setting it sets or clears the
 * achievement and moves any linked stat to its range maximum or minimum. The manager registers
 * achievements through Add overloads that ignore repeated names, Increment raises a linked int
 * stat until it reaches its maximum, and Earn marks an achievement directly. Neither Increment nor
 * Earn uploads anything unless its flag calls MegaSteamStatManager.StoreStats.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Steamworks;

public class MegaSteamAchievement
{
    public string Name { get; set; }

    public MegaSteamStat Stat { get; set; }

    public bool Earned
    {
        // Reads as false both when the achievement is not earned and when the lookup itself fails,
        // for example for an unknown name.
        get => SteamUserStats.GetAchievement(Name, out var earned) && earned;
        set
        {
            if (value)
            {
                SteamUserStats.SetAchievement(Name);

                if (Stat != null)
                {
                    // Type picks which value and range pair is used, so any stat that is not int
                    // takes the float path.
                    if (Stat.Type == typeof(int))
                        Stat.IntValue = Stat.IntRange.Max;
                    else
                        Stat.FloatValue = Stat.FloatRange.Max;
                }
            }
            else
            {
                SteamUserStats.ClearAchievement(Name);

                if (Stat != null)
                {
                    if (Stat.Type == typeof(int))
                        Stat.IntValue = Stat.IntRange.Min;
                    else
                        Stat.FloatValue = Stat.FloatRange.Min;
                }
            }
        }
    }

    public MegaSteamAchievement(string name) => Name = name;

    public MegaSteamAchievement(string name, MegaSteamStat stat)
    {
        Name = name;
        Stat = stat;
    }

    public MegaSteamAchievement(string name, string statName, IntRange range)
    {
        Name = name;
        Stat = new MegaSteamStat(statName, range);
    }

    public MegaSteamAchievement(string name, string statName, FloatRange range)
    {
        Name = name;
        Stat = new MegaSteamStat(statName, range);
    }

    public MegaSteamAchievement(string name, string statName, int statMin, int statMax)
    {
        Name = name;
        Stat = new MegaSteamStat(statName, new IntRange(statMin, statMax));
    }

    public MegaSteamAchievement(string name, string statName, float statMin, float statMax)
    {
        Name = name;
        Stat = new MegaSteamStat(statName, new FloatRange(statMin, statMax));
    }
}

public static class MegaSteamAchievementManager
{
    /// <summary>
    /// Keyed by achievement name, and the first instance added under a name is the one kept.
    /// </summary>
    private static readonly Dictionary<string, MegaSteamAchievement> achievements = new Dictionary<string, MegaSteamAchievement>();

    public static IEnumerable<MegaSteamAchievement> Enumerable => achievements.Values;

    /// <summary>
    /// Throws KeyNotFoundException for a name that was never added; TryGet avoids that.
    /// </summary>
    public static MegaSteamAchievement Get(string name) => achievements[name];

    public static bool TryGet(string name, out MegaSteamAchievement achievement) => achievements.TryGetValue(name, out achievement);

    public static void Add(MegaSteamAchievement achievement)
    {
        // A second Add with the same name is silently dropped, even if it carries a different
        // stat.
        if (!achievements.ContainsKey(achievement.Name))
        {
            achievements.Add(achievement.Name, achievement);
        }
    }

    public static void Add(string name) => Add(new MegaSteamAchievement(name));

    public static void Add(string name, MegaSteamStat stat) => Add(new MegaSteamAchievement(name, stat));

    public static void Add(string name, string statName, IntRange range) => Add(new MegaSteamAchievement(name, statName, range));
    public static void Add(string name, string statName, FloatRange range) => Add(new MegaSteamAchievement(name, statName, range));

    public static void Add(string name, string statName, int statMin, int statMax) => Add(new MegaSteamAchievement(name, statName, statMin, statMax));
    public static void Add(string name, string statName, float statMin, float statMax) => Add(new MegaSteamAchievement(name, statName, statMin, statMax));

    /// <summary>
    /// Does nothing for unknown or already earned names, and otherwise needs a linked int stat.
    /// With range 0..10, value 9 and amount 1, the value reaches 10 and Earned is set. With amount
    /// 5 the value would be 14, but the Earned setter then assigns the max, 10.
    /// </summary>
    public static void Increment(string achievementName, int amount = 1, bool store = false)
    {
        if (TryGet(achievementName, out var achievement) && !achievement.Earned)
        {
            achievement.Stat.IntValue += amount;

            if (achievement.Stat.IntValue >= achievement.Stat.IntRange.Max)
                achievement.Earned = true;

            if (store)
                MegaSteamStatManager.StoreStats();
        }
    }

    /// <summary>
    /// Sets the achievement without touching progress, though the Earned setter still moves any
    /// linked stat to its max.
    /// </summary>
    public static void Earn(string achievementName, bool storeOnEarned = false)
    {
        if (TryGet(achievementName, out var achievement) && !achievement.Earned)
        {
            achievement.Earned = true;

            if (storeOnEarned)
                MegaSteamStatManager.StoreStats();
        }
    }
}
