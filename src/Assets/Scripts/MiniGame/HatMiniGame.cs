/*
 * Runs a side-scrolling hat-collecting minigame. When a GameManager exists, Start hides the world
 * characters and HUD. It then waits for the first select press to set the state to Active, starts
 * every cannon and hands off to MiniGameLoop, which moves the player each frame until the state
 * becomes Success or PlayerDeath. Input callbacks, trigger callbacks such as GroundCheck,
 * AlterScore, TriggerCameraPan, ExitDoor and PlayerOutOfBounds_Death, and the cannons all act on
 * the shared fields gameState, score, _Horizontal and _ActiveRoom that the loop reads. Projectiles
 * come from a fixed list that AllocateProjectile reuses round-robin and ProjectileHit returns to.
 * When the loop ends it shows the end panel, records success or failure and opens the arcade
 * endscreen through TriggerEnding.
 */
using System.Collections;
using System.Collections.Generic;
using LazyMagic.LazyClasses;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
///     Hat MiniGame script, handles mini game logic
/// </summary>
public class HatMiniGame : BaseMinigame
{
    [SerializeField] MinigameEndscreenControl ArcadeEndscreen;

    [SerializeField] Rigidbody2D            _PlayerRB2D;
    [SerializeField] GameObject             _ExitDoor;
    [SerializeField] HatMiniGame_Cannon[]   _Cannons;
    [SerializeField] Transform              _ProjectilePoolParent;
    /// <summary>
    /// Projectile pool. GetFirstProjectile hands out index 0 and moves it to the end, so the list
    /// must hold at least one entry before any cannon fires.
    /// </summary>
    [SerializeField] List<Rigidbody2D>      _Projectiles = new List<Rigidbody2D>();
    [SerializeField] SpriteRenderer         _PlayerSprite;
    [SerializeField] CanvasGroup            _FooterUI;
    [SerializeField] CanvasGroup            _GameOverPanel;
    [SerializeField] TMP_Text               _HatsCollected;
    [SerializeField] TMP_Text               _GameOverTitle;
    [SerializeField] TMP_Text               _GameOverDesc;
    [SerializeField] TMP_Text               _CountdownTimer;

    [SerializeField] float                  _MoveSpeed;
    [SerializeField] float                  _JumpForce;
    [SerializeField] float                  _RoomSwitchLength;
    [SerializeField] float laughDelay = 2.0f; 

    /// <summary>
    /// Per-room camera targets and objects, looked up by roomName in TriggerCameraPan and
    /// GetNewCameraPos; the first entry's camera position is the fallback.
    /// </summary>
    [SerializeField]    HatMiniGame_RoomsAndCameraPosition[]    _RoomsAndCamPositions;


    [Space] [SerializeField] UnityEvent _PlayerJump_Event;
    [Space] [SerializeField] UnityEvent _HiddenRoomEntrance_Event;
    [Space] [SerializeField] UnityEvent _HiddenRoomCountdown_Event;
    [Space] [SerializeField] UnityEvent _HiddenHatDrop_Event;
    [SerializeField] MixedAudioPlayer   laughSound;

    [SerializeField] GameObject         _StopMusic;

    [SerializeField] float      _Horizontal;
    [SerializeField] bool       _Grounded = true;
    [SerializeField] bool       _PlayerCanMove = true;
    [SerializeField] int        score;

    [SerializeField] HatMiniGame_Rooms  _ActiveRoom;
    [SerializeField] bool               _HiddenSequenceTriggered;
    /// <summary>
    /// Set by OnOldManConsequenceActive; while true, entering the hidden room no longer starts the
    /// countdown sequence.
    /// </summary>
    [SerializeField] bool               _OldManConsequencesActive;
    /// <summary>
    /// Raised by TriggerCameraPan and consumed once by MiniGameLoop, which then waits out the pan
    /// before returning the state to Active.
    /// </summary>
    [SerializeField] bool               _SwitchingRoom;

    /// <summary>
    /// Running sum of GroundCheck amounts; the player counts as grounded while it is 1 or more.
    /// </summary>
    private int _TotalCollisions;
    
    [TextArea (5,5)]
    [SerializeField] string _GameOver_NotEnoughHatsText;
    [TextArea (5,5)]
    [SerializeField] string _GameOver_DeathText;
    [TextArea (5,5)]
    [SerializeField] string _GameOver_TitleText;
    [TextArea (5,5)]
    [SerializeField] string _YouWin_TitleText;
    [TextArea (5,5)]
    [SerializeField] string _GameOver_SuccessText;
    [SerializeField] Color loseColor;
    [SerializeField] Color winColor;
    [SerializeField] MixedAudioPlayer winSound, loseSound;

    public override int Priority
    {
        get { return 9000; }
    }

    public override bool DefaultInputConsumption
    {
        get { return true; }
    }

    public int Score
    {
        get { return score; }
    }

    [System.Serializable]
    [HideInInspector]
    public struct HatMiniGame_RoomsAndCameraPosition
    {
        /// <summary>
        /// These objects are switched on when this room becomes active and switched off when the
        /// player leaves it.
        /// </summary>
        public List<Transform>      _ObjectsToDisable;
        public HatMiniGame_Rooms    roomName;
        public Vector3              cameraPos;
    }

    [System.Serializable]
    public enum HatMiniGame_Rooms
    {
        Primary,
        Hallway_1,
        Hallway_2,
        Hidden
    }

    /// <summary>
    ///     Start, Loads necessary gameobjects. Used in sequence with the GameManager
    /// </summary>
    /// <returns></returns>
    IEnumerator Start()
    {
        
        GetComponentInChildren<PauseResume>().PauseAudioSource();
        if (LocationManager.Instance) 
        {
            EVENT_IDENTIFIER = "Arcade/HatGame"; 
        }
        if (GameManager.Instance) 
        { 
            if (BonnieController.Instance) BonnieController.Instance.DisableAI();
            GameManager.Instance.Oswald.gameObject.SetActive(false);
            GameManager.Instance.SpringBonnie.gameObject.SetActive(false);
            GameManager.Instance.DisableHUD();
        }

        // The one-second wait comes before early exit is allowed, so a cancel press right at load
        // is ignored. The game then idles until OnSelectInput sets the state to Active.
        yield return new WaitForSeconds(1);
        allowEarlyExit = true;
        yield return new WaitUntil(()=> gameState == MiniGameState.Active);

        // Cannons get the controller reference here; their own OnEnable only restarts firing once
        // it has been set.
        foreach (HatMiniGame_Cannon c in _Cannons)
            c.GameStart(this);

        score = 0;
        UpdateUI();
        yield return MiniGameLoop();
    }

    /// <summary>
    ///     Game loop. Handles the Mini Game Logic
    ///     Exits on mini game completion (Failure or Success)
    /// </summary>
    /// <returns></returns>
    IEnumerator MiniGameLoop()
    {
        // Paused keeps the loop alive during room pans; only Success from ExitDoor or PlayerDeath
        // from PlayerOutOfBounds_Death ends it.
        do
        {
            // Each frame, any playing same-room music from Spring Bonnie is destroyed so it does
            // not play over the minigame.
            if (BonnieController.Instance != null && BonnieController.Instance.GetSpringBonnie.sameRoomMusic.mixedAudio.PlayingSource != null)
            {
                Destroy(BonnieController.Instance.GetSpringBonnie.sameRoomMusic.mixedAudio.PlayingSource.gameObject);
            }
            UpdateMovement();
            yield return new WaitForEndOfFrame();

            // A room pan left the state Paused, so after waiting the pan length the loop restores
            // Active. Reaching the hidden room starts the countdown once, and not at all after
            // OnOldManConsequenceActive.
            if (_SwitchingRoom)
            {
                _SwitchingRoom = false;
                yield return new WaitForSeconds(_RoomSwitchLength);
                gameState = MiniGameState.Active;
                if (_ActiveRoom == HatMiniGame_Rooms.Hidden && !_HiddenSequenceTriggered && !_OldManConsequencesActive)
                {
                    _HiddenSequenceTriggered = true;
                    StartCoroutine(HiddenHatSequnce());
                }
            }
        }         
        while ((gameState == MiniGameState.Active) || (gameState == MiniGameState.Paused));


        // The player is stopped before the end panel fades in over one second.
        _PlayerRB2D.velocity = new Vector2(0,0);
        if (gameState == MiniGameState.PlayerDeath)
        {
            _StopMusic.SetActive(true);
            _HatsCollected.gameObject.SetActive(false);
            _GameOverTitle.text = _GameOver_TitleText;
            _GameOverTitle.color = loseColor;
            _GameOverDesc.text = _GameOver_DeathText;
            LeanTween.alphaCanvas(_GameOverPanel, 1,1);
            yield return new WaitForSeconds(1);
            ActiveMinigameSuccess = false;
        }
        else
        {
            _StopMusic.SetActive(true);
            // Leaving through the door shows the win title either way, and the hat count only
            // picks the text. For example, 5 hats gives the not-enough-hats message and a 1 second
            // wait, while 6 gives the success message and 2.5 seconds.
            if (score < 6)
            {
                _HatsCollected.gameObject.SetActive(false);
                _GameOverTitle.text = _YouWin_TitleText;
                _GameOverTitle.color = winColor;
                _GameOverDesc.text = _GameOver_NotEnoughHatsText;
                LeanTween.alphaCanvas(_GameOverPanel, 1,1);
                yield return new WaitForSeconds(1);
                ActiveMinigameSuccess = true;
            }
            else
            {
                _HatsCollected.gameObject.SetActive(false);
                _GameOverTitle.text = _YouWin_TitleText;
                _GameOverTitle.color = winColor;
                _GameOverDesc.text = _GameOver_SuccessText;
                LeanTween.alphaCanvas(_GameOverPanel, 1,1);
                yield return new WaitForSeconds(2.5f);
                ActiveMinigameSuccess = true;
            }
        }

        _StopMusic.SetActive(true);
        TriggerEnding();
    }

    //Event called to move minigame character logic
    public override bool OnMoveInput(InputAction.CallbackContext context)
    {
        // Move input is refused before the start, during room pans and after success, but is still
        // read after death. Started stores the stick's x, canceled zeroes it, and UpdateMovement
        // applies it.
        if (gameState == MiniGameState.NotActive || gameState == MiniGameState.Paused || gameState == MiniGameState.Success)
            return false;

        if (context.started)
            _Horizontal = context.ReadValue<Vector2>().x;

        if (context.canceled)
            _Horizontal = 0;

        return true;
    }

    public override bool OnHoldBreathInput(InputAction.CallbackContext context)
    {
        if (gameState == MiniGameState.NotActive || gameState == MiniGameState.Paused || gameState == MiniGameState.Success)
            return false;

        if (!_PlayerCanMove )return false;

        // A jump only starts on the ground, and it works by replacing vertical velocity with
        // _JumpForce.
        if (context.started && _Grounded)
        {
            _PlayerRB2D.velocity = new Vector2(_PlayerRB2D.velocity.x, _JumpForce);
            _PlayerJump_Event?.Invoke();
        }

        // Releasing while still rising cuts upward speed to 60%, so short presses give shorter
        // hops; for example, 10 becomes 6.
        if (context.canceled && _PlayerRB2D.velocity.y > 0)
            _PlayerRB2D.velocity = new Vector2(_PlayerRB2D.velocity.x, _PlayerRB2D.velocity.y * 0.6f);

        return true;
    }

    /// <summary>
    /// Pause and interact share the select handler, so any of these presses can start the game.
    /// </summary>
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
        // Only the first press while NotActive starts the game, and setting Active releases the
        // WaitUntil in Start. Later presses return false, so the input is not consumed.
        if (context.started && gameState == MiniGameState.NotActive)
        {
            LeanTween.alphaCanvas(_FooterUI, 0, 1);
            gameState = MiniGameState.Active;
            OnStartMinigame();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Sequence for special, timed hidden room
    /// </summary>
    /// <returns></returns>
    IEnumerator HiddenHatSequnce()
    {
        // The countdown runs on its own coroutine. After 1.1 s the timer is shown, then set to 1
        // and 0 a second apart, with a tick event at each step. The hat drop event fires with the
        // 0, and the timer hides half a second later.
        yield return new WaitForSeconds(1.1f);
        _HiddenRoomEntrance_Event?.Invoke();
        _CountdownTimer.gameObject.SetActive(true);
        _HiddenRoomCountdown_Event?.Invoke();
        yield return new WaitForSeconds(1);
        _CountdownTimer.text = "1";
        _HiddenRoomCountdown_Event?.Invoke();
        yield return new WaitForSeconds(1);
        _CountdownTimer.text = "0";
        _HiddenRoomCountdown_Event?.Invoke();
        _HiddenHatDrop_Event?.Invoke();
        yield return new WaitForSeconds(0.5f);
            
        _CountdownTimer.gameObject.SetActive(false);
    }
    
    /// <summary>
    ///     Handles moving, flipping, inversion movement based on input and state
    /// </summary>
    void UpdateMovement()
    {
        // While movement is blocked, horizontal speed is zeroed but vertical speed is kept, so the
        // player still falls.
        if (!_PlayerCanMove)
        {
            Vector2 stop = new Vector2(0, _PlayerRB2D.velocity.y);
            _PlayerRB2D.velocity = stop;
            return;
        }

        // Horizontal speed is set directly each frame from input, with no acceleration.
        Vector2 movement = new Vector2(_Horizontal * _MoveSpeed, _PlayerRB2D.velocity.y);
        _PlayerRB2D.velocity = movement;

        // The sprite faces right once x exceeds 1 and left once x is below 0; between 0 and 1 it
        // keeps its current facing.
        if ((movement.x > 1) && _PlayerSprite.flipX)
            _PlayerSprite.flipX = false;

        if ((movement.x < 0) && !_PlayerSprite.flipX)
            _PlayerSprite.flipX = true;

    }

    public void SetPlayerMovement(bool value)
    {
        _PlayerCanMove = value;
    }

    void UpdateUI()
    {
        _HatsCollected.text = RenveDor.Localization.LocalizationManager.Get("Hats:") + " " + score.ToString();
    }

    public void GroundCheck(int Amount)
    {
        // Amount is added to a running contact count, so overlapping contacts stack: +1, +1, -1
        // leaves 1 and the player stays grounded.
        _TotalCollisions += Amount;

        if (_TotalCollisions >= 1)
            _Grounded = true;
        else
            _Grounded = false;
    }

    public void AlterScore(int Score)
    {
        score += Score;
        UpdateUI();

        // The laugh plays after laughDelay only when the total lands exactly on 5, while the exit
        // door is shown at 5 or more. A jump from 4 to 6 shows the door but skips the laugh.
        if (score == 5)
        {
            StartCoroutine(delayThenLaugh());
        }
        if (score >= 5)
        {
            if (!_ExitDoor.gameObject.activeSelf)
            {
                _ExitDoor.gameObject.SetActive(true);
            }
        }
    }

    IEnumerator delayThenLaugh()
    {
        yield return new WaitForSeconds(laughDelay);
        laughSound.PlayAudio();
    }

    public void OnOldManConsequenceActive()
    {
        _OldManConsequencesActive = true;
    }

    public void DisableTextBoxBlockPlayerInput()
    {
        if (TextBox.Instance != null)
            TextBox.Instance.BlockPlayerInput = false;
    }

    //Called when the player touches the exit door
    public void ExitDoor()
    {
        gameState = MiniGameState.Success;
        winSound.PlayAudio();
    }

    public void TriggerCameraPan(int Room)
    {
        // Room is the enum's int value, and a repeat trigger for the current room does nothing.
        if (Room == (int)_ActiveRoom)
            return;

        HatMiniGame_Rooms oldRoom = _ActiveRoom;

        _ActiveRoom = (HatMiniGame_Rooms)Room;

        // Paused blocks move input but keeps MiniGameLoop running. _SwitchingRoom tells the loop
        // to wait _RoomSwitchLength, the same length as the camera tween, before restoring Active.
        gameState = MiniGameState.Paused;
        _Horizontal = 0;
        _PlayerRB2D.velocity = new Vector2(0,0);
        _SwitchingRoom = true;

        LeanTween.move(Camera.main.gameObject, GetNewCameraPos(_ActiveRoom), _RoomSwitchLength);

        //Disables objects tied to the old room, enables objects for new room
        for (int i = 0; i < _RoomsAndCamPositions.Length; i++) 
        {
            // The new room's entries enable their objects and the old room's entries disable
            // theirs; other rooms are left as they are.
            if (_RoomsAndCamPositions[i].roomName == _ActiveRoom)
            {
                if (_RoomsAndCamPositions[i]._ObjectsToDisable.Count > 0)
                {
                    foreach (Transform t in _RoomsAndCamPositions[i]._ObjectsToDisable)
                    {
                        t.gameObject.SetActive(true);
                    }
                }
            }
            else if (_RoomsAndCamPositions[i].roomName == oldRoom)
            {
                if (_RoomsAndCamPositions[i]._ObjectsToDisable.Count > 0)
                {
                    foreach (Transform t in _RoomsAndCamPositions[i]._ObjectsToDisable)
                    {
                        t.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    //Called when the player goes too high up
    public void PlayerOutOfBounds_Death()
    {
        gameState = MiniGameState.PlayerDeath;
    }



    /// <summary>
    ///     Changes the camera view
    /// </summary>
    /// <param name="Room"></param>
    /// <returns></returns>
    Vector3 GetNewCameraPos(HatMiniGame_Rooms Room)
    {
        // Returns the first entry whose roomName matches. With no match it falls back to entry 0,
        // and an empty array throws.
        for (int room = 0; room < _RoomsAndCamPositions.Length; room++)
        {
            if (_RoomsAndCamPositions[room].roomName == Room)
                return _RoomsAndCamPositions[room].cameraPos;
        }

        return _RoomsAndCamPositions[0].cameraPos;
    }

    //For platforms, sets parent so player moves with object
    public void PlayerOnPlatform(Transform Target)
    {
        // Parenting the player to the platform makes it ride along with the platform's transform;
        // PlayerLeavingPlatform detaches it to the scene root.
        _PlayerRB2D.transform.SetParent(Target);
    }

    public void PlayerLeavingPlatform()
    {
        _PlayerRB2D.transform.SetParent(null);
    }

    public Rigidbody2D AllocateProjectile(Transform Spawn)
    {
        Rigidbody2D rb = GetFirstProjectile();
        // The projectile is parented to the cannon's spawn point and placed at its origin; the
        // caller activates it and sets its velocity.
        rb.gameObject.transform.SetParent(Spawn);
        rb.transform.localPosition = Vector2.zero;

        return rb;
    }

    public void ProjectileHit(Transform Projectile)
    {
        // A returned projectile goes back under the pool parent, at world origin and inactive,
        // until GetFirstProjectile hands it out again.
        Projectile.transform.SetParent(_ProjectilePoolParent);
        Projectile.transform.position = Vector2.zero;
        Projectile.gameObject.SetActive(false);
    }

    Rigidbody2D GetFirstProjectile()
    {
        // Round-robin: with [A, B, C] this returns A and leaves [B, C, A], without checking
        // whether A is currently active.
        Rigidbody2D rb = _Projectiles[0];
        _Projectiles.Remove(rb);
        _Projectiles.Add(rb);
        return rb;
    }


    public override void EndMinigame()
    {
        // The score is saved on every exit, early exits included. The unlock needs exactly 6 hats,
        // a win and no earlier unlock, and it sets isHatGameBeaten so it happens once.
        GlobalSave.Current.SetInt("HatGameCurrentScore", this.score);

        if (GlobalSave.Current.GetInt("HatGameCurrentScore", 0) == 6 && GlobalSave.Current.GetInt("isHatGameBeaten", 0) == 0 && getHasWon()) {
            GlobalSave.Current.SetInt("isHatGameBeaten", 1);
            AudioManager.Instance?.HatGameAltMusic(true);
            AlternativeMusicManager.UnlockAlternativeMusic("Hat Game");
        }

        base.EndMinigame();
    }
    protected void TriggerEnding()
    {
        if (ActiveMinigameSuccess == false)
        {
            MinigameFailure(true);
        }
        else
        {
            MinigameSuccess(true);
        }

        // When no GameManager exists, the scene load mode is set to Single and the current scene's
        // name is stored in QueuedCinematics before the endscreen starts.
        if (GameManager.Instance == false)
        {
            SceneFader.LoadSceneMode = LoadSceneMode.Single;
            QueuedCinematics = gameObject.scene.name;
        }
        _StopMusic.SetActive(true);
        ArcadeEndscreen.Begin();
    }
    public override bool OnCancelInput(InputAction.CallbackContext ctx) {
        // Right mouse button presses are ignored here. Any other cancel counts only once performed
        // and after Start's one-second delay, and it then marks failure and ends the game at once.
        // The method always returns false, so the input is never consumed.
        if (ctx.action.activeControl.ToString() == "Button:/Mouse/rightButton") {
            return false;
        }

        if (ctx.performed && allowEarlyExit) {
            ActiveMinigameSuccess = false;
            _StopMusic.SetActive(true);
            EndMinigame();
            Debug.Log("EarlyExitFix");
        }
        return false;
    }

}
