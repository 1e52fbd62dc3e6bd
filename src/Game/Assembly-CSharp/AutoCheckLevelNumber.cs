/*
 * On each enable, compares the current save's TimePrefix and DayNumber with the configured episode
 * or night, and fires exactly one of OnLevelMatched or OnLevelNotMatched.
 */
using UnityEngine;
using UnityEngine.Events;

public class AutoCheckLevelNumber : MonoBehaviour
{
    [SerializeField]
    private bool IsEpisode;

    [SerializeField, Range(1, 5)]
    private int Night = 1;

    [SerializeField, Range(1, 3)]
    private int Episode = 1;

    [SerializeField]
    private UnityEvent OnLevelMatched;

    [SerializeField]
    private UnityEvent OnLevelNotMatched;

    private void OnEnable()
    {
        // DayNumber is compared as a string, so Night 3 matches only "3". IsEpisode decides
        // whether Night or Episode is used.
        if ((IsEpisode && GameSave.Current.TimePrefix == "Episode" && GameSave.Current.DayNumber == Episode.ToString()
            || !IsEpisode && GameSave.Current.TimePrefix == "Night" && GameSave.Current.DayNumber == Night.ToString()))
        {
            OnLevelMatched?.Invoke();
            return;
        }
        OnLevelNotMatched?.Invoke();
    } 
}
