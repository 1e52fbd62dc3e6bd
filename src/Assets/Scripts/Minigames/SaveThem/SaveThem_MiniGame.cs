/*
 * Runs the Save Them minigame: the player moves around, picks up children who trail behind in a
 * chain, and leaves the area to be scored. Start disables other game systems and builds the
 * runtime Grid and pathfinder from the cells SaveThem_GridGen produced. It waits until the first
 * select input makes the game Active, then starts two loops. SaveThemGameLoop fills an attack
 * timer while SaveThem_Enemy reports children in range, and removes the last child each time the
 * timer fills. FixedGameLoop moves the player. Both loops stop once ExitArea or losing every child
 * sets Success or Failure, and the end panels and save data follow.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SaveThem_MiniGame : BaseMinigame
{
    #region VARIABLES

    // MISC //
    [SerializeField] private MinigameEndscreenControl EndscreenControl = null;

    // GRID //
    private Grid _Grid;
    /// <summary>
    /// Assigned in Start from _Grid; PickupChild and AlterScore hand it to each child and to the
    /// enemy.
    /// </summary>
    private Grid_Pathfinding _Pathfinding;

    [Header("Grid Variables")]
    [SerializeField] private int _GridWidth;
    [SerializeField] private int _GridHeight;
    [SerializeField] private float _GridCellSize;

    /// <summary>
    /// Filled in the editor through PassGrid and serialized; Start gives each cell the runtime
    /// Grid.
    /// </summary>
    [SerializeField] private List<Grid_Cell> _Cells = new List<Grid_Cell>();

    [SerializeField] private GameObject _Cell;
    [SerializeField] private GameObject _GridOrigin;


    // PLAYER UNIT //
    [Space]
    [Header("Player Variables")]
    [SerializeField] private Transform _Player;
    /// <summary>
    /// Ordered chain of picked-up children: entry 0 follows the player, each later entry follows
    /// the one before it, and kills remove from the end.
    /// </summary>
    [SerializeField] private List<GridPathfindingMovement> _Children = new List<GridPathfindingMovement>();

    [SerializeField] private Rigidbody2D _PlayerRb;
    [SerializeField] private float _MoveSpeed;
    [SerializeField] private int _ScoreNeeded;
    [SerializeField] private SpriteRenderer _PlayerSprite;

    /// <summary>
    /// Last move input; cancelling the input zeroes it, so the player stops.
    /// </summary>
    private Vector3 _PlayerMovement;

    // AI UNIT //
    [Space]
    [Header("AI Variables")]
    [SerializeField] private GridPathfindingMovement _Enemy;
    [SerializeField] private Image _AttackTimerBar;
    [SerializeField] private float _TimeToKill;


    // UI //
    [Space]
    [Header("UI")]
    [SerializeField] private CanvasGroup _GameOverPanel;
    [SerializeField] private CanvasGroup _SuccessPanel;
    [SerializeField] private CanvasGroup _Footer;

    [SerializeField] private TMP_Text _SuccessText;
    [SerializeField] private TMP_Text _FailureText;

    // UNITY EVENTS //
    [Space]
    [SerializeField] private UnityEvent _EnemyKill_Event = null;
    [Space]
    [SerializeField] private UnityEvent _GameSuccess_Event = null;
    [Space]
    [SerializeField] private UnityEvent _GameOver_Event = null;

    // EXIT //
    [Space]
    [SerializeField] private UnityEvent _ExitGame_Event = null;

    // MESSAGES //
    [SerializeField, TextArea] private string _SuccessMessage;
    [SerializeField, TextArea] private string _FailureMessage;

    // MUSIC //
    [SerializeField] private GameObject _StopMusic;

    // SCORE //
    [Space]
    [SerializeField] private int _Score = default;
    /// <summary>
    /// Net count of picked-up children inside the enemy's trigger, changed by +1/-1 through
    /// ChildInRange; any value of 1 or more drives the attack timer.
    /// </summary>
    [SerializeField] private int _ChildrenInRange = default;
    /// <summary>
    /// Counts down once per kill, apart from _Children; reaching 0 sets Failure.
    /// </summary>
    [SerializeField] private int _TotalChildren = 4;

    /// <summary>
    /// Seconds spent attacking. It is reset to 0 after each kill and whenever no child is in range.
    /// </summary>
    [SerializeField] private float _AttackTimerCountDown = default;

    #endregion
    #region GAMESTART-----------------------------------------------------------------------------------------------------------

    public override int Priority => 9000;
    public override bool DefaultInputConsumption => true;

    #endregion


	IEnumerator Start()
    {
        GetComponentInChildren<PauseResume>().PauseAudioSource();

        if (LocationManager.Instance)
        {
            BaseMinigame.EVENT_IDENTIFIER = "Arcade/SaveThem MiniGame";
        }

        if (GameManager.Instance)
        {
            if (BonnieController.Instance)
            {
                BonnieController.Instance.DisableAI();
            }

            GameManager.Instance.Oswald.gameObject.SetActive(false);
            GameManager.Instance.SpringBonnie.gameObject.SetActive(false);

            GameManager.Instance.DisableHUD();
        }
        
        // The grid is built only after the first frame ends, once the other objects in the scene
        // have started.
        yield return new WaitForEndOfFrame();

        _Grid = new Grid(_GridWidth, _GridHeight, _GridCellSize, _GridOrigin.transform.position);
        foreach(Grid_Cell CELL in _Cells)
        {
            CELL.PassGrid(_Grid);
        }
        _Pathfinding = new Grid_Pathfinding(_Grid);


        // Cell order must match the column-major order SaveThem_GridGen used when it built the
        // list.
        _Grid.SetCells(_Cells);
        yield return new WaitForSeconds(1f);
        allowEarlyExit = true;

        // Waits for OnSelectInput to move the state from OffScreen to Active.
        yield return new WaitUntil(() => gameState == MiniGameState.Active);
        StartCoroutine(SaveThemGameLoop());
        StartCoroutine(FixedGameLoop());
    }

    #region GAME STATE MANAGEMENT

    IEnumerator SaveThemGameLoop()
	{
		do
		{

            if (BonnieController.Instance != null && BonnieController.Instance.GetSpringBonnie.sameRoomMusic.mixedAudio.PlayingSource != null)
            {
                Destroy(BonnieController.Instance.GetSpringBonnie.sameRoomMusic.mixedAudio.PlayingSource.gameObject);
            }

            // An exit can leave the count at 0 while a kill resets the timer, so the bar restarts
            // from empty on the next contact.
            if (_ChildrenInRange >= 1)
            {
                HandleEnemyAttack();
            }
            else
            {
                _AttackTimerCountDown = 0;
                _AttackTimerBar.fillAmount = 0;
            }

		    // The wait length is read each pass, so the loop steps about once per frame and each
		    // pass adds one frame's deltaTime to the timer.
		    yield return new WaitForSeconds(Time.deltaTime);

        }
		while (gameState != MiniGameState.Success && gameState != MiniGameState.Failure); //When either our success or vailure cinematic is played, we end the loop

        // Success and Failure exclude each other, so exactly one panel is shown and
        // ActiveMinigameSuccess tells TriggerEnding which result to report.
        if (gameState == MiniGameState.Success)
        {
            _GameSuccess_Event?.Invoke();
            _StopMusic.SetActive(true);
            BaseMinigame.ActiveMinigameSuccess = true;

            _SuccessText.text = _SuccessMessage;
            _SuccessPanel.gameObject.SetActive(true);
            _SuccessPanel.alpha = 0f;
        }

        if (gameState == MiniGameState.Failure)
        {
            _GameOver_Event?.Invoke();
            _StopMusic.SetActive(true);
            BaseMinigame.ActiveMinigameSuccess = false;

            _FailureText.text = _FailureMessage;
            _GameOverPanel.gameObject.SetActive(true);
            _GameOverPanel.alpha = 0f;
        }

        TriggerEnding();
	}

    IEnumerator FixedGameLoop()
    {
        do
        {
            PlayerMovement();

            // Runs on its own coroutine so the speed is applied at the fixed-step rate, apart from
            // the attack loop.
            yield return new WaitForSeconds(Time.fixedDeltaTime);
        }
        while (gameState != MiniGameState.Success && gameState != MiniGameState.Failure);
    }

    #endregion

    #region PLAYER FUNCTIONALITY

    private void PlayerMovement()
    {
        // The input is scaled by fixedDeltaTime but assigned as a velocity. For example, input
        // (1,0) with speed 300 and a step of 0.02 gives a velocity of (6,0).
        Vector2 movement = new Vector2(_PlayerMovement.x, _PlayerMovement.y) * _MoveSpeed * Time.fixedDeltaTime;
        _PlayerRb.velocity = movement;

        // The sprite flips only on a sign change of x; when x is 0 the facing stays as it was.
        if (movement.x > 0 && _PlayerSprite.flipX)
        {
            _PlayerSprite.flipX = false;
            return;
        }

        if(movement.x < 0 && !_PlayerSprite.flipX)
        {
            _PlayerSprite.flipX = true;
        }
    }

    private void HandleEnemyAttack()
    {
        Vector3 enemyPos = _Enemy.transform.position;
        // The timer bar's parent follows the enemy, one unit above it.
        _AttackTimerBar.transform.parent.position = new Vector2(enemyPos.x, enemyPos.y + 1);
        
        _AttackTimerCountDown += Time.deltaTime;
        // Fill is the fraction of the kill time elapsed; for example 1.5 of 3 seconds gives 0.5,
        // clamped to 0..1.
        _AttackTimerBar.fillAmount = Mathf.Clamp(_AttackTimerCountDown / _TimeToKill, 0, 1);

        if (_AttackTimerCountDown >= _TimeToKill)
        {
            // Taking the tail of the chain leaves every remaining child still following the same
            // target.
            Destroy(_Children[_Children.Count-1].gameObject);
            _Children.RemoveAt(_Children.Count -1);
            AlterScore(-1);

            _AttackTimerCountDown = 0;
            _AttackTimerBar.fillAmount = 0;

            _EnemyKill_Event?.Invoke();
            _TotalChildren--;
            if (_TotalChildren <= 0)
            {
                gameState = MiniGameState.Failure;
            }
        }
    }

    #endregion

    #region INPUT CONTROLLER

    public override bool OnPauseInput(InputAction.CallbackContext context)
    {
        return OnSelectInput(context);
    }
    public override bool OnInteractInput(InputAction.CallbackContext context)
    {
        return OnSelectInput(context);
    }
    public override bool OnSelectInput(InputAction.CallbackContext context)
    {
        // Only a started press while OffScreen starts the game; the input is never reported as
        // consumed.
        if (context.started && gameState == MiniGameState.OffScreen) // First input should start the page
        {
            LeanTween.alphaCanvas(_Footer, 0f, 1f);
            gameState = MiniGameState.Active;
            OnStartMinigame();
            return false;
        }

        return false;
    }

    public override bool OnMoveInput(InputAction.CallbackContext ctx)
    {
        if (ctx.performed)
        {
            var moving = ctx.ReadValue<Vector2>();
            _PlayerMovement = new Vector3(moving.x, moving.y, _PlayerMovement.z);
        }
        if (ctx.canceled)
        {
            _PlayerMovement = Vector3.zero;
        }

        return false;
    }

    #endregion

    /// <summary>
    /// SaveThem_Enemy calls this with +1 when a picked-up child enters its trigger or a child
    /// already inside gets picked up, and with -1 when one leaves; the bar's parent is shown only
    /// while the count is positive.
    /// </summary>
    public void ChildInRange(int Amount)
    {
        _ChildrenInRange += Amount;
        
        if(_ChildrenInRange > 0)
        {
            _AttackTimerBar.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            _AttackTimerBar.transform.parent.gameObject.SetActive(false);
        }
    }

    #region GRID

    /// <summary>
    /// A new child follows the player if the chain is empty, otherwise the current last child,
    /// which keeps the chain a single line.
    /// </summary>
    public void PickupChild(GridPathfindingMovement Child)
    {
        if (_Children.Count == 0)
        {
            Child.SetUpPathfinder(_Pathfinding, _Player.transform, this, true);
        }
        else
        {
            Child.SetUpPathfinder(_Pathfinding, _Children[_Children.Count-1].transform, this, true);
        }

        _Children.Add(Child);
        AlterScore(1);
    }

    private void AlterScore(int Value)
    {
        _Score += Value;

        // Only a gain sets up the enemy, and only once, so the first pickup is what starts it
        // chasing the player.
        if(Value >= 1 && !_Enemy.SetupComplete)
        {
            _Enemy.SetUpPathfinder(_Pathfinding, _Player, this, false);
        }
    }

    public void ExitArea()
    {
        Debug.Log("Player has left the area, end the game and tally up");
        // Meeting the threshold exactly counts as success.
        if (_Score >= _ScoreNeeded)
        {
            gameState = MiniGameState.Success;
        }
        else
        {
            gameState = MiniGameState.Failure;
        }
    }

    #endregion

    public override void EndMinigame()
    {
        GlobalSave.Current.SetInt("SaveThemCurrentScore", _Score);
        // The unlock needs a saved score of exactly 4, no earlier unlock, and a winning result, so
        // it runs at most once per save.
        if(GlobalSave.Current.GetInt("SaveThemCurrentScore", 0) == 4 && GlobalSave.Current.GetInt("isSaveThemBeaten", 0) == 0 && BaseMinigame.getHasWon())
        {
            GlobalSave.Current.SetInt("isSaveThemBeaten", 1);
            AudioManager.Instance?.SaveThemAltMusic(true);
            AlternativeMusicManager.UnlockAlternativeMusic("Save Them");
        }

        base.EndMinigame();
    }

    public void TriggerEnding()
    {
        if (!BaseMinigame.ActiveMinigameSuccess)
        {
            MinigameFailure(true);
        }
        else
        {
            MinigameSuccess(true);
        }

        // Without a GameManager this scene name is queued in BaseMinigame.QueuedCinematics and the
        // load mode is set to Single.
        if(!GameManager.Instance)
        {
            SceneFader.LoadSceneMode = LoadSceneMode.Single;
            BaseMinigame.QueuedCinematics = gameObject.scene.name;
        }

        _ExitGame_Event?.Invoke();
        _StopMusic.SetActive(true);

        EndscreenControl.Begin();
    }

    #region GRID GEN TIEIN

    /// <summary>
    /// Replaces the cell list with the one SaveThem_GridGen built; Start later gives each of these
    /// cells the runtime Grid.
    /// </summary>
    public void PassGrid(List<Grid_Cell> Cells)
    {
        _Cells.Clear();

        _Cells = Cells;
    }

    #endregion
}
