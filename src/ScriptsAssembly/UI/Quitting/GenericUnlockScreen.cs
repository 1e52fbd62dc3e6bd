/*
 * A one-time notice screen. It removes itself at once if its identifier is already saved, or if a
 * game-finished check is required and MaxStarsObtained is absent. Interact or cancel saves the
 * identifier as 1 and destroys the screen, so it is not shown again. It listens at high priority
 * and consumes its input.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class GenericUnlockScreen : SingletonInputListener<GenericUnlockScreen>
{
    [SerializeField, Tooltip("Condition identifier to check")]
    private string identifier;

    [SerializeField]
    private bool checkIsGameFinished = false;

    public override int Priority => 600000;
    public override bool DefaultInputConsumption => true;

    protected override void Awake()
    {
        base.Awake();

        // With an empty identifier, only the game-finished check can remove the screen, and
        // dismissing it saves nothing.
        if ((checkIsGameFinished && !GlobalSave.Current.HasKey("MaxStarsObtained"))
            || (!string.IsNullOrEmpty(identifier) && GlobalSave.Current.HasKey(identifier)))
        {
            Destroy(gameObject);
        }
    }

    public override bool OnInteractInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started)
        {
            if (!string.IsNullOrEmpty(identifier))
            {
                GlobalSave.Current.SetInt(identifier, 1);
            }
            
            // Destroyed even when no identifier is set. In that case the screen can appear again
            // in a later session.
            Destroy(gameObject);
        }

        return DefaultInputConsumption;
    }

    public override bool OnCancelInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started)
        {
            if (!string.IsNullOrEmpty(identifier))
            {
                GlobalSave.Current.SetInt(identifier, 1);
            }

            Destroy(gameObject);
        }

        return DefaultInputConsumption;
    }
}
