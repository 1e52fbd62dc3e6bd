/*
 * Abstract base for hiding minigames; it listens to input at priority 800000 and consumes input by
 * default. Awake reads the auto-play setting and lets subclasses switch to automatic play. Begin
 * applies the saved difficulty, runs Initialize, enables the listed objects and components, and
 * only then lets Update call UpdateCode. Fail sets the defeat flag once and fires
 * OnMinigameDefeat. Clear disables the listed objects and components. In automatic mode, started
 * input actions are forwarded to the static OnInputInAutoMode event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public abstract class MechanicHidingMinigame : SingletonInputListener<MechanicHidingMinigame>
{
    [Header("Rules")]
    [SerializeField] private bool m_HasFailed;
    [SerializeField] protected bool m_HasWon;

    [Header("Need Activated/Deactivated")]
    [SerializeField] private List<GameObject> GameObjectsUsed;
    [SerializeField] private List<MonoBehaviour> ComponentsUsed;

    public bool PlayAutomatic { get; protected set; }

    public bool WinningEndsGame;

    public bool HasFailed
    {
        get { return m_HasFailed; }
    }

    public bool HasWon
    {
        get { return m_HasWon; }
    }

    public Action OnMinigameDefeat, OnMinigameInstantWin;
    public static Action OnInputInAutoMode;

    [SerializeField] protected bool hasBegun = false;

    public override int Priority => 800000;
    public override bool DefaultInputConsumption => true;

    public abstract void OnApplicationFocus(bool hasFocus);
    protected abstract void Initialize();
    protected virtual void UpdateCode() { }

    #region Difficulty
    protected abstract void DifficultyLevel1();
    protected abstract void DifficultyLevel2();
    protected abstract void DifficultyLevel3();
    #endregion

    protected override void Awake()
    {
        Debug.Log($"~~ Key value is {SettingsSave.Current.GetInt("AutoHidingMinigames", 0)}");
        // Only a stored value of exactly 1 turns automatic play on. A missing key reads as 0.
        PlayAutomatic = SettingsSave.Current.GetInt("AutoHidingMinigames", 0) == 1;
        // EnableAutomaticGameplay runs before base.Awake.
        if (PlayAutomatic)
            EnableAutomaticGameplay();

        base.Awake();
    }

    public void Begin()
    {
        ApplyDifficulty();

        // Initialize runs before the listed objects and components are enabled, so its setup is in
        // place before they run.
        Initialize();

        GameObjectsUsed.ForEach(G => G.SetActive(true));
        ComponentsUsed.ForEach(M => M.enabled = true);

        // Until this is set, Update returns early and UpdateCode never runs.
        hasBegun = true;
    }

    public void Update()
    {
        if (!hasBegun)
            return;

        UpdateCode();
    }

    public virtual void Clear()
    {
        GameObjectsUsed.ForEach(G => G.SetActive(false));
        ComponentsUsed.ForEach(M => M.enabled = false);
    }

    public void Fail()
    {
        // Repeat calls neither change state nor fire OnMinigameDefeat again.
        if (m_HasFailed)
            return;

        m_HasFailed = true;
        OnMinigameDefeat?.Invoke();
    }


    protected void ApplyDifficulty()
    {
        // Without a save, level 2 is used. A saved value outside 1 to 3 calls no difficulty method
        // at all.
        if (GameSave.Current == null)
        {
            DifficultyLevel2();
            return;
        }

        switch (GameSave.Current.Difficulty_HidingMinigames)
        {
            default: break;
            case 1: DifficultyLevel1(); break;
            case 2: DifficultyLevel2(); break;
            case 3: DifficultyLevel3(); break;
        }
    }

    protected virtual void EnableAutomaticGameplay() { }

    protected void OnGameInput(InputAction.CallbackContext ctx)
    {
        if (!PlayAutomatic)
            return;

        // Only the started phase passes, so one press fires OnInputInAutoMode once and not again
        // for later phases.
        if (!ctx.started)
            return;

        OnInputInAutoMode?.Invoke();
    }
}
