/*
 * An obstacle subclass that pushes the player along their last move direction on entering, keeps
 * movement locked while they overlap, and pushes back and unlocks movement on exit. It reacts only
 * to a collider named SlipperyFloorDetector.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class RoadCrossing_Obstacle_SlipperyFloor : RoadCrossing_Obstacle
{
    [SerializeField] private float slipperyForce;
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.name == "SlipperyFloorDetector")
        {
            var rb = other.GetComponentInParent<Rigidbody2D>();
            // No push is given while the player is attached.
            if (rb != null && MiniGame_RoadCrossing.instance.isPlayerAttached == false)
            {
                rb.AddForce(MiniGame_RoadCrossing.instance.lastMoveDir * slipperyForce, ForceMode2D.Force);
            }
        }
    }
    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.name == "SlipperyFloorDetector")
        {
            var rb = other.GetComponentInParent<Rigidbody2D>();
            if (rb != null)
            {
                // The counter-force reads lastMoveDir again at exit, and this is the only place
                // that restores movement.
                rb.AddForce(-MiniGame_RoadCrossing.instance.lastMoveDir * slipperyForce, ForceMode2D.Force);
                MiniGame_RoadCrossing.instance.canMove = true;
            }
        }
    }
    private void OnTriggerStay2D(Collider2D collision)
    {
        if(collision.gameObject.name == "SlipperyFloorDetector")
        {
            // Runs every physics step while overlapping, so movement stays locked until exit.
            MiniGame_RoadCrossing.instance.canMove = false;
        }
    }
}
