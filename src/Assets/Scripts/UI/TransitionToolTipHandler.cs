/*
 * Picks and shows a tooltip on Awake: a lost-minigame marker in the save takes precedence and is
 * consumed, otherwise a random tip for the current day or night is used. The day or night is the
 * first daysNights entry contained in the active scene's name, else Episode1.
 */
using UnityEngine;
using TMPro;

public class TransitionToolTipHandler : MonoBehaviour
{

    [SerializeField]
    private string[] daysNights = { "Episode1", "Episode2", "Night1", "Day2", "Night2", "Day3", "Night3", "Day4", "Night4", "Day5", "Night5" };
    [SerializeField]
    private string dayNight;
    public TransitionTooltipData tooltipData;

    public ConvertUISpriteImageScript keyBindConverter;
    public TextMeshProUGUI firstText;
    public TextMeshProUGUI lastText;

    private void Awake()
    {
        CheckDayNight();
        displayToolTip();
    }

    private void CheckDayNight()
    {
        bool breakoutOfLoop = false;
        foreach (string dn in daysNights)
        {
            // Contains matches substrings, so list order decides which entry wins.
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Contains(dn))
            {
                dayNight = dn;
                breakoutOfLoop = true;
                break;
            }
        }
        if (!breakoutOfLoop)
            dayNight = "Episode1";
    }

    private void displayToolTip()
    {
        ToolTips toolTip = null;
        if (GameSave.Current.EventsCompleted.Contains("RecentlyLostMinigame"))
        {
            GameSave.Current.EventsCompleted.Remove("RecentlyLostMinigame");
            toolTip = tooltipData.GetMinigameTooltip();
        }

        if (toolTip == null)
            toolTip = tooltipData.GetRandomTooltip(dayNight);

        firstText.text = toolTip.firstTip;
        // The keybind icon and second text are shown only for tips that need a keybind, and only
        // then is the second text set.
        if (toolTip.needKeybind)
        {
            keyBindConverter.externalGameInput = toolTip.keyBind;
            lastText.text = toolTip.lastTip;
        }
        keyBindConverter.gameObject.SetActive(toolTip.needKeybind);
        lastText.gameObject.SetActive(toolTip.needKeybind);
    }
}
