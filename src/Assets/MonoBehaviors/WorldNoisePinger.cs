/*
 * Periodically sends pings from this object's position to the visual indicator, using the type and
 * priority override set in the inspector. Pinging can be capped to a count or left to ManualPing.
 * It can also stop for good once a quest objective is passed or a named event is completed.
 */
using System;
using UnityEngine;

public class WorldNoisePinger : MonoBehaviour
{
    [SerializeField] private int _pingType = 2;
    [SerializeField] private bool _overridePingPriority;
    [SerializeField] private bool _manualPing;
    [SerializeField] private int _pingCount = 1;
    [SerializeField] private float _pingInterval = 0.5f;
    [SerializeField] private bool _limitedPing;
    [SerializeField] private bool _disableAfterQuest;
    [SerializeField] private string _questDisabler;

    private float _pingTimer;
    private int _pingCounter;

    private void OnEnable()
    {
        if (_disableAfterQuest)
        {
            // _questDisabler is expected as three slash-separated parts: the two quest lookup
            // keys, then the objective. Any other shape skips the quest check.
            string[] questAndObjective = _questDisabler.Split('/');
            if (questAndObjective.Length == 3 &&
                QuestManager.TryGetQuest(questAndObjective[0], questAndObjective[1], out Quest quest) &&
                quest.TryGetObjectiveStep(questAndObjective[2], out int objectiveIndex) &&
                quest.CurrentStep > objectiveIndex)
            {
                DisableNoisePinging();
            }
        }
    }

    private void DisableNoisePinging()
    {
        enabled = false;
    }
    
    private void Update()
    {
        if (_manualPing) return;
        if(_limitedPing && _pingCounter >= _pingCount)
            return;
            
        // _pingTimer starts at 0, so the first ping fires on the first Update. With an interval of
        // 0.5 and a limit of 3, pings go out at t, t+0.5 and t+1 and then stop.
        if (Time.time >= _pingTimer)
        {
            if (_disableAfterQuest)
            {

                string[] questAndObjective = _questDisabler.Split('/');
                if (questAndObjective.Length == 3 &&
                    QuestManager.TryGetQuest(questAndObjective[0], questAndObjective[1], out Quest quest) &&
                    quest.TryGetObjectiveStep(questAndObjective[2], out int objectiveIndex) &&
                    quest.CurrentStep > objectiveIndex)
                {
                    DisableNoisePinging();
                    return;
                }


                // The whole disabler string is also checked as a completed event name.
                if (GameSave.Current.EventsCompleted.Contains(_questDisabler))
                {
                    DisableNoisePinging();
                    return;
                }
            }
            _pingCounter++;
            _pingTimer = Time.time + _pingInterval;
            VisualIndicator.Instance.Ping(transform.position, _pingType, _overridePingPriority);
        }
    }

    /// <summary>
    /// Bypasses the count limit, the timer and the quest checks.
    /// </summary>
    public void ManualPing()
    {
        VisualIndicator.Instance.Ping(transform.position, _pingType, _overridePingPriority);
    }
}
