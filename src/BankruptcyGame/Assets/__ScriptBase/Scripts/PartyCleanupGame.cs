/*
 * Runs the party cleanup mini-game. When a GameManager exists, Start hides overworld characters
 * and the HUD, then waits until the select input switches the state from Loading to Active. It
 * then starts a loop that moves the player's rigidbody one step per interval along the last
 * one-axis input direction. NextStage moves the player into the next room after a delay, and
 * DecreaseSpeed shortens the steps. GameIsDone marks success, stops movement and plays a timed
 * ending that calls EndMinigame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

public class PartyCleanupGame : BaseMinigame
{
    [SerializeField]
    private Rigidbody2D playerRb2D;
    [SerializeField]
    private CanvasGroup footerUI;

    [SerializeField]
    private float playerInitialSpeed = 0.3f;
    [SerializeField]
    private float playerInitialAnimatorSpeed = 1f;
    [SerializeField]
    private float playerMoveInterval = 0.3f;

    [SerializeField]
    private Animator playerAnimator;
    [SerializeField]
    private float decreaseSpeedValue = 0.4f;
    [SerializeField]
    private List<PC_Room> rooms;

    [SerializeField]
    private float onFinishAnyStageWait = 2f;
    [SerializeField] 
    private UnityEvent onGameStart;
    [SerializeField]
    private UnityEvent onFinishAnyTask;

    [SerializeField]
    private float onFinishGameDoneWait = 3f;
    [SerializeField] 
    private UnityEvent onGameOver;
    [SerializeField] 
    private float onGlitchWait = 3f;
    [SerializeField] 
    private UnityEvent afterGlitch;

    private int _currentRoomIndex = 0;
    private Vector2 _movementDirection;
    private float playerCurrentSpeed;
    private float playerCurrentAnimatorSpeed;

    private bool _movementEnabled = true;
    private static readonly int X = Animator.StringToHash("x");
    private static readonly int Y = Animator.StringToHash("y");
    private static readonly int Cry = Animator.StringToHash("cry");

    protected override void Awake()
    {
        base.Awake();
        // The event identifier is set and the nav mesh disabled only when a LocationManager
        // exists.
        if (SingletonMB<LocationManager>.Instance)
        {
            EVENT_IDENTIFIER = "Secret/PartyCleanup";
            SingletonMB<LocationManager>.Instance.DisableNavMesh();
        }
    }

    public override bool OnMoveInput(InputAction.CallbackContext ctx)
    {
        // A canceled input reads a zero vector, so releasing the input stops the steps.
        if (ctx.performed || ctx.canceled)
        {
            MovePlayer(ctx.ReadValue<Vector2>());
        }
        return base.OnMoveInput(ctx);
    }

    public override bool OnSelectInput(InputAction.CallbackContext context)
    {
        // Select is accepted once: after the state becomes Active, this returns false for every
        // select input, and the footer fades out over 1 s.
        if (context.started && gameState == MiniGameState.Loading)
        {
            LeanTween.alphaCanvas(footerUI, 0, 1);
            gameState = MiniGameState.Active;
            return true;
        }
        return false;
    }

    private IEnumerator Start()
    {
        if (SingletonMB<GameManager>.Instance)
        {
            if (SingletonMB<BonnieController>.Instance)
            {
                SingletonMB<BonnieController>.Instance.enabled = false;
            }
            if (SingletonMB<ChicaController>.Instance)
            {
                SingletonMB<ChicaController>.Instance.enabled = false;
                SingletonMB<ChicaController>.Instance.GetChica.gameObject.SetActive(false);
            }
            if (SingletonMB<PurpleBonnieController>.Instance)
            {
                SingletonMB<PurpleBonnieController>.Instance.PurpleBonnie.gameObject.SetActive(false);
            }
            SingletonMB<GameManager>.Instance.Oswald.gameObject.SetActive(false);
            SingletonMB<GameManager>.Instance.SpringBonnie.gameObject.SetActive(false);
            SingletonMB<GameManager>.Instance.DisableHUD();

        }

        // Start is a coroutine, so Unity runs the rest only after the state turns Active.
        yield return new WaitUntil(() => gameState == MiniGameState.Active);

        onGameStart?.Invoke();

        playerCurrentSpeed = playerInitialSpeed;
        playerCurrentAnimatorSpeed = playerInitialAnimatorSpeed;
        playerAnimator.SetFloat("AnimSpeed", playerCurrentAnimatorSpeed);
        
        StartCoroutine(MoveInterval());
    }

    private void MovePlayer(Vector2 moveDirection)
    {
         // Keeps one axis, with x first: input (0.7, 0.7) becomes (0.7, 0). The analog magnitude
         // is kept, so a partial stick gives shorter steps.
         Vector2 bounds = moveDirection.x != 0 ? new Vector2(moveDirection.x, 0) : new Vector2(0, moveDirection.y);
         _movementDirection = bounds;
    }

    private IEnumerator MoveInterval()
    {
        while (true)
        {
            yield return new WaitForSeconds(playerMoveInterval);
            if (_movementEnabled)
            {
                // With the defaults of speed 0.3 and interval 0.3, a full input moves 0.3 units
                // every 0.3 s, about 1 unit per second.
                Vector2 newPosition = playerRb2D.position + _movementDirection * playerCurrentSpeed;
                playerRb2D.MovePosition(newPosition);
                AnimatorXY(_movementDirection);
            }
        }
        // ReSharper disable once IteratorNeverReturns
    }

    public void DecreaseSpeed()
    {
        // Animator speed falls by the same fraction of its initial value as the step length. For
        // example, initial speed 0.3, decrease 0.1 and animator speed 1 take the speed to 0.2 and
        // the animator to about 0.67.
        playerCurrentAnimatorSpeed -= decreaseSpeedValue / playerInitialSpeed * playerInitialAnimatorSpeed;
        playerAnimator.SetFloat("AnimSpeed", playerCurrentAnimatorSpeed);
        playerCurrentSpeed -= decreaseSpeedValue;

        MovePlayer(_movementDirection);
    }

    public void DisableMovement()
    {
        _movementEnabled = false;
        // Movement comes from MovePosition steps in MoveInterval, so clearing the flag is what
        // stops them.
        playerRb2D.velocity = Vector2.zero;
    }

    public void NextStage()
    {
        // The index advances before the check, so finishing the last room fires onFinishAnyTask
        // but starts no transition.
        _currentRoomIndex++;
        onFinishAnyTask?.Invoke();
        if (_currentRoomIndex < rooms.Count)
        {
            StartCoroutine(IntoNextStage());
        }
    }

    private IEnumerator IntoNextStage()
    {
        yield return new WaitForSeconds(onFinishAnyStageWait);
        // SpawnIn places the player at the new room's centre and moves the camera there.
        rooms[_currentRoomIndex].SpawnIn(playerRb2D.gameObject);
        onGameStart?.Invoke();
    }

    public void GameIsDone()
    {
        gameState = MiniGameState.Success;
        SetWasArcadeGamePlayed(false);
        DisableMovement();
        StartCoroutine(GameOver());
    }
    
    private IEnumerator GameOver()
    {
        // With the defaults, the ending takes 3 s to reach onGameOver and 3 s more to reach
        // afterGlitch and EndMinigame.
        yield return new WaitForSeconds(onFinishGameDoneWait);
        onGameOver?.Invoke();
        yield return new WaitForSeconds(onGlitchWait);
        afterGlitch?.Invoke();
        EndMinigame();
    }

    private void AnimatorXY(Vector2 xy)
    {
        // Example traces: input (0, 0) sets y to -1 and leaves x; (-1, 0) sets x to -1 and y to 0;
        // (0, 1) sets y to 0.
        if (xy.sqrMagnitude < 0.1f)
        {
            playerAnimator.SetFloat(Y, -1);
        }

        if (xy.x != 0)
        {
            playerAnimator.SetFloat(X, xy.x);
            playerAnimator.SetFloat(Y, 0);
        }
        if (xy.y != 0)
        {
            playerAnimator.SetFloat(Y, 0);
        }
    }

    public void AnimatorCry()
    {
        playerAnimator.SetBool(Cry, true);
    }
}
