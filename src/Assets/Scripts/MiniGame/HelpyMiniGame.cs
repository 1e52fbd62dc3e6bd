/*
 * Runs a timed button-mashing curl game. When a GameManager exists, Start hides the world
 * characters and HUD. It then waits until the first interact press sets the state to Active,
 * pauses 1.1 s, and runs HelpyMiniGameLoop alongside DeteriorateTension. Each interact press
 * raises _CurrentTension through ApplyTension, while DeteriorateTension lowers it ten times a
 * second at the current rep state's rate. Filling it scores a rep and moves to the next _RepStates
 * entry. When the timer expires, EndState records success only if the rep level has passed 1.
 */
using System.Collections;
using LazyMagic.LazyClasses;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HelpyMiniGame : Minigame_PointsArcadeGame<MinigameData>
{
    private enum GameState
    {
        //Game is not in play
        NotActive,

        //Game has started and is in progress
        Active,

        //Game has completed its loop
        Complete
    }

    [System.Serializable]
    private struct RepStates
    {
        public int repLevel;
        public int inputNeeded;
        public float deteriorationRate;
    }

    [Header("Deterioration rate = (1 * DeterRate) & Runs 10x a second")]
    [SerializeField] RepStates[] _RepStates;

    [Space]
    [SerializeField] Image _TensionBar;
    [SerializeField] Image _Timer;
    [SerializeField] SpriteRenderer _ArmSprite;
    [SerializeField] Transform _ArmRoot;
    [SerializeField] CanvasGroup _FooterUI;
    [SerializeField] TMP_Text _ScoreText;

    [SerializeField] int   _MaxScore;        
    [SerializeField] float _GameTimerLength;

    [SerializeField] float _StartRotation;
    [SerializeField] float _EndRotation;

    [SerializeField] Animator _Anim;

    [Space] 
    [SerializeField] UnityEvent _CurlAttempt_Event;
    [Space]
    [SerializeField] UnityEvent _RepSuccess_Event;
    [Space]
    [SerializeField] UnityEvent _GameSuccess_Event;
    [Space]
    [SerializeField] UnityEvent _GameOver_Event;

    [Space]
    [SerializeField] RepStates  _CurrentRepState;
    /// <summary>
    /// Fill of the current rep from 0 to 1; it drives the tension bar and the curl animation's
    /// normalized time.
    /// </summary>
    [SerializeField] float      _CurrentTension ;
    [SerializeField] float      _CurrenRotTension;
    [SerializeField] GameState  _GameState;
    
    [SerializeField] Vector3   _CurrentArmRotation;
    [SerializeField] GameObject _StopMusic;
    [SerializeField] GameObject _TimerExpiring;

    private Timer _MiniGameTimer;
    private bool _Success;

    bool allowInput;
    public override int Priority
    {
        get { return 9000; }
    }

    public override bool DefaultInputConsumption
    {
        get { return true; }
    }

    protected override void InitializeMiniGame() {
        _GameData = new MinigameData();
    }

    protected override IEnumerator Start() {
        InitializeMiniGame();
        UpdateUI();

        GetComponentInChildren<PauseResume>().PauseAudioSource();
        if (LocationManager.Instance) 
        {
            EVENT_IDENTIFIER = "Arcade/Helpules MiniGame"; 
        }
        if (GameManager.Instance) 
        { 
			if (BonnieController.Instance)
                BonnieController.Instance.DisableAI();
            GameManager.Instance.Oswald.gameObject.SetActive(false);
            GameManager.Instance.SpringBonnie.gameObject.SetActive(false);
            GameManager.Instance.DisableHUD();
        }

        yield return new WaitForSeconds(1);
        allowEarlyExit = true;
        yield return new WaitUntil(()=> _GameState == GameState.Active);

        yield return new WaitForSeconds(1.1f);

        _CurrenRotTension = _StartRotation;
        // The arm rotation's x is offset by _StartRotation here, and it is overwritten with
        // _EndRotation when the timer ends.
        _CurrentArmRotation = new Vector3(_CurrentArmRotation.x + _CurrenRotTension, _CurrentArmRotation.y, _CurrentArmRotation.z);
        // Starting from entry 0 means _RepStates must not be empty.
        _CurrentRepState =  _RepStates[0];
        allowInput = true;
        yield return HelpyMiniGameLoop();
    }

    private IEnumerator HelpyMiniGameLoop()
    {
        _MiniGameTimer = new Timer(_GameTimerLength, 1f, false);

        StartCoroutine(DeteriorateTension());
        do
        {
            // At 3 seconds or less left, the expiring-timer object is switched on.
            if (_MiniGameTimer.timeRemaining <= 3)
            {
                _TimerExpiring.SetActive(true);
            }
            if (BonnieController.Instance != null && BonnieController.Instance.GetSpringBonnie.sameRoomMusic.mixedAudio.PlayingSource != null)
                {
                    Destroy(BonnieController.Instance.GetSpringBonnie.sameRoomMusic.mixedAudio.PlayingSource.gameObject);
                }
            // The timer is advanced once per frame, since the loop yields null.
            _MiniGameTimer.Run();
            UpdateVisuals();
            yield return null;
        }            
        while (!_MiniGameTimer.isExpired);

        _GameState = GameState.Complete;
        ArcadeHighscore.Instance?.TrySetHighScore(_GameData.currentScore);

        // Success needs a rep level above 1 at expiry, not a minimum score.
        if (_CurrentRepState.repLevel > 1)
            _Success = true;

        _CurrenRotTension = _EndRotation;
        _CurrentArmRotation = new Vector3(_CurrenRotTension, _CurrentArmRotation.y, _CurrentArmRotation.z);
        UpdateVisuals();

        EndState();
    }

    private IEnumerator DeteriorateTension()
    {        
        do {
            if (_CurrentTension > 0)
            {
                // The subtraction is clamped at 0; for example, tension 0.05 with rate 0.1 becomes
                // 0 rather than -0.05.
                if((_CurrentTension - _CurrentRepState.deteriorationRate) < 0)
                    _CurrentTension = 0;
                else
                    _CurrentTension -= (1 * _CurrentRepState.deteriorationRate);

                _Anim.Play("CurlingAnimation", 0, _CurrentTension);
                
            }
            yield return new WaitForSeconds(0.1f);
        }
        while (!_MiniGameTimer.isExpired);
    }

    /// <summary>
    /// Main logic for applying value to the rep tension
    /// </summary>
    private void ApplyTension()
    {

        // A press completes the rep when adding 1/inputNeeded would pass 1; otherwise it adds
        // 2/inputNeeded. With inputNeeded 4 and no decay, tension goes from 0 to 0.5, then to 1.0,
        // and the third press completes the rep.
        if ((_CurrentTension + (1.0f / _CurrentRepState.inputNeeded)) > 1)
        {
            // Tension resets only when a next rep state is found, which fails only when _RepStates
            // is empty; the score rises either way.
            if (NextRepState())
            {
                _CurrentTension = 0;
                _Anim.Play("CurlingAnimation", 0, _CurrentTension);
            }   
            _RepSuccess_Event?.Invoke();
            _GameData.currentScore++;
            UpdateUI();
        }
        else
        {
            _CurrentTension += (2.0f / _CurrentRepState.inputNeeded);
            _Anim.Play("CurlingAnimation", 0, _CurrentTension);
        }
          
    }

    /// <summary>
    /// Updates the game based on certain values
    /// </summary>
    void UpdateVisuals()
    {
        _TensionBar.fillAmount = _CurrentTension;
        _ArmRoot.transform.rotation = Quaternion.Euler(_CurrentArmRotation.x, 0, 0);
        // Remaining fraction of the timer; for example, a 30 s maximum with 12 s elapsed gives
        // 0.6.
        _Timer.fillAmount = (_MiniGameTimer.maxSeconds - _MiniGameTimer.elapsedSeconds) / _MiniGameTimer.maxSeconds;
    }

    void UpdateUI()
    {
        _ScoreText.text = RenveDor.Localization.LocalizationManager.Get("Reps:") + " " + _GameData.currentScore.ToString();
    }

    bool NextRepState()
    {
        // Picks the first entry with the next repLevel. If no earlier entry matches, the last
        // entry is used, so the game stays on the last step.
        int curRep = _CurrentRepState.repLevel + 1;

        for (int r = 0; r < _RepStates.Length; r++)
        {
            if (_RepStates[r].repLevel == curRep || r == (_RepStates.Length - 1))
            {
                _CurrentRepState = _RepStates[r];
                return true;
            }
        }

        return false;
            
    }

    public override bool OnInteractInput(InputAction.CallbackContext context)
    {
        // Curl presses count only while Active and after Start sets allowInput, and they return
        // false, so the input is not consumed.
        if (context.started && (_GameState == GameState.Active) && allowInput)
        {
            _CurlAttempt_Event?.Invoke();
            ApplyTension();
        }

        // The first press while NotActive starts the game and releases Start's WaitUntil.
        if (context.started && (_GameState == GameState.NotActive))
        {
            LeanTween.alphaCanvas(_FooterUI, 0, 1);
            OnStartMinigame();
            _GameState = GameState.Active;
            return true;
        }

        return false;
    }

    public override void EndMinigame()
    {
        // The saved score is the rep level, not the rep count. The unlock needs level 10 or more,
        // a win and no earlier unlock.
        GlobalSave.Current.SetInt("HelpulesCurrentScore", this._CurrentRepState.repLevel);

        if (GlobalSave.Current.GetInt("HelpulesCurrentScore", 0) >= 10 && GlobalSave.Current.GetInt("isHelpulesBeaten", 0) == 0 && getHasWon()) {
            GlobalSave.Current.SetInt("isHelpulesBeaten", 1);
            AudioManager.Instance.HelpulesAltMusic(true);
            AlternativeMusicManager.UnlockAlternativeMusic("Heftin with Helpules");
        }

        base.EndMinigame();
    }

    public void EndState()
    {
        if (_Success)
            MinigameSuccess(true);
        else
            MinigameFailure(true);

        // When no GameManager exists, the scene load mode is set to Single and the current scene's
        // name is stored in QueuedCinematics.
        if (GameManager.Instance == false)
        {
            SceneFader.LoadSceneMode = LoadSceneMode.Single;
            QueuedCinematics = gameObject.scene.name;
        }

        _StopMusic.SetActive(true);
        StartCoroutine(EndSequenceCustomDelay(0.8f));
    }
}
