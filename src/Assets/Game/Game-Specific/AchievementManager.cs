/*
 * Keeps achievement progress in the global save, mirrors it to Steam through
 * MegaSteamAchievementManager, and shows unlock popups one at a time. Unlocks are stored as keys
 * of the form FNAF/Achievement/<title> in GlobalSave.Current.AchievementsUnlocked, and global-type
 * achievements also keep a running count under that key. UpdateAchievement adds progress, pushes
 * it to the Steam stat, and on reaching the goal marks, earns and saves. ShowAchievement either
 * starts a popup or queues it, and each finished popup tween pulls the next queued entry. OnEnable
 * registers every database achievement with Steam and reconciles the two records.
 */
using System;
using System.Collections.Generic;
using LazyMagic.LazyClasses;
using UnityEngine;
using UnityEngine.Events;
using System.Linq;

public class AchievementManager : SingletonMB<AchievementManager>
{
    /// <summary>
    /// Prefix of every save key; the title "Baby" gives "FNAF/Achievement/Baby".
    /// </summary>
    public const string ACHIEVEMENT_PREFIX = "FNAF/Achievement";
    public const string COUNT_SUFFIX = "Count";

    public static UnityEvent<int> OnAchievementAcquired;
    public static Action<string> OnAchievementUnlocked;

    [SerializeField]
    private RectTransform PopupWindow, PopupOutsidePoint, PopupInsidePoint;
    [SerializeField]
    private string IconNodePath = "Icon", TitleNodePath = "Title", DescriptionNodePath = "Description";
    [SerializeField]
    private MixedAudioPlayer PopupAudio;

    /// <summary>
    /// True from the start of a popup until its slide-back finishes with an empty queue; while it
    /// is true, ShowAchievement queues instead of showing.
    /// </summary>
    private bool popupActive = false;
    public bool IsPopupActive => popupActive;
    /// <summary>
    /// PopupAchievementData waits while this is running before showing anything.
    /// </summary>
    private Timer PopupDelay;

    public static bool showDebug = false;

    #region Data - Properties - Methods
    /// <summary>
    /// Pending popups, oldest first; created on the first queued entry.
    /// </summary>
    private List<IAchievementPopupData> Queue;

    protected void OnEnable()
    {
        // Parks the popup at the inside point, where each popup also ends.
        PopupWindow.anchoredPosition = PopupInsidePoint.anchoredPosition;
        PopupDelay = new Timer(1, 1, false);
        // Expired at once; ShowAchievement restarts it before each popup it shows directly.
        PopupDelay.Expire();

        foreach(var achievement in SingletonSO<AchievementDatabaseScript>.Instance.Achievements)
        {
            // Multi-step achievements get a Steam stat from 0 to GoalAmount, named after stat if
            // set, else after SteamName; SteamName "X" with no stat gives "X_STAT".
            if(achievement.GoalAmount > 1)
            {
                if (string.IsNullOrEmpty(achievement.stat))
                {
                    MegaSteamAchievementManager.Add(achievement.SteamName, $"{achievement.SteamName}_STAT", 0, achievement.GoalAmount);
                }
                else
                {
                    MegaSteamAchievementManager.Add(achievement.SteamName, $"{achievement.stat}_STAT", 0, achievement.GoalAmount);
                }
            }
            else
            {
                MegaSteamAchievementManager.Add(achievement.SteamName);
            }

            // Earned on Steam only: granted locally at the full goal through UpdateAchievement.
            // Held locally only: marked earned on Steam.
            if(HasAchievement(achievement) != MegaSteamAchievementManager.Get(achievement.SteamName).Earned)
            {
                if (!HasAchievement(achievement))
                {
                    UpdateAchievement(achievement, achievement.GoalAmount);
                }
                else
                {
                    MegaSteamAchievementManager.Get(achievement.SteamName).Earned = true;
                }
            }
        }
    }

    public static bool HasAchievement(IAchievementPopupData dat) => HasAchievement(dat.title);
    public static void AchievementMet(IAchievementPopupData dat) => AchievementMet(dat.title);

    public static bool HasAchievement(string title)
        => GlobalSave.Current.AchievementsUnlocked.Contains(ACHIEVEMENT_PREFIX + $"/{title}");
    public static void AchievementMet(string title)
        => GlobalSave.Current.AchievementsUnlocked.Add(ACHIEVEMENT_PREFIX + $"/{title}");

    /// <summary>
    /// Out-of-range indexes or a null name list give false; a null name is looked up as
    /// "NULL_ACHIEVEMENT".
    /// </summary>
    public static bool HasAchievement(int index)
    {
        if (index >= 0 &&
            SingletonSO<AchievementDatabaseScript>.Instance.GetAchievementsName != null &&
            index < SingletonSO<AchievementDatabaseScript>.Instance.GetAchievementsName.Count())
        {
            string achievement = SingletonSO<AchievementDatabaseScript>.Instance.GetAchievementsName.ElementAt(index);
            return HasAchievement(achievement ?? "NULL_ACHIEVEMENT");
        }
        return false;
    }

    /// <summary>
    /// This method does not check HasAchievement itself, so a repeat call at the goal runs the
    /// unlock steps again; AchievementHook checks first.
    /// </summary>
    public static void UpdateAchievement(AchievementDataScript dat, int amount)
    {
        // Global types accumulate: amount is added to the stored count and saved back, so with
        // GoalAmount 5 and 4 stored, a call with 1 stores 5 and unlocks. Other types compare the
        // passed amount directly.
        if (dat.IsGlobalType)
        {
            amount = amount + GlobalSave.Current.GetAchievementData(ACHIEVEMENT_PREFIX + $"/{dat.title}");
            GlobalSave.Current.SetAchievementData(ACHIEVEMENT_PREFIX + $"/{dat.title}", amount);
        }

        // The Steam stat receives the total after accumulation, not the increment.
        UpdateSteamAchievement(dat, amount);

        if (amount >= dat.GoalAmount)
        {
            dat.Show();
            AchievementMet(dat.title);
            MegaSteamAchievementManager.Earn(dat.SteamName, true);
            // Written to disk only on unlock; intermediate counts stay in GlobalSave.Current.
            GameLoader.TrySaveGlobalSave();

            Debug.Log($"[AchievementManager] {dat.title} unlocked!, current count: {amount}");
        }
        else
        {
            Debug.Log($"[AchievementManager] {dat.title}, updated count: {amount}");
        }
    }

    static void UpdateSteamAchievement(AchievementDataScript dat, int amount)
    {
        var _achievement = MegaSteamAchievementManager.Get(dat.SteamName);
        var _stat = _achievement.Stat;

        if (_stat != null)
            _stat.IntValue = amount;
    }

    /// <summary>
    /// Returns -1 for unknown names and for achievements that are not global; otherwise the int at
    /// FNAF/Achievement/&lt;title&gt;/Count, 0 if absent.
    /// </summary>
    public static int GetAchievementProgress(string achievementName)
    {
        if (SingletonSO<AchievementDatabaseScript>.Instance.TryGetAchievement(achievementName, out var achievement))
        {
            if (!achievement.IsGlobalType)
                return -1;

            return GlobalSave.Current.GetInt(ACHIEVEMENT_PREFIX + $"/{achievement.title}/{COUNT_SUFFIX}", 0);
        }
        else
        {
            return -1;
        }
    }

    public static void AchievementMet(int index)
    {
        if(index >= 0 &&
            SingletonSO<AchievementDatabaseScript>.Instance.GetAchievementsName != null &&
            index < SingletonSO<AchievementDatabaseScript>.Instance.GetAchievementsName.Count())
        {
            string achievement = SingletonSO<AchievementDatabaseScript>.Instance.GetAchievementsName.ElementAt(index);
            AchievementMet(achievement);
        }
    }

    /// <summary>
    /// Counts database entries whose unlock key is present, so keys in the save that match no entry
    /// are not counted.
    /// </summary>
    public static int AchievementMetCount => SingletonSO<AchievementDatabaseScript>
        .Instance
        .Achievements
        .Where(achievement => HasAchievement(achievement.title))
        .Count();

    public static int TotalAchievements => SingletonSO<AchievementDatabaseScript>.Instance.Achievements.Length;
    #endregion


    #region Testing
    [ContextMenu("Clear Achievements")]
    public void ClearAchievements()
    {
        if(SingletonSO<AchievementDatabaseScript>.Instance == null)
            return;

        for (int i = 0; i < SingletonSO<AchievementDatabaseScript>.Instance.Achievements.Length; i++)
        {
            var dat = SingletonSO<AchievementDatabaseScript>.Instance.Achievements[i];
            // Only unlock keys are removed; stored counts remain, so global achievements resume
            // from their old totals.
            GlobalSave.Current.AchievementsUnlocked.Remove(ACHIEVEMENT_PREFIX + $"/{dat.title}");
        }
    }


    [ContextMenu("Unlock All Achievements")]
    public void UnlockAllAchievements()
    {
        if (SingletonSO<AchievementDatabaseScript>.Instance != null)
        {
            // starting at 1 due to any best of achievements are managed through others
            for (int i = 1; i < SingletonSO<AchievementDatabaseScript>.Instance.Achievements.Length; i++)
            {
                var dat = SingletonSO<AchievementDatabaseScript>.Instance.Achievements[i];
                UpdateAchievement(dat, dat.GoalAmount);
            }
        }
    }
    #endregion

    private void Update()
    {
        PopupDelay.Run();

        if (showDebug)
        {
            // Achievements that are unknown or not global show -1 here.
            DebugTextOverlay.ShowTextL(new[]
            {
                $"Player Trips:  {GetAchievementProgress("Baby")}",
                $"Lights Flicked:  {GetAchievementProgress("The Light of '87")}",
                $"Jinx Seen: {GetAchievementProgress("Jinx's Favorite")}",
                $"Candy Machine Interactions: {GetAchievementProgress("Sugar Rush")}",
                $"Action Button during Cinematic: {GameSave.Current.CutsceneInteractionCount}",
                $"NPCs Interacted: {GetAchievementProgress("Social Butterfly")}",
                $"Clues Found: {GameSave.Current.GetOwnedAmount("Hidden Dad Item")}",
                $"Tickets Collected: Not Yet Implemented"
            }, Color.cyan);
        }
    }

    #region Popup
    public void ShowAchievement(IAchievementPopupData dat)
    {
        // Already-unlocked achievements are never shown from here.
        if (HasAchievement(dat.title)) return;

        if (popupActive)
        {
            Queue ??= new List<IAchievementPopupData>();

            Queue.Add(dat);
            return;
        }

        // Only directly shown popups restart the delay; queued ones started by PushoutQueue skip
        // it.
        PopupDelay.ResetAndSimulateRun();
        PopupAchievementData(dat);
    }

    void PushoutQueue()
    {
        PopupAchievementData(Queue[0]);
        Queue.RemoveAt(0);
    }

    void PopupAchievementData(IAchievementPopupData dat)
    {
        popupActive = true;

        // Waits while an item popup is showing or PopupDelay runs, so an achievement popup does
        // not start over an item popup.
        this.InvokeDelayed(new WaitWhile(() => (ItemPopupManager.Instance?.IsPopupActive ?? false) || PopupDelay.isRunning), () =>
        {
            if (dat is AchievementDataScript)
            {
                var index = SingletonSO<AchievementDatabaseScript>.Instance?.IndexOf(dat as AchievementDataScript);
            }

            // Entry 0 is granted once every other entry is unlocked: with 20 entries and 19
            // unlocked while entry 0 is not, it is advanced by 1.
            if (TotalAchievements > 0 &&
                !HasAchievement(SingletonSO<AchievementDatabaseScript>.Instance.Achievements[0].title) &&
                AchievementMetCount == TotalAchievements - 1)
            {
                UpdateAchievement(SingletonSO<AchievementDatabaseScript>.Instance.Achievements[0], 1);
            }

            // The icon node and its Image are required; the title and description lookups below
            // are null-conditional.
            var imgTransform = PopupWindow.Find(IconNodePath);
            if (imgTransform == null)
            {
                return;
            }

            var imgRef = imgTransform.GetComponent<UnityEngine.UI.Image>();
            if (imgRef == null)
            {
                return;
            }

            imgRef.SetSprite(dat.icon);
            PopupWindow.Find(TitleNodePath)?.GetComponent<TMPro.TMP_Text>()?.SetText(dat.title);
            PopupWindow.Find(DescriptionNodePath)?.GetComponent<TMPro.TMP_Text>()?.SetText(dat.description);

            // Listeners get the title when the popup is shown, not when the unlock is recorded.
            OnAchievementUnlocked?.Invoke(dat.title);

            PopupAudio.PlayAudio();

            // Slides out to PopupOutsidePoint, holds for PopupWindowStayDuration, then slides
            // back; both legs ignore time scale, so they still play while the game is paused.
            LeanTween.moveLocal(PopupWindow.gameObject, PopupOutsidePoint.anchoredPosition, SingletonSO<AchievementPopupSettings>.Instance.InTransitionDuration)
                .setEase(LeanTweenType.easeOutQuint)
                .setIgnoreTimeScale(true)
                .setIgnoreTimeScale(true)
                .setOnComplete(() =>
                {
                    LeanTween.moveLocal(PopupWindow.gameObject, PopupInsidePoint.anchoredPosition, SingletonSO<AchievementPopupSettings>.Instance.OutTransitionDuration)
                        .setEase(LeanTweenType.easeOutQuint)
                        .setIgnoreTimeScale(true)
                        .setIgnoreTimeScale(true)
                        .setDelay(SingletonSO<AchievementPopupSettings>.Instance.PopupWindowStayDuration)
                        .setOnComplete(() =>
                        {
                            // The next queued popup starts straight from this callback, so
                            // popupActive stays true across the whole queue.
                            if (Queue != null && Queue.Count > 0)
                            {
                                PushoutQueue();
                            }
                            else
                            {
                                popupActive = false;
                            }
                        });
                });
        });
    }
    #endregion
}
