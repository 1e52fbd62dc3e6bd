/*
 * Runs a step-movement minigame: each press of a directional input moves the character half a
 * block, stopping short of Obstacle-layer colliders. Spikes from SpikeSpawner take lives through
 * DecapitationSpike.PlayerHit, which calls RemoveLife. A short cooldown timer, advanced in Update,
 * rejects presses that arrive while it is running. The run ends with ReachedTheEnd on success, or
 * when lives reach zero, and ending deactivates the object.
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

public class DecapitationMain : BaseMinigame
{
    /// <summary>
    /// Size of one block in world units; a move step is half of it, and spikes use it to pick rows
    /// above the player.
    /// </summary>
    public const float PIXELS_PER_BLOCK = .16f;


    [SerializeField] string StrLives;
    const int MAX_LIVES = 3;
    [SerializeField] string CinematicWin;
    [SerializeField] string CinematicLose;
    [SerializeField] TMP_Text LivesLabel;
    [SerializeField] GameObject GreyGirlObject;
    [SerializeField] UnityEvent OnPlayerHit;


    int obstacleMask;
    Player GreyGirl;
    int Lives;
    /// <summary>
    /// Debounces moves: UpdateMove rejects input while this reports running and restarts it on each
    /// accepted move.
    /// </summary>
    Timer moveCooldown = new(.01f);

    public override int Priority => 9000;


    public override bool DefaultInputConsumption => true;
    public GameObject GetPlayer => GreyGirlObject;

    /// <summary>
    /// Outside debug mode, EVENT_IDENTIFIER is built from the location prefix and becomes the task
    /// key recorded on success.
    /// </summary>
    protected virtual void Start()
    {
        if (!IsDebugMode)
            EVENT_IDENTIFIER = SingletonMB<LocationManager>.Instance.LocationPrefix.Combine("Event_AtariDecapitation", '_');

        GreyGirl = Player.CreatePlayerFrom(GreyGirlObject, 16);

        Lives = SingletonSO<AtariElectrocutionSettingScriptable>.Instance.StartingLifePoints;
        LivesLabel.text = LivesLabel.text = StrLives + $": {Lives}";

        obstacleMask = LayerMask.GetMask("Obstacle");

        Lives = MAX_LIVES;
    }

    /// <summary>
    /// With a GameManager present, switches off the BonnieController, Oswald, SpringBonnie and the
    /// HUD.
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

    public override void EndMinigame()
    {
        base.EndMinigame();
        gameObject?.SetActive(false);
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


    /// <summary>
    /// Each spike hit lands here; at zero lives the lose cinematic is queued, then the minigame
    /// ends.
    /// </summary>
    public void RemoveLife()
    {
        Lives--;
        LivesLabel.text = LivesLabel.text = StrLives + $": {Lives}";
        OnPlayerHit?.Invoke();

        if (Lives <= 0)
        {
            MinigameFailure();
            EndMinigame();
        }
    }

    /// <summary>
    /// Only the started phase moves, so holding a direction yields one step rather than repeated
    /// steps.
    /// </summary>
    public override bool OnMinigameLNorthInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started)
            UpdateMove(Vector2.up);

        return DefaultInputConsumption;
    }

    public override bool OnMinigameLSouthInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started)
            UpdateMove(Vector2.down);

        return DefaultInputConsumption;
    }

    public override bool OnMinigameLWestInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started)
            UpdateMove(Vector2.left);

        return DefaultInputConsumption;
    }

    public override bool OnMinigameLEastInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started)
            UpdateMove(Vector2.right);

        return DefaultInputConsumption;
    }

    /// <summary>
    /// The cooldown is advanced only here, once per frame.
    /// </summary>
    void Update()
    {
        moveCooldown.Run();
    }

    /// <summary>
    /// Moves one step of PIXELS_PER_BLOCK × 0.5 = 0.08 units unless the cooldown is running. A 0.12
    /// × 0.13 box cast along the direction on the Obstacle layer shortens the step to stop 0.01
    /// before a hit; a hit at 0.05 moves 0.04. A hit closer than 0.01 gives a negative step, which
    /// moves the character slightly back.
    /// </summary>
    public void UpdateMove(Vector2 dir)
    {
        if (moveCooldown.isRunning) return;
        moveCooldown.Reset();

        var distance = PIXELS_PER_BLOCK * 0.5f;
        var pos = GreyGirl.currentPosition;
        

        // Both branches run the same cast; with the unit directions from the input handlers,
        // exactly one applies.
        if (dir.x != 0)
        {
            var hit = Physics2D.BoxCast(pos, new Vector2(0.12f, 0.13f), .0f, dir, distance, obstacleMask);
            if (hit)
            {
                distance = hit.distance - 0.01f;
                Debug.DrawLine(pos, pos + dir * distance, Color.red, 1);
            }
        }

        if (dir.y != 0)
        {
            var hit = Physics2D.BoxCast(pos, new Vector2(0.12f, 0.13f), .0f, dir, distance, obstacleMask);
            if (hit)
            {
                distance = hit.distance - 0.01f;
                Debug.DrawLine(pos, pos + dir * distance, Color.red, 1);
            }
        }

        // Sets the transform directly rather than moving through physics; the Vector2 sum reaches
        // MovePosition as a Vector3 with z = 0.
        GreyGirl.MovePosition(pos + dir * distance);
    }

    /// <summary>
    /// Queues the win cinematic and records the task before ending.
    /// </summary>
    public void ReachedTheEnd()
    {
        MinigameSuccess();
        EndMinigame();
    }

    [Serializable]
    private struct Player
    {
        GameObject gameObject;
        Transform transform;
        Rigidbody2D rigidbody2D;
        Vector2 faceDirection;
        float pixelSpeed;

        public static Player CreatePlayerFrom(GameObject gameObject, float pixelSpeed) => new()
        {
            gameObject = gameObject,
            transform = gameObject.transform,
            rigidbody2D = gameObject.GetComponent<Rigidbody2D>(),
            pixelSpeed = pixelSpeed
        };

        public bool IsFalling => rigidbody2D && rigidbody2D.velocity.y < 0;

        public void SetDirection(Vector2 direction) => faceDirection = new Vector3(direction.x, 0, direction.y);

        public float speed => pixelSpeed;

        public Vector2 currentPosition => transform.position;

        public void MovePosition(Vector3 newPosition)
        {
            if (!transform) return;

            transform.position = newPosition;
        }
    }
}
