/*
 * Each frame, sets the player's animator action to the move or stop animation name to match
 * IsMoving, but only when the current action differs. It also faces the player east or west by the
 * sign of x velocity, keeping the last facing when x velocity is zero.
 */
using UnityEngine;

public class TestPlayerAnimationHook : MonoBehaviour
{
    [SerializeField]
    private AdventurePC player;

    private void Update()
    {
        if (player.IsMoving && player.GetCustomAnimator.Action != player.MoveAnimName)
        {
            player.GetCustomAnimator.SetAction(player.MoveAnimName);
        }
        else if (!player.IsMoving && player.GetCustomAnimator.Action != player.StopAnimName)
        {
            player.GetCustomAnimator.SetAction(player.StopAnimName);
        }

        if (player.Velocity.x != 0)
        {
            player.SetFacingDirection(player.Velocity.x > 0 ? "E" : "W");
        }

    }
}
