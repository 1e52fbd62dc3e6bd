// The game's own types: the tips shown on the transition screen, by episode, day or night, and those shown after a lost minigame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class ToolTips
{
    public string firstTip;
    public bool needKeybind;
    public GameInput.KeyMap keyBind;
    public string lastTip;
}

[CreateAssetMenu(fileName = "TransitionTooltipData", menuName = "Scriptable Objects/Transition Tooltip Data")]
public class TransitionTooltipData : ScriptableObject
{
    [Serializable]
    public class DayNightTooltips
    {
        [Tooltip("Part of the scene name, e.g. Night2")]
        public string dayNight;
        public List<ToolTips> tooltips = new List<ToolTips>();
    }

    [SerializeField] private List<DayNightTooltips> tooltipsByDayNight = new List<DayNightTooltips>();
    [SerializeField] private List<ToolTips> minigameTooltips = new List<ToolTips>();

    public ToolTips GetMinigameTooltip() => PickRandom(minigameTooltips);

    // A tip of that day or night; any tip when it has none.
    public ToolTips GetRandomTooltip(string dayNight)
    {
        var match = tooltipsByDayNight.FirstOrDefault(t => t.dayNight == dayNight);
        return PickRandom(match?.tooltips) ?? PickRandom(tooltipsByDayNight.SelectMany(t => t.tooltips).ToList());
    }

    private static ToolTips PickRandom(List<ToolTips> list)
    {
        if (list == null || list.Count == 0)
            return null;
        return list[UnityEngine.Random.Range(0, list.Count)];
    }
}
