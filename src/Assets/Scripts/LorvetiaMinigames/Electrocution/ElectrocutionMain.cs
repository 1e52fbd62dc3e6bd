/*
 * Runs a side-view platformer minigame over three levels. The character walks left and right with
 * velocity set each frame, and jumps when its feet report ground. ObstacleSpawner is configured
 * from the settings for the current level. NextLevel clears the obstacles and loads the next
 * level's info, and passing the third level ends with success, while RemoveLife ends with failure
 * at zero. Update does nothing until IsReady is set, or after the minigame ends.
 */
#region

using System;
using LazyMagic.LazyClasses;
using LazyMagic.LazyHelpers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

#endregion

public class ElectrocutionMain : BaseMinigame
{
    [SerializeField] private string CinematicWin;
    [SerializeField] private string CinematicLose;
    [SerializeField] private TMPro.TMP_Text LivesLabel;
    [SerializeField] private GameObject GreyGirlObject;
    [SerializeField] private ObstacleSpawner Spawner;



    /// <summary>
    /// Reset on each jump and advanced each frame in Update; Start expires it before the first run.
    /// </summary>
    Timer temp_ungrounded = new(.5f);

    /// <summary>
    /// 1-based level index: GetLevelInfo maps 1–3 to the settings, and NextLevel ends the game once
    /// the index passes MAX_LEVEL.
    /// </summary>
    int CurrentLevel = 1;
    Player GreyGirl;



    [SerializeField] private string GreyGirlIdleAnim;
    [SerializeField] private string GreyGirlMoveAnim;
    [SerializeField] private string GreyGirlJumpAnim;

    [SerializeField] string StrLives;

    int Lives;


    /// <summary>
    /// Horizontal stick input only; OnMoveInput clears y.
    /// </summary>
    Vector2 MoveInput;

    bool IsMoving;
    bool ending;

    int obstacleMask;

    const int MAX_LEVEL = 3;
    const int MAX_LIVES = 3;


    public bool IsReady;
    public void SetIsReady(bool flag) => IsReady = flag;


    public override int Priority => 9000;
    public override bool DefaultInputConsumption => true;

    private bool IsPlayerGrounded => GreyGirl.grounded;
    public GameObject GetGreyGirlObject => GreyGirlObject;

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


    protected void Update()
    {
        if (!IsReady) return;
        if (ending) return;

        temp_ungrounded.Run();

        // Stick x is snapped to a full ±1, so speed doesn't depend on tilt: x = −0.4 becomes −1,
        // and with a move speed of 2 the body moves at −2 units/s.
        var movements = MoveInput;
        if (movements.x != 0f)
        {
            if (movements.x > 0)
            {
                movements.x = 1f;
                GreyGirl.animator.Direction = "E";
            }
            else if (movements.x < 0)
            {
                movements.x = -1f;
                GreyGirl.animator.Direction = "W";
            }


            // A 0.1-unit ray from the feet collider toward the move, on the Obstacle layer,
            // cancels the move, so the character stops instead of pressing into a wall.
            var colcheck = Physics2D.Raycast(GreyGirl.FeetCollider.transform.position, movements, 0.1f, obstacleMask);

            if (colcheck)
                movements = Vector2.zero;
        }

        GreyGirl.SetDirection(movements);
        // Sets horizontal velocity to x × speed while keeping the body's vertical velocity, so
        // gravity and jumps are left alone.
        GreyGirl.MoveForward();

        // Animation follows grounding: walk or idle on the ground, jump in the air. Each action is
        // set only when it differs from the current one, not every frame.
        if (IsPlayerGrounded)
        {
            IsMoving = movements.x != 0;
            if (IsMoving)
            {
                GreyGirl.animator.IsPlaying = true;
                if (GreyGirl.animator.Action != GreyGirlMoveAnim)
                    GreyGirl.animator.SetAction(GreyGirlMoveAnim);
            }
            else
            {
                if (GreyGirl.animator.Action != GreyGirlIdleAnim)
                {
                    GreyGirl.animator.SetAction(GreyGirlIdleAnim);
                    GreyGirl.animator.UpdateSprite(false);
                }
            }
        }
        else
        {
            if (GreyGirl.animator.Action != GreyGirlJumpAnim)
            {
                GreyGirl.animator.SetAction(GreyGirlJumpAnim);
                GreyGirl.animator.IsPlaying = true;
            }
        }
    }

    /// <summary>
    /// Out-of-range levels fall back to Level1.
    /// </summary>
    protected AtariElectrocutionSettingScriptable.LevelInfo GetLevelInfo()
    {
        return CurrentLevel switch
        {
            1 => SingletonSO<AtariElectrocutionSettingScriptable>.Instance.Level1,
            2 => SingletonSO<AtariElectrocutionSettingScriptable>.Instance.Level2,
            3 => SingletonSO<AtariElectrocutionSettingScriptable>.Instance.Level3,
            _ => SingletonSO<AtariElectrocutionSettingScriptable>.Instance.Level1,
        };
    }

    public override void EndMinigame()
    {
        base.EndMinigame();
        gameObject?.SetActive(false);
        ending = true;
    }


    /// <summary>
    /// From level 3 the increment reaches 4, above MAX_LEVEL, so success is recorded and the game
    /// ends without touching the spawner. Otherwise, existing obstacles are cleared before the new
    /// level's info is applied.
    /// </summary>
    public void NextLevel()
    {
        CurrentLevel++;
        if (CurrentLevel > MAX_LEVEL)
        {
            MinigameSuccess();
            EndMinigame();
            return;
        }

        Spawner.CleanupObstacles();
        Spawner.SetSpawnerInfo(GetLevelInfo());
    }

    protected virtual void Start()
    {
        if (!IsDebugMode)
            EVENT_IDENTIFIER = SingletonMB<LocationManager>.Instance.LocationPrefix.Combine("Event_AtariElectrocution", '_');

        // Move speed and jump power are read from the settings once, here.
        GreyGirl = Player.CreatePlayerFrom(GreyGirlObject, SingletonSO<AtariElectrocutionSettingScriptable>.Instance.CharacterMoveSpeed, SingletonSO<AtariElectrocutionSettingScriptable>.Instance.CharacterJumpPower);

        Lives = SingletonSO<AtariElectrocutionSettingScriptable>.Instance.StartingLifePoints;
        LivesLabel.text = StrLives + $": {Lives}";

        obstacleMask = LayerMask.GetMask("Obstacle");

        IsMoving = false;
        temp_ungrounded.Expire();
        temp_ungrounded.Run();

        // Level 1 obstacles are configured at start; NextLevel applies the later levels.
        Spawner.SetSpawnerInfo(GetLevelInfo());

        Lives = MAX_LIVES;
    }

    /// <summary>
    /// At zero lives, the lose cinematic is queued before the minigame ends.
    /// </summary>
    public void RemoveLife()
    {
        Lives--;
        LivesLabel.text = StrLives + $": {Lives}";

        if (Lives <= 0)
        {
            MinigameFailure();
            EndMinigame();
        }
    }

    /// <summary>
    /// Every phase overwrites MoveInput, with y cleared so only horizontal input reaches Update.
    /// </summary>
    public override bool OnMoveInput(InputAction.CallbackContext ctx)
    {
        MoveInput = ctx.ReadValue<Vector2>();
        MoveInput.y = 0;

        return DefaultInputConsumption;
    }


    /// <summary>
    /// Jumps only on the started phase while grounded, so holding the button or pressing in the air
    /// does nothing.
    /// </summary>
    public override bool OnMinigameJumpInput(InputAction.CallbackContext ctx)
    {
        if (IsPlayerGrounded && ctx.started)
        {
            IsMoving = false;
            temp_ungrounded.Reset();
            GreyGirl.DoJump(new Vector2(MoveInput.x, 1));
        }

        return DefaultInputConsumption;
    }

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

    private void OnDrawGizmos()
    {
    }

    /// <summary>
    /// Bundles the character's components with the speeds read in Start.
    /// </summary>
    [Serializable]
    private struct Player
    {
        GameObject gameObject;
        Transform transform;
        Rigidbody2D rigidbody2D;
        PlatformerFeet feet;
        Collider2D feetCollider;
        CustomAnimator customAnimator;
        Vector2 faceDirection;
        float movementSpeed;
        float jumpPower;

        /// <summary>
        /// GetComponentInChildren checks the object itself before its children, so feetCollider is
        /// the first Collider2D on the character or below it, inactive ones included.
        /// </summary>
        public static Player CreatePlayerFrom(GameObject gameObject, float movementSpeed, float jumpPower) => new()
        {
            gameObject = gameObject, transform = gameObject.transform, rigidbody2D = gameObject.GetComponent<Rigidbody2D>(), feet = gameObject.GetComponentInChildren<PlatformerFeet>(true), feetCollider = gameObject.GetComponentInChildren<Collider2D>(true), customAnimator = gameObject.GetComponentInChildren<CustomAnimator>(true), movementSpeed = movementSpeed, jumpPower = jumpPower
        };

        public Collider2D FeetCollider => feetCollider;

        public bool IsFalling => rigidbody2D && rigidbody2D.velocity.y < 0;

        public CustomAnimator animator => customAnimator;

        /// <summary>
        /// faceDirection is a Vector2, so this stores (direction.x, 0), and the direction property
        /// then yields (x, 0, 0).
        /// </summary>
        public void SetDirection(Vector2 direction) => faceDirection = new Vector3(direction.x, 0, direction.y);

        public void SetSpeed(float speed) => movementSpeed = speed;

        public Vector3 direction => faceDirection;

        public float speed => movementSpeed;

        /// <summary>
        /// False when no PlatformerFeet was found.
        /// </summary>
        public bool grounded => feet && feet.IsGrounded();

        public Vector3 position => transform.position;

        public void SetVelocityY(float val)
        {
            var vel = rigidbody2D.velocity;
            vel.y = val;
            rigidbody2D.velocity = vel;
        }

        public void ResetVelocity() => rigidbody2D.velocity = Vector2.zero;

        /// <summary>
        /// Keeps the vertical velocity, so only horizontal speed is driven here; the Vector3 result
        /// is narrowed to the body's Vector2 velocity.
        /// </summary>
        public void MoveForward()
        {
            if (!transform) return;
            var vel = direction * movementSpeed;
            vel.y = rigidbody2D.velocity.y;
            rigidbody2D.velocity = vel;
        }

        /// <summary>
        /// The argument's y is scaled by jumpPower, and its x is replaced by the body's current
        /// horizontal velocity, so the jump keeps the walking speed: with jumpPower 5 and velocity
        /// (2, 0), a call with (x, 1) sets (2, 5).
        /// </summary>
        public void DoJump(Vector3 power)

        {
            power.y *= jumpPower;
            power.x = rigidbody2D.velocity.x;
            rigidbody2D.velocity = power;
        }
    }
}
