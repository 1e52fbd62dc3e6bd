/*
 * Displays one checkpoint row: Setup fills the level name and time, and SetTime later updates only
 * the time.
 */
using TMPro;
using UnityEngine;

public class SpeedrunChekpoint : MonoBehaviour
{
    [SerializeField] TMP_Text levelText;
    [SerializeField] TMP_Text timeText;

    public void Setup(string levelName, string timeStamp)
    {
        levelText.SetText(levelName);
        timeText.SetText(timeStamp);
    }

    public void SetTime(string timeStamp)
    {
        timeText.SetText(timeStamp);
    }
}
