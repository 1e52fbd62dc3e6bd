/*
 * Plays a scripted turn for the computer opponent. It waits for the aim sweep, then the power
 * meter, to pass closest to the values in TurnSpecs, confirming each through the shooter, and then
 * shoots with the scripted angle and force.
 */
using System.Collections;
using UnityEngine;

public class SkeeballComputerPlayer : MonoBehaviour
{
    [SerializeField] private ShootDetails[] TurnSpecs;

    [SerializeField] private SkeeballMinigameRevised SkeeballGameplay;
    [SerializeField] private SkeeballShooter Shooter;
    [SerializeField] private SkeeballAimer Aim;
    [SerializeField] private SkeeballPower Power;

    public void TakeTurn(int shotIndex)
    {
        // Turning off ListenForInput keeps player input from reaching the shooter during this
        // turn.
        SkeeballGameplay.ListenForInput = false;
        SkeeballGameplay.BeginNewTurn(false);

        StartCoroutine(reactToArrow(TurnSpecs[shotIndex]));
    }

    private IEnumerator reactToArrow(ShootDetails Target)
    {
        var old = Mathf.Infinity;
        var newDifference = Mathf.Infinity;
        var shouldShoot = false;

        var newAngle = Aim.getCurrentAngle();

        while (!shouldShoot)
        {
            yield return null;

            old = newDifference;

            newAngle = Aim.getCurrentAngle();

            newDifference = Vector3.SqrMagnitude(newAngle - Target.angle);

            // Fires as soon as the gap stops shrinking, one frame after the closest approach;
            // starting from infinity keeps the first frame from firing.
            shouldShoot = newDifference >= old;
        }

        Shooter.OnComputerInput();

        shouldShoot = false;
        newDifference = Mathf.Infinity;

        var newPower = Power.getCurrentPower();

        while (!shouldShoot)
        {
            yield return null;

            old = newDifference;

            newPower = Power.getCurrentPower();

            newDifference = Mathf.Abs(newPower - Target.force);

            shouldShoot = newDifference >= old;
        }

        Shooter.OnComputerInput();

        // The scripted angle and force are passed directly, not the values read from the aimer and
        // meter.
        Shooter.ComputerShoot(Target.angle, Target.force);
    }


    [System.Serializable]
    public struct ShootDetails
    {
        public Vector3 angle;
        public float force;
    }


    private void Start()
    {

    }

    private void Update()
    {

    }
}
