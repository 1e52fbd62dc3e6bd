/*
 * Runs the wardrobe hiding minigame. Stick input moves the camera left, right or back to center,
 * and Bonnie callbacks start and stop her looking from one side. The player's position only counts
 * once the camera animation finishes, so exposure is measured against where the camera has
 * settled. UpdateCode adds up the seconds spent on the wrong side while Bonnie looks and fails the
 * game past a threshold that the difficulty level sets. In automatic play the Bonnie callbacks
 * move the camera themselves and input is ignored.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;

public class WardrobeHidingMinigame : MechanicHidingMinigame
{ 
    public enum State
    {
        LEFT,
        RIGHT,
        CENTER
    }

    #region FAIL

    [Header("Rules")]
    [SerializeField] private float failSecondsThreshold = 0.15f;


    #endregion

    #region CONTROLS

    /// <summary>
    /// Index 0, 1 and 2 feed DifficultyLevel1, 2 and 3, so each array needs at least three entries.
    /// A threshold of 0 fails on the first exposed frame.
    /// </summary>
    [Header("Difficulty Settings")]
    [SerializeField] private float[] failSecondThresholds_DifficultyLevels = new float[] { 0.2f, 0.15f, 0f };
    [SerializeField] private float[] lookAnimationSpeed_DifficultyLevels = new float[] { 1f, 1f, 1.25f };
    [Header("Controls")]
    [SerializeField] private float directionInputThreshold = 0.2f;
    [SerializeField] private State CurrentInput = State.CENTER;
    [SerializeField] private State CurrentPlayerPosition = State.CENTER;
    [SerializeField] private bool CanMove = true;
    #endregion

    #region VISUAL

    [Header("Positions")]
    [SerializeField] private Animator CameraAnimator;
    [SerializeField] private GameObject CameraHolder;
    [SerializeField] private Vector3 centerPosition;
    [SerializeField] private float exposedSeconds = 0f;

    [SerializeField] private VFXPlayer[] lookingAnimations;

    [Header("Bonnie")]
    [SerializeField]
    State BonnieLookDirection;
    [SerializeField]
    bool IsBonnieLooking;
    #endregion

    [Header("Feedback")]
    [SerializeField] ButtonFailShake LeftFail;
    [SerializeField] ButtonFailShake RightFail;
    [SerializeField] private Animator LeftButton;
    [SerializeField] private Animator RightButton;

    [SerializeField]
    Animator Light;
    #region START
    protected override void Initialize()
    {
    }

    #endregion
    #region INPUT

    /// <summary>
    /// OnGameInput runs before the CanMove check, so the base class sees input even while movement
    /// is locked.
    /// </summary>
    public override bool OnMoveInput(InputAction.CallbackContext ctx)
    {
        OnGameInput(ctx);

        if (!CanMove)
        {
            return DefaultInputConsumption;
        }

        // Stopping coroutines cancels a pending setWhenPositionReached from the earlier move.
        // Without this, that coroutine could finish later and overwrite the position with a stale
        // direction.
        StopAllCoroutines();

        var input = ctx.ReadValue<Vector2>();
        float horizontal = input.x;

        if (horizontal < -directionInputThreshold)
        {
            StartCoroutine(move(State.LEFT));
        }
        else if (horizontal > directionInputThreshold)
        {
            StartCoroutine(move(State.RIGHT));
        }
        else
        {
            StartCoroutine(move(State.CENTER));
        }

        return DefaultInputConsumption;
    }

    /// <summary>
    /// The returned strings are Animator state names for the arrow buttons.
    /// </summary>
    internal static string boolAsPressed(bool value)
    {
        return value ? "Arrow Pressed" : "Normal";
    }
    /// <summary>
    /// A pressed side shows alone and the other arrow is hidden. With neither side pressed, both
    /// arrows show in the normal state.
    /// </summary>
    void highlight_arrow(bool leftActive, bool rightActive)
    {
        if (leftActive)
        {
            LeftButton.gameObject.SetActive(true);
            LeftButton.Play(boolAsPressed(true));
            RightButton.gameObject.SetActive(false);
        }
        else if (rightActive)
        {
            RightButton.gameObject.SetActive(true);
            RightButton.Play(boolAsPressed(true));
            LeftButton.gameObject.SetActive(false);
        }
        else
        {
            RightButton.gameObject.SetActive(true);
            LeftButton.gameObject.SetActive(true);

            RightButton.Play(boolAsPressed(false));
            LeftButton.Play(boolAsPressed(false));
        }
    }
    /// <summary>
    /// Fires the trigger for the new direction and clears the other two parameters of the same
    /// name. Then it hands off the position update and ends at once.
    /// </summary>
    IEnumerator move(State newPosition)
    {
        switch (newPosition)
        {
            case State.LEFT:
                CameraAnimator.SetTrigger("Left");
                CameraAnimator.SetBool("Right", false);
                CameraAnimator.SetBool("Center", false);
                highlight_arrow(true, false);
                break;
            case State.RIGHT:
                CameraAnimator.SetTrigger("Right");
                CameraAnimator.SetBool("Left", false);
                CameraAnimator.SetBool("Center", false);
                highlight_arrow(false, true);
                break;
            case State.CENTER:
                CameraAnimator.SetTrigger("Center");
                CameraAnimator.SetBool("Left", false);
                CameraAnimator.SetBool("Right", false);
                highlight_arrow(false, false);
                break;
        }


        // CurrentPlayerPosition is left unchanged here. It only updates after the animation
        // completes.
        StartCoroutine(setWhenPositionReached(newPosition));

        yield break;
    }


    IEnumerator setWhenPositionReached(State newPosition)
    {
        // Waiting one frame lets the Animator take the new trigger before its state is read.
        yield return null;

        // normalizedTime reaching 1 means layer 0's current state has played through once. Until
        // then the player still counts as being at the old position.
        yield return new WaitUntil(() => CameraAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1);

        CurrentPlayerPosition = newPosition;
    }
    #endregion

    #region CLEAR

    /// <summary>
    /// The Animator is stopped and disabled before the holder is put back at centerPosition, so it
    /// writes no more animated values after the reset.
    /// </summary>
    public override void Clear()
    {
        base.Clear();

        CanMove = false;
        StopAllCoroutines();

        CameraAnimator.StopPlayback();
        CameraAnimator.enabled = false;
        CameraHolder.transform.localPosition = centerPosition;
    }

    #endregion

    #region FOCUS

    /// <summary>
    /// Losing focus centers the camera without checking CanMove.
    /// </summary>
    public override void OnApplicationFocus(bool hasFocus)
    {
        if (!hasFocus)
        {
            StartCoroutine(move(State.CENTER));
        }
    }

    #endregion

    #region BONNIE

    /// <summary>
    /// The light is mirrored with an x scale of -1 for the left side. Automatic play then dodges to
    /// the opposite side, RIGHT, which is the side UpdateCode treats as safe from a left look.
    /// </summary>
    public void OnBonnieFaceLeft()
    {
        Light.transform.localScale = new Vector3(-1, 1, 1);
        Light.SetTrigger("Face");


        if (PlayAutomatic)
        {
            StartCoroutine(move(State.RIGHT));
        }
    }

    public void OnBonnieFaceRight()
    {
        Light.transform.localScale = new Vector3(1, 1, 1);
        Light.SetTrigger("Face");


        if (PlayAutomatic)
        {
            StartCoroutine(move(State.LEFT));
        }
    }

    public void BeginPeekingAnimation()
    {
        Light.SetTrigger("Peek");
    }

    /// <summary>
    /// Only the look state changes here. Exposure starts counting in the next UpdateCode.
    /// </summary>
    public void OnBonnieLookLeft()
    {
        IsBonnieLooking = true;
        BonnieLookDirection = State.LEFT;
    }

    public void OnBonnieLookRight()
    {
        IsBonnieLooking = true;
        BonnieLookDirection = State.RIGHT;

        Light.SetTrigger("Peek");
    }

    /// <summary>
    /// Clearing the look state stops exposure from growing. exposedSeconds itself keeps its value,
    /// because no method here sets it back to zero.
    /// </summary>
    public void OnBonnieStopLooking()
    {
        IsBonnieLooking = false;
        BonnieLookDirection = State.CENTER;
        Light.SetTrigger("Stop");

        if (PlayAutomatic)
        {
            StartCoroutine(move(State.CENTER));
        }
    }

    #endregion

    #region UPDATE

    protected override void UpdateCode()
    {
        if (PlayAutomatic)
        {
            return;
        }

        // A look from the LEFT exposes the player at LEFT or CENTER, and a look from the RIGHT
        // exposes them at RIGHT or CENTER. At 60 fps each exposed frame adds about 0.0167 s.
        if (IsBonnieLooking && ((BonnieLookDirection == State.LEFT && CurrentPlayerPosition != State.RIGHT) ||
            (BonnieLookDirection == State.RIGHT && CurrentPlayerPosition != State.LEFT)))
        {
            exposedSeconds += Time.deltaTime;
        }

        // HasFailed keeps Fail from firing on every later frame once the threshold has been
        // passed.
        if (exposedSeconds > failSecondsThreshold && !HasFailed)
        {
            Fail();

            // The shaken button is the side the player should have moved to: a left look shakes
            // RightFail. Any other direction, CENTER included, shakes LeftFail.
            if(BonnieLookDirection == State.LEFT)
            {
                RightFail?.ShakeIt();
            }
            else
            {
                LeftFail?.ShakeIt();
            }
        }
    }

    #endregion

    #region GAMEPLAY

    protected override void DifficultyLevel1()
    {
        this.failSecondsThreshold = failSecondThresholds_DifficultyLevels[0];
        foreach (var anim in lookingAnimations)
            anim.Speed = lookAnimationSpeed_DifficultyLevels[0];
    }
    
    protected override void DifficultyLevel2()
    {
        this.failSecondsThreshold = failSecondThresholds_DifficultyLevels[1];
        foreach (var anim in lookingAnimations)
            anim.Speed = lookAnimationSpeed_DifficultyLevels[1];

    }

    protected override void DifficultyLevel3()
    {
        // At level 3 the threshold is 0 and the looking animations play at 1.25× speed.
        this.failSecondsThreshold = failSecondThresholds_DifficultyLevels[2];
        foreach (var anim in lookingAnimations)
            anim.Speed = lookAnimationSpeed_DifficultyLevels[2];
    }


    /// <summary>
    /// With CanMove false, OnMoveInput ignores the player, and the Bonnie callbacks drive the
    /// camera while PlayAutomatic is set.
    /// </summary>
    protected override void EnableAutomaticGameplay()
    {
        CanMove = false;
    }

    #endregion
}
