/*
 * Handles the ball's visuals: the trail particles, the shadow sprite's colour and the speed of the
 * rolling animation. Throw, gutter, target-hit and lost-ball events switch an in-play flag. The
 * trail plays when CollisionCounter reports the ball leaving colliders during play and stops when
 * it reports contact again, while Update recolours the shadow and drives the roll speed every
 * frame.
 */
using UnityEngine;

public class SkeeballBallGraphics : MonoBehaviour
{
    [SerializeField] private ParticleSystem Trail;
    [SerializeField] private CollisionCounter Collisions;
    [SerializeField] private Animator ForwardRoller;
    [SerializeField] private Rigidbody Ball;

    [SerializeField] private bool isInPlay;

    [Header("Forward Roll")]
    [SerializeField] private float ballMaxMoveSpeed = 20;
    [SerializeField] private float ballMinRollSpeed = .5f, ballMaxRollSpeed = 1;

    [SerializeField] private float shadowPosition = -2.902f;
    [Header("Shadow")]
    [SerializeField] private Color brightColor, darkColor;
    [SerializeField] private SpriteRenderer SpriteRend;

    private void Awake()
    {
        SkeeballShooter.OnThrow += ListenRollBegun;

        Collisions.OnCollidersEnter += ListenHitGround;
        Collisions.OnCollidersExit += ListenAirborn;

        SkeeballGutter.OnGutter += ListenGutter;
        SkeeballTarget.OnHit += ListenTargetHit;
        LostBallRecall.OnExpired += ListenBallRecall;
    }

    private void OnDestroy()
    {
        SkeeballShooter.OnThrow -= ListenRollBegun;
        Collisions.OnCollidersEnter -= ListenHitGround;
        Collisions.OnCollidersExit -= ListenAirborn;
        SkeeballGutter.OnGutter -= ListenGutter;
        SkeeballTarget.OnHit -= ListenTargetHit;
        LostBallRecall.OnExpired -= ListenBallRecall;
    }

    private void ListenGutter(int i)
    {
        turnEnded();
    }

    private void ListenTargetHit(Vector3 p, int s)
    {
        turnEnded();
    }

    private void ListenBallRecall()
    {
        turnEnded();
    }

    /// <summary>
    /// The animator speed must be zeroed here because forwardRoll stops writing it once isInPlay is
    /// false, and the roll would otherwise keep its last speed.
    /// </summary>
    private void turnEnded()
    {
        isInPlay = false;

        ForwardRoller.SetFloat("Speed", 0);

        Trail.Stop();
    }


    private void ListenRollBegun()
    {
        Trail.Stop();
        isInPlay = true;
    }

    private void ListenAirborn()
    {
        if (isInPlay) Trail.Play();
    }

    private void ListenHitGround()
    {
        Trail.Stop();
    }

    private void Update()
    {
        setColor();

        forwardRoll();
    }

    private void setColor()
    {
        if (Ball.transform.position.z >= shadowPosition)
        {
            SpriteRend.color = darkColor;
            return;
        }

        SpriteRend.color = brightColor;
    }

    private void forwardRoll()
    {
        if (!isInPlay) return;

        if (Time.deltaTime == 0) return;

        var velocity = Ball.velocity.sqrMagnitude;

        // The ratio of squared speeds equals (speed / max) squared: speed 10 against the default
        // max of 20 gives 0.25, so the roll speed is 0.5 + 0.25 × 0.5 = 0.625; Lerp clamps ratios
        // above 1.
        var interpolation = velocity / (ballMaxMoveSpeed * ballMaxMoveSpeed);

        float speed;

        // A ball at rest gets 0 rather than ballMinRollSpeed, so the animation stops instead of
        // idling.
        if (interpolation == 0) speed = 0;
        else speed = Mathf.Lerp(ballMinRollSpeed, ballMaxRollSpeed, interpolation);


        ForwardRoller.SetFloat("Speed", speed);
    }
}
