/*
 * Asset that supplies the generator's per-night configuration: whether the trip timer starts
 * ticking at once, and its base duration. TryGetSetting first searches the named location entries.
 * It then falls back to one default per playable location, and otherwise reports no setting. The
 * two private setting classes share the ISetting interface so both kinds can be read the same way.
 */
using System;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(menuName = "Singleton Scriptable Object/Generator Settings")]
public class GeneratorSettings : SingletonSO<GeneratorSettings>
{
    public bool DefaultTickAtStart;
    public float DefaultDuration;
    [SerializeField] Setting Default_OswaldsHouse;
    [SerializeField] Setting Default_Pizzeria;
    [SerializeField] Setting Default_School;
    [SerializeField] SettingAtLocation[] LocationSettings;

    /// <summary>
    /// Setting.Item1 is tick-at-start and Item2 is the base duration. Names are matched by exact
    /// ordinal comparison, so case and spacing must match. When several entries share a name, the
    /// first one in the array wins.
    /// </summary>
    public bool TryGetSetting(string Name, ZALRIVAN.PlayableLocation Default, out (bool, float) Setting)
    {
        if (LocationSettings != null && LocationSettings.Length != 0)
        {
            ISetting found = LocationSettings.Where(s => s.Name.Equals(Name, StringComparison.Ordinal)).FirstOrDefault();
            if (found != null)
            {
                Setting = (found.TickAtStart, found.BaseDuration);
                return true;
            }
        }

        // The default is used only if no named entry matched. Locations other than the three
        // listed fall through to the failure result.
        switch (Default)
        {
            case ZALRIVAN.PlayableLocation.OswaldsHouse:
                if (Default_OswaldsHouse != null)
                {
                    Setting = (Default_OswaldsHouse.TickAtStart, Default_OswaldsHouse.BaseDuration);
                    return true;
                }
                break;
            case ZALRIVAN.PlayableLocation.Pizzeria:
                if (Default_Pizzeria != null)
                {
                    Setting = (Default_Pizzeria.TickAtStart, Default_Pizzeria.BaseDuration);
                    return true;
                }
                break;
            case ZALRIVAN.PlayableLocation.School:
                if (Default_School != null)
                {
                    Setting = (Default_School.TickAtStart, Default_School.BaseDuration);
                    return true;
                }
                break;
        }

        // On failure the out value is (false, 0), so a caller that ignores the return value gets
        // no timer and zero duration.
        Setting = (false, 0.0f);
        return false;
    }

    /// <summary>
    /// Exposes the same two values from both setting shapes, so the name lookup can return either
    /// through one type.
    /// </summary>
    private interface ISetting
    {
        bool TickAtStart { get; }
        float BaseDuration { get; }
    }

    [Serializable]
    private class SettingAtLocation : ISetting
    {
        public string Name;
        [SerializeField] bool m_TickAtStart;
        [SerializeField] float m_BaseDuration;

        private string[] GetLocationNames => SingletonSO<LevelInfoCollectionScript>.Instance?.GetPrefixList?.ToArray();

        public bool TickAtStart => m_TickAtStart;
        public float BaseDuration => m_BaseDuration;
    }

    [Serializable]
    private class Setting : ISetting
    {
        [SerializeField] bool m_TickAtStart;
        [SerializeField] float m_Duration;

        public bool TickAtStart => m_TickAtStart;
        public float BaseDuration => m_Duration;
    }
}
