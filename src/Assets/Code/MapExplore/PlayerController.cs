/*
 * Turns game input into movement and interaction for the AdventurePC singleton. Move events store
 * a direction in MoveInput, and Update reads it each frame to move or stop the character. Run
 * events only set a flag in this class. Interact returns whether an interaction happened.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using static UnityEngine.InputSystem.InputAction;

public class PlayerController : SingletonInputListener<PlayerController>
{
    #region Private Variables and Properties
    /// <summary>flag for waiting if run button is pressed.</summary>
    bool isRunPressed = false;
    #endregion

    /// <summary>
    /// The priority value this controller passes to GameInput for all of its keys.
    /// </summary>
    public override int Priority => 7000;
    /// <summary>
    /// All handlers here return false except OnInteractInput.
    /// </summary>
    public override bool DefaultInputConsumption => false;

    /// <summary>The path the character wants to take. Should only be changed by input events.</summary>
    public virtual AbsoluteDirection MoveInput { get; set; }
    /// <summary>Clears the move input value.</summary>
    public virtual void ClearMoveInput() => MoveInput = default;

    bool cantMove;
    /// <summary>While true, the move input moves nobody.</summary>
    public virtual void ToggleForceCantMove(bool value) => cantMove = value;

    protected virtual void Update()
    {
        if (AdventurePC.Instance)
        {
            // When the character cannot move, the stored direction is dropped. Movement does not
            // resume after CanMove turns true again until a new Move event arrives.
            if (!AdventurePC.Instance.CanMove)
                MoveInput = default;

            else if (MoveInput != default && !cantMove)
            {
                Vector2 inputVector = MoveInput.GetVector;
                // Screen-style input is laid on the ground plane. For example, input (0, 1)
                // becomes (0, 0, 1), movement along z.
                Vector3 movement = new(inputVector.x, 0, inputVector.y);

                AdventurePC.Instance.Move(movement);
            }
            else
                AdventurePC.Instance.Stop();
        }
    }

    public override bool OnMoveInput(CallbackContext ctx)
    {
        // Every Move phase overwrites the stored direction, including the release, whose value is
        // read as Vector2.
        MoveInput = new(ctx.ReadValue<Vector2>(), AbsoluteDirectionType.Any);
        return base.OnMoveInput(ctx);
    }

    /// <summary>
    /// For Insanity 
    /// Adds forces to movement depending on drunk level
    /// </summary>

    private Vector2 AddMovementDrift(Vector2 v2)
    {
        Vector2 inputVec = v2;

        inputVec.x = BaseInsanitySystem.Instance.MovementDriftX(v2.x);
        inputVec.y = BaseInsanitySystem.Instance.MovementDriftY(v2.y);

        return inputVec;
    }

    /// <summary>
    /// Debug 
    /// </summary>

    private System.Collections.IEnumerator MovementDriftFluctuation(GameObject oswald)
    {
        Debug.LogError("Delayed before adding Drift");
        yield return new WaitForSeconds(5f);
        oswald.GetComponent<Rigidbody>().AddForce(0, 0, 1.25f, ForceMode.Impulse);
        Debug.LogError("Force Added!");
    }

    #region Unused Move Method
    protected virtual bool OnMove(Vector2 input)
    {
        if (input == Vector2.zero)
        {
#pragma warning disable format
            MoveInput = default;
            if (AdventurePC.Instance) { AdventurePC.Instance.Stop(); return AdventurePC.Instance.CanMove; }
#pragma warning restore format
        }
        else if (AdventurePC.Instance && AdventurePC.Instance.CanMove)
        {
            MoveInput = new(input, AbsoluteDirectionType.Any);
            return true;
        }
        return false;
    }
    #endregion

    public override bool OnRunInput(CallbackContext ctx)
    {
        // Only the started and canceled phases change the flag. A performed phase leaves it as it
        // was.
        if (ctx.started)
            isRunPressed = true;

        if (ctx.canceled)
            isRunPressed = false;
        return base.OnRunInput(ctx);
    }

    /// <summary>
    /// Should be in UI controller.
    /// </summary>
    /// <param name="ctx"></param>
    public override bool OnCancelInput(CallbackContext ctx)
    {
        return base.OnCancelInput(ctx);
    }

    /// <summary>
    /// Returns true only on the started phase, when AdventurePC exists and InteractWithClosest
    /// returns true. Otherwise it returns false.
    /// </summary>
    public override bool OnInteractInput(CallbackContext ctx)
    => ctx.started && AdventurePC.Instance && AdventurePC.Instance.InteractWithClosest();
}
