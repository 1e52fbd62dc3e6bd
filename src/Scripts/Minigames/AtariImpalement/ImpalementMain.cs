/*
 * Runs a side-view platformer minigame. Start builds the Player wrapper around the girl object,
 * using speed and jump power from settings, and shows the starting lives. Input callbacks store
 * horizontal input and launch jumps. Update turns that input into velocity, facing and animation,
 * while FixedUpdate keeps the body resting on the floor. RemoveLife reaching zero or OnEndReached
 * queues the lose or win cinematic, then EndMinigame stops further updates.
 */
using LazyMagic.LazyHelpers;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using static UnityEngine.InputSystem.InputAction;

public class ImpalementMain : BaseMinigame
{
    #region Private Properties: GreyGirl(Player)
    /// <summary>
    /// Value-type wrapper over the girl's components. Its methods are called on the GreyGirl field
    /// itself, so stored values such as speed and facing persist there; a copy taken into a local
    /// would not carry changes back.
    /// </summary>
    [System.Serializable]
    struct Player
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
        /// GetComponentInChildren with true searches the object itself and its children, inactive
        /// ones included. feetCollider is therefore the first Collider2D found anywhere on that
        /// hierarchy.
        /// </summary>
        public static Player CreatePlayerFrom(GameObject gameObject, float movementSpeed, float jumpPower)
        {
            return new Player
            {
                gameObject = gameObject,
                transform = gameObject.transform,
                rigidbody2D = gameObject.GetComponent<Rigidbody2D>(),
                feet = gameObject.GetComponentInChildren<PlatformerFeet>(true),
                feetCollider = gameObject.GetComponentInChildren<Collider2D>(true),
                customAnimator = gameObject.GetComponentInChildren<CustomAnimator>(true),
                movementSpeed = movementSpeed,
                jumpPower = jumpPower
            };
        }

        public Rigidbody2D Rigidbody2D => rigidbody2D;
        public Collider2D FeetCollider => feetCollider;
        public PlatformerFeet Feet => feet;

        public bool IsFalling
        {
            get
            {
                if (!rigidbody2D)
                    return false;

                return rigidbody2D.velocity.y < 0;
            }
        }

        public CustomAnimator animator => customAnimator;
        public void SetDirection(Vector2 direction)
        {
            // Input y becomes z; this game zeroes input y, so the stored direction lies along x
            // only.
            faceDirection = new Vector3(direction.x, 0, direction.y);
        }

        public void SetSpeed(float speed)
        {
            movementSpeed = speed;
        }

        public Vector3 direction => faceDirection;
        public float speed => movementSpeed;

        public bool grounded
        {
            get
            {
                if (!feet)
                    return false;

                return feet.IsGrounded();
            }
        }


        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        public void ResetYVelocity()
        { 
            rigidbody2D.velocity = new Vector2(rigidbody2D.velocity.x, 0f);
        }

        public void ResetXVelocity()
        {
            rigidbody2D.velocity = new Vector2(0, rigidbody2D.velocity.y);
        }

        /// <summary>
        /// Sets horizontal velocity from the facing x and speed while keeping the current vertical
        /// velocity, so gravity and jumps are left alone.
        /// </summary>
        public void MoveForward()
        {
            if (!transform)
                return;

            Vector2 velocity = new Vector2(direction.x * movementSpeed, rigidbody2D.velocity.y);

            rigidbody2D.velocity = velocity;
        }


        /// <summary>
        /// Replaces the whole velocity: x is scaled by movement speed and y by jump power. For
        /// example, input (1, 1) with speed 4 and power 7 gives (4, 7). Any z is dropped in the
        /// Vector2 conversion.
        /// </summary>
        public void DoJump(Vector3 power)
        {

            power.y *= jumpPower;
            power.x *= movementSpeed;

            rigidbody2D.velocity = power;
        }

    }
    #endregion


    public int level = 1;
    public RespawnTarget respawn1;
    public RespawnTarget respawn2;
    public RespawnTarget respawn3;
    public RespawnTarget respawn4;
    public RespawnTarget respawn5;


    [SerializeField] string CinematicWin;
    [SerializeField] string CinematicLose;

    #region Inspector Labels
    [SerializeField] TMP_Text LivesLabel;
    #endregion


    #region GreyGirl(Player)
    [SerializeField] GameObject GreyGirlObject;
    [SerializeField] string GreyGirlIdleAnim;
    [SerializeField] string GreyGirlMoveAnim;
    [SerializeField] string GreyGirlJumpAnim;

    Player GreyGirl;
    #endregion

    #region Localized Strings
    [SerializeField] string StrLives;
    #endregion

    int Lives = 0;


    Vector2 MoveInput = new Vector2();
    
    bool IsMoving = false;
    bool ending = false;
    public bool IsReady = false;

    #region DEBUG
    public override int Priority => 9000;
    public override bool DefaultInputConsumption => true;

    public void SetLevel(int i)
    {
        level = i;
    }


    /// <summary>
    /// Calls Respawn on the RespawnTarget matching the current level; values outside 1 to 5 only
    /// log an error.
    /// </summary>
    public void Respawn()
    {
        switch (level)
        {
            case 1:
                respawn1.Respawn();
                break;
            case 2:
                respawn2.Respawn();
                break;
            case 3:
                respawn3.Respawn();
                break;
            case 4:
                respawn4.Respawn();
                break;
            case 5:
                respawn5.Respawn();
                break;
            default:
                Debug.LogError("Unexpected level!");
                break;
        }

    }
    #endregion
    bool IsPlayerGrounded => GreyGirl.grounded;

    public GameObject GetGreyGirlObject => GreyGirlObject;




    public void SetIsReady(bool flag)
    {
        IsReady = flag;
    }



    /// <summary>
    /// Updates the label on every call; reaching zero or below fails and ends the minigame.
    /// </summary>
    public void RemoveLife(int amount = 1)
    {
        Lives -= amount;
        LivesLabel.text = StrLives + string.Format(": {0}", Lives);

        if(Lives <= 0)
        {
            OnLifeDepleted();
        }
    }



    /// <summary>
    /// Other playable characters and the HUD are switched off only when a GameManager exists;
    /// without one, nothing is disabled.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();

        if (SingletonMB<GameManager>.Instance)
        {
            // Disable Player Controllers
            if (SingletonMB<BonnieController>.Instance)
                SingletonMB<BonnieController>.Instance.enabled = false;
            SingletonMB<GameManager>.Instance.Oswald.gameObject.SetActive(false);
            SingletonMB<GameManager>.Instance.SpringBonnie.gameObject.SetActive(false);

            // Disable Setting UI
            SingletonMB<GameManager>.Instance.DisableHUD();
        }
    }

    protected void FixedUpdate()
    {
        // Refreshes the floor cast here so the grounded test below uses this step's result,
        // whatever order the feet's own FixedUpdate runs in.
        GreyGirl.Feet.CheckFloor();

        // Only settles when not rising. This keeps the upward velocity set by DoJump from being
        // cancelled while the box cast still touches the floor just after takeoff.
        if (IsPlayerGrounded && GreyGirl.Rigidbody2D.velocity.y <= 0)
        {
            GreyGirl.ResetYVelocity();
            // Gravity stays off while grounded, and the body is moved down by the cast distance so
            // it rests on the floor instead of hovering above it.
            GreyGirl.Rigidbody2D.gravityScale = 0;

            GreyGirl.position += Vector3.down * GreyGirl.Feet.DistanceToFloor();
        }
        else
        {
            GreyGirl.Rigidbody2D.gravityScale = 1;
        }

    }


    protected void Update()
    {
        if (!IsReady)
            return;

        if (ending)
            return;

        Vector2 GreyGirlDirection = MoveInput;

        #region Direction
        // Input x is snapped to 1 or -1 and sets the animator's E or W facing; with zero input the
        // last facing is kept.
        if (GreyGirlDirection.x != 0)
        {
            if (GreyGirlDirection.x > 0)
            {
                GreyGirlDirection.x = 1;
                GreyGirl.animator.Direction = "E";
            }
            else if (GreyGirlDirection.x < 0)
            {
                GreyGirlDirection.x = -1;
                GreyGirl.animator.Direction = "W";
            }


            GreyGirl.SetDirection(GreyGirlDirection);
        }

        #endregion Direction

        #region Movement
        // Assigns IsMoving and tests it in one step.
        if ((IsMoving = GreyGirlDirection.x != 0))
        {
            GreyGirl.MoveForward();

            GreyGirl.animator.IsPlaying = true;

            if (GreyGirl.animator.Action != GreyGirlMoveAnim)
                GreyGirl.animator.SetAction(GreyGirlMoveAnim);
        }
        else
        {
            GreyGirl.ResetXVelocity();

            if (GreyGirl.animator.Action != GreyGirlIdleAnim)
            {
                GreyGirl.animator.SetAction(GreyGirlIdleAnim);
                GreyGirl.animator.UpdateSprite(false);
            }
        }

        #endregion

        // Checked after the move or idle choice so the jump animation takes over whenever the body
        // falls.
        if (GreyGirl.IsFalling && GreyGirl.animator.Action != GreyGirlJumpAnim)
        {
            GreyGirl.animator.SetAction(GreyGirlJumpAnim);
            GreyGirl.animator.IsPlaying = true;
        }
    }



    public override void EndMinigame()
    {
        base.EndMinigame();

        // Deactivates the minigame object, and the ending flag keeps Update from acting if it is
        // enabled again.
        gameObject?.SetActive(false);
        ending = true;
    }

    protected virtual void Start()
    {
        // Outside debug mode, the event identifier is built by joining the current location's
        // prefix to the event name with an underscore.
        if (!IsDebugMode)
            BaseMinigame.EVENT_IDENTIFIER = SingletonMB<LocationManager>.Instance.LocationPrefix.Combine("Event_AtariImpalement", '_');

        GreyGirl = Player.CreatePlayerFrom(GreyGirlObject,
                                           SingletonSO<AtariImpalementSettingScriptable>.Instance.CharacterMoveSpeed,
                                           SingletonSO<AtariImpalementSettingScriptable>.Instance.CharacterJumpPower);

        Lives = SingletonSO<AtariImpalementSettingScriptable>.Instance.StartingLifePoints;
        LivesLabel.text = StrLives + string.Format(": {0}", Lives);

        IsMoving = false;
    }



    #region Callbacks
    public override bool OnMoveInput(CallbackContext ctx)
    {
        MoveInput = ctx.ReadValue<Vector2>();

        //we don't jump or fall downward or upward, we move not input that would make us go up or down.
        MoveInput.y = 0;

        return DefaultInputConsumption;
    }


    public override bool OnMinigameJumpInput(CallbackContext ctx)
    {

        // Acting only on the started phase means a held button gives a single jump, and only while
        // grounded.
        if (IsPlayerGrounded && ctx.started)
        {
            IsMoving = false;
            GreyGirl.DoJump(new Vector2(MoveInput.x, 1));
        }

        return DefaultInputConsumption;
    }
    #endregion

    public void OnLifeDepleted()
    {
        MinigameFailure();
        EndMinigame();
    }

    public void OnEndReached()
    {
        MinigameSuccess();
        EndMinigame();
    }

    protected virtual void MinigameSuccess()
    {
        QueuedCinematics = CinematicWin;
        // Records the event identifier as a completed task in the current save and in the quest
        // objective exporter.
        GameSave.Current.TasksCompleted.Add(EVENT_IDENTIFIER);
        QuestObjectiveExporter.TryAddToList(JumpStateDebug.PopulateType.TasksCompleted, EVENT_IDENTIFIER);
    }

    protected virtual void MinigameFailure()
    {
        QueuedCinematics = CinematicLose;
    }
}
