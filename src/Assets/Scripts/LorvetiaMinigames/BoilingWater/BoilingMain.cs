/*
 * Runs a minigame in which the character is kept aloft by jumps while a MovingFloor rises beneath
 * it. Nothing moves until IsReady is set. After that the floor runs slowly while IsStationary
 * holds, and at full rate once the first jump clears that flag. Each frame Update blends gravity,
 * jump speed, a horizontal boost and a trap push into one velocity and hands it to the Player
 * struct, which moves the Rigidbody2D. The run ends through ReachedTheEnd on success, or through
 * RemoveLife when lives reach zero.
 */
#region

using System;
using Febucci.UI;
using LazyMagic.LazyClasses;
using LazyMagic.LazyHelpers;
using MoreMountains.Feedbacks;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

#endregion

public class BoilingMain : BaseMinigame
{
    //Velocity components
    Vector3 currentVelocity = Vector3.zero; // Final velocity of character each frame
    /// <summary>
    /// Only x is used: OnMoveInput fills it from the stick with y cleared, and zeroes it on cancel
    /// or while not ready.
    /// </summary>
    Vector3 horizontalDirection = Vector3.zero;
    /// <summary>
    /// Vertical speed in units per second before the trap push is added; gravity pulls it toward
    /// MinVelocity and jumps raise it.
    /// </summary>
    float CurrentYSpeed;

    [SerializeField] float MinVelocity = -1f;
    [SerializeField] float JumpVelocityMax = 2f;
    [SerializeField] float TrapVelocityMax = 4f;
    [SerializeField] float JumpVelocity = -1f;
    [SerializeField] float GravityScale = 0.5f;

    [SerializeField] string StrLives;
    public bool IsReady;
    public bool IsStationary = true;

    [SerializeField] MovingFloor BoilingWaterMovement;


    /// <summary>
    /// Multiplies TrapVelocityMax in FlingPlayerDown and FlingPlayerUp.
    /// </summary>
    public float flingScale = 1f;
    public void SetIsReady(bool flag) => IsReady = flag;
    public void SetIsStationnary(bool flag) => IsStationary = flag;

    const int MAX_LIVES = 3;
    [SerializeField] string CinematicWin;
    [SerializeField] string CinematicLose;
    [SerializeField] TMP_Text LivesLabel;
    [SerializeField] GameObject GreyGirlObject;
    public GameObject GetPlayer => GreyGirlObject;

    [SerializeField] UnityEvent OnPlayerHit;

    /// <summary>
    /// DecayableFloat accepts plain float assignments, as the jump and fling handlers show, and
    /// Update calls DecayTo(0) on both before they feed the velocity.
    /// </summary>
    [SerializeField] DecayableFloat AdditionalHorizontalSpeed;
    [SerializeField] DecayableFloat TrapVerticalSpeed;
    bool ending;

    int obstacleMask;
    Player GreyGirl;
    int Lives;

    public override int Priority => 9000;


    public override bool DefaultInputConsumption => true;

    protected virtual void Start()
    {
        if (!IsDebugMode)
            EVENT_IDENTIFIER = SingletonMB<LocationManager>.Instance.LocationPrefix.Combine("Event_AtariBoilingWater", '_');

        GreyGirl = Player.CreatePlayerFrom(GreyGirlObject, 16);

        Lives = SingletonSO<AtariElectrocutionSettingScriptable>.Instance.StartingLifePoints;
        LivesLabel.text = StrLives + $": {Lives}";

        obstacleMask = LayerMask.GetMask("Obstacle");

        Lives = MAX_LIVES;

        
        // Replaces the serialized value with a fresh one starting at 0, so there is no horizontal
        // drift until the first jump sets it to 3.
        AdditionalHorizontalSpeed  = new DecayableFloat(0f, 0.5f);

        // The run starts frozen: until SetIsReady(true), Update only keeps the floor disabled.
        SetIsReady(false);
        SetIsStationnary(true);
    }

    /// <summary>
    /// When a GameManager exists, disables the BonnieController if present, deactivates the Oswald
    /// and SpringBonnie objects and turns off the HUD.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();

        if (SingletonMB<GameManager>.Instance)
        {
            if (SingletonMB<BonnieController>.Instance)
                SingletonMB<BonnieController>.Instance.enabled = false;
            SingletonMB<GameManager>.Instance.Oswald.gameObject.SetActive(false);
            SingletonMB<GameManager>.Instance.SpringBonnie.gameObject.SetActive(false);
            SingletonMB<GameManager>.Instance.DisableHUD();
        }
    }

    /// <summary>
    /// Deactivating the object stops this component's Update, so no further movement or floor
    /// control runs after the end.
    /// </summary>
    public override void EndMinigame()
    {
        base.EndMinigame();
        gameObject?.SetActive(false);
        ending = true;
    }

    /// <summary>
    /// Queues the win cinematic and records EVENT_IDENTIFIER as a completed task in the save and in
    /// the quest exporter.
    /// </summary>
    protected virtual void MinigameSuccess()
    {
        QueuedCinematics = CinematicWin;
        GameSave.Current.TasksCompleted.Add(EVENT_IDENTIFIER);
        QuestObjectiveExporter.TryAddToList(JumpStateDebug.PopulateType.TasksCompleted, EVENT_IDENTIFIER);
    }

    protected virtual void MinigameFailure()
    {
        QueuedCinematics = CinematicLose;
    }


    /// <summary>
    /// Each hit decrements Lives, refreshes the label and fires OnPlayerHit; at zero or below, the
    /// lose cinematic is queued before EndMinigame deactivates the object.
    /// </summary>
    public void RemoveLife()
    {
        Lives--;
        LivesLabel.text = StrLives + $": {Lives}";
        OnPlayerHit?.Invoke();

        if (Lives <= 0)
        {
            MinigameFailure();
            EndMinigame();
        }
    }

    /// <summary>
    /// Clears only the gravity and jump speed; the trap push and horizontal boost keep their
    /// values.
    /// </summary>
    public void ResetSpeed()
    {
        CurrentYSpeed = 0;
    }
    /// <summary>
    /// Sets a downward trap push of TrapVelocityMax × flingScale, e.g. −(4 × 1) = −4 units/s with
    /// the defaults, which Update adds on top of CurrentYSpeed.
    /// </summary>
    public void FlingPlayerDown()
    {

        TrapVerticalSpeed = -TrapVelocityMax * flingScale;


    }
    /// <summary>
    /// Mirror of FlingPlayerDown with an upward push.
    /// </summary>
    public void FlingPlayerUp()
    {
        TrapVerticalSpeed = TrapVelocityMax * flingScale;

    }

    protected void Update()
    {
        if (IsReady)
        {
            if (!BoilingWaterMovement.enabled)
            {
                BoilingWaterMovement.enabled = true;
            }
            // While stationary, the floor's acceleration is scaled to 0.02, one fiftieth of its
            // running rate of 1.
            BoilingWaterMovement.externalSpeed = IsStationary ? 0.02f : 1;
        
        
            // Stationary frames skip all motion, so gravity and boosts don't build up before the
            // first jump.
            if (IsStationary)
            {
                currentVelocity = Vector3.zero;
                return;
            }

            // APPLY HORIZONTAL MOVEMENT
            AdditionalHorizontalSpeed.DecayTo(0);
            TrapVerticalSpeed.DecayTo(0);
            // Gravity & Jumping
            CurrentYSpeed = Mathf.MoveTowards(CurrentYSpeed, MinVelocity, Time.deltaTime * GravityScale);





            // Gravity above moves CurrentYSpeed toward MinVelocity by deltaTime × GravityScale per
            // frame without passing it; for example, going from 2 to −1 takes 3 / 0.5 = 6 s.
            // Horizontal motion exists only while the boost is nonzero, since x is the stick
            // direction times AdditionalHorizontalSpeed.
            currentVelocity = new Vector3(horizontalDirection.x * AdditionalHorizontalSpeed, CurrentYSpeed + TrapVerticalSpeed, 0);

            // Move scales this per-second velocity by deltaTime.
            GreyGirl.Move(currentVelocity);

        }
        else
        {
            // Not ready: the disabled floor's Update stops adding speed.
            BoilingWaterMovement.enabled = false;
        }
    }

    /// <summary>
    /// Always returns true, so the move input is consumed. Any x that is not positive, including 0,
    /// faces the character left.
    /// </summary>
    public override bool OnMoveInput(InputAction.CallbackContext ctx)
    {
        if (!ctx.canceled && IsReady)
        {
            horizontalDirection = ctx.ReadValue<Vector2>();
            horizontalDirection.y = 0;

            if (horizontalDirection.x > 0)
            {
                GreyGirl.FaceRight();
            }
            else
            {
                GreyGirl.FaceLeft();
            }

        }
        else
        {
            horizontalDirection = Vector3.zero;
        }

        return true;
    }


    public override bool OnMinigameJumpInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started && IsReady)
        {
           

            // The first jump clears IsStationary, which starts gravity, movement and full floor
            // speed.
            IsStationary = false;
            // Falling faster than −1 units/s resets the speed to JumpVelocity − 1 outright.
            // Otherwise the jump adds JumpVelocity and caps the result at JumpVelocityMax: with
            // JumpVelocity 1.5 and a max of 2, a speed of 1 becomes min(2.5, 2) = 2.
            if (CurrentYSpeed < -1f)
            {
                CurrentYSpeed = JumpVelocity - 1;
            }
            else
            {

                CurrentYSpeed = Mathf.Min(CurrentYSpeed + JumpVelocity, JumpVelocityMax);
            }

            // Each jump restarts the horizontal boost at 3, so the stick steers at up to 3 units/s
            // just after a jump.
            AdditionalHorizontalSpeed = 3f;

            // Rebuilds the trap push from its current value, with 3f as the second constructor
            // argument.
            TrapVerticalSpeed = new DecayableFloat((float)TrapVerticalSpeed,3f);
            GreyGirl.Flap();

        }
        return true;
    }


    /// <summary>
    /// Success path: the win cinematic and task record are set before the minigame ends.
    /// </summary>
    public void ReachedTheEnd()
    {
        MinigameSuccess();
        EndMinigame();
    }

    /// <summary>
    /// Bundles the character's object, transform, Rigidbody2D and VFXPlayer, captured once in
    /// Start.
    /// </summary>
    [Serializable]
    private struct Player
    {
        GameObject gameObject;
        Transform transform;
        Rigidbody2D rigidbody2D;
        Vector2 faceDirection;
        float pixelSpeed;
        VFXPlayer animator;

        public static Player CreatePlayerFrom(GameObject gameObject, float pixelSpeed) => new()
        {
            gameObject = gameObject, transform = gameObject.transform, rigidbody2D = gameObject.GetComponent<Rigidbody2D>(), animator = gameObject.GetComponentInChildren<VFXPlayer>(), pixelSpeed = pixelSpeed
        };

        public Rigidbody2D Rigidbody2D => rigidbody2D;

        public bool IsFalling => rigidbody2D && rigidbody2D.velocity.y < 0;

        public void SetDirection(Vector2 direction) => faceDirection = new Vector3(direction.x, 0, direction.y);

        public float speed => pixelSpeed;

        public Vector2 currentPosition => transform.position;



        public void MovePosition(Vector3 newPosition)
        {
            if (!transform) return;

            transform.position = newPosition;
        }
        /// <summary>
        /// Moves by one frame's share of a per-second velocity through the Rigidbody2D: velocity
        /// (0, 2) at deltaTime 0.02 steps 0.04 units. The transform check returns early once the
        /// object is destroyed.
        /// </summary>
        public void Move(Vector3 delta)
        {
            if (!transform) return;

            rigidbody2D.MovePosition(rigidbody2D.position + (Vector2)delta * Time.deltaTime);
        }

        public void Flap()
        {
            animator.Play();
        }
        public void FaceLeft()
        {
            animator.SetDirection("W", true);
        }
        public void FaceRight()
        {
            animator.SetDirection("E", true);
        }
    }
}
