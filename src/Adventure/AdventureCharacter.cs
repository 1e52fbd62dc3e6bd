// The game's own missing type: a character of the adventure (the player or an NPC): it moves its rigidbody, faces east or west, plays its stop and move actions, and can interact with other interactables.
using UnityEngine;

public class AdventureCharacter : AdventureInteractable
{
    /// <summary>Horizontal speeds are scaled by this against depth, so walking across the screen looks as fast as walking into it.</summary>
    public const float SPEED_SCALE_X = 1.5f;

    [SerializeField] protected float moveSpeed = 1f;
    [SerializeField] protected string animStop;
    [SerializeField] protected string animMoving;
    [SerializeField] protected AbsoluteDirectionEnum facingDirection = AbsoluteDirectionEnum.East;

    private Rigidbody body;

    public Rigidbody GetRigidbody => body ? body : body = GetComponent<Rigidbody>();

    /// <summary>Where the character is walking to; null when it is not walking anywhere.</summary>
    public Vector3? TargetPosition { get; set; }

    public virtual string StopAnimName
    {
        get => animStop;
        set => animStop = value;
    }

    public virtual string MoveAnimName
    {
        get => animMoving;
        set => animMoving = value;
    }

    public virtual float MoveSpeed
    {
        get => moveSpeed;
        set => moveSpeed = value;
    }

    public virtual Vector3 Velocity
    {
        get => GetRigidbody ? GetRigidbody.velocity : Vector3.zero;
        set
        {
            if (GetRigidbody)
                GetRigidbody.velocity = value;
        }
    }

    public virtual bool IsMoving => Velocity != Vector3.zero;

    public virtual bool CanMove => isActiveAndEnabled;

    public AbsoluteDirectionEnum FacingDirection
    {
        get => facingDirection;
        set => SetFacingDirection(new AbsoluteDirection(value));
    }

    /// <summary>Faces east or west by the direction's horizontal part; a direction without one changes nothing.</summary>
    public void SetFacingDirection(AbsoluteDirection direction)
    {
        int x = direction.GetVector.x;
        if (x == 0)
            return;
        facingDirection = x > 0 ? AbsoluteDirectionEnum.East : AbsoluteDirectionEnum.West;
        if (customAnimator)
            customAnimator.Direction = facingDirection.ToString();
    }

    /// <summary>Faces a direction given by name ("E", "W", "East"...).</summary>
    public void SetFacingDirection(string direction) => SetFacingDirection(new AbsoluteDirection(direction));

    /// <summary>Maps an action name to the one this character plays for it; the same name unless a character has variants.</summary>
    public virtual string CorrectedAction(string newAction) => newAction;

    public void Move(Vector3 direction) => Move(direction, MoveSpeed);

    /// <summary>Walks along a direction at a speed; a character that stood still starts its move action.</summary>
    public virtual void Move(Vector3 dir, float speed)
    {
        if (!CanMove)
            return;
        bool wasStill = Velocity == Vector3.zero;
        Vector3 step = dir.normalized * speed;
        step.x *= SPEED_SCALE_X;
        Velocity = step;
        if (dir.x != 0f)
            SetFacingDirection(new AbsoluteDirection(dir.x));
        if (dir != Vector3.zero && wasStill)
            SafeSetAction(CorrectedAction(animMoving));
    }

    /// <summary>Heads for a point: the character walks straight at it, and stops once it gets there.</summary>
    public virtual void MoveTowardsPosition(Vector3 targetPos)
    {
        TargetPosition = targetPos;
        Vector3 offset = targetPos - transform.position;
        offset.y = 0f;
        Move(offset, MoveSpeed);
    }

    /// <summary>Stands still and plays the stop action, unless the animator plays a one-off action (talking) with the one to return to queued.</summary>
    public virtual void Stop()
    {
        TargetPosition = null;
        Velocity = Vector3.zero;
        if (!customAnimator || customAnimator.ActionQueue.Count == 0)
            SafeSetAction(CorrectedAction(animStop));
    }

    /// <summary>Stops; when asked, also forgets the player's held move input.</summary>
    public virtual void Stop(bool clearInput)
    {
        Stop();
        if (clearInput)
            SingletonMB<PlayerController>.Instance?.ClearMoveInput();
    }

    /// <summary>Puts the character at a point at once, standing still; a point in its parent's space when not global.</summary>
    public void SetPosition(Vector3 position, bool isGlobal = true)
    {
        TargetPosition = null;
        Velocity = Vector3.zero;
        if (isGlobal)
            transform.position = position;
        else
            transform.localPosition = position;
    }

    public void ClearVelocity()
    {
        Velocity = Vector3.zero;
    }

    /// <summary>Interacts with something if it can: true when the interaction ran.</summary>
    public virtual bool InteractWith(IInteractable interactable)
    {
        if (interactable == null || ReferenceEquals(interactable, this))
            return false;
        if (interactable is AdventureInteractable adventureInteractable && !adventureInteractable)
            return false;
        interactable.OnInteract(this);
        return true;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (customAnimator)
            customAnimator.onAnyActionBegin?.AddListener(OnActionChanged);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (customAnimator)
            customAnimator.onAnyActionBegin?.RemoveListener(OnActionChanged);
    }

    /// <summary>Called when the animator begins an action.</summary>
    protected virtual void OnActionChanged(string newAction)
    {
    }

    /// <summary>Stops the character once it has come to the point it was heading for.</summary>
    protected virtual void FixedUpdate()
    {
        if (!TargetPosition.HasValue)
            return;

        Vector3 offset = TargetPosition.Value - transform.position;
        offset.y = 0f;
        if (offset.magnitude <= MoveSpeed * Time.fixedDeltaTime)
            Stop();
    }
}
