// The game's own type: the skeeball throw, aim first and power second, by the player's button or the computer.
using System;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// A throw moves through Idle, Aiming, Powering and Ready: BeginNewThrow starts the aim, and each
/// press stops one oscillation. The player's second press throws at once. The computer instead
/// calls OnComputerInput twice, then ComputerShoot with its own direction and force.
/// </summary>
public class SkeeballShooter : MonoBehaviour
{
    public static Action OnThrow;

    [SerializeField] private SkeeballAimer Aimer;
    [SerializeField] private SkeeballPower Power;
    [SerializeField] private ShotSkeeball Ball;
    [SerializeField] private Transform BallStart;

    private enum Phase { Idle, Aiming, Powering, Ready }

    private Phase phase = Phase.Idle;
    private bool isPlayerThrow;
    private Vector3 chosenDirection;

    public void Hide()
    {
        Aimer.gameObject.SetActive(false);
        Power.gameObject.SetActive(false);
    }

    public void Show()
    {
        Aimer.gameObject.SetActive(true);
        Power.gameObject.SetActive(true);
    }

    public void BeginNewThrow(bool isPlayer)
    {
        isPlayerThrow = isPlayer;

        Ball.gameObject.SetActive(true);
        Ball.Reset();
        if (BallStart != null)
            Ball.transform.position = BallStart.position;

        Power.Clear();
        Aimer.Oscillate();
        phase = Phase.Aiming;
    }

    public void OnPlayerInput(InputAction.CallbackContext ctx)
    {
        // Only the started phase counts, so one press advances only once even if performed and
        // canceled callbacks also reach this method.
        if (!isPlayerThrow || !ctx.started)
            return;

        Advance();
        if (phase == Phase.Ready)
            Shoot(chosenDirection, Power.getCurrentPower());
    }

    // The computer stops the aim, then the power; it throws with ComputerShoot.
    public void OnComputerInput()
    {
        if (isPlayerThrow)
            return;

        Advance();
    }

    public void ComputerShoot(Vector3 direction, float force)
    {
        // This needs a throw under way, but not a finished aim or power. The direction and force
        // given here replace whatever Aimer and Power chose.
        if (isPlayerThrow || phase == Phase.Idle)
            return;

        Shoot(direction, force);
    }

    private void Advance()
    {
        if (phase == Phase.Aiming)
        {
            chosenDirection = Aimer.Choose();
            Power.Oscillate();
            phase = Phase.Powering;
        }
        else if (phase == Phase.Powering)
        {
            Power.Choose();
            phase = Phase.Ready;
        }
    }

    private void Shoot(Vector3 direction, float force)
    {
        // The phase goes back to Idle first, so Advance ignores input until the next
        // BeginNewThrow.
        phase = Phase.Idle;

        Ball.ActivatePhysics();
        Ball.Thrown();
        // The direction is normalized so that force alone sets the speed: direction (0, 0, 3) with
        // force 5 gives velocity (0, 0, 5).
        Ball.Rigid.velocity = direction.normalized * force;

        OnThrow?.Invoke();
    }
}
