using System;
using System.Collections;
using System.Collections.Generic;
using LazyMagic.LazyClasses;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;

/// <summary>
/// Drives Freddy's random door peeks. The loop is TryPeek, then either FreddyPeek or a cooldown,
/// then StartPeekDuration, EndPeek and another cooldown that calls TryPeek again. Peeks only happen
/// after FindDoorsInScene has accepted the current room.
/// </summary>
public class FreddyBlock : MonoBehaviour
{
    [SerializeField]
    private bool useDebugValues = default;
    [SerializeField]
    private float peekChance = PEEK_CHANCE;             // Chance for Freddy to peek (Between 0 - 100)
    [SerializeField]
    private float peekDuration = PEEK_DURATION;            // Duration for Freddy to stay on the door (in seconds)
    [SerializeField]
    private float peekMinInterval = PEEK_MIN_INTERVAL;        // Minimum interval for Freddy to peek (in seconds)
    [SerializeField]
    private float peekMaxInterval = PEEK_MAX_INTERVAL;        // Maximum interval to peek (in seconds)

    [SerializeField]
    private UnityEvent OnStartPeek;
    [SerializeField]
    private UnityEvent OnDuringPeek;
    [SerializeField]
    private UnityEvent OnEndPeek;

    [SerializeField]
    AnimPlayerUtility freddyEastDoorPeekAnim = default;
    [SerializeField]
    AnimPlayerUtility freddyWestDoorPeekAnim = default;
    [SerializeField]
    AnimPlayerUtility freddyNorthDoorPeekAnim = default;

    [SerializeField]
    InteractableDoor[] doors = default;         // Store doors here for Freddy to pick randomly

    [SerializeField]
    MixedAudioPlayer doorKnob;
    [SerializeField]
    MixedAudioPlayer doorShut;
    [SerializeField]
    MixedAudioPlayer freddyNotes = default;

    [SerializeField]
    Transform oswaldActor;
    [SerializeField]
    GameObject jumpscareSequence;

    public bool UseDebugValues
    {
        get => useDebugValues;
        set => useDebugValues = value;
    }
    public float PeekChance
    {
        get => peekChance;
        set => peekChance = value;
    }
    public float PeekDuration
    {
        get => peekDuration;
        set => peekDuration = value;
    }
    public float PeekMinInterval
    {
        get => peekMinInterval;
        set => peekMinInterval = value;
    }
    public float PeekMaxInterval
    {
        get => peekMaxInterval;
        set => peekMaxInterval = value;
    }

    private const float PEEK_MAX_INTERVAL = 40;    // The private value to be exposed for peekMaxInterval
    private const float PEEK_MIN_INTERVAL = 25;    // The private value to be exposed for peekMinInterval
    private const float PEEK_CHANCE = 10;          // The private value to be exposed for peekChance
    private const float PEEK_DURATION = 3;         // The private value to be exposed for peekDuration
    /// <summary>
    /// Used by PlayEnd when speedUp is true.
    /// </summary>
    private const float ANIM_SPEEDUP_MULTIPLIER = 2.0f; // Multiplier to make the end anim speed twice as fast if we encounter Freddy in front of a door.

    const string LOCATION_PREFIX_ALLOWED = "PIZ_Night"; // Have to limit this behavior to only PIZ
    const string PIZ_TIME_ALLOWED = "Past";             // This is to limit Freddy peek animations to Past Timeline only
    const int PIZ_NIGHT_THRESHOLD = 4;                  // Allow only on 4/4/20 mode
    /// <summary>
    /// Set false when a roll succeeds; only the end of a cooldown sets it true again.
    /// </summary>
    bool canPeek = true;                                // Flag. This is to put a cooldown start only after Freddy is off the screen or is looking away

    public bool showDebugOverlay => GlobalSave.Current.GetInt("FNAFSettings/Debugging/Overlay", 0) == 1;

    private bool initialized = default;                 // Flag to prevent certain behaviors until the scene has ran 1 time on start (or if it is near application start)
    private bool isFreddyInterrupted = default;         // Flag to determine if freddy's peek was interrupted (by another animatronic taking over)
    private bool isFreddyPeeking = default;             // Flag to determine if Freddy has started his peek or not.
    private bool encounteredFreddy = default;           // Flag to determine if we at one point in the animation, encountered freddy (front of the door)
    /// <summary>
    /// Seconds left before the next roll. A positive value is resumed by StartPeekCooldown instead
    /// of being rolled again.
    /// </summary>
    private float currentCooldown = default;            // Variable to keep track of Freddy cooldown timers
    protected InteractableDoor selectedDoor;            // Variable to hold a reference to the selected door we peek at

    // Hold a referecence to the animation utility.
    List<AnimPlayerUtility> animPlayerUtilityList = new List<AnimPlayerUtility>();

    // Boilerplate ============================
    void Start()
    {
        animPlayerUtilityList.Add(freddyEastDoorPeekAnim);
        animPlayerUtilityList.Add(freddyWestDoorPeekAnim);
        animPlayerUtilityList.Add(freddyNorthDoorPeekAnim);
    }

    private void OnDestroy() 
    {
        // The door events are static, so the listeners must be removed or they keep pointing at
        // this destroyed object.
        DisableFreddyBehavior();
    }

    // Achievement Checker ====================
    void CheckForAchievement(InteractableDoor doorToCheck)
    {
        // Counts only when Oswald tries the exact door Freddy is peeking through while the peek is
        // active.
        if (selectedDoor != null && isFreddyPeeking && selectedDoor.Equals(doorToCheck))
        {
            AchievementHook.SetAchievementAcquired("A Fun Time with Freddy", 1);
        }
    }

    void FreddyEncounterHeartrateIncrease(InteractableDoor doorToCheck) 
    {
        if (selectedDoor != null &&isFreddyPeeking && selectedDoor.Equals(doorToCheck) && !encounteredFreddy)
        {
            encounteredFreddy = true;
        }

    }

    // Initialize and Events ==================
    public void InitializeValues()
    {
        if (!useDebugValues)
        {
            // Runs on every room load, so inspector values are overwritten unless debug values are
            // on.
            peekChance = DifficultyHelper.GetDifficultyMultiplier(GameSave.Current.Difficulty_FreddyChance, .0f, 20.0f);
            peekDuration = PEEK_DURATION;
            peekMinInterval = PEEK_MIN_INTERVAL;
            peekMaxInterval = PEEK_MAX_INTERVAL;
        }
    }

    void InitializeEvents()
    {
        // Register when a room has been loaded
        EasyUnityInternals.EasySingleton.GetInstance.InvokeDelayed(new WaitUntil(() =>
        {
            return SingletonMB<LocationManager>.Instance != null;
        }),
        () =>
        {
            // Subscribes only once LocationManager exists. Each enable subscribes again, so it
            // relies on RemoveEvents running on disable.
            SingletonMB<LocationManager>.Instance.OnRoomLoaded += FindDoorsInScene;
        });

        // NOTE:
        // This is called in case if this is at the beginnning of the game application start.
        // It is possible for the event to be called BEFORE the listener is subscribed.
        // To make sure it works in application start...
        if (SingletonMB<LocationManager>.Instance != null)
        {
            FindDoorsInScene();
        }

        // Register when Oswald tried to use a door that Freddy is currently occupying
        InteractableDoor.OnTryUseUnusableDoor.AddListener(CheckForAchievement);
        InteractableDoor.OnEnterDoorProximity.AddListener(FreddyEncounterHeartrateIncrease); 

        // Cleared so the first roll after enabling is not blocked by a cooldown left over from
        // before.
        currentCooldown = 0;
    }

    void RemoveEvents()
    {
        if (SingletonMB<LocationManager>.Instance != null)
        {
            SingletonMB<LocationManager>.Instance.OnRoomLoaded -= FindDoorsInScene;
        }

        InteractableDoor.OnTryUseUnusableDoor.RemoveListener(CheckForAchievement);
        InteractableDoor.OnEnterDoorProximity.RemoveListener(FreddyEncounterHeartrateIncrease);
    }

    private void PlayOpenDoorSFX()
    {
        // NOTE:
        // This helps freddy's black hand bit animaion create SFX before Oswald makes proximity contact with the door.
        if (selectedDoor != null && selectedDoor.CanPlayDoorSounds && doorKnob != null)
        {
            doorKnob.PlayAudioAt(selectedDoor.ExitPointTransform);
        }
    }

    private void PlayCloseDoorSFX()
    {
        // NOTE:
        // This helps freddy's black hand bit animaion create SFX before Oswald makes proximity contact with the door.
        if (selectedDoor != null && selectedDoor.CanPlayDoorSounds && doorShut != null)
        {
            doorShut.PlayAudioAt(selectedDoor.ExitPointTransform);
        }
    }

    // PEEK INTERACTIONS ==================
    /// <summary>
    /// Close the selected door
    /// </summary>
    public void CloseSelectedDoor()
    {
        if (selectedDoor != null && selectedDoor.GetCustomAnimator is VFXPlayer)
        {
            PlayCloseDoorSFX();
            selectedDoor.CloseDoor();
        }
    }

    /// <summary>
    /// Open the selected door
    /// </summary>
    public void OpenSelectedDoor()
    {
        if (selectedDoor != null)
        {
            selectedDoor.OpenDoor();
        }
    }

    /// <summary>
    /// Set the current animation frame for the selected door 
    /// </summary>
    /// <param name="frame">frame number to set to</param>
    public void SetSelectedDoorFrame(int frame)
    {
        if (selectedDoor != null)
        {
            VFXPlayer vfxPlayer = selectedDoor.GetCustomAnimator as VFXPlayer;
            vfxPlayer?.SetFrameAndStop(frame);
        }
    }

    /// <summary>
    /// Calculate Freddy's chance of peek at random
    /// </summary>
    void TryPeek()
    {
        // Don't do anything if this is not PIZ
        if (!initialized || !canPeek)
        {
            return;
        }

        // The int overload returns 0..99 and the test uses <=. For example, a peekChance of 10
        // passes on rolls 0 through 10, which is 11 of 100 outcomes.
        int randomRoll = UnityEngine.Random.Range(0, 100);
        // A successful roll while a cooldown is still pending also falls to the else branch.
        if (randomRoll <= peekChance && currentCooldown <= 0)
        {
            canPeek = false;
            // This can be null when no door qualifies; FreddyPeek then starts a cooldown, which
            // sets canPeek back to true.
            selectedDoor = PickRandomDoor();
            FreddyPeek();
        }
        else
        {
            // A failed roll waits out a cooldown, and that cooldown calls TryPeek again.
            StartCoroutine(StartPeekCooldown());
        }
    }

    /// <summary>
    /// End Freddy's peek animation
    /// </summary>
    void EndPeek()
    {
        // flag reset
        isFreddyPeeking = false;
        // The flags are cleared before the door check so they reset even when there is no door.
        encounteredFreddy = false;

        // No Door, then do nothing
        if (!selectedDoor)
        {
            return;
        }

        // Play the end animation at normal speed
        AnimPlayerUtility freddyAnimChoice = SelectFreddyAnim();

        // Play this anim only!
        freddyAnimChoice?.PlayEnd();

        // Make the door usable again
        selectedDoor.SetUnusable(false);

        // QoL since we stop the peek coroutine before we reach cooldown, we need to start a cooldown again!
        StartCoroutine(StartPeekCooldown());
        OnEndPeek?.Invoke();
        // Hidden whether or not FreddyPeek showed it.
        jumpscareSequence.SetActive(false);
    }

    /// <summary>
    /// Start Freddy's interval cooldown. The cooldown timer is calculated randomly
    /// </summary>
    /// <returns></returns>
    IEnumerator StartPeekCooldown()
    {
        // Keeps a pending value, such as the one FreddyPeek rolled or time left by a stopped
        // coroutine. A new value is drawn from peekMinInterval to peekMaxInterval, 25 to 40
        // seconds by default, only when none is pending.
        if (currentCooldown <= 0)
        {
            currentCooldown = UnityEngine.Random.Range(peekMinInterval, peekMaxInterval);
        }

        // Cooldown timer
        Timer cooldownTimer = new Timer(currentCooldown, 1.0f);
        while (!cooldownTimer.isExpired)
        {
            cooldownTimer.Run();
            // Mirrored every frame for the debug overlay, and so a stopped cooldown resumes from
            // here.
            currentCooldown = cooldownTimer.timeRemaining;

            yield return null;
        }

        // If cooldown ends, Freddy will be able to RNG peek again
        currentCooldown = 0;
        canPeek = true;
        // Closes the loop: the cooldown ends in a new roll.
        TryPeek();
    }

    /// <summary>
    /// Disable Freddy
    /// </summary>
    public void DisableFreddyBehavior()
    {
        Debug.Log("[FreddyController] Disable Freddy Behavior");

        // Stop Freddy's peek behavior by force
        // NOTE: This can break if ran at the same frame the door is still being designated
        StopAllCoroutines();
        StopAllAnimations();

        // Make the door/doors usable for Oswald again
        if (selectedDoor != null)
        {
            // The door goes back to frame zero and becomes usable. The reference is cleared so the
            // achievement and proximity checks stop matching it.
            selectedDoor.SetDoorAtFrameZero();
            selectedDoor.SetUnusable(false);
            selectedDoor = null;
        }

        RemoveEvents();
    }

    /// <summary>
    /// Enable Freddy
    /// </summary>
    public void EnableFreddyBehavior()
    {
        Debug.Log("[FreddyController] Enable Freddy Behavior");
        InitializeEvents();
        // Does nothing until FindDoorsInScene has set initialized for an allowed room.
        TryPeek();
    }

    private bool IsAiUsingDoor(InteractableDoor door)
    {
        bool result = false;

        // Only run this when the AI instance exists
        if (SingletonMB<BonnieController>.Instance != null || SingletonMB<ChicaController>.Instance != null)
        {
            List<InteractableDoor> currentDoorUsage = new List<InteractableDoor>();

            if (SingletonMB<BonnieController>.Instance != null)
            {
                var bonnieMovement = SingletonMB<BonnieController>.Instance.GetDoorInUse();
                if(bonnieMovement.doorUsed != null)
                {
                    currentDoorUsage.Add(bonnieMovement.doorUsed);
                }
            }

            var chicaCurrentRoomDoor = SingletonMB<ChicaController>.Instance != null
                ? SingletonMB<ChicaController>.Instance.GetCurrentRoomEntranceDoor()
                : null;
            if (chicaCurrentRoomDoor != null && chicaCurrentRoomDoor != null)
            {
                currentDoorUsage.Add(chicaCurrentRoomDoor);
            }

            // Is the AI currently using this door?
            if (currentDoorUsage.Count > 0)
            {
                for (int i = 0; i < currentDoorUsage.Count; i++)
                {
                    if (currentDoorUsage[i].Equals(door))
                    {
                        result = true;
                        break;
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Pick a random door for Freddy to peek
    /// </summary>
    /// <returns>The randomly selected door</returns>
    InteractableDoor PickRandomDoor()
    {
        InteractableDoor selectedDoor = null;
        List<InteractableDoor> availableDoors = new List<InteractableDoor>();

        // When doors is null, the comparison with a null length is false, so the loop is skipped
        // and null is returned.
        for (int i = 0; i < doors?.Length; i++)
        {
            // A door qualifies only if it is active, usable, not in use, unlocked, has a custom
            // animator and a door anim, and is not used by Bonnie or Chica.
            if (doors[i].gameObject.activeSelf && !doors[i].IsUnusable
                && !doors[i].isInUse && doors[i].GetCustomAnimator != null
                && !doors[i].IsLocked && !doors[i].NoDoorAnim && !IsAiUsingDoor(doors[i]))
            {
                availableDoors.Add(doors[i]);
            }
        }

        if (availableDoors.Count > 0)
        {
            // The int overload excludes the upper bound, so every index is valid.
            int randomIndex = UnityEngine.Random.Range(0, availableDoors.Count);
            selectedDoor = availableDoors[randomIndex];
        }

        return selectedDoor;
    }

    /// <summary>
    /// Make Freddy peek at random doors! BOO!
    /// </summary>
    public void FreddyPeek()
    {
        // This is to disable freddy peek while dialogue is occurring
        if(TextBox.Instance.IsDialogueActive())
        {
            StartCoroutine(StartPeekCooldown());
            return;
        }

        // Reset Flag
        isFreddyInterrupted = false;

        // Calculate cooldown timer after this peek, regardless of the outcomes!
        currentCooldown = UnityEngine.Random.Range(peekMinInterval, peekMaxInterval);

        // Only Start peek if we have a door selected!
        if (selectedDoor != null)
        {
            // Blocks Oswald from using the door. EndPeek, DisableFreddyBehavior, TestFreddyPeek
            // and FindDoorsInScene release it.
            selectedDoor.SetUnusable(true);

            // Play visuals
            PlayFreddyPeekAnimation();
            PlayOpenDoorSFX();

            StartCoroutine(StartPeekDuration());
            OnStartPeek?.Invoke();

            // Scare Oswald only if the door is horizontally on screen
            Vector3 doorViewportPosition = SingletonMB<LocationManager>.Instance.CurrentRoom.RoomCamera.WorldToViewportPoint(selectedDoor.transform.position);
            // Only the horizontal viewport range is tested; a door above or below the view still
            // counts.
            if (doorViewportPosition.x >= 0f && doorViewportPosition.x <= 1f)
            {
                if (!SingletonMB<GameManager>.Instance.Oswald.IsHiding && SingletonMB<GameManager>.Instance.Oswald.isActiveAndEnabled)
                {
                    jumpscareSequence.SetActive(true);

                    // Face Oswald toward the door
                    oswaldActor.localScale = selectedDoor.transform.position.x < oswaldActor.position.x
                        ? new Vector3(-1f, 1f, 1f)
                        : new Vector3(1f, 1f, 1f);
                }

                if (selectedDoor != null && selectedDoor.CanPlayDoorSounds && doorShut != null)
                {
                    // The notes play whenever the door is on screen, even if Oswald is hiding.
                    DirectionalAudioSystem.TryCreateSound(selectedDoor.transform.position, freddyNotes.mixedAudio.Clip, SND_ATTR.ATTR_NONE, null, false);
                }
            }
        }
        else 
        {
            StartCoroutine(StartPeekCooldown());
        }
    }

    /// <summary>
    /// Counts the peek duration.
    /// </summary>
    /// <returns></returns>
    IEnumerator StartPeekDuration()
    {
        Timer durationTimer = new Timer(peekDuration, 1.0f);
        isFreddyPeeking = true;
        while (durationTimer.Run())
        {
            // Check if the door Freddy is peeking is used by an AI
            if (selectedDoor != null && IsAiUsingDoor(selectedDoor))
            {
                isFreddyInterrupted = true;
                
                // End Peek
                EndPeek();
                yield break;
            }

            yield return null;
        }

        EndPeek();
    }

    /// <summary>
    /// Test out freddy's peek using a specific door, not chosen at random. 
    /// This is NOT for gameplay! It is used only for debugging!
    /// </summary>
    public void TestFreddyPeek(InteractableDoor interactableDoor)
    {
        // This is to prevent weird behavior in case Freddy is currently doing something
        StopAllCoroutines();
        StopAllAnimations();

        // Make the door/doors usable for Oswald again
        if (selectedDoor != null)
        {
            selectedDoor.SetDoorAtFrameZero();
            selectedDoor.SetUnusable(false);
        }

        // If the selected door has an AI, do nothing
        if (IsAiUsingDoor(interactableDoor))
        {
            return;
        }

        // Start the debugging process...
        selectedDoor = interactableDoor;
        FreddyPeek();
    }

    // Animations ==================
    private void PlayFreddyPeekAnimation()
    {
        // SelectFreddyAnim reads the custom animator's position, so it must exist.
        if (selectedDoor.GetCustomAnimator != null)
        {
            AnimPlayerUtility freddyAnimChoice = SelectFreddyAnim();

            // Play this anim only!
            freddyAnimChoice?.PlayStart();
        }
    }

    private void StopAllAnimations()
    {
        // Just stop all animations
        for (int i = 0; i < animPlayerUtilityList?.Count; i++)
        {
            animPlayerUtilityList[i].StopAnimation();
        }
    }

    AnimPlayerUtility SelectFreddyAnim()
    {
        AnimPlayerUtility returnVal = null;

        // This is to determine which animation to play based on door direction.
        Vector3 animPlayerPos = selectedDoor.GetCustomAnimator.transform.position;

        switch (selectedDoor.enterAnimFacing)
        {
            case InteractableDoor.EnterAnimFacing.N:
                // These two doors are matched by exact object name and get a different vertical
                // offset; renaming them changes which offset they get.
                animPlayerPos.y += (selectedDoor.name == "DoorTo: Kitchen Past" || selectedDoor.name == "DoorTo: Party Hallway Past")
                                   ? 0.2540283f : -0.15211765f;
                returnVal = freddyNorthDoorPeekAnim;
                break;
            case InteractableDoor.EnterAnimFacing.E:
                animPlayerPos.x += -0.02f;
                animPlayerPos.y += 0.00648f;
                returnVal = freddyEastDoorPeekAnim;
                break;
            case InteractableDoor.EnterAnimFacing.W:
                animPlayerPos.x += 0.02f;
                animPlayerPos.y += 0.00648f;
                returnVal = freddyWestDoorPeekAnim;
                break;
        }

        returnVal?.SetPlayerPosition(animPlayerPos);

        // Other facings get no anim. Callers use ?. so the peek still runs without visuals.
        if (returnVal == null)
        {
            Debug.LogError("Failed to find freddy peek anim for door " + selectedDoor.gameObject.name);
        }
        return returnVal;
    }

    /// <summary>
    /// Reset Freddy when a room loads and pick up its doors if peeking is allowed there.
    /// </summary>
    public void FindDoorsInScene()
    {
        if (SingletonMB<LocationManager>.Instance.CurrentRoom != null)
        {
            StopAllCoroutines();
            StopAllAnimations();
            InitializeValues();

            // Make the previously selected door usable again
            if (selectedDoor != null)
            {
                selectedDoor.SetDoorAtFrameZero();
                selectedDoor.SetUnusable(false);
            }

            // The stopped coroutines can no longer set this, so it is reset here.
            canPeek = true;

            string locationPrefix = SingletonMB<LocationManager>.Instance.LocationPrefix;
            if (locationPrefix == string.Empty)
            {
                return;
            }

            // The last character of the prefix is the night number
            int nightNumber = (int)char.GetNumericValue(locationPrefix[locationPrefix.Length - 1]);
            if (locationPrefix.Contains(LOCATION_PREFIX_ALLOWED) && nightNumber == PIZ_NIGHT_THRESHOLD
                && SingletonMB<LocationManager>.Instance.CurrentRoomName.Contains(PIZ_TIME_ALLOWED))
            {
                initialized = true;
                // The room's doors replace the inspector array, so the inspector array is only
                // used before the first allowed room.
                doors = SingletonMB<LocationManager>.Instance.CurrentRoom.InteractableDoors;
                TryPeek();
                return;
            }

            initialized = false;
        }
    }

    /// <summary>
    /// Start, loop and end objects for one door direction, sharing one VFXPlayer for speed and
    /// position.
    /// </summary>
    [Serializable]
    public class AnimPlayerUtility
    {
        [SerializeField]
        GameObject start;
        [SerializeField]
        GameObject loop;
        [SerializeField]
        GameObject end;
        [SerializeField]
        VFXPlayer vfxPlayerObj;

        public void SetPlayerPosition(Vector3 newPos)
        {
            vfxPlayerObj.transform.position = newPos;
        }

        public void PlayStart()
        {
            // Reset to 1 so a sped-up end does not carry into the next start.
            ModifyAnimSpeed(1.0f);
            start.SetActive(true);
        }

        public void PlayLoop()
        {
            loop.SetActive(true);
        }

        public void PlayEnd(bool speedUp = false)
        {
            ModifyAnimSpeed(speedUp ? ANIM_SPEEDUP_MULTIPLIER: 1.0f);
            end.SetActive(true);
        }

        public void StopAnimation()
        {
            if(vfxPlayerObj)
            {
                vfxPlayerObj.StopPlaying();
            }
        }

        /// <summary>
        /// Modify the speed of the animation
        /// </summary>
        /// <param name="speed"> default (1.0f) </param>
        void ModifyAnimSpeed(float speed)
        {
            if (vfxPlayerObj)
            {
                vfxPlayerObj.Speed = speed;
            }
        }
    }

    private void Update()
    {
        // For testing purposes ~
        if (
            SingletonMB<FreddyController>.Instance.IsEnabled &&
            showDebugOverlay)
        {
            DebugTextOverlay.ShowTextL(new string[]
            {
                "=====FREDDY======",
                string.Format("Initialized: {0}", initialized),
                string.Format("Peek Chance: {0}%", PeekChance),
                string.Format("Next Peek: {0:F2}", currentCooldown),
            }, Color.grey);

            if (doors != null && doors.Length > 0)
            {
                DebugTextOverlay.ShowTextL("=====PEEK DOORS======", Color.grey);
            }

            foreach (var door in doors)
            {
                DebugTextOverlay.ShowTextL(door.name, Color.grey);
            }
        }
    }
}
