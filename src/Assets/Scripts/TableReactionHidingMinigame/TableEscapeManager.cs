/*
 * Moves the player out from under a table when the static
 * TableReactionHidingMinigame.PlayerMustEscape action fires. Each EscapableTable hooks its hiding
 * spots' enter and exit events and reports to this manager, which keeps the table the player is
 * under in CurrentTable. On the escape signal the manager stops that table's entrance animations,
 * disables its hiding spots for a cooldown, teleports the player to the table's center, plays the
 * escape effect facing the chosen side and starts the Gold Bonnie reaction. OnEscapeAnimationDone
 * must then be called to give control back and clear isEscaping.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TableEscapeManager : MonoBehaviour 
{
    public VFXPlayer EscapeAnimation;

    [Header("Overrides")]
    public GameObject GoldBonniePointOverride;
    [Space]
    public bool overrideDirectionWhenExit;
    public bool overrideExitIsLeft;

    public bool overrideDirectionWhenDone;
    [Space]
    public bool overrideDoneIsLeft;
    public bool overrideBonnieDirection;
    [Space]
    public bool overrideBonnieIsLeft;

    [Header("References")]
    [SerializeField] private AIControllerUtility ActorController;
    [SerializeField] private GoldBonnieTableEscapeReaction BonnieReaction;
    [SerializeField] private EscapableTable[] Tables;

    [Header("Debug")]
    [SerializeField] private EscapableTable CurrentTable;
    [SerializeField] private bool isEscaping;


    /// <summary>
    /// Raises the shared static action directly, so every subscribed manager reacts, not just this
    /// one.
    /// </summary>
    public void EscapeTest(bool bol)
    {
        TableReactionHidingMinigame.PlayerMustEscape?.Invoke(bol);
    }

    private void Awake()
    {
        // Subscribing in Awake is paired with removal in OnDestroy, so the static action does not
        // keep calling a destroyed manager.
        TableReactionHidingMinigame.PlayerMustEscape += ListenForEscapeTime;

        foreach (EscapableTable table in Tables)
        {
            table.Initialize(this);
        }
    }

    private void OnDestroy()
    {
        TableReactionHidingMinigame.PlayerMustEscape -= ListenForEscapeTime;
        foreach (EscapableTable table in Tables)
        {
            table.DeInitialize();
        }
    }

    public void playerEntered(EscapableTable Table)
    {
        CurrentTable = Table;
    }

    public void playerExited()
    {
        // During an escape an exit does not clear the table, so CurrentTable stays set until
        // OnEscapeAnimationDone resets isEscaping.
        if (!isEscaping)
        {
            CurrentTable = null;
        }
    }

    private void ListenForEscapeTime(bool isSideLeft)
    {
        // No table means the player is not hiding under one of these tables, so the signal is
        // ignored.
        if (CurrentTable == null)
            return;

        // Both sides start from the signal's side; the Inspector overrides can replace each one
        // independently.
        bool finalPlayerIsLeft = isSideLeft;
        bool finalBonnieIsLeft = isSideLeft;

        if (overrideDirectionWhenExit)
            finalPlayerIsLeft = overrideExitIsLeft;

        if (overrideBonnieDirection)
            finalBonnieIsLeft = overrideBonnieIsLeft;

        CurrentTable.StopAllEntranceAnimations();
        isEscaping = true;
        // EscapableTable is a plain serializable class with no way to run coroutines, so this
        // manager hosts its cooldown.
        StartCoroutine(CurrentTable.HidingInteractionCooldown());
        ActorController.TeleportPlayerToTarget(CurrentTable.CenterPoint);
        ((OswaldController)PlayerController.Instance).hidingCamController.TrySetSnapAndTargetOswald();
        EscapeAnimation.transform.position = CurrentTable.CenterPoint.position;
        // A left side maps to the "E" direction for both the effect and Oswald, and a right side
        // maps to "W".
        if (finalPlayerIsLeft)
        {
            EscapeAnimation.SetDirection("E", true);
            GameManager.Instance.Oswald.SetFacingDirection("E");
        }
        else
        {
            EscapeAnimation.SetDirection("W", true);
            GameManager.Instance.Oswald.SetFacingDirection("W");
        }
        EscapeAnimation.Play();
        GameManager.Instance.Oswald.SetVisible();

        OswaldController oswaldController = PlayerController.Instance as OswaldController;

        if (oswaldController != null && oswaldController.hidingCamController != null)
        {
            (PlayerController.Instance as OswaldController).hidingCamController.DisablePanCamera();
        }

        // Without an override point the reaction happens at the table center and gets true as its
        // last argument; with one it happens at the override's position and gets false.
        if (GoldBonniePointOverride == null)
        {
            BonnieReaction.BeginReaction(CurrentTable.CenterPoint.position, finalBonnieIsLeft, ActorController, true);
        }
        else
        {
            BonnieReaction.BeginReaction(GoldBonniePointOverride.transform.position, finalBonnieIsLeft, ActorController, false);
        }
    }

    public void OnEscapeAnimationDone()
    {
        ActorController.SetPlayerActive();

        if (overrideDirectionWhenDone)
        {
            if (overrideDoneIsLeft)
                GameManager.Instance.Oswald.SetFacingDirection("E");
            else
                GameManager.Instance.Oswald.SetFacingDirection("W");
        }

        isEscaping = false;
    }
}

/// <summary>
/// Groups one table's hiding spots, entrance effects and center point; Initialize must run before
/// any spot event fires, since the handlers report to Manager.
/// </summary>
[System.Serializable]
public class EscapableTable
{
    public InteractableHidingSpot[] HidingSpots;
    public VFXPlayer[] EntranceAnimations;
    public Transform CenterPoint;

    [SerializeField] private bool isPlayerIn;
    [SerializeField] public InteractableHidingSpot CurrentHidingSpot;
    private TableEscapeManager Manager;

    public void Initialize(TableEscapeManager M)
    {
        Manager = M;
        for (int i = 0; i < HidingSpots.Length; i++)
        {
            HidingSpots[i].OnEnterEvent.AddListener(playerEntered);
            HidingSpots[i].OnExitEvent.AddListener(playerExited);
        }
    }

    public void DeInitialize()
    {
        for (int i = 0; i < HidingSpots.Length; i++)
        {
            HidingSpots[i].OnEnterEvent.RemoveListener(playerEntered);
            HidingSpots[i].OnExitEvent.RemoveListener(playerExited);
        }
    }

    private void playerEntered()
    {
        isPlayerIn = true;
        Manager.playerEntered(this);
        for (int i = 0; i < HidingSpots.Length; i++)
        {
            // If several spots report a running event, the last one in the array becomes
            // CurrentHidingSpot.
            if (HidingSpots[i].IsEventRunning)
            {
                CurrentHidingSpot = HidingSpots[i];
            }
        }
    }

    private void playerExited()
    {
        isPlayerIn = false;
        Manager.playerExited();
        CurrentHidingSpot.SetEventDone();
    }

    public void StopAllEntranceAnimations()
    {
        if (EntranceAnimations == null || EntranceAnimations.Length == 0)
        {
            Log.Warning("Table should have references to entrance animations to cancel upon escape.");
        }

        foreach (var animation in EntranceAnimations)
        {
            animation.SetFrameAndStop(0);
        }
    }

    public IEnumerator HidingInteractionCooldown()
    {
        // Each spot's own active state is saved first, so spots that started inactive stay
        // inactive after the 6-second wait.
        bool[] previousActiveStatus = new bool[HidingSpots.Length];
        for (int i = 0; i < previousActiveStatus.Length; i++)
        {
            previousActiveStatus[i] = HidingSpots[i].gameObject.activeSelf;
            HidingSpots[i].gameObject.SetActive(false);
            HidingSpots[i].GetComponent<ManagedInteractable>().InteractionCooldownCall(6);
        }

        yield return new WaitForSeconds(6);

        for (int i = 0; i < previousActiveStatus.Length; i++)
        {
            HidingSpots[i].gameObject.SetActive(previousActiveStatus[i]);
        }
        
        // The entrance animations are reset again once the spots come back.
        StopAllEntranceAnimations();
    }
}
