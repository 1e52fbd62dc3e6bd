/*
 * Shows a quest hint in the text box when the tracked quest's objective and sub-objective have
 * stayed the same for longer than the configured wait time. Each frame, Update compares the
 * remembered quest, objective and sub-objective with the current ones and restarts an unscaled
 * timer on any change. When the timer runs past the wait time, ShowHint looks up a hint, shows it
 * and restarts the timer. The wait time comes from a saved index: Load reads it, Save writes it,
 * and HintRate's static events update it. Start subscribes to those events before loading.
 */
using EasyUnityInternals;
using TMPro;
using UnityEngine;

public class HintTracker : MonoBehaviour
{
    /// <summary>
    /// Settings key under which the hint-rate index is stored.
    /// </summary>
    public static string WAITTIME = "HINTWAITTIME";

    /// <summary>
    /// Set by UpdateWaitTime and cleared by Load and Save.
    /// </summary>
    public bool HasAnyChanged { get; protected set; }

    [SerializeField]
    protected TextBox.Message messageTemplate;

    public bool isShowHint = true;

    protected string currentQuest;
    protected string currentObjective;
    protected string currentSubObjective;

    /// <summary>
    /// Recorded with realtimeSinceStartup, so pausing or a changed time scale does not slow the
    /// hint timer.
    /// </summary>
    protected float lastObjectiveChange;
    /// <summary>
    /// Wait in seconds; 0 turns hints off.
    /// </summary>
    public int HINT_WAIT_TIME;
    public int index;

    protected virtual void Start()
    {
        HintRate.OnHintRateChanged += UpdateWaitTime;
        HintRate.OnIsShowHintChanged += UpdateShowHint;

        Load();
        UpdateCurrentQuestObjectives();
        ResetTimer();
    }

    protected virtual void OnDestroy()
    {
        HintRate.OnHintRateChanged -= UpdateWaitTime;
        HintRate.OnIsShowHintChanged -= UpdateShowHint;
    }

    private void Update()
    {
        // Neither the objective check nor the timer runs while a save is in progress.
        if(GameLoader.SaveRunning)
        {
            return;
        }
        if(QuestObjectiveChanged())
        {
            UpdateCurrentQuestObjectives();
            ResetTimer();
        }
        else
        {
            if (HINT_WAIT_TIME > 0 && Time.realtimeSinceStartup - lastObjectiveChange > HINT_WAIT_TIME && isShowHint)
            {
                ShowHint();
            }
        }
    }

    protected bool QuestObjectiveChanged()
    {
        var currentQuest = QuestManager.TrackingQuest;
        if(!currentQuest)
        {
            // With no tracked quest, the state counts as changed only when a quest identifier is
            // still remembered.
            return !string.IsNullOrEmpty(this.currentQuest);
        }
        if(this.currentQuest != currentQuest.Identifier)
        {
            return true;
        }
        QuestManager.TrackingQuest.TryGetCurrentObjective(out Quest.Objective objective);
        return this.currentObjective != objective.Identifier || this.currentSubObjective != GameSave.Current.CurrentSubObjective;
    }

    protected void UpdateCurrentQuestObjectives()
    {
        if (QuestManager.TrackingQuest)
        {
            this.currentQuest = QuestManager.TrackingQuest.Identifier;
            QuestManager.TrackingQuest.TryGetCurrentObjective(out Quest.Objective objective);
            this.currentObjective = objective.Identifier;
        }
        this.currentSubObjective = GameSave.Current?.CurrentSubObjective;
    }

    protected void ResetTimer()
    {
        lastObjectiveChange = Time.realtimeSinceStartup;
    }

    protected void ShowHint()
    {
        // Returns before the timer restarts, so the hint is tried again next frame while the
        // player is missing or stumbling.
        if (SingletonMB<GameManager>.Instance == null || SingletonMB<GameManager>.Instance.Oswald == null || SingletonMB<GameManager>.Instance.Oswald.IsStumbling)
        {
            return;
        }
        if (AdventurePC.Instance != null && HintsManager.TryGetHint(out string hintText))
        {
            // Waits until a TextBox exists, then checks the player again, because it may be gone
            // by then.
            EasySingleton.GetInstance.InvokeDelayed(new WaitUntil(() => SingletonMB<TextBox>.Instance), delegate
            {
                if (!AdventurePC.Instance)
                {
                    return;
                }
                if (SingletonMB<MenuController>.Instance)
                {
                    SingletonMB<MenuController>.Instance.CloseMenu();
                }
                AdventurePC.Instance.Stop();
                messageTemplate.speaker = AdventurePC.Instance;
                messageTemplate.text = hintText;
                SingletonMB<TextBox>.Instance.overrideBlockerDelay = 0.25f;
                TextBox.Show(messageTemplate, true, true);
            });
        }
        // Runs even when no hint text was found, so the next try comes only after another full
        // wait.
        UpdateCurrentQuestObjectives();
        ResetTimer();
    }

    public void UpdateWaitTime(int hintRate)
    {
        HasAnyChanged = true;
        // Out-of-range values are clamped, so a stored 7 becomes 4, which is five minutes.
        index = Mathf.Clamp(hintRate, 0, 4);

        if (index == 0)
        {
            HINT_WAIT_TIME = 0;
        }
        else
        {
            // Index 3 gives (5-3)*5*60 = 600 s; index 1 gives 1200 s and index 4 gives 300 s.
            HINT_WAIT_TIME = (5 - index) * 5 * (60);
        }
        ResetTimer();
        Debug.Log($"[HintTracker] Hint Rate updated to: {HINT_WAIT_TIME} Seconds");
    }

    public void ToDefaultWaitTime()
    {
        // 3 is the ten-minute default label in HintRate.
        SettingsSave.Current.SetInt(WAITTIME, 3);
        Load();
    }

    public void UpdateShowHint(bool isShow)
    {
        isShowHint = isShow;
    }

    // Debug:
    public void DebugShowHint()
    {
        this.ShowHint();
    }

    public virtual void Load()
    {
        UpdateWaitTime(SettingsSave.Current.GetInt(WAITTIME, 3));
        // Cleared after UpdateWaitTime sets it, so loading is not counted as a user change.
        HasAnyChanged = false;
    }

    public virtual void Save()
    {
        HasAnyChanged = false;
        SettingsSave.Current.SetInt(WAITTIME, index);
    }
}
