// The game's own missing type: an object of the adventure that can be interacted with; it runs the first of its interactions whose conditions are met, and characters are ones too (they speak in dialogues).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AdventureInteractable : MonoBehaviour, IInteractable
{
    /// <summary>Every enabled interactable of the loaded scenes.</summary>
    public static List<AdventureInteractable> adventureInteractables = new List<AdventureInteractable>();

    [SerializeField] protected CustomAnimator customAnimator;
    [SerializeField] protected SpriteRenderer spriteRenderer;
    [SerializeField] protected Sprite portrait;
    [SerializeField] protected List<Interaction> interactions = new List<Interaction>();
    [Tooltip("How near the player must be to interact; 0 leaves it to the proximity trigger.")]
    [SerializeField] protected float interactionRange = 0.5f;
    [SerializeField] protected ProximityTrigger proximityTrigger;
    [SerializeField] protected bool isDoor;
    [SerializeField] protected InteractionIcon.IconType iconType = InteractionIcon.IconType.Interact;

    /// <summary>The name that interactions' conditions and rewards use for this object: its scene and its name.</summary>
    public string Identifier => $"{gameObject.scene.name}/{gameObject.name}";

    public CustomAnimator GetCustomAnimator => customAnimator;
    public SpriteRenderer GetSpriteRenderer => spriteRenderer;
    public Sprite GetPortrait => portrait;
    public List<Interaction> GetInteractions => interactions;

    /// <summary>The first interaction whose conditions are fulfilled, or null.</summary>
    public Interaction GetCurrentInteraction => interactions?.FirstOrDefault(i => i.ConditionsFulfilled);

    /// <summary>Whether an interaction's conditions are met now.</summary>
    public bool ConditionsFulfilled => GetCurrentInteraction != null;

    /// <summary>Whether the player is near enough to interact: inside the proximity trigger, or within the interaction range.</summary>
    public bool IsInProximity
    {
        get
        {
            if (proximityTrigger)
                return proximityTrigger.IsInTrigger;
            return AdventurePC.Instance && interactionRange > 0f
                && Vector3.Distance(AdventurePC.Instance.Position, Position) <= interactionRange;
        }
    }

    public bool HasInteractedWith => GameSave.Current != null && GameSave.Current.InteractedObjects.Contains(Identifier);

    public virtual Vector3 Position
    {
        get => transform.position;
        set => transform.position = value;
    }

    /// <summary>Whether an interaction can run now; refreshed by UpdateState.</summary>
    public bool IsInteractable { get; private set; }

    public static void UpdateAllStates()
    {
        foreach (AdventureInteractable interactable in adventureInteractables.ToArray())
        {
            if (interactable)
                interactable.UpdateState();
        }
    }

    protected virtual void Start()
    {
        UpdateState();
    }

    protected virtual void OnEnable()
    {
        if (!customAnimator)
            customAnimator = GetComponentInChildren<CustomAnimator>();
        if (!spriteRenderer)
            spriteRenderer = customAnimator ? customAnimator.GetSpriteRenderer : GetComponentInChildren<SpriteRenderer>();
        if (!adventureInteractables.Contains(this))
            adventureInteractables.Add(this);
    }

    protected virtual void OnDisable()
    {
        adventureInteractables.Remove(this);
    }

    public virtual void UpdateState()
    {
        IsInteractable = ConditionsFulfilled;
        UpdateInteractionIcon();
    }

    /// <summary>Shows this object's icon over it while an interaction is available, the locked icon otherwise.</summary>
    public void UpdateInteractionIcon()
    {
        InteractionIcon icon = GetComponentInChildren<InteractionIcon>(true);
        if (icon)
            icon.CurrentIconType = ConditionsFulfilled ? iconType : InteractionIcon.IconType.Locked;
    }

    /// <summary>Marks this object as interacted with and runs its current interaction.</summary>
    public virtual void OnInteract(Component sender)
    {
        Interaction interaction = GetCurrentInteraction;
        if (interaction == null)
            return;

        GameSave.Current?.InteractedObjects.Add(Identifier);
        interaction.Execute(UpdateAllStates);
    }

    /// <summary>Plays an action once, then goes back to the other one.</summary>
    public virtual void PlayAnimationOnce(string playOnceAnimation, string returnAnimation)
    {
        if (!customAnimator)
            return;
        customAnimator.SetAction(playOnceAnimation);
        customAnimator.Enqueue(returnAnimation);
    }

    /// <summary>Sets the animator's action unless it is already playing it.</summary>
    public void SafeSetAction(string action)
    {
        if (customAnimator && !string.IsNullOrEmpty(action) && customAnimator.Action != action)
            customAnimator.SetAction(action);
    }
}
