/*
 * Drives the player in one of two top-down minigames chosen by currentMinigame. When a GameManager
 * exists, Start disables the main game's characters and HUD; in every case it then sets the event
 * identifier and caches components. OnMoveInput stores input in MoveInput, FixedUpdate copies it
 * to inputDir, and the Move coroutine steps the Rigidbody at most once per stagger interval. In
 * Guard Duty, speed drains toward a game over while Item and Enemy triggers carry candy. In Lead
 * Them, Enemy triggers count children, and leaving a door in the entry direction either moves
 * between zones or starts the cinematic.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

public class GuardDutyMinigamePlayerBehaviour : BaseMinigame
{
    /// <summary>
    /// Selects which trigger handlers run and whether the Guard Duty speed countdown applies.
    /// </summary>
    public enum CurrentMinigame
    {
        Guard_Duty = 0,
        Lead_Them = 1
    }
    [SerializeField] private Rigidbody2D _playerRB;
    [SerializeField] private float speed;
    [SerializeField] private float playerAnimatorSpeed = 1;
    public CurrentMinigame currentMinigame;
    public float stagger;
    [SerializeField] private UnityEvent onGameStart, onTouchEnemy, onGameOver, afterGlitch, onMove;
    private bool isMoving;
    [SerializeField] private GameObject candyGameObject;    //For Instancing Candy Color
    [SerializeField] private SpriteRenderer candySpriteRenderer;

    [SerializeField] private List<Sprite> candySprites = new List<Sprite>();
    private bool _hasCandy;

    /// <summary>
    /// Setting true picks a random sprite each time, so candySprites must be non-empty. Setting
    /// either value shows or hides the carried candy.
    /// </summary>
    private bool HasCandy
    {
        get => _hasCandy;
        set
        {
            _hasCandy = value;
            if (value) candySpriteRenderer.sprite = candySprites[Random.Range(0, candySprites.Count)];
            candyGameObject.SetActive(value);
        }
    }
    private Vector3 Velocity
    {
        // Without an assigned Rigidbody, the getter reports zero and writes are dropped.
        get => _playerRB ? (Vector3)_playerRB.velocity : default(Vector3);
        set
        {
            if (_playerRB) _playerRB.velocity = value;
        }
    }

    public AbsoluteDirection MoveInput { get; set; }
    Animator anim;
    Animator GFanim;
    SpriteRenderer sr;
    Vector2 inputDir;

    /// <summary>
    /// Static, so every instance shares it and it keeps its value until Start resets it. While it
    /// is true, Move and OnMoveInput ignore input.
    /// </summary>
    public static bool isIncinematicMode;
    Vector2 initialtriggerDir;

    private void Start()
    {
        if (GameManager.Instance)
        {
            if (BonnieController.Instance)
                BonnieController.Instance.enabled = false;

            if (ChicaController.Instance)
            {
                SingletonMB<ChicaController>.Instance.enabled = false;
                SingletonMB<ChicaController>.Instance.GetChica.gameObject.SetActive(false);
            }

            if (PurpleBonnieController.Instance)
                PurpleBonnieController.Instance.PurpleBonnie.gameObject.SetActive(false);

            GameManager.Instance.Oswald.gameObject.SetActive(false);
            GameManager.Instance.SpringBonnie.gameObject.SetActive(false);
            GameManager.Instance.DisableHUD();
        }

        // The Golden Freddy animator is set only in Lead Them. ChangeFreddysEye, which reads it,
        // is reached only from Lead Them triggers.
        GFanim = currentMinigame == CurrentMinigame.Lead_Them ? LeadThemMiniGameMamager.Instance.GoldenFreddy.GetChild(0).GetComponent<Animator>() : null;
        if (currentMinigame == CurrentMinigame.Guard_Duty)
        {
            BaseMinigame.EVENT_IDENTIFIER = "Secret/GuardDuty";
        }
        else if (currentMinigame == CurrentMinigame.Lead_Them)
        {
            BaseMinigame.EVENT_IDENTIFIER = "Secret/LeadThem";
        }
        isIncinematicMode = false;
        anim = GetComponent<Animator>();
        sr = GetComponent<SpriteRenderer>();
        anim.speed = playerAnimatorSpeed;
        onGameStart?.Invoke();
    }

    private void FixedUpdate()
    {
        inputDir = (Vector2)MoveInput.GetVector;

        // Move holds isMoving true for stagger seconds after a step, so at most one step coroutine
        // is active at a time.
        if (!isMoving)
            StartCoroutine(Move());

        if (currentMinigame == CurrentMinigame.Guard_Duty)
        {
            if (speed > 0)
            {
                // Speed drains by 0.6 per second, so starting from 3 it reaches zero after five
                // seconds. The animator receives one hundredth of the current speed.
                speed -= 0.6f * Time.deltaTime;
                anim.SetFloat("speed", speed * 0.01f);

            }
            else
            {
                // Game over starts only if the manager has supplied its callGameover routine.
                if (AnimatronicsManagerGuardDuty.Instance.callGameover != null) StartCoroutine(InitiateGameOver());
            }
        }

    }
    #region TriggerZone
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (currentMinigame == CurrentMinigame.Guard_Duty)
        {
            TriggerEnterInGuardDuty(collision);
        }
        else
        {
            if (currentMinigame == CurrentMinigame.Lead_Them) TriggerEnterInLeadThem(collision);
        }
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (currentMinigame == CurrentMinigame.Lead_Them)
        {
            if (collision.gameObject.CompareTag("Door"))
            {
                CameraOrCinematicTransition(collision);
            }
            if (collision.gameObject.name.Contains("Golden"))
                ChangeFreddysEye(false);
        }
    }
    #region Minigame1
    void TriggerEnterInGuardDuty(Collider2D collision)
    {
        // Candy is picked up only while empty-handed and delivered only while carrying, so each
        // Item touch pays for one Enemy touch.
        if (!HasCandy && collision.gameObject.CompareTag("Item"))
        {
            HasCandy = true;
        }
        if (HasCandy && collision.gameObject.CompareTag("Enemy"))
        {
            HasCandy = false;
            var defaultColor = Color.white;
            onTouchEnemy?.Invoke();
            // The enemy's tint is tweened to white over 0.1 seconds. Only then does the manager's
            // irritation routine run on that enemy, started from this component.
            LeanTween.color(collision.gameObject, defaultColor, 0.1f).setOnComplete(() => { StartCoroutine(AnimatronicsManagerGuardDuty.Instance.EnableIrritationInvoke(collision.gameObject)); });
        }
    }
    #endregion
    #region Minigame2
    void TriggerEnterInLeadThem(Collider2D collision)
    {
        if (collision.gameObject.CompareTag("Enemy"))
        {
            collision.gameObject.SetActive(false);
            onTouchEnemy?.Invoke();
            LeadThemMiniGameMamager.Instance.childCounter++;
            LeadThemMiniGameMamager.Instance.childCounterText.SetText(string.Format("{0}", LeadThemMiniGameMamager.Instance.childCounter));
            // Equality fires once, when the sixth child is collected: the counter text turns
            // purple and the blocking door is hidden.
            if (LeadThemMiniGameMamager.Instance.childCounter == 6)
            {
                LeadThemMiniGameMamager.Instance.childCounterText.color = new Color32(126, 57, 144, 255);
                LeadThemMiniGameMamager.Instance.blockedDoor.SetActive(false);
            }
        }
        if (collision.gameObject.CompareTag("Door"))
        {
            // The direction held on entering a door is later compared with the one held on
            // leaving, in CameraOrCinematicTransition.
            initialtriggerDir = inputDir;
        }
        if (collision.gameObject.name.Contains("Golden"))
            ChangeFreddysEye(true);
    }
    void CameraOrCinematicTransition(Collider2D collision)
    {
        Vector3 dir = Vector3.zero;
        // rotation.z is the quaternion component, so an unrotated door counts as a horizontal
        // passage and any rotated one as vertical. Entering and leaving with input (1, 0) gives
        // dir (1, 0, 0); reversing to (-1, 0) before leaving returns without a transition.
        if (collision.gameObject.transform.rotation.z == 0 && initialtriggerDir.x == inputDir.x) dir.x = inputDir.x;
        else if (collision.gameObject.transform.rotation.z != 0 && initialtriggerDir.y == inputDir.y) dir.y = inputDir.y;
        else return;
        //Are we gonna Enter the Cinematic?
        if (collision.gameObject.name == "CinematicTrigger" && LeadThemMiniGameMamager.Instance.startCinematics != null && !isIncinematicMode)
        {
            //yes we are
            collision.gameObject.SetActive(false);
            // The trigger has just been disabled and the flag is set before the cinematic starts.
            // This means it runs once, and movement and input stop while it plays.
            isIncinematicMode = true;
            StartCoroutine(LeadThemMiniGameMamager.Instance.startCinematics.Invoke());
        }
        else
        {
            //nop
            LeadThemMiniGameMamager.Instance.DoZoneTransition(collision.gameObject, dir);
        }
    }
    void ChangeFreddysEye(bool isEyeActive)
    {
        // Entering the Golden trigger plays "Idle", and leaving it plays "EyesLitUp".
        GFanim.Play(isEyeActive ? "Idle" : "EyesLitUp");
    }
    #endregion
    #endregion
    public void ClearMoveInput()
    {
        // Also zeroes the Rigidbody velocity, so the player stops as soon as input is released.
        MoveInput = default;
        Velocity = Vector2.zero;
    }

    public override bool OnMoveInput(InputAction.CallbackContext ctx)
    {
        if (ctx.performed && !isIncinematicMode)
        {

            // Each performed callback restarts the walk animation at 40 percent of its clip.
            anim.Play("Walk", 0, 0.4f);
            MoveInput = new AbsoluteDirection(ctx.ReadValue<Vector2>(), AbsoluteDirectionType.Any);
        }
        else
        {
            ClearMoveInput();
            if (!isIncinematicMode) anim.Play("Idle");
        }
        return DefaultInputConsumption;
    }
    public void endGame()
    {
        MinigameSuccess(false);
        // When the scene runs without a GameManager, it queues a single-mode reload of itself
        // before the minigame ends. InitiateGameOver does the same.
        if (!GameManager.Instance)
        {
            SceneFader.LoadSceneMode = UnityEngine.SceneManagement.LoadSceneMode.Single;
            QueuedCinematics = gameObject.scene.name;
        }
        base.EndMinigame();
    }
    #region NP_Functions
    IEnumerator InitiateGameOver()
    {
        onGameOver?.Invoke();
        // Waits for the manager's game-over routine to finish before ending the minigame and
        // freezing the animator.
        yield return StartCoroutine(AnimatronicsManagerGuardDuty.Instance.callGameover());
        if (!GameManager.Instance)
        {
            SceneFader.LoadSceneMode = UnityEngine.SceneManagement.LoadSceneMode.Single;
            QueuedCinematics = gameObject.scene.name;
        }
        base.EndMinigame();
        anim.enabled = false;
    }
    IEnumerator Move()
    {
        if (isIncinematicMode) yield break;
        if (inputDir.x != 0)
        {
            // Moving left flips the sprite. The candy's local x keeps its magnitude but takes the
            // sign of the movement.
            sr.flipX = inputDir.x <= 0;
            if (candyGameObject != null)
            {
                Vector3 localPos = candyGameObject.transform.localPosition;
                if (inputDir.x > 0)
                {
                    candyGameObject.transform.localPosition = new Vector3(Mathf.Abs(localPos.x), localPos.y, localPos.z);
                }
                else
                {
                    candyGameObject.transform.localPosition = new Vector3(-Mathf.Abs(localPos.x), localPos.y, localPos.z);
                }
            }
        }
        // Input with equal x and y magnitudes is ignored, so (0.7, 0.7) does not move while (1,
        // 0.5) does. Each step moves input times speed times fixedDeltaTime: with speed 5, a step
        // of 0.02 and x of 1, the player moves 0.1 units.
        if (inputDir != Vector2.zero && Mathf.Abs(inputDir.x) != Mathf.Abs(inputDir.y) && !isMoving)
        {
            onMove?.Invoke();
            _playerRB.MovePosition(new Vector2(
                _playerRB.transform.position.x + inputDir.x * speed * Time.fixedDeltaTime,
                _playerRB.transform.position.y + inputDir.y * speed * Time.fixedDeltaTime));
            isMoving = true;
            // Until stagger seconds pass, isMoving blocks new steps, which turns movement into
            // discrete hops.
            yield return new WaitForSeconds(stagger);
            isMoving = false;
        }
    }
    #endregion
}
