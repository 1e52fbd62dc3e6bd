/*
 * Runs a timed 2D shooter round. The player moves inside a bounded area, fires on the jump input
 * with a cooldown, and loses one of three lives per hit, followed by two seconds of blinking
 * invulnerability. Enemies spawned along the enemy area's edge are counted up in SpawnEnemy and
 * down in EnemyDead. Update advances every timer each frame. When the 60-second round timer stops,
 * or is cut short because lives reach zero, Update waits until the enemy count is back to zero and
 * then takes the failure or success path once.
 */
using LazyMagic.Extesions;
using LazyMagic.LazyClasses;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

public class ShmupMinigame : BaseMinigame
{
    /// <summary>
    /// Three hits end the round: the third brings this to zero, which expires the round timer.
    /// </summary>
    private int lives = 3;
    private float invulDuration = 2f;
    private bool allowInput;
    private Timer timer;
    private Timer invulnerability;
    private Coroutine playerBlinkingCoroutine;

    [SerializeField] private Transform PlayerTransform;
    [SerializeField] private GameObject PlayerMesh;
    [SerializeField] private GameObject Bullet;
    [SerializeField] private GameObject EnemyBullet;
    [SerializeField] private GameObject Enemy;
    private int enemyCounter;

    [SerializeField] private Bounds playableArea;
    [SerializeField] private GameObject gamecenter;

    [SerializeField] private Bounds enemyArea;
    [SerializeField] private GameObject enemyCenter;
    /// <summary>
    /// Last move input, kept between input callbacks so Update keeps moving the player while the
    /// input is held; the Vector2 read is widened with z = 0.
    /// </summary>
    private Vector3 velocity = Vector2.zero;
    [SerializeField] private float scale = 1f;
    /// <summary>
    /// Enforces a half-second gap between player shots in OnMinigameJumpInput.
    /// </summary>
    private Timer shootCooldown = new Timer(0.5f);

    [SerializeField] private UnityEvent OnFailedEvent;
    [SerializeField] private UnityEvent OnSuccessEvent;
    /// <summary>
    /// Together with allowInput, ensures the end-of-round callback is scheduled at most once.
    /// </summary>
    bool runOnce;

    public override int Priority { get => 9000; }
    public override bool DefaultInputConsumption { get => true; }

    protected override void OnEnable()
    {
        base.OnEnable();

        // The overworld characters and HUD are hidden only when a GameManager exists; without one
        // the minigame still runs on its own.
        if (GameManager.Instance)
        {
            if (BonnieController.Instance) BonnieController.Instance.enabled = false;
            GameManager.Instance.Oswald.gameObject.SetActive(false);
            GameManager.Instance.SpringBonnie.gameObject.SetActive(false);
            GameManager.Instance.DisableHUD();
        }
    }

    protected virtual void Start()
    {
        // Debug mode keeps the default identifier. Otherwise the identifier is built from the
        // current location prefix and a fixed minigame name, and it is recorded on success.
        if (!IsDebugMode) EVENT_IDENTIFIER = LazyMagic.LazyHelpers.StringHelperMethods.Combine(LocationManager.Instance.LocationPrefix, "Event_ShmupMinigame", '_');
        allowInput = true;
        timer = new Timer(60);
        invulnerability = new Timer(invulDuration);
        // Expired from the start so the first hit is not ignored.
        invulnerability.Expire();

        // The Bounds centres set in the Inspector are replaced by scene object positions, so
        // moving those objects moves the areas.
        playableArea.center = gamecenter.transform.position;
        enemyArea.center = enemyCenter.transform.position;
    }

    protected virtual void MinigameSuccess()
    {
        GameSave gameSave = GameSave.Current;
        gameSave.TasksCompleted.Add(EVENT_IDENTIFIER);
        QuestObjectiveExporter.TryAddToList(JumpStateDebug.PopulateType.TasksCompleted, EVENT_IDENTIFIER);
    }

    protected virtual void MinigameFailure()
    {

    }

    public void PlayerTakeDamage()
    {
        // Hits during the invulnerability window are dropped entirely, so lives fall at most once
        // per two seconds.
        if (invulnerability.isRunning) return;
        invulnerability.Reset();
        // A new hit stops the previous blink loop so two loops don't toggle the mesh against each
        // other.
        if (playerBlinkingCoroutine != null) StopCoroutine(playerBlinkingCoroutine);
        playerBlinkingCoroutine = StartCoroutine(PlayerBlinking());

        lives--;
        // Expiring the round timer makes Update take the end-of-round path on its next frame.
        if (lives == 0) timer.Expire();
    }

    private IEnumerator PlayerBlinking()
    {
        // Toggles visibility every 0.2 s over the 2 s window, about ten toggles, then forces the
        // mesh visible so it never ends hidden.
        while (invulnerability.normalizedElapsed < 1)
        {
            PlayerMesh.gameObject.SetActive(!PlayerMesh.gameObject.activeSelf);
            yield return new WaitForSeconds(0.2f);
        }
        PlayerMesh.gameObject.SetActive(true);
    }

    public void Shoot()
    {
        var bullet = GameObject.Instantiate(Bullet, PlayerTransform.position, Quaternion.identity);
        if (bullet != null) bullet.transform.position = PlayerTransform.position;
    }

    public void EnemyShoot(Vector3 position)
    {
        var bullet = GameObject.Instantiate(EnemyBullet, position, Quaternion.identity);
        if (bullet != null)
        {
            bullet.transform.position = position;
            var proximityTrigger = bullet.GetComponent<TargetProximityTrigger>();
            // Enemy bullets that carry a TargetProximityTrigger are given the player's transform
            // as their target.
            if (proximityTrigger != null) proximityTrigger.SetTarget(PlayerTransform);
        }
    }

    public void SpawnEnemy()
    {
        // No spawns once the round timer has expired, so the enemy count can only drain toward
        // zero.
        if (timer.isExpired) return;

        // Random point on the segment between the points returned by GetTopRight and
        // GetBottomRight, flattened to z = 0.
        Vector3 randomPointInEnemyArea = Vector3.Lerp(enemyArea.GetTopRight(), enemyArea.GetBottomRight(), Random.Range(0f, 1f));
        randomPointInEnemyArea.z = 0;

        var enemy = GameObject.Instantiate(Enemy, randomPointInEnemyArea, Quaternion.identity);
        if (enemy != null)
        {
            enemy.transform.position = randomPointInEnemyArea;
            // Only enemies actually created are counted; EnemyDead must be called once per enemy
            // for the round to end.
            enemyCounter++;
        }
    }

    public void EnemyDead()
    {
        enemyCounter--;
    }

    public override bool OnMoveInput(InputAction.CallbackContext ctx)
    {
        velocity = ctx.ReadValue<Vector2>();
        return base.OnMoveInput(ctx);
    }

    public override bool OnMinigameJumpInput(InputAction.CallbackContext ctx)
    {
        // Fires only in the started phase and only when the cooldown has expired; each shot
        // restarts the cooldown.
        if (ctx.started && shootCooldown.isExpired) { Shoot(); shootCooldown.Reset(); }
        return base.OnMinigameJumpInput(ctx);
    }

    void Update()
    {
        invulnerability.Run();
        shootCooldown.Run();

        if (velocity != Vector3.zero)
        {
            // The step is velocity × scale × deltaTime, then clamped into playableArea; for
            // example, input (1,0), scale 1 and a 0.02 s frame move the player 0.02 units right
            // unless that crosses the edge.
            PlayerTransform.position = playableArea.ClosestPoint(PlayerTransform.position + velocity*scale* Time.deltaTime);
        }

        // This branch runs on the first frame the round timer stops. The outcome is decided only
        // after every counted enemy is gone, using lives at that moment.
        if (!timer.Run() && allowInput)
        {
            allowInput = false;
            if (!runOnce)
            {
                runOnce = true;
                this.InvokeDelayed(new WaitUntil(() => enemyCounter == 0),
                () =>
                {
                    if (lives == 0)
                    {
                        MinigameFailure();
                        OnFailedEvent?.Invoke();
                    }
                    else
                    {
                        // Debug mode skips saving the task but still raises the success event.
                        if (!IsDebugMode) MinigameSuccess();
                        OnSuccessEvent?.Invoke();
                    }
                });
            }
        }
    }

    public void End()
    {
        base.EndMinigame();
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.cyan;
        // Gizmos use the scene objects' positions directly, since the Bounds centres are only
        // updated in Start.
        Gizmos.DrawWireCube(gamecenter.transform.position, playableArea.size);
        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(enemyCenter.transform.position, enemyArea.size);
    }
}
