/*
 * Lets Oswald hide in and leave this spot through several entry points, each branching on his
 * HideState and on the static HidingLocationManager.isAbleToHide. Start may mark the spot as
 * broken for the current save, which fully disables its ManagedInteractable and swaps its visuals.
 * Update blocks interaction every frame while hiding is not allowed. The hide and unhide paths
 * share the static ManagedInteractable.currentVent with other spots: a traversable spot records
 * itself there on entry and clears it on exit. IsEventRunning is raised by InvokeEnterEvent and
 * InvokeExitEvent and is only lowered when SetEventDone is called.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class InteractableHidingSpot : InteractableCommon
{

    public GameObject HidingSpotPrefab
    {
        get => m_hidingSpotPrefab;
    }
    public VFXPlayer SpecialAnimation
    {
        get => m_specialAnimation;
    }
    /// <summary>
    /// Uses Unity's object-to-bool conversion, so this is true only while a VFXPlayer is assigned
    /// and not destroyed.
    /// </summary>
    public bool HasSpecialAnimation => SpecialAnimation;

    /// <summary>
    /// Clears the flag raised by InvokeEnterEvent or InvokeExitEvent. Nothing in this class calls
    /// it, so IsEventRunning stays true until a caller does.
    /// </summary>
    public void SetEventDone()
    {
        IsEventRunning = false;
    }
    /// <summary>
    /// Only spots with a non-empty identifier can be broken. A spot with no identifier is always
    /// usable.
    /// </summary>
    private bool isBreakable => !string.IsNullOrEmpty(identifier);

    protected override void Start()
    {
        ManagedInteractable managedInteractable;
        // A breakable spot counts as broken when the save's Difficulty_AvailableHidingSpots does
        // not list its identifier. Without a ManagedInteractable on the object, nothing changes
        // and the spot stays usable.
        if (isBreakable && !GameSave.Current.Difficulty_AvailableHidingSpots.Contains(identifier) && TryGetComponent(out managedInteractable))
        {
            managedInteractable.fullyDisableInteractable = true;
            // The visual swap needs both the renderer and the broken sprite. If either is missing,
            // the spot is still disabled but keeps its intact look.
            if (hidingSpotSpriteRenderer && brokenHidingSpotSprite)
            {
                hidingSpotSpriteRenderer.sprite = brokenHidingSpotSprite;

                foreach (GameObject o in brokenHidingSpotAttachments)
                {
                    o.SetActive(false);
                }

                // A SpriteMask on the same object gets the broken sprite too, so masking follows
                // the broken outline.
                if (hidingSpotSpriteRenderer.TryGetComponent(out SpriteMask spriteMask))
                {
                    spriteMask.sprite = brokenHidingSpotSprite;
                }

                foreach (GameObject o in brokenHidingSpotObjectsToEnable)
                {
                    o.SetActive(true);
                }

            }
        }

        base.Start();
    }

    public void InvokeEnterEvent()
    {
        IsEventRunning = true;
        // Entering stops the "Oswalds Terrified" loop. The null-conditional call skips this when
        // no AudioManager exists.
        SingletonMB<AudioManager>.Instance?.StopLoopAudio("Oswalds Terrified");
        OnEnterEvent?.Invoke();
    }
    public void InvokeExitEvent()
    {
        IsEventRunning = true;
        OnExitEvent?.Invoke();
    }

    /// <summary>
    /// Key checked against the save's available hiding spots. Leave it empty for a spot that can
    /// never break.
    /// </summary>
    [SerializeField] string identifier;

    [SerializeField] SpriteRenderer hidingSpotSpriteRenderer;
    [SerializeField] Sprite brokenHidingSpotSprite;
    [SerializeField][Tooltip("Game Objects that need to be disabled if broken")] GameObject[] brokenHidingSpotAttachments;
    [SerializeField][Tooltip("Game Objects that need to be enabled if broken")] GameObject[] brokenHidingSpotObjectsToEnable;

    [SerializeField] GameObject m_hidingSpotPrefab;

    //Add these for oswald to automoveToStartPosition
    public bool MoveToAnimStartPosition;
    public Transform AnimStartPosition;

    [SerializeField] VFXPlayer m_specialAnimation;
    public SpecialAnimType SpecialAnimationType;
    public enum SpecialAnimType { SingleReversible, EnterExit, EnterOnly, ExitOnly, Events, Randomized }

    public string EnterAnimString;
    public string EnterAnimStringAlt;
    public string ExitAnimString;
    public MixedAudioPlayer EnterSFX;
    public MixedAudioPlayer ExitSFX;

    public UnityEvent OnMinigameStarted;

    public UnityEvent OnEnterEvent;
    public UnityEvent OnExitEvent;
    public Transform ExitPoint;
    /// <summary>
    /// Raised by the Invoke*Event methods and cleared only by SetEventDone.
    /// </summary>
    public bool IsEventRunning;

    public bool isTraversalVent;
    

    private void Update()
    {
        if (SingletonMB<GameManager>.Instance?.Oswald)
        {
            // Blocks the spot while hiding is disallowed globally or Oswald carries a ladder. This
            // assumes a ManagedInteractable on the same object, because GetComponent runs each
            // frame without a check.
            bool hideState = !HidingLocationManager.isAbleToHide || SingletonMB<GameManager>.Instance.Oswald.IsCarryingLadder;
            GetComponent<ManagedInteractable>().isBlocked = hideState;

        }
    }

    public override void OnInteract(Component sender)
    {
        
        // With MoveToAnimStartPosition set, the interaction is handed to Oswald's auto-move and
        // returns early, so neither hiding nor base.OnInteract happens here.
        if (MoveToAnimStartPosition && sender is Oswald oswald
            && SingletonMB<SceneFader>.Instance
            && !SingletonMB<SceneFader>.Instance.LoadingScene)
            {
            oswald.StartAutoMoveToHidingSpot(this);
                return;
            }
        if (sender is Oswald oswaldObj && SingletonMB<SceneFader>.Instance
            && !SingletonMB<SceneFader>.Instance.LoadingScene)
        {

            ManagedInteractable managedInteractable = GetComponent<ManagedInteractable>();
            // Hiding raises the find chance for Identifier, adds the hiding insanity amount and
            // starts a 3-second traversal cooldown. A traversable spot also becomes the shared
            // currentVent.
            if (oswaldObj.HideState == HideState.Unhidden && HidingLocationManager.isAbleToHide == true)
            {
                SingletonMB<HidingLocationManager>.Instance?.UpdateFindChance(Identifier);
                oswaldObj.HideInto(this);
                SingletonMB<BaseInsanitySystem>.Instance.AddInsanityDisposable(SingletonMB<BaseInsanitySystem>.Instance.IncHiding);



                managedInteractable.TraversalInteractionCooldownCall(3f);
                if (managedInteractable.IsTraversableHidingSpot)
                {
                    ManagedInteractable.currentVent = managedInteractable;
                }
                
            }
            else if (oswaldObj.HideState == HideState.Hidden && managedInteractable
                && managedInteractable.SetInteractionPrompt
                && managedInteractable.UseAlternate) 
            {
                oswaldObj.UnHide();
                managedInteractable.TraversalInteractionCooldownCall(0f);

                if (managedInteractable.IsTraversableHidingSpot)
                {
                    ManagedInteractable.currentVent = null;
                }
            }
        }
        // Runs for any sender, including non-Oswald senders and calls where neither branch ran.
        base.OnInteract(sender);
    }

    /// <summary>
    /// Same hide and unhide rules as OnInteract, but it plays EnterSFX or ExitSFX instead. It adds
    /// no insanity, skips the auto-move hand-off and leaves currentVent untouched.
    /// </summary>
    public void OnInteractIdealPosition(Component sender)
    {


        if (sender is Oswald oswaldObj && SingletonMB<SceneFader>.Instance
            && !SingletonMB<SceneFader>.Instance.LoadingScene)
        {

            ManagedInteractable managedInteractable = GetComponent<ManagedInteractable>();
            if (oswaldObj.HideState == HideState.Unhidden && HidingLocationManager.isAbleToHide == true)
            {
                SingletonMB<HidingLocationManager>.Instance?.UpdateFindChance(Identifier);
                oswaldObj.HideInto(this);

                managedInteractable.TraversalInteractionCooldownCall(3f);

                EnterSFX?.PlayAudio();
            }
            else if (oswaldObj.HideState == HideState.Hidden && managedInteractable
                && managedInteractable.SetInteractionPrompt
                && managedInteractable.UseAlternate)
            {
                oswaldObj.UnHide();
                managedInteractable.TraversalInteractionCooldownCall(0f);

                ExitSFX?.PlayAudio();
            }
        }
        base.OnInteract(sender);
    }

    /// <summary>
    /// Exits Oswald through this spot only when TraversalInteractionsMet passes. The vent he
    /// leaves, held in currentVent, gets a 3-second cooldown before the shared reference is
    /// cleared. base.OnInteract runs even when the conditions fail.
    /// </summary>
    public void UnhideCall()
    {
        if (TraversalInteractionsMet())
        {
            // The spot is set before UnHide, so Oswald leaves through this spot rather than the
            // one he entered.
            SingletonMB<GameManager>.Instance.Oswald.SetVentHidingSpot(this);
            SingletonMB<GameManager>.Instance.Oswald.UnHide();
            ExitSFX?.PlayAudio();

            if (ManagedInteractable.currentVent) ManagedInteractable.currentVent.TraversalInteractionCooldownCall(3f);
            ManagedInteractable.currentVent = null;
        }
        base.OnInteract(SingletonMB<GameManager>.Instance.Oswald);
        
    }
    /// <summary>
    /// Uses GameManager's Oswald as the sender. Hiding still adds insanity, but there is no
    /// cooldown, sound or currentVent change.
    /// </summary>
    public void OnInteractNoAnimation()
    {
        Component oswald = SingletonMB<GameManager>.Instance.Oswald;
        if (oswald is Oswald oswaldObj && SingletonMB<SceneFader>.Instance
            && !SingletonMB<SceneFader>.Instance.LoadingScene)
        {

            ManagedInteractable managedInteractable = GetComponent<ManagedInteractable>();
            if (oswaldObj.HideState == HideState.Unhidden && HidingLocationManager.isAbleToHide == true)
            {
                SingletonMB<HidingLocationManager>.Instance?.UpdateFindChance(Identifier);
                oswaldObj.HideInto(this);
                SingletonMB<BaseInsanitySystem>.Instance.AddInsanityDisposable(SingletonMB<BaseInsanitySystem>.Instance.IncHiding);
            }
            else if (oswaldObj.HideState == HideState.Hidden && managedInteractable
                && managedInteractable.SetInteractionPrompt
                && managedInteractable.UseAlternate)
            {
                oswaldObj.UnHide();
            }
        }
        base.OnInteract(oswald);
    }
    /// <summary>
    /// Checks only the first interaction. For example, with two interactions where the first is
    /// fulfilled and the second is not, the result is true. An empty list also gives true.
    /// </summary>
    public bool TraversalInteractionsMet()
    {
        if (GetInteractions.Count == 0 || GetInteractions[0].ConditionsFulfilled)
        {
            return true;
        }
        return false;
    }
}
