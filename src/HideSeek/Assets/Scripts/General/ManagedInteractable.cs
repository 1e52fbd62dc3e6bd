/*
 * Drives the interaction prompt, flashing visual and inventory-slider hookup for one
 * AdventureInteractable on the same GameObject. Each enabled instance sits in the static
 * ActiveInteractables list, which the static helpers walk to block interactables during a chase or
 * to re-announce ones whose proximity trigger already holds the player. OnEnable calls
 * CheckItemRequired, which caches the AdventureInteractable and builds the item identifiers its
 * OwnsItem conditions need. LateUpdate reads those results each frame with the blocking flags,
 * cooldowns and Oswald's hiding state to switch the normal prompt, the alternate prompt shown from
 * inside a hiding spot, and the traversal icon.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Pairs an item ID with what to run when that item is picked from the inventory slider at this
/// interactable.
/// </summary>
[System.Serializable]
public class InventorySliderUseItemEvents
{
    public string ItemID;
    public AdventureInteractable useItemInteractable;
    public UnityEvent useItemEvent;
}

public class ManagedInteractable : MonoBehaviour
{
    //Toggles the bool to allow or disallow the object from being interacted with
    [HideInInspector] public bool allowInteraction = true;
    [HideInInspector] public bool allowTraverseInteraction = true; //Allows traversal via vents for oswald to traverse.

    /// <summary>
    /// Filled by CheckItemRequired from the same GameObject; LateUpdate reads its
    /// ConditionsFulfilled, so it must be set before prompts can show.
    /// </summary>
    private AdventureInteractable reference = null;
    
    [SerializeField] AdventureInteractable _TraversalHidingSpot = null;
    [SerializeField] List<string> _RequiredItemNames = new List<string>();
    [SerializeField] public UnityEvent traverseVent;
    
    public AdventureInteractable Reference => reference;
    private bool _IsTraversable => _TraversalHidingSpot == null;
    /// <summary>
    /// Recomputed by CheckItemRequired unless overrideItemRequiredState keeps the inspector value.
    /// </summary>
    [field: SerializeField]public bool itemRequired { get; private set; } = false;
    public List<string> requiredItemNames => _RequiredItemNames;
    public bool isHidingSpot = false;

    public bool isBlocked = false;
    public bool isDisabled = false;
    [Tooltip("Noise Maker. Disables interactions when generator is OFF.")] public bool isGeneratorDisabled = false;
    public bool fullyDisableInteractable = false;
    public bool InteractableDuringChase = false;
    public bool isHighPriority = false;
    public bool InteractableWithLadder = false;

    private int indextang;

    public void SetBlocked(bool flag)
    {
        isBlocked = flag;
    }
    
    public void SetDisabled(bool flag)
    {
        isDisabled = flag;
    }

    /// <summary>
    /// The change is applied only while Oswald is not hidden; otherwise the call does nothing.
    /// </summary>
    public void SetFullyDisabledIfNotInVent(bool flag)
    {
        if(!GameManager.Instance.Oswald.IsHidden)
            fullyDisableInteractable = flag;
    }

    public void SetInteractableDuringChase(bool flag)
    {
        InteractableDuringChase = flag;
    }

    public void SetFullyDisabled(bool State)
    {
        fullyDisableInteractable = State;
    }
    
    /// <summary>
    /// Re-announces every active interactable whose child ProximityTrigger already reports the
    /// player inside, so Oswald can pick it up again without leaving and re-entering the trigger.
    /// </summary>
    public static void TestRange()
    {
        foreach (ManagedInteractable interactable in ActiveInteractables)
        {
            if (interactable == null || !interactable.gameObject.activeInHierarchy) continue;
            
            var pt = interactable.Reference.GetComponentInChildren<ProximityTrigger>();
            if (pt is not null && pt.IsInTrigger)
            {
                interactable.InteractableInRange();
            }
        }
    }
    
    /// <summary>
    /// Blocks every listed interactable not flagged InteractableDuringChase while chased and
    /// unblocks it afterwards; flagged ones keep their isBlocked value.
    /// </summary>
    public static void SetInteractablesChaseState(bool chased)
    {
        for (int i = 0; i < ActiveInteractables.Count; i++)
        {
            if (ActiveInteractables[i])
            {
                if (!ActiveInteractables[i].InteractableDuringChase)
                {
                    ActiveInteractables[i].isBlocked = chased;
                }
            }
        }
    }

    public void InteractableInRange()
    {
        SingletonMB<GameManager>.Instance.Oswald.InteractableInRange(this);
    }

    /// <summary>
    /// Besides telling Oswald, closes an open inventory slider. The existence checks let this run
    /// during teardown, when the singletons may be gone.
    /// </summary>
    public void InteractableOutOfRange()
    {
        if (SingletonMB<GameManager>.Instance && SingletonMB<GameManager>.Instance.Oswald)
        {
            SingletonMB<GameManager>.Instance.Oswald.InteractableOutOfRange(this);
        }

        if (SingletonMB<InventorySlider>.Instance && SingletonMB<InventorySlider>.Instance.SliderActive())
        {
            SingletonMB<InventorySlider>.Instance.DisableInventorySlider();
        }
    }
    
    public Vector3 inventorySliderOffset = Vector3.zero;

    [Header("Correct item usage from the slider")] public List<InventorySliderUseItemEvents> onCorrectItemEvents =new List<InventorySliderUseItemEvents>();
    
    /// <summary>
    /// An entry whose ItemID is "AnyItem" matches any item ID; see GetCorrectItemUseEvents.
    /// </summary>
    [Header("Incorrect item usage from the slider - Use 'AnyItem' for any incorrect item")] public List<InventorySliderUseItemEvents> onIncorrectItemEvents =new List<InventorySliderUseItemEvents>();
    
    public bool overrideItemRequiredState=false;
    public bool forceShowSlider;
    public InteractionIcon.IconType IconTypeOverride;
    /// <summary>
    /// Any value other than Standard counts as an override.
    /// </summary>
    public bool HasIconTypeOverride => IconTypeOverride != InteractionIcon.IconType.Standard;

    public GameObject InteractionPrompt;
    public GameObject InteractionPromptAlt;
    public GameObject traversalHidingSpotIcon;
    public InteractableVisual InteractableVisual;
    public bool UseAlternate = false;
    public bool SetInteractionPrompt = false;
    public bool OverridePromptState = false;
    public bool usingSlider = false;
    [HideInInspector] public bool waitingOnSliderSelection = false;
    
    public void SetActiveInteractionPrompt()
    {
        SetInteractionPrompt = true;
    }
    
    /// <summary>
    /// Shared across instances; only the interactable equal to this field shows its traversal icon.
    /// </summary>
    public static ManagedInteractable currentVent = null;

    private bool isForcedUsedAlt = false;
    
    //Late because we want to make the HIDE happen first
    private void LateUpdate()
    {
        //If active, obviously not do anything
        if (fullyDisableInteractable || waitingOnSliderSelection || !allowInteraction
            || !allowTraverseInteraction || isGeneratorDisabled)
        {
            // Any blocking flag or running cooldown hides the main prompt, alternate prompt and
            // traversal icon, and skips the rest of the frame.
            SetInteractionPrompt = false;
            if(InteractionPrompt.activeSelf) 
                InteractionPrompt.SetActive(false);
            if (traversalHidingSpotIcon != null && traversalHidingSpotIcon.activeSelf)
                traversalHidingSpotIcon.SetActive(false);
            if(InteractionPromptAlt && InteractionPromptAlt.activeSelf)
                InteractionPromptAlt.SetActive(false);
            return;
        }
        
        //Check if interaction prompt is ok to be shown
        if (SingletonMB<TextBox>.Instance && SingletonMB<TextBox>.Instance.IsInView || SingletonMB<GlobalPromptDisable>.Instance is not null || SingletonMB<InventorySlider>.Instance.SliderActive())
        {
            // Prompts stay off while a text box is in view, while a GlobalPromptDisable instance
            // exists, or while the inventory slider is open.
            SetInteractionPrompt = false;
        }
        
        if(InteractionPrompt)
        {
            // An item-gated prompt appears only when the interactable's conditions are fulfilled,
            // the alternate prompt is not in use and the slider is closed.
            if (itemRequired)
            {
                if(SetInteractionPrompt && !InteractionPrompt.activeSelf && reference.ConditionsFulfilled && !UseAlternate && !SingletonMB<InventorySlider>.Instance.SliderActive())
            {
                //Set the interaction prompt true, so the user can trigger the interaction.
                InteractionPrompt.SetActive(true);
            }
            else if(!SetInteractionPrompt && InteractionPrompt.activeSelf)
            {
                InteractionPrompt.SetActive(false);
            }
            }
            else
            {
                // Without an item requirement, alternate mode hides the main prompt and normal
                // mode shows it.
                if (SetInteractionPrompt && InteractionPrompt.activeSelf && UseAlternate)
                {
                    InteractionPrompt.SetActive(false);
                }
                else if(SetInteractionPrompt && !InteractionPrompt.activeSelf && !UseAlternate)
                {
                    InteractionPrompt.SetActive(true);
                }
                else if(!SetInteractionPrompt && InteractionPrompt.activeSelf)
                {
                    InteractionPrompt.SetActive(false);
                }
            }
        }

        if (InteractionPromptAlt)
        {
            // The alternate prompt shows only in alternate mode with fulfilled conditions, and
            // hides when the prompt is cleared or alternate mode ends.
            if (SetInteractionPrompt && !InteractionPromptAlt.activeSelf && reference.ConditionsFulfilled && UseAlternate)
            {
                InteractionPromptAlt.SetActive(true);
            }
            else if(!SetInteractionPrompt && InteractionPromptAlt.activeSelf)
            {
                InteractionPromptAlt.SetActive(false);
            }
            else if (SetInteractionPrompt && InteractionPromptAlt.activeSelf && !UseAlternate)
            {
                InteractionPromptAlt.SetActive(false);
            }
        }
        if (InteractableVisual)
        {
            // Flashing follows the main prompt: it starts only in normal mode with fulfilled
            // conditions and stops once the prompt flag is cleared.
            if(SetInteractionPrompt && InteractableVisual.isActiveAndEnabled && !InteractableVisual.isFlashing && reference.ConditionsFulfilled && !UseAlternate)
            {
                InteractableVisual.StartFlashing();
            }
            else if (!SetInteractionPrompt && InteractableVisual.isActiveAndEnabled && InteractableVisual.isFlashing)
            {
                InteractableVisual.StopFlashing();
            }
            else if (!SetInteractionPrompt && InteractableVisual.isActiveAndEnabled && InteractableVisual.isFlashing && UseAlternate)
            {
                InteractableVisual.StopFlashing();
            }
        }
        if (_TraversalHidingSpot != null)
        {
            // The traversal icon shows only on currentVent while Oswald is hiding and Bonnie is
            // neither chasing nor searching.
            if(GameManager.Instance && !SingletonMB<GameManager>.Instance.Oswald.IsNotHiding  && !SingletonMB<BonnieController>.Instance.IsChasingMode && !SingletonMB<BonnieController>.Instance.IsSearchingMode)
            {
                if (traversalHidingSpotIcon != null && currentVent == this)
                {
                    traversalHidingSpotIcon.SetActive(true);
                }
            }
            else if (traversalHidingSpotIcon != null)
            {
                traversalHidingSpotIcon.SetActive(false);
            }
        }

        // The flag changes below come after the prompt updates above, so their effect on the
        // prompts appears on the next LateUpdate.
        if (SingletonMB<GameManager>.Instance && SingletonMB<GameManager>.Instance.Oswald.IsNotHiding)
        {
            UseAlternate = false;
            SetInteractionPrompt = false;
            return;
        }
        
        // Because && binds tighter than ||, isForcedUsedAlt alone is enough to enter this branch.
        if (SingletonMB<GameManager>.Instance.Oswald.HidingSpot != null && GameManager.Instance && AdventurePC.Instance == false && 
            SingletonMB<GameManager>.Instance.Oswald.IsHidden && !isBlocked && !isDisabled && !Oswald.DontCheckInteractable || isForcedUsedAlt)
        {
            if (SingletonMB<GameManager>.Instance.Oswald.HidingSpot.GetComponent<ManagedInteractable>() is { } component)
            {
                // Only the spot Oswald is hiding in switches to the alternate prompt; other
                // interactables keep their current flags.
                if (component == this)
                {
                    UseAlternate = true;
                    SetInteractionPrompt = true;
                }
            }
        }
        else
        {
            SetInteractionPrompt = false;
        }
    }

    public void ForceUseAlt()
    {
        isForcedUsedAlt = true;
    }

    public void DisableForceUseAlt()
    {
        isForcedUsedAlt = false;
    }

    /// <summary>
    /// Setting isDisabled keeps the hiding branch in LateUpdate from raising the alternate prompt.
    /// </summary>
    public void HidePrompt(bool isHidden)
    {
        isDisabled = isHidden;
    }

    protected void OnEnable()
    {
        // Also calls CheckItemRequired, which fills reference before the first LateUpdate needs
        // it.
        ActiveInteractables.Add(this);
        CheckItemRequired();
        
        var BC = SingletonMB<BonnieController>.Instance;
        // Interactables enabled mid-chase or mid-search start blocked, matching what
        // SetInteractablesChaseState did to the others.
        if (BC is not null && !InteractableDuringChase)
        {
            if (BC.IsChasingMode || BC.IsSearchingMode)
            {
                isBlocked = true;
            }   
        }
        
        if(InteractionPrompt)
            InteractionPrompt?.SetActive(SetInteractionPrompt); //Ensures that the interaction prompt at the start is off
        
        // Syncs the flashing visual with the prompt state on enable, so it cannot keep flashing
        // from an earlier activation.
        if (InteractableVisual)
        {
            if (SetInteractionPrompt)
            {
                InteractableVisual.StartFlashing();
            }
            else
            {
                InteractableVisual.StopFlashing();
            }
        }
    }

    protected void OnDisable()
    {
        // Unregisters and reports out of range, so Oswald drops this target and any open slider
        // closes.
        ActiveInteractables.Remove(this);
        if (GameManager.Instance)
        {
            InteractableOutOfRange();
        }
    }

    public static List<ManagedInteractable> ActiveInteractables = new List<ManagedInteractable>();

    //Checks if the item is required to examine the whole object
    public bool CheckItemRequired()
    {
        // Lets a call from outside OnEnable register the instance too, without adding a second
        // entry.
        if (!ActiveInteractables.Contains(this))
            ActiveInteractables.Add(this);
        
        reference = GetComponent<AdventureInteractable>();
        // With the override set, the inspector value is returned and _RequiredItemNames is left as
        // it was.
        if (overrideItemRequiredState)
        {
            return itemRequired;
        }
        itemRequired = false;

        // The list is rebuilt from scratch on each call, so names from conditions that no longer
        // qualify drop out.
        _RequiredItemNames.Clear();
        foreach (Interaction interaction in reference.GetInteractions)
        {
            for (int j = 0; j < interaction.Conditions.Count; j++)
            {
                // A non-negated OwnsItem condition on a fulfilled interaction adds its Identifier;
                // for example, a fulfilled interaction owning "Key" adds "Key". When
                // forceShowSlider is true, every condition's Identifier is added regardless of
                // type.
                if (interaction.Conditions[j].Requires == Interaction.Condition.Type.OwnsItem && !interaction.Conditions[j].Not &&interaction.ConditionsFulfilled||forceShowSlider)
                {
                    _RequiredItemNames.Add(interaction.Conditions[j].Identifier);
                    itemRequired = true;
                }
            }
        }

        return itemRequired;
    }

    public bool ignoreInventorySlider_InstantlyConsume = false;
    public bool useSliderDuringDialogueSequence = false;

    public void ActivateInventorySliderAtThisInteractable(bool WaitForSelection=false)
    {
        // While waiting, LateUpdate's early exit keeps every prompt hidden until the flag is
        // cleared.
        waitingOnSliderSelection = WaitForSelection; //Waits for debug activator to instantly cancel selection.
        // The slider is placed at the prompt's first child plus inventorySliderOffset, so the
        // prompt needs at least one child.
        StartCoroutine(SingletonMB<InventorySlider>.Instance.MoveSliderToInteractLocation(InteractionPrompt.transform.GetChild(0).position + inventorySliderOffset,_RequiredItemNames,this));
        InteractionPrompt.SetActive(false); //Disables the prompt
    }

    /// <summary>
    /// Exact, case-sensitive comparison against the names gathered by CheckItemRequired.
    /// </summary>
    public bool CompareItems(string ItemName)
    {
        for (int i = 0; i < _RequiredItemNames.Count; i++)
        {
            if (_RequiredItemNames[i] == ItemName)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the first matching entry or null. In the incorrect list, an "AnyItem" entry placed
    /// earlier shadows any specific entries after it.
    /// </summary>
    public InventorySliderUseItemEvents GetCorrectItemUseEvents(string ID, bool SearchForCorrectItemEvents=true)
    {
        if (SearchForCorrectItemEvents)
        {
            for (int i = 0; i < onCorrectItemEvents.Count; i++)
            {
                if (onCorrectItemEvents[i].ItemID == ID)
                {
                    return onCorrectItemEvents[i];
                }
            }
        }
        else
        {
            for (int i = 0; i < onIncorrectItemEvents.Count; i++)
            {
                if (onIncorrectItemEvents[i].ItemID == ID || onIncorrectItemEvents[i].ItemID == "AnyItem")
                {
                    return onIncorrectItemEvents[i];
                }
            }
        }

        return null;
    }

    public void SetForceShowSlider(bool flag)
    {
        forceShowSlider = flag;
    }

    public void SetInteractableVisual(InteractableVisual reference)
    {
        this.InteractableVisual = reference;
    }

    protected void OnDestroy()
    {
        // Repeats the unregistering and out-of-range report when the object is destroyed.
        OnDisable();
    }

    public bool IsTraversableHidingSpot => _TraversalHidingSpot != null;

    Coroutine _InteractCooldown, _TraversalCooldown;

    public static System.Action OnUpdateInteraction; 
    
    /// <summary>
    /// Restarting stops the running cooldown, so the new Length counts from now and
    /// allowInteraction stays false until it ends.
    /// </summary>
    public void InteractionCooldownCall(float Length)
    {
        if (_InteractCooldown != null)
        {
            StopCoroutine(_InteractCooldown);
        }

        _InteractCooldown = StartCoroutine(InteractionCooldown(Length));
    }
    
    public void TraversalInteractionCooldownCall(float Length)
    {
        if (_TraversalCooldown != null)
        {
            StopCoroutine(_TraversalCooldown);
        }

        // Coroutines cannot start on an inactive GameObject, so the cooldown is skipped while
        // inactive.
        if (gameObject.activeSelf)
        {
            _TraversalCooldown = StartCoroutine(TraversalInteractionCooldown(Length));   
        }
    }

    IEnumerator InteractionCooldown(float Length)
    {
        allowInteraction = false;
        yield return new WaitForSeconds(Length);
        allowInteraction = true;
        yield break;
    }
    
    IEnumerator TraversalInteractionCooldown(float Length)
    {
        allowTraverseInteraction = false;
        yield return new WaitForSeconds(Length);
        allowTraverseInteraction = true;
        yield break;
    }

    public UnityEvent<InteractionIcon.IconType> OnIconTypeChanged = new UnityEvent<InteractionIcon.IconType>();

    public void ChangeIconType(string newType)
    {
        // Enum.Parse needs an exact member name of IconType and throws ArgumentException
        // otherwise; listeners are told of the new type afterwards.
        IconTypeOverride = (InteractionIcon.IconType)Enum.Parse(typeof(InteractionIcon.IconType), newType);
        OnIconTypeChanged.Invoke(IconTypeOverride);
    }
}
