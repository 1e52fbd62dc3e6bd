/*
 * Plays a stunned reaction for the chasing actor. BeginReaction deactivates the actor, teleports
 * it beside a centre point on the chosen side, turns it to face the centre and plays the stunned
 * effect there. OnAnimationComplete then reactivates the actor and sets it to chase, using the
 * controller that BeginReaction stored.
 */
using MoreMountains.Feedbacks;
using UnityEngine;

public class GoldBonnieTableEscapeReaction : MonoBehaviour
{
    [SerializeField] private float offset = 0.5f;
    [SerializeField] private VFXPlayer StunnedAnimation;

    private AIControllerUtility ActorController;

    public void BeginReaction(Vector3 centerPoint, bool isLeft, AIControllerUtility actorControl, bool useOfffset = true)
    {
        ActorController = actorControl;

        Vector3 newPosition = centerPoint;

        // Left places the actor offset units left of the centre. Example: centre x 3 with offset
        // 0.5 gives 2.5.
        if (useOfffset)
            newPosition += new Vector3(isLeft ? -offset : offset, 0, 0);

        ActorController.SetBonnieInactive();
        ActorController.TeleportToTarget(newPosition);

        if (isLeft)
        {
            SingletonMB<GameManager>.Instance?.SpringBonnie?.SetFacingDirection("E");
        }
        else
        {
            SingletonMB<GameManager>.Instance?.SpringBonnie?.SetFacingDirection("W");
        }

        transform.position = newPosition;
        StunnedAnimation.Play();

        if (isLeft)
            StunnedAnimation.Direction = AbsoluteDirection.East.ToString();
        else
            StunnedAnimation.Direction = AbsoluteDirection.West.ToString();
    }

    public void OnAnimationComplete()
    {
        ActorController.SetBonnieActive();
        ActorController.SetStateChase();
    }

    private void Start()
    {

    }

    private void Update()
    {

    }
}
