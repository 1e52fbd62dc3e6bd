/*
 * Runs a Simon-says dial-pad memory game: the SimonSays coroutine steps through CombinationsData
 * stages, and for each stage it generates a random digit sequence, plays it back on the dial
 * buttons, then waits for the player to enter the digits before a timer runs out. Input arrives
 * from the move/select handlers, from Update's stick and mouse polling, and from mouse clicks. All
 * of these route into HoverDialButton and PressDialButton, which share the PlayerInputReady gate
 * with the coroutine. A correct entry advances to the next stage, and a wrong one repeats it and
 * may trigger jumpscare events. After the last stage, the task is recorded in the save and the
 * minigame ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LazyMagic.LazyClasses;
using LazyMagic.LazyHelpers;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class PhoneMinigame : BaseMinigame {

    [SerializeField] private UnityEngine.UI.Image ImageTimer;
    [SerializeField] private List<GameObject> DialButtons;
    [SerializeField] private List<InputFieldsWrap> StagedInputFields;
    [SerializeField] SpriteRenderer ButtonEmissionRenderer;
    [SerializeField] private SpriteRenderer[] ButtonPanelEmissives;
    [SerializeField] private Transform MaskSelector;
    [SerializeField] private Transform OutsidePoint;
    [SerializeField] MixedAudioPlayer[] DialSFXs;
    [SerializeField] VFXPlayer AnimatedButton;
    [SerializeField] int[] AssignedFrame;

    /// <summary>
    /// Last digit moved to by HighlightButton; the mouse hover check compares against it so the
    /// same button is not re-hovered every frame.
    /// </summary>
    private int CurrentHighlight;
    int Attempts;
    int LevelCombinationDataIndex;
    /// <summary>
    /// Selects which StagedInputFields group the InputFields property returns; SimonSays keeps it
    /// equal to the current stage index.
    /// </summary>
    int InputFieldIndex;
    /// <summary>
    /// One-shot gate: PressDialButton and HoverDialButton clear it, and the input wait loop sets it
    /// again each frame, so at most one press or hover is accepted per frame and none outside the
    /// player's turn.
    /// </summary>
    bool PlayerInputReady;
    #region PhoneNumberCombination
    [Serializable]
    public class PhoneNumberCombination {
        /// <summary>
        /// Target digits; after a constructor call with a positive count, both arrays have exactly
        /// maxCombinations entries.
        /// </summary>
        int[] neededCombination;
        int[] currentCombination;
        /// <summary>
        /// Index of the next slot to fill, which also equals the number of digits entered so far.
        /// </summary>
        int curPointer;
        int maxCombinations;

        public int[] NeededCombination => neededCombination;
        public int[] CurrentCombination => currentCombination;
        public bool IsInputFilled => curPointer >= maxCombinations;
        public int InputCount => curPointer;

        /// <summary>
        /// With a count of zero, it returns before allocating, so both arrays stay unset. Otherwise
        /// it resets entry and draws each digit with the integer Random.Range, whose upper bound is
        /// exclusive, giving values 0 to 9.
        /// </summary>
        public void GenerateRandomCombination() {
            if (maxCombinations == default) { return; }
            curPointer = 0;
            neededCombination = new int[maxCombinations];
            currentCombination = new int[maxCombinations];
            for (int i = 0; i < maxCombinations; i++) {
                neededCombination[i] = UnityEngine.Random.Range(0, 10);
            }
        }
        /// <summary>
        /// Returns false and ignores the value once every slot is filled, so extra presses cannot
        /// overrun the array.
        /// </summary>
        public bool TryInputCombination(int value) {
            if (curPointer < maxCombinations) {
                currentCombination[curPointer] = value;
                curPointer++;
                return true;
            }
            return false;
        }
        /// <summary>
        /// A partial entry never matches; for example, entering 3 of 4 digits returns false even if
        /// those 3 are right.
        /// </summary>
        public bool IsCombinationMatched() {
            if (curPointer < maxCombinations) { return false; }
            for (int i = 0; i < maxCombinations; i++) {
                if (neededCombination[i] != currentCombination[i]) {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Compares the entry against the given array over maxCombinations positions, so the caller
        /// must pass an array at least that long; SimonSays filters CombinationsEvents by equal
        /// length first.
        /// </summary>
        public bool IsCombinationMatched(int[] externalCombination) {
            if (curPointer < maxCombinations) { return false; }
            for (int i = 0; i < maxCombinations; i++) {
                if (currentCombination[i] != externalCombination[i]) {
                    return false;
                }
            }
            return true;
        }

        public PhoneNumberCombination(int maxCombinations) {
            this.maxCombinations = maxCombinations;
            GenerateRandomCombination();
        }
    }
    #endregion
    [Serializable]
    public struct CombinationData {
        public int CombinationsCount;
        public float InputDuration;
    }
    [SerializeField] private CombinationData[] CombinationsData;

    [Serializable]
    public struct CombinationEvent {
        public int[] combination;
        public UnityEvent onCombinationMatched;
    }
    [SerializeField] private CombinationEvent[] CombinationsEvents;

    [Serializable]
    public struct InputFieldsWrap {
        public List<GameObject> InputField;
    }

    /// <summary>
    /// Depends on InputFieldIndex, so changing that index switches which field group every field
    /// helper acts on.
    /// </summary>
    private List<GameObject> InputFields => StagedInputFields[InputFieldIndex].InputField;

    protected void Start() {

        // The identifier built here is what SimonSays later adds to the completed-task list.
        if(LocationManager.Instance) {
            EVENT_IDENTIFIER = LocationManager.Instance.LocationPrefix
                .Combine("Event_PhoneMinigame", '_');
        }

        // Hides the player characters and HUD and turns off the player controller while the
        // minigame runs.
        if (GameManager.Instance) {
            if (BonnieController.Instance) {
                BonnieController.Instance.enabled = false;
            }
            GameManager.Instance.Oswald.gameObject.SetActive(false);
            GameManager.Instance.SpringBonnie.gameObject.SetActive(false);
            GameManager.Instance.DisableHUD();
        }
        PlayerInputReady = false;
        // Hides the first stage's fields before the coroutine starts; the coroutine runs
        // synchronously up to its first wait.
        ClearInputFields(false);
        StartCoroutine(SimonSays());
        Attempts = 0;
        ImageTimer.fillAmount = 1;
        ImageTimer.gameObject.SetActive(false);
    }
    #region NEIGHBORS
    /// <summary>
    /// The four neighbor lookups find the dial button whose name is the digit, read its
    /// NeighborNode link in one direction, and parse that neighbor's name back into a digit. They
    /// return false with -1 when the button, the component or the link is missing. Button names
    /// must be integers, or int.Parse throws.
    /// </summary>
    protected bool HasTopNeighbor(int currentValue, out int neighborValue) {
        neighborValue = -1;
        GameObject currentButton = DialButtons.Find(obj => obj.name.Equals(currentValue.ToString()));
        if (currentButton != default) {
            NeighborNode nn = currentButton.GetComponent<NeighborNode>();
            if (nn != default && nn.neighbors.Top) {
                neighborValue = int.Parse(nn.neighbors.Top.name);
                return true;
            }
        }
        return false;
    }
    protected bool HasBottomNeighbor(int currentValue, out int neighborValue) {
        neighborValue = -1;
        GameObject currentButton = DialButtons.Find(obj => obj.name.Equals(currentValue.ToString()));
        if (currentButton != default) {
            NeighborNode nn = currentButton.GetComponent<NeighborNode>();
            if (nn != default && nn.neighbors.Bottom) {
                neighborValue = int.Parse(nn.neighbors.Bottom.name);
                return true;
            }
        }
        return false;
    }
    protected bool HasLeftNeighbor(int currentValue, out int neighborValue) {
        neighborValue = -1;
        GameObject currentButton = DialButtons.Find(obj => obj.name.Equals(currentValue.ToString()));
        if (currentButton != default) {
            NeighborNode nn = currentButton.GetComponent<NeighborNode>();
            if (nn != default && nn.neighbors.Left) {
                neighborValue = int.Parse(nn.neighbors.Left.name);
                return true;
            }
        }
        return false;
    }
    protected bool HasRightNeighbor(int currentValue, out int neighborValue) {
        neighborValue = -1;
        GameObject currentButton = DialButtons.Find(obj => obj.name.Equals(currentValue.ToString()));
        if (currentButton != default) {
            NeighborNode nn = currentButton.GetComponent<NeighborNode>();
            if (nn != default && nn.neighbors.Right) {
                neighborValue = int.Parse(nn.neighbors.Right.name);
                return true;
            }
        }
        return false;
    }
    #endregion
    protected override void OnEnable() {
        base.OnEnable();
    }
    /// <summary>
    /// Hides the HUD again when the minigame is disabled or destroyed.
    /// </summary>
    protected override void OnDisable() {
        base.OnDisable();
        if (GameManager.Instance) {
            GameManager.Instance.HUD.SetActive(false);
        }
    }
    protected override void OnDestroy() {
        base.OnDestroy();
        if (GameManager.Instance) {
            GameManager.Instance.HUD.SetActive(false);
        }
    }
    public override int Priority => 9000;
    public override bool DefaultInputConsumption => true;

    #region GameObjUpdates
    public void HideAllButtons() {
        MaskSelector.position = OutsidePoint.position;
    }
    /// <summary>
    /// With setEnable false, it blanks and hides every field in the current group; with true, it
    /// blanks and shows them.
    /// </summary>
    public void ClearInputFields(bool setEnable = true) {
        foreach (var inputField in InputFields) {
            inputField.GetComponent<TMP_Text>().text = "";
            inputField.SetActive(setEnable);
        }
    }
    public void SetTextInputField(int index, string text) {
        InputFields[index].GetComponent<TMP_Text>().text = text;
    }
    /// <summary>
    /// Shows the first count fields and hides the rest; for example, count 3 on five fields shows
    /// indices 0 to 2.
    /// </summary>
    public void EnableInputFields(int count) {
        for (int i = 0; i < InputFields.Count; i++) {
            InputFields[i].SetActive(i < count);
        }
    }
    public void DisableAllFields() {
        EnableInputFields(0);
    }
    /// <summary>
    /// The highlight is shown by moving the shared mask to the button; HideAllButtons parks that
    /// mask at OutsidePoint.
    /// </summary>
    public void HighlightButton(int number) {
        CurrentHighlight = number;
        var currentButton = DialButtons.Find(obj => obj.name.Equals(number.ToString()));
        if (currentButton != default) {
            MaskSelector.position = currentButton.transform.position;
        }
    }
    public void DisableButton(int number) {
    }
    #endregion
    bool IsOnJumpscare;
    public void OnJumpscareStarted() {
        IsOnJumpscare = true;
    }
    public void OnJumpscareDone() {
        IsOnJumpscare = false;
    }

    IEnumerator SimonSays() {
        DisableAllFields(); HideAllButtons();
        // Initial pause before the first sequence is shown.
        yield return new WaitForSeconds(5);

        // Go Through all Combinations Data
        do {
            
            // Clear Input Field
            ClearInputFields(false);

            // Next Input Field will be the Current Combination Data to Clear
            InputFieldIndex = LevelCombinationDataIndex;

            // Clear the Current Combination Field
            ClearInputFields(true);

            // Generate Random
            PlayerCombination = new PhoneNumberCombination(CombinationsData[LevelCombinationDataIndex].CombinationsCount);
            // Only as many fields as the stage's digit count stay visible, even if the group holds
            // more.
            EnableInputFields(PlayerCombination.NeededCombination.Length);


            yield return SimonShowNumbers();

            // All Ready, Player's Turn for Input
            yield return new WaitForSeconds(1);
            // This returns when all digits are entered, the timer runs out or the minigame is
            // skipped; a timeout leaves the entry partial, which then fails the match below.
            yield return WaitForPlayerInput();

            // Check if the Player got it correct before Progressing to the Next Input Field Index
            var combEvt = CombinationsEvents.Where(cEvt => cEvt.combination != null && cEvt.combination.Length == PlayerCombination.NeededCombination.Length && PlayerCombination.IsCombinationMatched(cEvt.combination)).SingleOrDefault();
            if (combEvt.combination != null){
                combEvt.onCombinationMatched?.Invoke();
            }

            // A failure keeps LevelCombinationDataIndex, so the same stage is replayed with a
            // freshly generated sequence.
            if (PlayerCombination.IsCombinationMatched()) {
                LevelCombinationDataIndex++;
            }
            else {
                // The checks use Attempts before the increment. With MaxAttempts 3, the first
                // failure fires OnFirstAttemptConsumed and the fourth fires
                // OnBadAmountAttemptConsumed; later failures fire neither.
                if (Attempts < 1) {
                    OnJumpscareStarted();
                    OnFirstAttemptConsumed?.Invoke();
                }                
                if (Attempts == MaxAttempts) {
                    OnJumpscareStarted();
                    OnBadAmountAttemptConsumed?.Invoke();
                }
                Attempts++;
            }

            // If a jumpscare was started, the loop holds until OnJumpscareDone clears the flag;
            // those calls come from outside this coroutine.
            if (IsOnJumpscare) {
                yield return new WaitUntil(() => !IsOnJumpscare);
            }

            yield return new WaitForSeconds(1);
            yield return new WaitForEndOfFrame();

        } while (LevelCombinationDataIndex < CombinationsData.Length && !SkipMinigame);

        // The achievement needs every stage to be passed without a single failure.
        if (Attempts < 1) {
            AchievementHook.SetAchievementAcquired("Quick Memory", 1);
        }

        // Update save tags
        GameSave.Current.TasksCompleted.Add(EVENT_IDENTIFIER);
        QuestObjectiveExporter.TryAddToList(JumpStateDebug.PopulateType.TasksCompleted, EVENT_IDENTIFIER);

        ActiveMinigameSuccess = true;
        EndMinigame();
    }

    protected void SkipMinigameNow() {
        Attempts = 100;
    }
    [SerializeField] float ShowNumberIntervals = 0.5f;
    IEnumerator SimonShowNumbers() {
        int showNumberIndex = 0;
        // During playback, the shared emission renderer is tinted magenta, and that tint is copied
        // into each panel flash; the original color is restored afterwards.
        var cachedColor = ButtonEmissionRenderer.color;
        ButtonEmissionRenderer.color = Color.magenta;
        // The do-while shows at least the first digit. Each digit waits one interval, then blinks
        // for a quarter of it; with the default 0.5 s, that is 0.5 s of wait plus 0.125 s of blink
        // per digit.
        do {
            yield return new WaitForSeconds(ShowNumberIntervals);
            var showNumber = DialButtons.Find(obj => obj.name.Equals(PlayerCombination.NeededCombination[showNumberIndex].ToString()));
            if (showNumber != default) {
                yield return BlinkObjectWithPanel(showNumber, ShowNumberIntervals * 0.25f);
            }
            showNumberIndex++;
        } while (showNumberIndex < PlayerCombination.NeededCombination.Length && !SkipMinigame);
        ButtonEmissionRenderer.color = cachedColor;
        yield return null;
    }
    IEnumerator BlinkObject(GameObject obj, float duration = 0.5f) {
        MaskSelector.position = obj.transform.position;
        if (int.TryParse(obj.name, out int result)) {
            DialSFXs[result]?.PlayAudio();
        }
        yield return new WaitForSeconds(duration);
        MaskSelector.position = OutsidePoint.position;
    }
    /// <summary>
    /// Button names double as indices into DialSFXs and ButtonPanelEmissives, so those arrays need
    /// an entry for every digit used.
    /// </summary>
    IEnumerator BlinkObjectWithPanel(GameObject obj, float duration = 0.5f) {
        MaskSelector.position = obj.transform.position;
        if (int.TryParse(obj.name, out int result)) {
            DialSFXs[result]?.PlayAudio();
            ButtonPanelEmissives[result].color = new Color() {
                r = ButtonEmissionRenderer.color.r,
                g = ButtonEmissionRenderer.color.g, 
                b = ButtonEmissionRenderer.color.b, 
                a = 0.25f
            };
            // Cancelling first stops any fade still running on that panel, so the new flash starts
            // from alpha 0.25 instead of competing with an older tween.
            LeanTween.cancel(ButtonPanelEmissives[result].gameObject);
            LeanTween.alpha(ButtonPanelEmissives[result].gameObject, 0, duration);
        }
        yield return new WaitForSeconds(duration);
        MaskSelector.position = OutsidePoint.position;
    }

    [SerializeField] float PlayerInputAllowableTime = 10;

    [SerializeField] int CurrentTargetNumber = 5;
    [SerializeField] int MaxAttempts = 3;

    [SerializeField] UnityEvent OnFirstAttemptConsumed;
    [SerializeField] UnityEvent OnBadAmountAttemptConsumed;
    [SerializeField] UnityEvent OnDialButtonPressed; 
    PhoneNumberCombination PlayerCombination;

    IEnumerator WaitForPlayerInput() {
        HideAllButtons();
        PlayerInputReady = true;

        // Restores the highlight to the last button hovered, which HoverDialButton records even
        // while input is closed.
        HoverDialButton(tempTarget);
        Timer allowedTime = new Timer(PlayerInputAllowableTime, 1);

        ImageTimer.fillAmount = 1;
        ImageTimer.gameObject.SetActive(true);

        // Clears any stick direction held over from the playback phase so the highlight doesn't
        // jump as soon as the turn begins.
        moveInput = Vector2.zero;
        // The loop runs only while Run returns true, so Timer decides when time is up.
        while (!PlayerCombination.IsInputFilled
            && allowedTime.Run()
            && !SkipMinigame
            ) {
            PlayerInputReady = true;
            // The fill shrinks as normalizedElapsed grows; for example, 0.4 gives a fill of 0.6.
            ImageTimer.fillAmount = 1-allowedTime.normalizedElapsed;
            yield return new WaitForEndOfFrame();
        }
        moveInput = Vector2.zero;
        ImageTimer.fillAmount = 0;
        HideAllButtons();


        PlayerInputReady = false;

    }

    #region INPUT
    /// <summary>
    /// Stick or key movement takes over from the mouse, and expiring MoveCooldown lets Update act
    /// on the new direction. A cancel clears the direction even when input is closed, so a released
    /// stick does not keep moving the highlight.
    /// </summary>
    public override bool OnMoveInput(InputAction.CallbackContext ctx) {
        if (PlayerInputReady) {
            if (ctx.started || ctx.performed) {
                mouseIsActive = false;
                MoveCooldown.Expire();
                moveInput = ctx.ReadValue<Vector2>();
                return true;
            }
        }
        if (ctx.canceled) {
            moveInput = Vector2.zero;
        }
        return DefaultInputConsumption;
    }
    public override bool OnInteractInput(InputAction.CallbackContext ctx) {
        return OnSelectInput(ctx);
    }
    public override bool OnRunInput(InputAction.CallbackContext ctx) {
        return OnSelectInput(ctx);
    }
    public override bool OnSelectInput(InputAction.CallbackContext ctx) {
        // Only the press edge of a button counts, so holding a button enters one digit.
        if (ctx.started && PlayerInputReady && ctx.ReadValueAsButton()) {

            PressDialButton(CurrentTargetNumber);

            return true;
        }
        return DefaultInputConsumption;
    }
    #endregion

    private Vector2 moveInput = Vector2.zero;
    private Timer MoveCooldown = new Timer(0.25f, 1);

    /// <summary>
    /// Closing the gate here means a second press in the same frame is ignored until the wait loop
    /// reopens it.
    /// </summary>
    public void PressDialButton(int targetNumber) {
        if (!PlayerInputReady) { return; }
        PlayerInputReady = false;
        
        PlayerCombination.TryInputCombination(targetNumber);
        // After a successful input, InputCount is one past the slot just filled; for example, the
        // third digit writes field 2.
        SetTextInputField(PlayerCombination.InputCount-1, targetNumber.ToString());
        OnDialButtonPressed?.Invoke();
        
        // Play Sprite Anim
        AnimatedButton.SetFrameAndStop(AssignedFrame[targetNumber]);
        // The timing is unscaled, so the button frame resets after 0.1 s even if time scale is
        // changed.
        this.InvokeDelayedUnscaled(0.1f, () => {
            AnimatedButton.SetFrameAndStop(10);
        });

        // Sfx Play
        if(targetNumber >= 0 && targetNumber < DialSFXs.Length) {
            DialSFXs[targetNumber]?.PlayAudio();
        }

        // Sprite Renderer Fade
        ButtonPanelEmissives[targetNumber].color = new Color() {
            r = ButtonEmissionRenderer.color.r,
            g = ButtonEmissionRenderer.color.g,
            b = ButtonEmissionRenderer.color.b,
            a = 0.25f
        };
        LeanTween.cancel(ButtonPanelEmissives[targetNumber].gameObject);
        LeanTween.alpha(ButtonPanelEmissives[targetNumber].gameObject, 0, 0.25f);

    }
    int tempTarget = 5;
    public void HoverDialButton(int targetNumber) {
        tempTarget = targetNumber;
        if (!PlayerInputReady) { return; }
        PlayerInputReady = false;

        DisableButton(CurrentTargetNumber);
        CurrentTargetNumber = targetNumber;
        HighlightButton(CurrentTargetNumber);
    }


    void Update() {
        // Moves happen only when Run returns false and a direction is held; Reset then restarts
        // the cooldown, so holding the stick steps one button per cooldown period.
        if (!MoveCooldown.Run() && moveInput != Vector2.zero) {
            var absX = Mathf.Abs(moveInput.x);
            var absY = Mathf.Abs(moveInput.y);
            // The larger axis wins; equal magnitudes, such as a pure diagonal, move nothing but
            // still restart the cooldown.
            if (absX > absY) {
                if (moveInput.x > 0
                  && HasRightNeighbor(CurrentTargetNumber, out int neighborValue)) {
                    DisableButton(CurrentTargetNumber);
                    CurrentTargetNumber = neighborValue;
                    HighlightButton(CurrentTargetNumber);
                }
                else if (moveInput.x < 0
                      && HasLeftNeighbor(CurrentTargetNumber, out neighborValue)) {
                    DisableButton(CurrentTargetNumber);
                    CurrentTargetNumber = neighborValue;
                    HighlightButton(CurrentTargetNumber);
                }
            }
            else if (absY > absX) {
                if (moveInput.y > 0
                  && HasTopNeighbor(CurrentTargetNumber, out int neighborValue)) {
                    DisableButton(CurrentTargetNumber);
                    CurrentTargetNumber = neighborValue;
                    HighlightButton(CurrentTargetNumber);
                }
                else if (moveInput.y < 0
                      && HasBottomNeighbor(CurrentTargetNumber, out neighborValue)) {
                    DisableButton(CurrentTargetNumber);
                    CurrentTargetNumber = neighborValue;
                    HighlightButton(CurrentTargetNumber);
                }
            }
            MoveCooldown.Reset();
        }
        // Mouse hovering only targets hits with an IClickable component and a numeric name that
        // differ from the current highlight.
        if (mouseIsActive) {
            Physics.Raycast(Camera.main.ScreenPointToRay(Mouse.current.position.ReadValue()), out RaycastHit hitInfo);
            var clickTransform = hitInfo.transform;
            if (clickTransform != default && clickTransform != null) {
                if (clickTransform.GetComponent<IClickable>() != default 
                    && int.TryParse(clickTransform.name, out int number)
                    && number != CurrentHighlight) {
                    HoverDialButton(number);
                }
            }
        }
        // Clicks are polled every frame, whether or not it is the player's turn; PressDialButton's
        // gate rejects them outside the input phase.
        if (Mouse.current.leftButton.wasPressedThisFrame) {
            OnMouseClick();
        }
    }

    private Vector2 pospos => Mouse.current.position.ReadValue();

    public void OnMouseClick() {
        Physics.Raycast(Camera.main.ScreenPointToRay(Mouse.current.position.ReadValue()), out RaycastHit hitInfo);
        var clickTransform = hitInfo.transform;
        if (clickTransform != default && clickTransform != null) {
            // A click on a numeric IClickable button presses that digit directly, without hovering
            // it first.
            if (clickTransform.GetComponent<IClickable>() != default && int.TryParse(clickTransform.name, out int number)) {
                PressDialButton(number);
            }
        }
        // Any click, on a button or not, switches highlighting back to mouse hover.
        mouseIsActive = true;
    }
    public GameObject GameOverObject;
    private bool mouseIsActive = false;

    public Vector3 mousePosition = new Vector3();

    public void OnMousePositionUpdate(InputAction.CallbackContext context) {
        mouseIsActive = true;
        mousePosition = context.ReadValue<Vector3>();
    }
}
