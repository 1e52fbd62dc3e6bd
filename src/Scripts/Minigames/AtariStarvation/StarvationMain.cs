/*
 * Runs a top-down survival minigame on the XZ plane in which the Lifetime timer is the player's
 * food supply. Each frame the timer's speed grows with the number of mobs in range, and the food
 * label shows what remains. Held movement input drives the player's rigidbody. Food adds time
 * through AddHealth, picking up the key wins, and the timer running out fails the game; both
 * outcomes queue a cinematic and end it.
 */
using LazyMagic.LazyClasses;
using LazyMagic.LazyHelpers;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using static UnityEngine.InputSystem.InputAction;

public class StarvationMain : BaseMinigame
{

    #region GreyGirl(Player)
    /// <summary>
    /// Value-type wrapper over the player's 3D rigidbody and animator; its methods are called on
    /// the GreyGirl field, so the stored direction and speed persist.
    /// </summary>
    [System.Serializable]
    struct Player
    {
        GameObject gameObject;
        Transform transform;
        Rigidbody rigidbody;
        CustomAnimator customAnimator;
        Vector3 faceDirection;
        float movementSpeed;

        public static Player CreatePlayerFrom(GameObject gameObject, float movementSpeed)
        {
            return new Player
            {
                gameObject = gameObject,
                transform = gameObject.transform,
                rigidbody = gameObject.GetComponent<Rigidbody>(),
                customAnimator = gameObject.GetComponentInChildren<CustomAnimator>(),
                movementSpeed = movementSpeed,
            };
        }

        public CustomAnimator animator => customAnimator;
        public void SetDirection(Vector2 direction)
        {
            // Input y maps to z, so pushing up moves along world z.
            faceDirection = new Vector3(direction.x, 0, direction.y);
        }

        public void SetSpeed(float speed)
        {
            movementSpeed = speed;
        }

        public Vector3 direction => faceDirection;
        public float speed => movementSpeed;


        public Vector3 position => transform.position;

        public void ResetVelocity()
        {
            rigidbody.velocity = Vector3.zero;
        }

        public void MoveForward()
        {
            if (!transform)
                return;

            // Each direction component is -1, 0 or 1, so a diagonal moves about 1.41 times faster
            // than a straight line.
            rigidbody.velocity = direction * movementSpeed;
        }

    }
    #endregion

    [SerializeField] private string CinematicWin;
    [SerializeField] string CinematicLose;
    [SerializeField] private GameObject LevelHolder;

    #region Inspector Labels
    [SerializeField] TMP_Text FoodLabel;
    #endregion


    #region GreyGirl(Player)
    [SerializeField] GameObject GreyGirlObject;
    [SerializeField] string GreyGirlIdleAnim;
    [SerializeField] string GreyGirlMoveAnim;

    Player GreyGirl;
    #endregion

    #region Localized Strings
    [SerializeField] string StrFood;
    #endregion

    /// <summary>
    /// Raised and lowered by StarvationMob calls; drives the extra food drain.
    /// </summary>
    int MobInRange = 0;

    Timer Lifetime;

    bool IsMoving = false;

    #region DEBUG
    public bool IsReady = false;
    public override int Priority => 9000;
    public override bool DefaultInputConsumption => true;
    bool ending = false;

    public int ActiveMobsWithinRange => MobInRange;


    public void SetMobsInRange(int val)
    {
        MobInRange = val;
    }

    public void AddHealth(float value)
    {
        // Builds a new timer from the remaining time plus value. Update calls SetSpeed every
        // frame, so the mob-based rate is reapplied to it on the next frame.
        Lifetime = new Timer(Lifetime.timeRemaining + value, 1f);
    }


    public void SetIsReady(bool flag)
    {
        IsReady = flag;
    }

    #endregion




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

    protected override void Awake()
    {
        base.Awake();

        SingletonMB<LocationManager>.Instance?.DisableNavMesh();
    }


    protected void Update()
    {
        if (!IsReady)
            return;

        if (ending)
            return;

        // The rate is 1 plus mobs times the drain percent; for example, 2 mobs at 0.5 gives 2.
        Lifetime.SetSpeed(1 + ActiveMobsWithinRange * SingletonSO<AtariStarvationSettingScriptable>.Instance.MobLifeDrainAdditionalPercent);

        // A false result from Run is treated as the food having run out.
        if (Lifetime.Run())
        {
            // Shows whole units, zero-padded to four digits: 37.8 shows as 0037.
            FoodLabel.text = StrFood + ": " + string.Format("{0:0000}", (int)Lifetime.timeRemaining);

            // IsMoving follows the input phases, so movement and animation continue while the
            // input is held.
            if (IsMoving)
            {
                GreyGirl.MoveForward();

                if (GreyGirl.animator.Action != GreyGirlMoveAnim)
                    GreyGirl.animator.SetAction(GreyGirlMoveAnim);
            }
            else
            {
                GreyGirl.ResetVelocity();
                if (GreyGirl.animator.Action != GreyGirlIdleAnim)
                    GreyGirl.animator.SetAction(GreyGirlIdleAnim);
            }
        }
        else if (!ending)
        {
            MinigameFailure();
            EndMinigame();
        }


    }

    public override void EndMinigame()
    {
        base.EndMinigame();

        // Hides the level content and sets ending so Update stops acting.
        LevelHolder?.SetActive(false);
        ending = true;
    }


    protected virtual void Start()
    {
        if (!IsDebugMode)
            BaseMinigame.EVENT_IDENTIFIER = SingletonMB<LocationManager>.Instance.LocationPrefix.Combine("Event_AtariStarvation", '_');

        // Food starts at the settings' starting life points.
        Lifetime = new Timer(SingletonSO<AtariStarvationSettingScriptable>.Instance.StartingLifePoints, 1f);

        GreyGirl = Player.CreatePlayerFrom(GreyGirlObject, SingletonSO<AtariStarvationSettingScriptable>.Instance.CharacterMoveSpeed);

        IsMoving = false;
        MobInRange = 0;
    }

    public GameObject GetGreyGirlObject => GreyGirlObject;

    #region Callbacks
    public override bool OnMoveInput(CallbackContext ctx)
    {
        Vector2 GreyGirlDirection = ctx.ReadValue<Vector2>();


        // Each axis is snapped to its sign, so (0.3, -0.8) becomes (1, -1); zero stays zero.
        if (GreyGirlDirection.x > 0)
        {
            GreyGirlDirection.x = 1;
        }

        if (GreyGirlDirection.x < 0)
        {
            GreyGirlDirection.x = -1;
        }

        if (GreyGirlDirection.y > 0)
        {
            GreyGirlDirection.y = 1;
        }

        if (GreyGirlDirection.y < 0)
        {
            GreyGirlDirection.y = -1;
        }



        GreyGirl.SetDirection(GreyGirlDirection);


        // The started phase sets IsMoving and canceled clears it; performed events only update the
        // direction.
        if (ctx.started)
        {
            IsMoving = true;
        }
        else if (ctx.canceled)
        {
            IsMoving = false;
        }

        return DefaultInputConsumption;
    }

    #endregion

    public void OnKeyPickup()
    {
        MinigameSuccess();
        EndMinigame();
    }

    protected virtual void MinigameSuccess()
    {
        QueuedCinematics = CinematicWin;
        // Records the event identifier as completed in the save and in the quest exporter.
        GameSave.Current.TasksCompleted.Add(EVENT_IDENTIFIER);
        QuestObjectiveExporter.TryAddToList(JumpStateDebug.PopulateType.TasksCompleted, EVENT_IDENTIFIER);
    }

    protected virtual void MinigameFailure()
    {
        QueuedCinematics = CinematicLose;

    }

}
