/*
 * Keeps its own copy of the latest move vector and run button state, and reapplies that copy to
 * the player once a visible text box closes. On reapply it clears the player's velocity and the
 * controller's move input, then sets the stored direction and running flag. Both input handlers
 * return false, and Update zeroes the copy whenever the application loses focus.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class OswaldControllerFallback : SingletonInputListener<OswaldControllerFallback>
{
    public Vector2 MoveInput;
    public bool PlayerRun;
    public override int Priority => 9000000;
    public override bool DefaultInputConsumption => false;

    private bool IsInTextBox = false;

    private void Update()
    {
        if (!Application.isFocused)
        {
            MoveInput = default;
            PlayerRun = false;
        }

        // IsInTextBox is set before the wait starts, so later frames of the same text box don't
        // queue more callbacks. Only the callback clears it, and that runs after the text box
        // leaves view or no longer exists.
        if (!IsInTextBox  && SingletonMB<TextBox>.Instance && SingletonMB<TextBox>.Instance.IsInView && SingletonMB<GameManager>.Instance)
        {
            IsInTextBox = true;
            this.InvokeDelayed(new WaitWhile(() => SingletonMB<TextBox>.Instance && SingletonMB<TextBox>.Instance.IsInView), () =>
            {
                if (SingletonMB<PlayerController>.Instance is OswaldController controller && controller != null)
                {
                    Oswald player = SingletonMB<GameManager>.Instance.Oswald;
                    if (player != null)
                    {
                        player.ClearVelocity();
                        controller.ClearMoveInput();
                        controller.MoveInput = new AbsoluteDirection(MoveInput);
                        player.IsRunning = PlayerRun;
                    }
                }
                IsInTextBox = false;
            });
        }

    }

    public override bool OnMoveInput(InputAction.CallbackContext ctx)
    {
        MoveInput = ctx.ReadValue<Vector2>();

        return false;
    }


    public override bool OnRunInput(InputAction.CallbackContext ctx)
    {
        PlayerRun = ctx.ReadValueAsButton();

        return false;
    }
}
