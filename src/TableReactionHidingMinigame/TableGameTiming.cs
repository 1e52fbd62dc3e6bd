/*
 * Specializes the hiding-game timing for the table minigame and decides when Bonnie peeks by
 * calling into TableReactionHidingMinigame. BeginGame reads flashlight ownership and tutorial
 * state from the saves and passes them to the mechanic before any peek can start. After each walk
 * animation, MaybePeek either hands control to the mechanic's peek or lets the base timing carry
 * on. Without a flashlight the run uses a fixed iteration count and PeekChance never peeks.
 */
using UnityEngine;

public class TableGameTiming : HidingGameTiming
{
    [SerializeField] private bool AvoidTutorialDebug = false;
    [SerializeField] private TableReactionHidingMinigame PeekMechanic;

    /// <summary>
    /// Sampled for both peek delays and walk delays; DifficultyLevel3 in the mechanic replaces this
    /// whole sampler.
    /// </summary>
    public CleverRandom EndAnimationDelay = new CleverRandom(new float[]
    {
        0.1f,
        0.2f,
        0.5f,
        0.2f,
        1.5f,
        2f,
        0.4f,
        2f,
        3f,
        0.2f,
        3f,
        3.5f,
        0.1f,
        5f,
        7f,
    });

    [field: SerializeField] public bool isFirstTimeTutorial { get; private set; }
    [field: SerializeField] public bool hasFlashlight { get; private set; }
    [SerializeField] private int NoFlashlightBonnieIterations = 1;

    [Header("Tutorial")]
    [SerializeField] private string beatenMinigameKey = "TableReactionBeatenOnce";

    public override void Awake()
    {
        base.Awake();
        PeekMechanic = GameMechanic as TableReactionHidingMinigame;
    }

    protected override void chooseIterations()
    {
        if (!hasFlashlight)
        {
            chosenIterations = NoFlashlightBonnieIterations;
            // BONNIE defers to GetBonnieDirection; any other value is used as it is.
            StartDirectionType final = StartDirection != StartDirectionType.BONNIE ? StartDirection : GetBonnieDirection();
            if (final == StartDirectionType.RANDOM)
                Animations.InitRandom();
            else
                Animations.InitDirection(final == StartDirectionType.LEFT);
        }
        else
        {
            base.chooseIterations();
        }
    }

    public override void NoGame()
    {
        hasFlashlight = GameSave.Current == null || GameSave.Current.GetOwnedAmount("Flashlight") > 0;
        PeekMechanic.SetSpecialCases(hasFlashlight, false);
        PeekMechanic.GuarunteedPeek(Animations.isLeft);
    }

    public override void BeginGame()
    {
        hasFlashlight = GameSave.Current == null || GameSave.Current.GetOwnedAmount("Flashlight") > 0;

        bool isAuto = SettingsSave.Current.GetInt("AutoHidingMinigames", 0) == 1;
        // The tutorial runs only outside auto mode, only before the beaten key is saved, and only
        // with a flashlight.
        isFirstTimeTutorial = !isAuto && (GameSave.Current == null || !GameSave.Current.EventsCompleted.Contains(beatenMinigameKey)) && hasFlashlight;

        if (AvoidTutorialDebug)
            isFirstTimeTutorial = false;

        PeekMechanic.SetSpecialCases(hasFlashlight, isFirstTimeTutorial);

        if (!hasFlashlight || isFirstTimeTutorial)
        {
            base.BeginGame();
            return;
        }

        // Random.Range(1, 3) returns 1 or 2, so this is a coin flip, and it is passed to MaybePeek
        // as the side argument; a false result from MaybePeek falls back to the base game start.
        bool mustPeek = Random.Range(1, 3) == 1;
        if (!MaybePeek(mustPeek))
            base.BeginGame();
    }

    public override void OnAnimationEnd()
    {
        if (!MaybePeek())
            base.OnAnimationEnd();
    }

    private bool MaybePeek()
    {
        return MaybePeek(Animations.isLeft);
    }

    private bool MaybePeek(bool currentSide)
    {
        float delay = EndAnimationDelay.GetFloat();
        // A delay is drawn even when the tutorial branch ignores it. The first execution of a
        // tutorial run always forces a peek. StopAllCoroutines halts only this component's timing
        // coroutines, while the peek itself runs on the mechanic.
        if (isFirstTimeTutorial && Executions == 1)
        {
            PeekMechanic.GuarunteedPeek(currentSide);
            StopAllCoroutines();
            return true;
        }
        else if (PeekMechanic.PlayerMadeMistake || PeekMechanic.PeekChance(delay, currentSide))
        {
            StopAllCoroutines();
            return true;
        }

        return false;
    }

    protected override void ListenForSuccess()
    {
        base.ListenForSuccess();
        if (isFirstTimeTutorial && !PeekMechanic.PlayAutomatic)
        {
            GameSave.Current.EventsCompleted.Add(beatenMinigameKey);
        }
    }

    protected override float GetWalkDelay()
    {
        if (!hasFlashlight || PeekMechanic.isTutorial)
            return base.GetWalkDelay();
        else
            return EndAnimationDelay.GetFloat();
    }

    protected override float GetSecondsAtEnd()
    {
        // Once Bonnie has been blinded the run ends with no extra wait.
        if (PeekMechanic.HasSuccessfullyBlinded)
            return 0;
        else
            return GetWalkDelay();
    }
}
