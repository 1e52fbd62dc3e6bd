// The game's own missing type: the character the player controls; there is one at a time (Instance), while it is enabled.
using UnityEngine;

public class AdventurePC : AdventureCharacter
{
    public static AdventurePC Instance { get; private set; }

    /// <summary>Scales the walking speed, e.g. slower along a wall; 1 is normal.</summary>
    public float _MovementSpeedMultiplier = 1f;

    public override float MoveSpeed
    {
        get => base.MoveSpeed * _MovementSpeedMultiplier;
        set => base.MoveSpeed = value;
    }

    protected override void OnEnable()
    {
        Instance = this;
        base.OnEnable();
    }

    // A player character put away (while hidden, in a minigame) leaves the place empty: AdventurePC.Instance == false.
    protected override void OnDisable()
    {
        base.OnDisable();
        if (ReferenceEquals(Instance, this))
            Instance = null;
    }

    /// <summary>Interacts with the nearest interactable that is near enough and has an interaction; true when one was used.</summary>
    public bool InteractWithClosest()
    {
        AdventureInteractable closest = null;
        float best = float.MaxValue;
        foreach (AdventureInteractable interactable in adventureInteractables)
        {
            if (!interactable || interactable == this || !interactable.isActiveAndEnabled
                || !interactable.IsInProximity || !interactable.ConditionsFulfilled)
                continue;
            float distance = Vector3.Distance(Position, interactable.Position);
            if (distance < best)
            {
                best = distance;
                closest = interactable;
            }
        }
        return closest && InteractWith(closest);
    }
}
