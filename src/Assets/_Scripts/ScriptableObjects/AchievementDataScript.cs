/*
 * Asset describing one achievement. It exposes its inspector fields read-only, derives an
 * underscore-style identifier from the title, and hands itself to the achievement manager for
 * display.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AchievementData", menuName = "Scriptable Object/Achievement Data")]
public class AchievementDataScript : ScriptableObject, IAchievementPopupData
{
    public enum Score
    {
        Bronze,
        Silver,
        Gold,
        Platinum
    }

    [SerializeField] private bool m_hidden = false;
    [SerializeField] private Sprite m_icon;
    [SerializeField] private string m_title;
    [SerializeField] private string m_stat;
    [SerializeField] private string m_description;
    [SerializeField, TextArea] private string m_unlockRequirement;
    [SerializeField] private int m_goalAmount = 1;

    [SerializeField, TextArea] private string m_devNotes;

    [SerializeField] private bool isGlobalType = true;

    public Sprite icon => m_icon;
    public string title => m_title;
    public string stat => m_stat;
    public string description => m_description;
    public string unlockrequirement => m_unlockRequirement;

    public int GoalAmount => m_goalAmount;
    public bool IsGlobalType => isGlobalType;
    public bool hidden => m_hidden;

    /// <summary>
    /// Upper-cases the title, turns spaces into underscores and drops apostrophes, commas and
    /// exclamation marks. For example, "Don't Stop!" becomes "DONT_STOP".
    /// </summary>
    public string SteamName => title.ToUpper().Replace(' ', '_').Replace("'", "").Replace(",", "").Replace("!", "");

    public void Show()
    {
        // If no manager instance exists, the call is skipped and nothing is shown.
        AchievementManager.Instance?.ShowAchievement(this);
    }
}
