/*
 * Drives an on-screen phone that runs in its own additively loaded scene. OpenPhone freezes the
 * game, locks movement and loads that scene; the instance's OnEnable places the phone and switches
 * to dialing once no tutorial screen is shown; _ClosePhone undoes those steps and unloads the
 * scene. Player input arrives through the overridden input callbacks and mouse raycasts and is
 * turned into moves over a PhoneMode state machine that the handlers read and write. Digits
 * collect in a PhoneDialing buffer; StartCalling drains it, broadcasts the number through
 * PhoneNumberDialed and waits for outside code to report the call valid or ended. Contact browsing
 * runs as a coroutine that redraws a five-row list whenever Update changes the selected index.
 */
using LazyMagic.LazyClasses;
using RenveDor.Localization;
using MoreMountains.Feedbacks;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

/// <summary>
/// Runs as a singleton input listener; the static entry points below reach the live instance
/// through SingletonMB&lt;MechanicPhoneDialing&gt;.Instance and do nothing when no phone scene is
/// loaded.
/// </summary>
public class MechanicPhoneDialing: SingletonInputListener<MechanicPhoneDialing>
{
    /// <summary>
    /// Static, so listeners stay registered across loads and unloads of the phone scene until
    /// removed; PhoneOpened fires when the mode first becomes Dialing, PhoneClosed inside the
    /// delayed part of _ClosePhone.
    /// </summary>
    public static UnityEvent PhoneOpened = new UnityEvent();
    public static UnityEvent PhoneClosed = new UnityEvent();
    /// <summary>
    /// Raised with the dialed digits once the ringing wait ends without a hang-up; a listener that
    /// accepts the number must call NumberReceivedValid before the invoke returns, because
    /// TryCheckNumberReceivedInvalid runs right after it.
    /// </summary>
    public static UnityEvent<string> PhoneNumberDialed = new UnityEvent<string>();

    [SerializeField]
    private PhoneDirectory _NumbersData;
    [SerializeField]
    private GameObject RelatedObj;
    [SerializeField]
    private GameObject CameraPreview;
    [SerializeField]
    private GameObject[] ContactInfos;
    [SerializeField]
    private GameObject NumberEmission;
    // When putting in this number, the "Who You Gonna Call?" achievement is awarded.
    public const string NUMBER_TO_CALL_FOR_ACHIEVEMENT = "911";

    /// <summary>
    /// Noise amount passed to NoiseSystem on each call press, whether or not a call starts.
    /// </summary>
    public const int PHONE_DIALING_NOISE = 50;

    [SerializeField]
    private LayerMask LayerMaskToTrack;

    /// <summary>
    /// Set by OpenPhone while the scene load is pending and cleared in OnEnable of the loaded
    /// instance, so repeated OpenPhone calls during loading do not start a second load.
    /// </summary>
    private static bool _IsOpeningPhone = false;

    /// <summary>
    /// Current phone state; while it is None the dial, contact and close handlers do nothing, until
    /// OnEnable's delayed step switches to Dialing.
    /// </summary>
    private PhoneMode Mode = PhoneMode.None;

    [SerializeField]
    private PhoneDirectoryEvent InternalPhoneDirectory;
    /// <summary>
    /// Keyed by the item name passed to DoJumpscare; a name with no entry only stops the phone.
    /// </summary>
    [SerializeField]
    private SerializableDictionary<string, UnityEvent> JumpscareEvents;
    [SerializeField]
    private GameObject Tutorial;
    [SerializeField]
    private GameObject ContactScreen;
    [SerializeField]
    private GameObject ContactsLabel;
    [SerializeField]
    private GameObject CallLabel;
    [SerializeField]
    private MixedAudioPlayer OpenCloseSFX;
    [SerializeField]
    private MixedAudioPlayer ArrowNavigateSFX;
    [SerializeField]
    private MixedAudioPlayer WrongNumberSFX;
    [SerializeField]
    private MixedAudioPlayer CorrectNumberSFX;

    [SerializeField]
    private TextMeshPro PhoneStatusLabel;

    [SerializeField]
    private TextMeshPro PhoneDialField;

    [SerializeField]
    private GameObject CallButton;
    [SerializeField]
    private GameObject MenuButton;
    [SerializeField]
    private GameObject EndCallButton;

    [SerializeField]
    private List<GameObject> DialButtons;
    /// <summary>
    /// Digit of the button the keyboard or pad cursor sits on; buttons are found by a GameObject
    /// name equal to this number, so the cursor starts on the button named 5.
    /// </summary>
    private int CurrentTargetNumber = 5;
    [SerializeField]
    private SpriteRenderer ButtonEmissionRenderer;
    [SerializeField]
    private SpriteRenderer[] ButtonPanelEmissives;
    [SerializeField]
    private Transform MaskSelector;
    [SerializeField]
    private Transform OutsidePoint;

    /// <summary>
    /// Index into the name-sorted contact array; Update moves it by one and UsePhoneContact clamps
    /// it and redraws when it changes.
    /// </summary>
    int selectedPhoneContact = 0;
    /// <summary>
    /// Last highlighted digit, compared against the hovered button so mouse hovering does not
    /// re-highlight and replay the navigate sound every frame.
    /// </summary>
    int CurrentHighlight = 0;

    [SerializeField]
    private MixedAudioPlayer[] DialSFXs;

    [SerializeField]
    private VFXPlayer AnimatedButton;
    [SerializeField]
    private int[] AssignedFrame;

    int LevelCombinationDataIndex = 0;
    int InputFieldIndex = 0;

    /// <summary>
    /// Reset on open and on each digit pushed or popped, and expired by CallNumber.
    /// </summary>
    LazyMagic.LazyClasses.Timer DelayToCall = new LazyMagic.LazyClasses.Timer(3);

    /// <summary>
    /// Created fresh in OnEnable, so digits never survive a close and reopen.
    /// </summary>
    PhoneDialing PlayerCombination;
    [SerializeField]
    private UnityEvent OnDialButtonPressed;
    [SerializeField]
    private UnityEvent _OnContactsChanged;

    /// <summary>
    /// False until a quarter second of real time after OnEnable and again after OnDisable; each
    /// input callback here returns false while it is false, leaving the input unconsumed.
    /// </summary>
    private bool _AllowInput;

    /// <summary>
    /// Finds the button whose name is the current digit and reads its NeighborNode's top link. The
    /// linked object's name goes through int.Parse, so neighbor objects must be named with digits
    /// or a FormatException is thrown. Returns false with -1 when the button, the node or the link
    /// is missing; the three methods below do the same for the other directions.
    /// </summary>
    protected bool HasTopNeighbor(int currentValue, out int neighborValue)
    {
        neighborValue = -1;

        GameObject target = DialButtons.Find(obj => obj.name.Equals(currentValue.ToString()));
        if (target)
        {
            NeighborNode node = target.GetComponent<NeighborNode>();
            if (node && node.neighbors.Top)
            {
                neighborValue = int.Parse(node.neighbors.Top.name);
                return true;
            }
        }
        return false;
    }
    protected bool HasBottomNeighbor(int currentValue, out int neighborValue)
    {
        neighborValue = -1;

        GameObject target = DialButtons.Find(obj => obj.name.Equals(currentValue.ToString()));
        if (target)
        {
            NeighborNode node = target.GetComponent<NeighborNode>();
            if (node && node.neighbors.Bottom)
            {
                neighborValue = int.Parse(node.neighbors.Bottom.name);
                return true;
            }
        }
        return false;
    }
    protected bool HasLeftNeighbor(int currentValue, out int neighborValue)
    {
        neighborValue = -1;

        GameObject target = DialButtons.Find(obj => obj.name.Equals(currentValue.ToString()));
        if (target)
        {
            NeighborNode node = target.GetComponent<NeighborNode>();
            if (node && node.neighbors.Left)
            {
                neighborValue = int.Parse(node.neighbors.Left.name);
                return true;
            }
        }
        return false;
    }
    protected bool HasRightNeighbor(int currentValue, out int neighborValue)
    {
        neighborValue = -1;

        GameObject target = DialButtons.Find(obj => obj.name.Equals(currentValue.ToString()));
        if (target)
        {
            NeighborNode node = target.GetComponent<NeighborNode>();
            if (node && node.neighbors.Right)
            {
                neighborValue = int.Parse(node.neighbors.Right.name);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Waits until a LocationManager exists, then snaps the phone root to the visible room's
    /// position.
    /// </summary>
    protected virtual void AdjustPosition()
    {
        this.InvokeDelayed(new WaitUntil(() =>
        {
            return SingletonMB<LocationManager>.Instance;
        }), () =>
        {
            RelatedObj.transform.position = SingletonMB<LocationManager>.Instance.VisibleRoom.transform.position;
        });
    }

    /// <summary>
    /// Runs when the loaded phone scene's object becomes active. The open flag is cleared first so
    /// OpenPhone works again, a fresh digit buffer is built on the dial field, and the mode stays
    /// None until the tutorial wait finishes, so dial and contact input is ignored meanwhile.
    /// </summary>
    protected override void OnEnable()
    {
        _IsOpeningPhone = false;

        base.OnEnable();

        PlayerCombination = new PhoneDialing(PhoneDialField);
        if (ContactInfos != null && ContactInfos.Length > 0)
        {
            foreach (GameObject contact in ContactInfos)
            {
                contact?.SetActive(false);
            }
        }
        DelayToCall.Reset();
        
        // Places the phone at the visible room tracker's DeltaPosition lifted by 0.1 units on Y,
        // once both the manager and its room exist.
        this.InvokeDelayed(new WaitUntil(() =>
        {
            return SingletonMB<LocationManager>.Instance && SingletonMB<LocationManager>.Instance.VisibleRoom;
        }), () =>
        {
            RelatedObj.transform.position = SingletonMB<LocationManager>.Instance.VisibleRoom.Tracker.DeltaPosition + Vector3.up * 0.1f;

        });

        Mode = PhoneMode.None;
        // Outside a flashlight transition the adventure controller is stopped; during one, pending
        // move input and the character's velocity are cleared instead.
        if (SingletonMB<GameManager>.Instance)
        {
            if (!SingletonMB<GameManager>.Instance.Oswald.IsOnFlashlightTransition)
            {
                AdventurePC.Instance?.Stop();
            }
            else if (SingletonMB<GameManager>.Instance)
            {
                SingletonMB<PlayerController>.Instance?.ClearMoveInput();
                SingletonMB<GameManager>.Instance.Oswald.ClearVelocity();
            }
        }

        // Dialing starts only after any one-time tutorial screen has gone, and PhoneOpened is
        // raised at that same moment.
        this.InvokeDelayed(new WaitUntil(() =>
        {
            return !SingletonMB<TutorialOneTimeScreen>.Instance;
        }), () =>
        {
            Mode = PhoneMode.Dialing;
            PhoneOpened?.Invoke();
        });

        OpenCloseSFX.PlayAudio();

        // Input opens after 0.25 s of real time, so presses arriving in the first quarter second
        // are not acted on.
        this.InvokeDelayed(new WaitForSecondsRealtime(0.25f), () =>
        {
            _AllowInput = true;
        });
    }

    /// <summary>
    /// Blocks input as soon as the object is disabled, before the scene finishes unloading.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();

        _AllowInput = false;
    }

    /// <summary>
    /// Hides the selection mask by parking it on OutsidePoint rather than disabling it.
    /// </summary>
    public void HideAllButtons()
    {
        MaskSelector.position = OutsidePoint.position;
    }
    /// <summary>
    /// Plays the navigate sound, records the digit in CurrentHighlight and moves the mask onto the
    /// button of that name; an unknown digit leaves the mask in place but still plays the sound and
    /// updates the record.
    /// </summary>
    public void HighlightButton(int number)
    {
        ArrowNavigateSFX.PlayAudio();

        CurrentHighlight = number;
        GameObject target = DialButtons.Find(obj => obj.name.Equals(number.ToString()));
        if (target)
        {
            MaskSelector.position = target.transform.position;
        }
    }
    public void DisableButton(int number)
    {
    }
    /// <summary>
    /// Coroutine that puts the mask on a button for duration seconds of real time, then parks it.
    /// When the button name parses as a number it plays that digit's dial sound, using the number
    /// directly as a DialSFXs index.
    /// </summary>
    private IEnumerator BlinkObject(GameObject obj, float duration = 0.5f)
    {
        MaskSelector.position = obj.transform.position;
        if (int.TryParse(obj.name, out int value))
        {
            DialSFXs[value]?.PlayAudio();
        }
        yield return new WaitForSecondsRealtime(duration);

        MaskSelector.position = OutsidePoint.position;
    }
    /// <summary>
    /// Same as BlinkObject, but also lights that digit's panel emissive in the button emission
    /// color at 0.25 alpha and fades it to zero over the same duration.
    /// </summary>
    private IEnumerator BlinkObjectWithPanel(GameObject obj, float duration = 0.5f)
    {
        MaskSelector.position = obj.transform.position;
        if (int.TryParse(obj.name, out int value))
        {
            DialSFXs[value]?.PlayAudio();
            ButtonPanelEmissives[value].color = new Color()
            {
                r = ButtonEmissionRenderer.color.r,
                g = ButtonEmissionRenderer.color.g,
                b = ButtonEmissionRenderer.color.b,
                a = 0.25f,
            };

            // Cancelling first keeps an earlier fade on the same panel from running alongside the
            // new one.
            LeanTween.cancel(ButtonPanelEmissives[value].gameObject);
            LeanTween.alpha(ButtonPanelEmissives[value].gameObject, 0, duration).setIgnoreTimeScale(true);
        }
        yield return new WaitForSecondsRealtime(duration);

        MaskSelector.position = OutsidePoint.position;
    }
    private Vector2 moveInput = Vector2.zero;
    /// <summary>
    /// Spaces repeated moves of a held direction by 0.25; OnMoveInput expires it on each fresh
    /// press so the first step is handled on the next Update.
    /// </summary>
    private LazyMagic.LazyClasses.Timer MoveCooldown = new LazyMagic.LazyClasses.Timer(0.25f);

    public override int Priority => 200000;
    /// <summary>
    /// Input is consumed while the phone is open unless a text box is showing, in which case it
    /// passes through.
    /// </summary>
    public override bool DefaultInputConsumption => !HasActiveTextBox;
    private bool HasActiveTextBox => SingletonMB<TextBox>.Instance && SingletonMB<TextBox>.Instance.IsInView;

    private bool IsCalling => Mode == PhoneMode.Calling;
    private bool IsDialing => Mode == PhoneMode.Dialing;
    private bool IsContactScrolling => Mode == PhoneMode.Contacts;

    /// <summary>
    /// Stores the stick or key vector only on a started phase in Dialing or Contacts mode and
    /// switches away from mouse hovering; Update then acts on it. A canceled phase clears the
    /// vector in any mode, which stops repeated steps once the direction is released.
    /// </summary>
    public override bool OnMoveInput(InputAction.CallbackContext ctx)
    {
        if (HasActiveTextBox || !_AllowInput)
        {
            return false;
        }

        if (IsDialing || IsContactScrolling)
        {
            if (ctx.started)
            {
                mouseIsActive = false;
                MoveCooldown.Expire();
                moveInput = ctx.ReadValue<Vector2>();
                return true;
            }
        }
        
        if (ctx.canceled)
        {
            moveInput = Vector2.zero;
        }

        return DefaultInputConsumption;
    }
    /// <summary>
    /// Consumes this input without acting on it while the phone accepts input.
    /// </summary>
    public override bool OnMinigameRNorthInput(InputAction.CallbackContext ctx)
    {
        if (HasActiveTextBox || !_AllowInput)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Toggles between dial pad and contacts on press.
    /// </summary>
    public override bool OnTabPreviousInput(InputAction.CallbackContext ctx)
    {
        if (HasActiveTextBox || !_AllowInput)
        {
            return false;
        }

        if (ctx.started)
        {
            HandleToggleMenuInput();
        }

        return true;
    }
    /// <summary>
    /// Deletes the last digit on press.
    /// </summary>
    public override bool OnTabNextInput(InputAction.CallbackContext ctx)
    {
        if (HasActiveTextBox || !_AllowInput)
        {
            return false;
        }

        if (ctx.started)
        {
            HandlePopNumberInput();
        }

        return true;
    }
    /// <summary>
    /// Backs out of contacts or a failed call, or closes the phone from the dial pad.
    /// </summary>
    public override bool OnCancelInput(InputAction.CallbackContext ctx)
    {
        if (HasActiveTextBox || !_AllowInput)
        {
            return false;
        }

        if (ctx.started)
        {
            HandleClosePhoneInput();
        }

        return true;
    }
    /// <summary>
    /// Presses the highlighted digit or calls the highlighted contact; phases other than started
    /// fall back to DefaultInputConsumption.
    /// </summary>
    public override bool OnInteractInput(InputAction.CallbackContext ctx)
    {
        if (HasActiveTextBox || !_AllowInput)
        {
            return false;
        }

        if (ctx.started)
        {
            HandleSelectInput();
            return true;
        }

        return DefaultInputConsumption;
    }

    /// <summary>
    /// Starts a call on press and adds phone noise.
    /// </summary>
    public override bool OnPhoneCallInput(InputAction.CallbackContext ctx)
    {
        if (HasActiveTextBox || !_AllowInput)
        {
            return false;
        }

        if (ctx.started)
        {
            HandleCallInput();
            return true;
        }

        return DefaultInputConsumption;
    }

    /// <summary>
    /// Starts the contacts coroutine only from a mode other than Contacts or None, so an open list
    /// is not started a second time.
    /// </summary>
    public void OpenContacts()
    {
        if (!(Mode == PhoneMode.Contacts || Mode == PhoneMode.None))
        {
            StartCoroutine(UsePhoneContact());
        }
    }
    /// <summary>
    /// Only sets the mode; the running UsePhoneContact loop sees Calling, closes the list and dials
    /// the selected contact's number.
    /// </summary>
    public void CallSelectedContact()
    {
        Mode = PhoneMode.Calling;
    }

    /// <summary>
    /// From the dial pad with at least one digit it starts a call; from the contact list it calls
    /// the selected contact; other modes do nothing.
    /// </summary>
    public void CallNumber()
    {
        if (Mode == PhoneMode.Dialing && PlayerCombination.InputCount > 0)
        {
            DelayToCall.Expire();
            StartCoroutine(StartCalling());
        }
        else
        {
            if (Mode == PhoneMode.Contacts)
            {
                CallSelectedContact();
            }
        }
    }
    /// <summary>
    /// Dialing opens contacts, and Contacts returns to Dialing, which ends the contact loop; other
    /// modes are left unchanged.
    /// </summary>
    public void ToggleMenu()
    {
        if (Mode == PhoneMode.Dialing)
        {
            OpenContacts();
        }
        else
        {
            if (Mode == PhoneMode.Contacts)
            {
                Mode = PhoneMode.Dialing;
            }
        }
    }
    /// <summary>
    /// Acts only while ringing. The ringing loop then stops without raising PhoneNumberDialed, and
    /// StartCalling goes on to CallingEnd_InvalidNumber and the wrong-number loop.
    /// </summary>
    public void EndCall()
    {
        if (Mode == PhoneMode.Calling)
        {
            Mode = PhoneMode.CallingEnd;
        }
    }
    /// <summary>
    /// Must be called while the mode is still Calling, that is, from a PhoneNumberDialed listener
    /// before the invoke returns; StartCalling then saves the number if it is real and new and
    /// waits for CallingEnd.
    /// </summary>
    public void NumberReceivedValid()
    {
        if (Mode == PhoneMode.Calling)
        {
            Mode = PhoneMode.CallingEnd_ValidNumber;
        }
    }
    /// <summary>
    /// Turns a call that no listener accepted into a failed one; StartCalling calls it right after
    /// raising PhoneNumberDialed.
    /// </summary>
    public void TryCheckNumberReceivedInvalid()
    {
        if (Mode == PhoneMode.Calling)
        {
            Mode = PhoneMode.CallingEnd_InvalidNumber;
            return;
        }
    }

    /// <summary>
    /// Ignored unless dialing. The mode is DialingBuffer while OnDialButtonPressed listeners run,
    /// so a listener that presses again is ignored. targetNumber must be a valid index into
    /// AssignedFrame and ButtonPanelEmissives; only the DialSFXs lookup is range-checked. A tenth
    /// digit is dropped by the buffer but still animates and sounds.
    /// </summary>
    public void PressDialButton(int targetNumber)
    {
        if (IsDialing)
        {
            PhoneStatusLabel.text = string.Empty;

            Mode = PhoneMode.DialingBuffer;
            OnDialButtonPressed?.Invoke();
            // Shows the pressed button's frame, then frame 10 after 0.1 s of real time.
            AnimatedButton.SetFrameAndStop(AssignedFrame[targetNumber]);

            PlayerCombination.PushNumber((byte)targetNumber);
            this.InvokeDelayedUnscaled(0.1f, () =>
            {
                AnimatedButton.SetFrameAndStop(10);
            });

            if (targetNumber < DialSFXs.Length && targetNumber >= 0)
            {
                DialSFXs[targetNumber]?.PlayAudio();
            }

            // Flashes the digit's panel at 0.25 alpha in the emission color and fades it out over
            // 0.25 s, ignoring time scale like the other timed steps here.
            ButtonPanelEmissives[targetNumber].color = new Color()
            {
                r = ButtonEmissionRenderer.color.r,
                g = ButtonEmissionRenderer.color.g,
                b = ButtonEmissionRenderer.color.b,
                a = 0.25f,
            };
            Mode = PhoneMode.Dialing;

            LeanTween.cancel(ButtonPanelEmissives[targetNumber].gameObject);
            LeanTween.alpha(ButtonPanelEmissives[targetNumber].gameObject, 0, 0.25f).setIgnoreTimeScale(true);

            DelayToCall.Reset();
        }
    }

    /// <summary>
    /// Used by mouse hover; ignored outside dialing, so hovering cannot move the cursor during
    /// calls or contacts.
    /// </summary>
    public void HoverDialButton(int targetNumber)
    {
        if (IsDialing)
        {
            DisableButton(CurrentTargetNumber);

            CurrentTargetNumber = targetNumber;
            HighlightButton(CurrentTargetNumber);
        }
    }

    /// <summary>
    /// Closes only from the dial pad with no text box showing, and reports whether it did.
    /// </summary>
    public bool AttemptClose()
    {
        if (IsDialing)
        {
            if (!HasActiveTextBox)
            {
                ClosePhone();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Plays the close sound, shows NumberEmission and sets the mode to None at once, which stops
    /// further phone input; the rest waits 0.1 s of real time. Those delayed steps restore input
    /// consumption, unfreeze the game, raise PhoneClosed, let the player move, apply the controller
    /// fallback, stop BonnieController's coroutines, unload this object's scene and make the
    /// current room's scene active again.
    /// </summary>
    protected virtual void _ClosePhone()
    {
        Debug.LogError("Close phone");
        OpenCloseSFX.PlayAudio();
        NumberEmission?.SetActive(true);
        Mode = PhoneMode.None;

        this.InvokeDelayedUnscaled(0.1f, () =>
        {
            OswaldControllerUtility.ToggleInputConsumptionState(true);
            GameManager.UnfreezeGame(true);

            PhoneClosed?.Invoke();

            SingletonMB<PlayerController>.Instance.ToggleForceCantMove(false);
            OswaldControllerUtility.ApplyFallback();

            SingletonMB<BonnieController>.Instance.StopAllCoroutines();

            // The unload is asynchronous, so the steps after it still run in this callback.
            SceneManager.UnloadSceneAsync(gameObject.scene);

            if (SingletonMB<LocationManager>.Instance && SingletonMB<LocationManager>.Instance.CurrentRoom)
            {
                SceneManager.SetActiveScene(SingletonMB<LocationManager>.Instance.CurrentRoom.gameObject.scene);
            }
            SpeedrunTimerMB.Instance.ChangeCheckpointsVisible(true);
        });
    }

    public static bool IsOpeningPhone { get => _IsOpeningPhone; }
    public static void ClosePhone()
    {
        SingletonMB<MechanicPhoneDialing>.Instance?._ClosePhone();
    }
    /// <summary>
    /// Loads the phone only when no instance exists and no load is pending. Input consumption, the
    /// game freeze and the movement lock are changed before the additive load starts, and
    /// _ClosePhone's delayed step reverses them.
    /// </summary>
    public static void OpenPhone()
    {
        if (!SingletonMB<MechanicPhoneDialing>.Instance)
        {
            if (!_IsOpeningPhone)
            {
                OswaldControllerUtility.ToggleInputConsumptionState(false);
                GameManager.FreezeGame(true);
                SingletonMB<BreathingSystem>.Instance?.ForceStopAndReset();

                _IsOpeningPhone = true;
                SingletonMB<PlayerController>.Instance.ToggleForceCantMove(true);

                SceneFader.LoadSceneAsync("Mechanic_PhoneDialing", LoadSceneMode.Additive);
            }
        }
    }
    /// <summary>
    /// Sets CallingEnd from any mode. This is what releases StartCalling's wait after a valid call,
    /// which EndCall cannot do because it acts only in Calling.
    /// </summary>
    protected virtual void _CallEnd()
    {
        Mode = PhoneMode.CallingEnd;
    }
    public static void CallEnd()
    {
        SingletonMB<MechanicPhoneDialing>.Instance?._CallEnd();
    }
    /// <summary>
    /// Fails a call only while it is still ringing.
    /// </summary>
    protected virtual void _CallInvalid()
    {
        if (IsCalling)
        {
            Mode = PhoneMode.CallingEnd_InvalidNumber;
        }
    }
    public static void CallInvalid()
    {
        SingletonMB<MechanicPhoneDialing>.Instance?._CallInvalid();
    }

    /// <summary>
    /// With no saved contacts it clears the digits and shows the empty message for one real second
    /// with the mode at None, which blocks input, then returns to Dialing. Otherwise it clears the
    /// digits, enters Contacts and loops: clamp the selection, slide a five-row window to keep it
    /// visible, redraw, then wait for a change. Leaving in Calling dials the selected contact;
    /// other exits only restore the labels. A missing ContactsDisplay child or TextMeshPro returns
    /// to Dialing.
    /// </summary>
    private IEnumerator UsePhoneContact()
    {
        if (GameSave.Current.GetPhoneContactsCount() < 1)
        {
            ContactsLabel.SetActive(false);
            CallLabel.SetActive(true);

            PlayerCombination.ReleaseNumber();
            Mode = PhoneMode.None;
            PhoneStatusLabel.text = "Empty Contacts";

            yield return new WaitForSecondsRealtime(1);

            PhoneStatusLabel.text = string.Empty;

            Mode = PhoneMode.Dialing;

            ContactsLabel.SetActive(true);
            CallLabel.SetActive(false);
            yield break;
        }
        ContactsLabel.SetActive(false);
        CallLabel.SetActive(true);

        PlayerCombination.ReleaseNumber();
        Mode = PhoneMode.Contacts;

        var contactsDisplay = ContactScreen.transform.Find("ContactsDisplay");
        if (contactsDisplay)
        {
            var display = contactsDisplay.GetComponent<TextMeshPro>();
            if (display)
            {
                int curIndex = selectedPhoneContact = 0;
                int minIndex = 0;
                // The first window shows up to five contacts from index 0. ContactInfos needs at
                // least five rows, because row i - minIndex is written for each index in the
                // window.
                int maxIndex = Mathf.Min(GameSave.Current.GetPhoneContactsCount(), 5);

                display.text = string.Empty;

                ContactScreen.SetActive(true);
                // Sorted by the name keys before localization, so the shown order can differ from
                // the alphabetical order of the translated names.
                var contacts = (from t in GameSave.Current.GetPhoneContacts()
                                orderby (t.name)
                                select t).ToArray();
                while (Mode == PhoneMode.Contacts)
                {
                    // Clamping happens after Update's step, so moving above the first or below the
                    // last contact keeps the selection at that end.
                    selectedPhoneContact = curIndex = Mathf.Clamp(selectedPhoneContact, 0, contacts.Length - 1);

                    // Example with 8 contacts: moving from index 4 to 5 gives curIndex >= maxIndex
                    // 5, so maxIndex becomes 6 and minIndex 1, showing entries 2 to 6; moving back
                    // from 1 to 0 sets minIndex 0 and maxIndex 5.
                    if (curIndex < minIndex)
                    {
                        minIndex = curIndex;
                        maxIndex = minIndex + 5;
                    }
                    else if (curIndex >= maxIndex)
                    {
                        maxIndex = curIndex + 1;
                        minIndex = maxIndex - 5;
                    }

                    if (ContactInfos != null && ContactInfos.Length > 0)
                    {
                        foreach (GameObject contact in ContactInfos)
                        {
                            contact?.SetActive(false);
                        }
                    }

                    // All rows were hidden just above, so only the window's rows end up visible;
                    // they are numbered from 1 and show the localized contact name.
                    for (int i = minIndex; i < maxIndex; i++)
                    {
                        ContactInfos[i - minIndex].GetComponentInChildren<TMP_Text>(true).text = $"{(i + 1)}. {LocalizationManager.Get(contacts[i].name)}";
                        ContactInfos[i - minIndex].SetActive(true);
                        // The three listed languages use separate animator triggers for
                        // highlighted and normal rows.
                        if (LocalizationManager.Language == "日本語"
                            || LocalizationManager.Language == "한국어"
                            || LocalizationManager.Language == "简体中文")
                        {
                            if (curIndex == i)
                            {
                                ContactInfos[i - minIndex].GetComponent<Animator>().SetTrigger("HighlightedSpecial");
                            }
                            else
                            {
                                ContactInfos[i - minIndex].GetComponent<Animator>().SetTrigger("NormalSpecial");
                            }
                        }
                        else
                        {
                            if (curIndex == i)
                            {
                                ContactInfos[i - minIndex].GetComponent<Animator>().SetTrigger("Highlighted");
                            }
                            else
                            {
                                ContactInfos[i - minIndex].GetComponent<Animator>().SetTrigger("Normal");
                            }
                        }
                    }


                    // Waits until Update changes selectedPhoneContact or a handler moves the mode
                    // out of Contacts; curIndex holds the value last drawn.
                    yield return new WaitUntil(() =>
                    {
                        return curIndex != selectedPhoneContact || Mode != PhoneMode.Contacts;
                    });

                }
                ContactScreen.SetActive(false);

                // CallSelectedContact set Calling; the chosen number is loaded into the buffer and
                // the call runs inside this coroutine, so the labels are restored only when it
                // finishes.
                if (Mode == PhoneMode.Calling)
                {
                    PlayerCombination.ReplaceCombination(contacts[selectedPhoneContact].number);
                    yield return StartCalling();
                }

                ContactsLabel.SetActive(true);
                CallLabel.SetActive(false);
                yield break;
            }
        }
        Mode = PhoneMode.Dialing;
        ContactsLabel.SetActive(true);
        CallLabel.SetActive(false);
        yield break;
    }

    /// <summary>
    /// Sets the mode to None and stops the phone's coroutines before invoking the event for the
    /// given key.
    /// </summary>
    public static void DoJumpscare(string jumpscareItem) => SingletonMB<MechanicPhoneDialing>.Instance?._DoJumpscare(jumpscareItem);
    protected virtual void _DoJumpscare(string jumpscareItem)
    {
        Mode = PhoneMode.None;

        // Ends any running call or contact coroutine where it stands.
        StopAllCoroutines();

        if (JumpscareEvents != null && JumpscareEvents.TryGetValue(jumpscareItem, out var @event))
        {
            @event?.Invoke();
        }
    }

    /// <summary>
    /// Sets Calling, drains the buffer into a digit string (9, 1, 1 becomes "911") and checks it
    /// against the directory and the saved contacts. After a one-second ringing loop that
    /// CallingEnd cuts short, PhoneNumberDialed lets listeners decide the outcome.
    /// CallingEnd_ValidNumber holds the call until CallingEnd and then closes the phone; every
    /// other mode becomes CallingEnd_InvalidNumber, which loops the wrong-number sound until a
    /// handler leaves that mode.
    /// </summary>
    private IEnumerator StartCalling()
    {
        ContactsLabel.SetActive(false);
        CallLabel.SetActive(false);
        NumberEmission?.SetActive(false);

        Mode = PhoneMode.Calling;
        StringBuilder sb = new StringBuilder(PlayerCombination.InputCount);
        foreach (var cell in PlayerCombination.ReleaseNumber())
        {
            sb.Append(cell.ToString());
        }
        bool NumberIsReal = _NumbersData.NumberMatches($"{sb}");
        bool PlayerAlreadyHasNumber = PhoneBookContains($"{sb}");
        Debug.LogError($"Calling: {sb} - Is the number real?: {NumberIsReal} - Does Number Exist In Phonebook: {PlayerAlreadyHasNumber}");

        yield return new WaitForEndOfFrame();

        // Uses the saved contact name when the save has one for this number, else the digits, so
        // the achievement check below matches only when the lookup returns null or that same text.
        var contactName = GameSave.Current.GetPhoneContactName($"{sb}");
        contactName = contactName != null ? contactName : $"{sb}";

        if (!PhoneStatusLabel.gameObject.activeSelf)
        {
            PhoneStatusLabel.gameObject.SetActive(true);
        }
        PhoneStatusLabel.text = "Calling . . .";

        if (contactName.Equals(NUMBER_TO_CALL_FOR_ACHIEVEMENT))
        {
            AchievementHook.SetAchievementAcquired("Who You Gonna Call?", 1);
        }

        // Runs the ringing timer one frame at a time; the loop exits early as soon as EndCall or
        // CallEnd sets CallingEnd.
        Timer WaitForSecond = new Timer(1.0f, 1.0f, true);
        do
        {
            WaitForSecond.Run();
            yield return null;
        } while (WaitForSecond.isRunning && Mode != PhoneMode.CallingEnd);

        // A call hung up during ringing raises no event and later falls through to the
        // invalid-number branch.
        if (Mode != PhoneMode.CallingEnd)
            PhoneNumberDialed?.Invoke($"{sb}");

        TryCheckNumberReceivedInvalid();

        if (Mode == PhoneMode.CallingEnd_ValidNumber)
        {
            // Only a number the directory knows and the phone book lacks is saved, so calling a
            // saved contact does not save it again.
            if (NumberIsReal && !PlayerAlreadyHasNumber)
            {
                _NumbersData.SaveInputtedNumber($"{sb}");
            }

            // In this class, only CallEnd can set CallingEnd from CallingEnd_ValidNumber.
            yield return new WaitUntil(() =>
            {
                return Mode == PhoneMode.CallingEnd;
            });

            PhoneStatusLabel.text = "Call ended.";
            yield return new WaitForSecondsRealtime(1);

            ClosePhone();
        }
        else
        {
            Mode = PhoneMode.CallingEnd_InvalidNumber;
        }

        // After ClosePhone the mode is None, so a valid call skips this block.
        if (Mode == PhoneMode.CallingEnd_InvalidNumber)
        {
            PhoneStatusLabel.text = "Call ended.";

            WrongNumberSFX.PlayLoop();
            yield return new WaitWhile(() =>
            {
                return Mode == PhoneMode.CallingEnd_InvalidNumber;
            });

            WrongNumberSFX.DestroyActiveSound();
        }

        // Reached after a failed call is dismissed; the status is cleared and the contacts hint
        // restored.
        PhoneStatusLabel.text = string.Empty;
        ContactsLabel.SetActive(true);
        CallLabel.SetActive(false);
    }
    /// <summary>
    /// Each frame it hides the button emission during a call, applies a pending move once the
    /// cooldown allows, follows the mouse hover when the mouse was last used, and forwards left
    /// clicks.
    /// </summary>
    private void Update()
    {
        ButtonEmissionRenderer.enabled = Mode != PhoneMode.Calling;

        if (MoveCooldown.Run() == false)
        {
            if (moveInput.x == 0 && moveInput.y == 0)
            {

            }
            else
            {
                // In the contact list, up moves the selection back one and down moves it forward
                // one; UsePhoneContact's clamp applies the bounds.
                if (IsContactScrolling)
                {
                    if (moveInput.y > 0)
                    {
                        selectedPhoneContact -= 1;
                    }
                    else if (moveInput.y < 0)
                    {
                        selectedPhoneContact += 1;
                    }

                    _OnContactsChanged?.Invoke();
                }
                else if (IsDialing)
                {
                    // On the dial pad the larger axis wins, so a right-and-slightly-down input
                    // moves right; equal axes move nowhere. A move toward a missing neighbor keeps
                    // the cursor in place.
                    float xAxisMove = Mathf.Abs(moveInput.x);
                    float yAxisMove = Mathf.Abs(moveInput.y);
                    if (xAxisMove > yAxisMove)
                    {
                        if (moveInput.x > 0)
                        {

                            if (HasRightNeighbor(CurrentTargetNumber, out int result))
                            {
                                DisableButton(CurrentTargetNumber);

                                CurrentTargetNumber = result;
                                HighlightButton(CurrentTargetNumber);
                            }
                        }
                        else if (moveInput.x < 0)
                        {
                            if (HasLeftNeighbor(CurrentTargetNumber, out int result))
                            {
                                DisableButton(CurrentTargetNumber);

                                CurrentTargetNumber = result;
                                HighlightButton(CurrentTargetNumber);
                            }
                        }
                    }
                    else if (yAxisMove > xAxisMove)
                    {
                        if (moveInput.y > 0)
                        {
                            if (HasTopNeighbor(CurrentTargetNumber, out int result))
                            {
                                DisableButton(CurrentTargetNumber);

                                CurrentTargetNumber = result;
                                HighlightButton(CurrentTargetNumber);
                            }
                        }
                        else if (moveInput.y < 0)
                        {
                            if (HasBottomNeighbor(CurrentTargetNumber, out int result))
                            {
                                DisableButton(CurrentTargetNumber);

                                CurrentTargetNumber = result;
                                HighlightButton(CurrentTargetNumber);
                            }
                        }
                    }
                }

            }
            // Resetting after every pass makes a held direction repeat once per cooldown.
            MoveCooldown.Reset();
        }

        // The hover raycast has no distance or layer limit and accepts any IClickable whose name
        // parses as a number.
        if (mouseIsActive)
        {
            Ray ray = UnityEngine.Camera.main.ScreenPointToRay(Mouse.current.position.ReadValue());
            Physics.Raycast(ray, out var hit);

            if (hit.transform is Transform trans 
                && trans != null 
                && trans.GetComponent<IClickable>() != null)
            {
                // Comparing against CurrentHighlight keeps the same button from being
                // re-highlighted each frame.
                if (int.TryParse(trans.name, out int result) && result != CurrentHighlight)
                {
                    HoverDialButton(result);
                }
            }
        }

        // Clicks are forwarded in every mode; what a click does is decided by the IClickable it
        // hits.
        if (Mouse.current.leftButton.wasPressedThisFrame)
        {
            OnMouseClick();
        }

    }

    /// <summary>
    /// Set by a click or pointer movement and cleared by a keyboard or pad move, so the device used
    /// last drives the highlight.
    /// </summary>
    bool mouseIsActive = false;
    public Vector3 mousePosition;
    /// <summary>
    /// Casts up to 10 units against LayerMaskToTrack and calls Click on the hit object's
    /// IClickable; any click also switches navigation back to the mouse.
    /// </summary>
    public void OnMouseClick()
    {
        Ray ray = UnityEngine.Camera.main.ScreenPointToRay(Mouse.current.position.ReadValue());
        Physics.Raycast(ray, out var hit, 10.0f, LayerMaskToTrack);

        Debug.DrawLine(ray.origin, ray.direction * 10.0f, Color.red, 1.0f);

        if (hit.transform is Transform trans
            && trans != null)
        {
            if (trans.GetComponent<IClickable>() is IClickable clickable)
            {
                clickable.Click();
            }
        }
        mouseIsActive = true;
    }
    /// <summary>
    /// Any pointer movement switches to mouse hovering and stores the raw pointer value.
    /// </summary>
    public void OnMousePositionUpdate(InputAction.CallbackContext context)
    {
        mouseIsActive = true;
        mousePosition = context.ReadValue<Vector3>();
    }

    /// <summary>
    /// Public wrappers around the base listener's deregistration and registration.
    /// </summary>
    public void Unregister()
    {
        DeregisterEvents();
    }

    public void Register()
    {
        RegisterEvents();
    }

    /// <summary>
    /// Scans the saved contacts for an exact string match on the number.
    /// </summary>
    private bool PhoneBookContains(string Number)
    {
        foreach (var contact in GameSave.Current.GetPhoneContacts())
        {
            if (contact.number == Number)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Closes the phone only when a text box is showing, the pad is active and no digits are
    /// entered; otherwise it toggles the contact list.
    /// </summary>
    public void HandleToggleMenuInput()
    {
        if (HasActiveTextBox && IsDialing && PlayerCombination.IsInputEmpty)
        {
            ClosePhone();
        }
        else
        {
            ToggleMenu();
        }
    }

    /// <summary>
    /// Removes the last digit only while dialing with digits present, and restarts DelayToCall.
    /// </summary>
    public void HandlePopNumberInput()
    {
        if (IsDialing && !PlayerCombination.IsInputEmpty)
        {
            PlayerCombination.PopNumber();
            DelayToCall.Reset();
        }
    }

    /// <summary>
    /// From contacts this ends the contact loop, and from a failed call it ends StartCalling's
    /// wrong-number wait; from the pad it closes the phone. Other modes, such as a ringing call,
    /// ignore it.
    /// </summary>
    public void HandleClosePhoneInput()
    {
        if (IsContactScrolling || Mode == PhoneMode.CallingEnd_InvalidNumber)
        {
            Mode = PhoneMode.Dialing;
            ContactsLabel.SetActive(true);
            CallLabel.SetActive(false);
        }
        else
        {
            if (IsDialing)
            {
                ClosePhone();
            }
        }
    }

    /// <summary>
    /// On the pad, select presses the highlighted digit; in the list it marks the highlighted
    /// contact for calling.
    /// </summary>
    public void HandleSelectInput()
    {
        if (IsDialing)
        {
            PressDialButton(CurrentTargetNumber);
        }
        else if (IsContactScrolling)
        {
            CallSelectedContact();
        }
    }

    /// <summary>
    /// Starts a call whenever digits are present and no call is ringing; entering contacts clears
    /// the digits, so digits come from the pad. Noise is added on every call press, even when no
    /// call starts.
    /// </summary>
    public void HandleCallInput()
    {
        if (!PlayerCombination.IsInputEmpty && !IsCalling)
        {
            this.StartCoroutine(StartCalling());

        }

        if (SingletonMB<NoiseSystem>.Instance)
        {
            SingletonMB<NoiseSystem>.Instance.AddCustomNoise(PHONE_DIALING_NOISE);
        }
    }

    /// <summary>
    /// None means closed or blocked, DialingBuffer lasts only during a press, Calling is ringing,
    /// and the three CallingEnd states are the outcomes StartCalling waits on.
    /// </summary>
    private enum PhoneMode
    {
        None,
        Dialing,
        DialingBuffer,
        Contacts,
        Calling,
        CallingEnd,
        CallingEnd_ValidNumber,
        CallingEnd_InvalidNumber
    }

    /// <summary>
    /// Maps number strings to events; GetEventAt uses the indexer, so an unknown number throws
    /// KeyNotFoundException, and IsNumberValid is the check to make first.
    /// </summary>
    [System.Serializable]
    public class PhoneDirectoryEvent : Dictionary<string, UnityEvent>
    {
        public bool IsNumberValid(string number)
        {
            return ContainsKey(number);
        }
        public UnityEvent GetEventAt(string number)
        {
            return this[number];
        }
    }
    /// <summary>
    /// Digit buffer tied to a TextMeshPro field; each method that changes the digits except
    /// ReplaceCombination redraws the field.
    /// </summary>
    [System.Serializable]
    public class PhoneDialing
    {
        List<byte> currentCombination;
        TextMeshPro PhoneDialField;
        StringBuilder sb;

        /// <summary>
        /// IsInputFilled compares against the list's Capacity, which starts at MAX_COMBINATIONS, so
        /// nine digits fill it.
        /// </summary>
        public bool IsInputFilled => InputCount >= currentCombination.Capacity;
        public bool IsInputEmpty => InputCount <= 0;
        public int InputCount => currentCombination.Count;

        private const int MAX_COMBINATIONS = 9;
        private void Initialize(TextMeshPro field)
        {
            currentCombination = new List<byte>(MAX_COMBINATIONS);
            PhoneDialField = field;
            sb = new StringBuilder(MAX_COMBINATIONS);
        }

        /// <summary>
        /// Appends each byte as its decimal text, so [5, 0, 1] shows as "501".
        /// </summary>
        private void UpdateField()
        {
            sb.Clear();

            foreach (var item in currentCombination)
            {
                sb.Append(item);
            }
            PhoneDialField.text = sb.ToString();
        }

        /// <summary>
        /// Keeps only characters that parse as a byte, so "12-34" becomes 1, 2, 3, 4. It does not
        /// redraw the field, and it does not cap the length: a string of more than nine digits
        /// grows the list's Capacity, which raises the limit PushNumber and IsInputFilled use.
        /// </summary>
        public void ReplaceCombination(string combination)
        {
            currentCombination.Clear();

            foreach (var item in combination)
            {
                if (byte.TryParse(item.ToString(), out byte value))
                {
                    currentCombination.Add(value);
                }
            }
        }

        /// <summary>
        /// Returns the digits in entry order and empties both the buffer and the field; the
        /// returned array is separate from the list.
        /// </summary>
        public byte[] ReleaseNumber()
        {
            byte[] arr = currentCombination.ToArray();

            currentCombination.Clear();
            UpdateField();

            return arr;
        }

        /// <summary>
        /// Once Count reaches Capacity, further digits are dropped without notice; the field is
        /// redrawn either way.
        /// </summary>
        public void PushNumber(byte value)
        {
            if (currentCombination.Count < currentCombination.Capacity)
            {
                currentCombination.Add(value);
            }

            UpdateField();
        }

        /// <summary>
        /// Returns 0 when empty, which cannot be told apart from a popped 0 digit; check
        /// IsInputEmpty first when that matters.
        /// </summary>
        public byte PopNumber()
        {
            byte value = 0;

            if (currentCombination.Count > 0)
            {
                value = currentCombination.ElementAt(currentCombination.Count - 1);
                currentCombination.RemoveAt(currentCombination.Count - 1);
            }

            UpdateField();

            return value;
        }

        public PhoneDialing(TextMeshPro field)
        {
            Initialize(field);
        }

    }
}
