/*
 * Triggers fake scare effects whose chance and frequency scale with the player's insanity. A door
 * interaction arms a flag and counts a room entry. The next room load runs HandleEffects, which
 * consumes the flag, rolls against curves sampled at the insanity fraction, and plays either a low
 * effect (light flicker or fake sound) or the next entry of a shuffled effect list for the current
 * level. One-shot effects record spent flags that are mirrored to GameSave and cleared on the
 * insanity system's reset, while Update separately counts idle time at HIGH level to spawn an idle
 * glitch.
 */
using UnityEngine;
using System.Collections;
using System.Threading.Tasks;
using System;
using MoreMountains.Feedbacks;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Utilities;
using UnityEngine.Events;
using System.Linq;

/// <summary>
/// Handles Post Effects for the Insanity System
/// </summary>

public class InsanitySystemFXHandler : MonoBehaviour
{
    /// <summary>
    /// Both curves are sampled with insanity as a 0..1 fraction. This one gives the probability of
    /// an effect on a qualifying room load; the next one gives the number of room entries required
    /// first, truncated to int.
    /// </summary>
    [SerializeField]
    private AnimationCurve _triggerChancePerLevel;

    [SerializeField]
    private AnimationCurve _triggerRoomPerLevel;

    [SerializeField]
    private string[] _fakeNPCWhiteListRooms;

    [SerializeField]
    private InsanityFakeBonnieHandler _fakeBonnieHandler;

    [SerializeField]
    private InsanitySystemFakeSFXHandler _sfxHandler;

    /// <summary>
    /// Probability that a low effect is a light flicker rather than a fake sound.
    /// </summary>
    [SerializeField]
    private float _flickerLightsChance = 0.25f;

    [SerializeField]
    private float _fLightsMinDelay = 0.01f;

    [SerializeField]
    private float _fLightsMaxDelay = 0.2f;

    /// <summary>
    /// The flicker count is drawn with the integer Random.Range, so the max is exclusive: with 2
    /// and 8, a flicker toggles between 2 and 7 times.
    /// </summary>
    [SerializeField]
    private int _fLightsMinCount = 2;

    [SerializeField]
    private int _fLightsMaxCount = 8;

    [SerializeField]
    private UnityEvent onLightsFlicker;

    public Action OnSpawnFakeNPC;

    public Action OnDeSpawnFakeNPC;

    /// <summary>
    /// A flag - when door is interacted with, handle all effects
    /// This avoids constantly trying to spawn something everywhere you turn around
    /// </summary>
    private bool _doorFlag = false;

    /// <summary>
    /// Room entries since the last effect fired; reset when an effect fires, or in a scene whose
    /// name contains "Future".
    /// </summary>
    private int _roomEnterCount = 0;

    /// <summary>
    /// Current positions in _EffectsH and _EffectsM; each wraps to 0 past the end and is reset by
    /// ShuffleEffects.
    /// </summary>
    private int _fxIndexH, _fxIndexM;

    /// <summary>
    /// Spent flags for one-shot effects, loaded from and written back to GameSave so an effect does
    /// not repeat across saves until OnReset.
    /// </summary>
    private bool _spawnedBonnie;

    private bool _spawnedNPCs;

    private bool _spawnedJumpScare;

    private bool _spawnedFakeChase;

    private bool _spawnedFakeTitleCard;

    private bool _spawnedFakeTvShutOff;

    private bool _spawnedIdleGlitch;


    


    /// <summary>
    /// Seconds without input, as counted by HandleInsanityGlitch.
    /// </summary>
    public float GetIdleTime => _idleGlitchTimer;

    public bool SpawnedBonnie
    {
        get { return _spawnedBonnie; }
    }

    public bool SpawnedNPCs
    {
        get { return _spawnedNPCs; }
    }

    public bool SpawnedJumpscare
    {
        get { return _spawnedJumpScare; }
    }

    public bool SpawnedFakeChase
    {
        get { return _spawnedFakeChase; }
    }

    public bool SpawnedFakeTitleCard
    {
        get { return _spawnedFakeTitleCard; }
    }

    public bool SpawnedFakeTvShutOff
    {
        get { return _spawnedFakeTvShutOff; }
    }

    public bool SpawnedIdleGlitch
    {
        get { return _spawnedIdleGlitch; }
    }


    private Oswald Oswald
    {
        get { return SingletonMB<GameManager>.Instance.Oswald; }
    }

    private BaseInsanitySystem _insanitySystem
    {
        get { return SingletonMB<BaseInsanitySystem>.Instance; }
    }

    private float _currentInsanity
    {
        get { return _insanitySystem.GetMaxInsanityPercentage(); }
    }

    private InsanityLevels _currentInsanityLevel
    {
        get { return _insanitySystem.playerInsanityLevel; }
    }

    private float _idleGlitchTimer = 0;

    private GameObject _idleGlitchAR;

    private GameObject _idleGlitchGO;

    private ChaseEffectManager _chaseEffect;

    
    /// <summary>
    /// Spent flags are loaded before the event subscriptions, so the first HandleEffects sees saved
    /// state. The two effect arrays are built here, so ShuffleEffects must run after them. Any
    /// Input System event resets the idle timer and removes a spawned idle glitch.
    /// </summary>
    void Start()
    {
        LoadSpentEffects();
        SingletonMB<BaseInsanitySystem>.Instance.OnDoorInteract += DoorFlag;
        SingletonMB<BaseInsanitySystem>.Instance.OnReset += OnReset;
        SingletonMB<LocationManager>.Instance.OnRoomLoaded += HandleEffects;
        _EffectsH = new Action[]
        {
            SpawnFakeNPCs,
            SpawnFakeJumpscare,
            FakeGenerator,
            FakeObjectiveUI,
        };

        _EffectsM = new Action[]
                {
            SpawnFakeNPCs,
            SpawnFakeJumpscare,
            FakeGenerator,
            FakeObjectiveUI
                };

        ShuffleEffects();

        InputSystem.onEvent.Call(e =>
        {
            DespawnIdleGlitch();
        });
    }

    /// <summary>
    /// The chase overlay is looked up once and cached for FakeChaseTimer.
    /// </summary>
    private void OnEnable()
    {
        if (_chaseEffect == null)
        {
            _chaseEffect = FindObjectOfType<ChaseEffectManager>();
        }
    }

    void OnDisable()
    {
        SingletonMB<BaseInsanitySystem>.Instance.OnDoorInteract -= DoorFlag;
        SingletonMB<BaseInsanitySystem>.Instance.OnReset -= OnReset;
        SingletonMB<LocationManager>.Instance.OnRoomLoaded -= HandleEffects;
    }

    void LoadSpentEffects()
    {
        _spawnedBonnie = GameSave.Current.SpawnedFakeBonnie;
        _spawnedNPCs = GameSave.Current.SpawnedNPCs;
        _spawnedJumpScare = GameSave.Current.SpawnedJumpscare;
        _spawnedFakeChase = GameSave.Current.SpawnedFakeChase;
        _spawnedFakeTitleCard = GameSave.Current.SpawnedFakeTitleCard;
        _spawnedFakeTvShutOff = GameSave.Current.SpawnedFakeTvShutOff;
        _spawnedIdleGlitch = GameSave.Current.SpawnedIdleGlitch;
    }

    void SaveSpentEffects()
    {
        GameSave.Current.SpawnedFakeBonnie = _spawnedBonnie;
        GameSave.Current.SpawnedNPCs = _spawnedNPCs;
        GameSave.Current.SpawnedJumpscare = _spawnedJumpScare;
        GameSave.Current.SpawnedFakeChase = _spawnedFakeChase;
        GameSave.Current.SpawnedFakeTitleCard = _spawnedFakeTitleCard;
        GameSave.Current.SpawnedFakeTvShutOff = _spawnedFakeTvShutOff;
        GameSave.Current.SpawnedIdleGlitch = _spawnedIdleGlitch;
    }

    void Update()
    {
        HandleInsanityGlitch();
    }

    /// <summary>
    /// Fired on door interaction; arms one HandleEffects run and counts the entry.
    /// </summary>
    void DoorFlag()
    {
        _doorFlag = true;
        _roomEnterCount++;
    }

    /// <summary>
    /// Clears every spent flag, saves them and reshuffles, so both effect lists restart at index 0.
    /// </summary>
    void OnReset()
    {
        _spawnedBonnie = false;
        _spawnedNPCs = false;
        _spawnedJumpScare = false;
        _spawnedFakeChase = false;
        _spawnedFakeTitleCard = false;
        _spawnedFakeTvShutOff = false;
        _spawnedIdleGlitch = false;
        SaveSpentEffects();
        ShuffleEffects();
    }

    void HandleEffects()
    {
        // HandleEffects runs on each room load but does work only after a door interaction. The
        // flag is cleared before the later guards, so a load skipped because of hiding, the scene
        // or the level still uses up that door.
        if (!SingletonMB<BaseInsanitySystem>.Instance.InsanitySystemReady)
            return;

        if (!_doorFlag)
            return;

        _doorFlag = false;

        if (AdventurePC.Instance == null)
            return;

        if (Oswald.HideState == HideState.Hiding || Oswald.HideState == HideState.Hidden)
            return;

        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Mechanic_MapSelector" || UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Mechanic_PhoneDialing")
            return;

        if (_currentInsanityLevel == InsanityLevels.NONE)
            return;

        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Contains("Future"))
        {
            Debug.Log("INSANITY EFFECTS: JEFF'S IS A SAFE SPACE..");
            _roomEnterCount = 0;
            return;
        }

        // Example: insanity 60 gives 0.6. If the chance curve yields 0.4 and the room curve 2.7,
        // the room count becomes 2, and an effect fires only when at least 2 rooms were entered
        // and Random.value is below 0.4.
        float currentInsanityPrc = _currentInsanity / 100;

        float triggerChance = _triggerChancePerLevel.Evaluate(currentInsanityPrc);

        int triggerRooms = (int)_triggerRoomPerLevel.Evaluate(currentInsanityPrc);

        bool enteredRoomsReached = _roomEnterCount >= triggerRooms;

        if (UnityEngine.Random.value >= triggerChance || !enteredRoomsReached)
        {
            Debug.Log("INSANITY EFFECTS: GENERATED CHANCE NOT HIGH ENOUGH, OR NOT ENOUGH ROOMS ENTERED");
            return;
        }

        // The count restarts only when the roll succeeds, so failed rolls keep accumulating
        // entries.
        _roomEnterCount = 0;

        bool runLow = true;

        // With insanity above 1 percent, about 70% of successful rolls go to the level's effect
        // list. At HIGH the next _EffectsH entry runs. Otherwise the next _EffectsM entry runs
        // when the level compares at least MEDIUM, and a lower level plays nothing in this branch.
        // Either way the method returns, so low effects come only from the remaining 30% or from
        // insanity at or below 1.
        if (_currentInsanity > 1 && UnityEngine.Random.value >= 0.30f)
        {
            runLow = false;

            if (_currentInsanityLevel == InsanityLevels.HIGH)
            {
                if (_fxIndexH >= _EffectsH.Length)
                {
                    _fxIndexH = 0;
                }

                // Effects guarded by a spent flag return at once once used, so a turn of the
                // rotation can pass without a visible effect.
                _EffectsH[_fxIndexH]?.Invoke();

                _fxIndexH++;

                return;
            }
            else
            {
                if (_currentInsanityLevel >= InsanityLevels.MEDIUM)
                {
                    if (_fxIndexM >= _EffectsM.Length)
                    {
                        _fxIndexM = 0;
                    }

                    _EffectsM[_fxIndexM]?.Invoke();

                    _fxIndexM++;
                }


                return;
            }
        }

        if (runLow)
        {
            if (UnityEngine.Random.value <= _flickerLightsChance)
            {
                Debug.Log("INSANITY EFFECTS: LOW - FAKE LIGHTS FLICKER");
                FakeLightsFlicker();
            }
            else
            {
                Debug.Log("INSANITY EFFECTS: LOW - FAKE SFX");
                _sfxHandler.PlayFakeSFX(_currentInsanityLevel);
            }
        }
        else
        {
            Debug.Log("INSANITY EFFECTS: DID NOT PLAY LOW");
        }
    }

    /// <summary>
    /// Both arrays hold the same four effects but are shuffled independently.
    /// </summary>
    Action[] _EffectsH, _EffectsM;

    void ShuffleEffects()
    {
        _fxIndexH = 0;
        _fxIndexM = 0;

        // Each position i, from the end down, is swapped with a random index in 0..i-1, because
        // the integer Random.Range excludes its upper bound. As a result, no element stays in the
        // slot it held before the pass.
        for (int i = _EffectsH.Length - 1; i > 0; i--)
        {
            int swapIndex = UnityEngine.Random.Range(0, i);
            (_EffectsH[swapIndex], _EffectsH[i]) = (_EffectsH[i], _EffectsH[swapIndex]);
        }

        for (int i = _EffectsM.Length - 1; i > 0; i--)
        {
            int swapIndex = UnityEngine.Random.Range(0, i);
            (_EffectsM[swapIndex], _EffectsM[i]) = (_EffectsM[i], _EffectsM[swapIndex]);
        }
    }

    /// <summary>
    /// Runs every frame from Update. Unscaled time keeps the count going while the time scale is 0.
    /// The flag is set before the await so later frames return early while the prefab loads, and it
    /// is saved, so the glitch appears once until OnReset.
    /// </summary>
    async void HandleInsanityGlitch()
    {
        if (SingletonMB<BaseInsanitySystem>.Instance.playerInsanityLevel != InsanityLevels.HIGH)
            return;

        if(_spawnedIdleGlitch)
            return;

        _idleGlitchTimer += Time.unscaledDeltaTime;

        if(_idleGlitchTimer >= 60)
        {
            if (!_spawnedIdleGlitch)
            {
                _spawnedIdleGlitch = true;
                _idleGlitchAR = await SingletonSO<PrefabCollectionScript>.Instance.TryGetPrefabAsync("IdleGlitch");
                _idleGlitchGO = Instantiate(_idleGlitchAR);
                SaveSpentEffects();
            }
        }
    }

    /// <summary>
    /// Called on every input event: resets the idle timer, then after 50 ms destroys the glitch
    /// instance if one exists. The spent flag stays set, so the glitch does not come back.
    /// </summary>
    async void DespawnIdleGlitch()
    {
       _idleGlitchTimer = 0;

        await Task.Delay(50);

        if(_idleGlitchGO != null)
        {
            Destroy(_idleGlitchGO);

            _idleGlitchGO = null;
        }
    }

    /// <summary>
    /// One-shot: the flag is set before the await, so a second call during loading returns at once.
    /// </summary>
    async void FakeTVShutOff()
    {
        if (_spawnedFakeTvShutOff)
            return;

        _spawnedFakeTvShutOff = true;

        Instantiate(await SingletonSO<PrefabCollectionScript>.Instance.TryGetPrefabAsync("FakeTVShutOff"));
        SaveSpentEffects();
    }

    /// <summary>
    /// Same one-shot pattern as FakeTVShutOff, with the fake transition canvas.
    /// </summary>
    async void FakeNightTitleCard()
    {
        if (_spawnedFakeTitleCard)
            return;

        _spawnedFakeTitleCard = true;

        Instantiate(await SingletonSO<PrefabCollectionScript>.Instance.TryGetPrefabAsync("FakeTransitionCanvas"));
        SaveSpentEffects();
    }

    
    void SpawnFakeBonnie()
    {
        if (_spawnedBonnie)
            return;

        _spawnedBonnie = true;
        _fakeBonnieHandler.TrySpawn();
        SaveSpentEffects();
    }

    void FakeChase()
    {
        if (_spawnedFakeChase)
            return;

        StartCoroutine(FakeChaseTimer());
    }

    /// <summary>
    /// Shows the chase overlay and chase music for 4 seconds, then hides them; the music is skipped
    /// when no AudioManager exists. The spent flag is saved before the wait.
    /// </summary>
    IEnumerator FakeChaseTimer()
    {
        _spawnedFakeChase = true;
        _chaseEffect.ShowChaseEffect();

        if (SingletonMB<AudioManager>.Instance)
        {
            SingletonMB<AudioManager>.Instance.SetChaseMusic(SingletonMB<BonnieController>.Instance.ChaseMusic, SingletonMB<BonnieController>.Instance.ChaseVolume);
        }

        SaveSpentEffects();

        yield return new WaitForSeconds(4f);

        _chaseEffect.HideChaseEffect();

        if (SingletonMB<AudioManager>.Instance)
        {
            SingletonMB<AudioManager>.Instance.ClearChaseMusic();
        }
    }

    /// <summary>
    /// Lets other code mark the fake NPCs as spent; this method does not save.
    /// </summary>
    public void SetSpawnNPCs()
    {
        _spawnedNPCs = true;
    }
    
    /// <summary>
    /// Spawns only in location "PIZ" and in a whitelisted room. Both rejections leave the flag
    /// unset, so the effect can fire on a later turn of the rotation.
    /// </summary>
    void SpawnFakeNPCs()
    {
        if (_spawnedNPCs)
            return;

        if (SingletonMB<LocationManager>.Instance.LocationShort != "PIZ")
        {
            Debug.Log("INSANITY - FAKE PEOPLE: WE'RE NOT IN THE PIZZERIA, ABORTING SPAWN");
            return;
        }

        if (!IsRoomValid())
        {
            Debug.Log("INSANITY - FAKE PEOPLE: ROOM IS NOT WHITE LISTED, ABORTING SPAWN");
            return;
        }

        OnSpawnFakeNPC?.Invoke();

        SetSpawnNPCs();

        SaveSpentEffects();
    }

    /// <summary>
    /// True when the visible room name contains any whitelist entry, ignoring case in the current
    /// culture; e.g. "Kitchen" matches "Back Kitchen". An empty whitelist never matches.
    /// </summary>
    bool IsRoomValid()
    {
        for (int i = 0; i < _fakeNPCWhiteListRooms.Length; i++)
        {
            if (SingletonMB<LocationManager>.Instance.VisibleRoomName.Contains(_fakeNPCWhiteListRooms[i], StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The flag is set before any await, so a second call while loading returns. The jumpscare
    /// index lives in GlobalSave, shared across saves, and cycles 0..6; an unknown stored value
    /// falls back to the first prefab.
    /// </summary>
    async void SpawnFakeJumpscare()
    {
        if (_spawnedJumpScare)
            return;

        _spawnedJumpScare = true;

        int nextJumpscare = GlobalSave.Current.GetInt("FakeJumpscareID", 0);

        string fakeObjectName = nextJumpscare switch
        {
            0 => "IJS-Bonnie1",
            1 => "IJS-Chica",
            2 => "IJS-Bonnie2",
            3 => "IJS-Freddy",
            4 => "IJS-Bonnie3",
            5 => "IJS-PBonnie",
            6 => "IJS-Bonnie4",

            _ => "IJS-Bonnie1",
        };

        // Example: a stored 6 selects the last prefab and stores 0 for next time.
        nextJumpscare++;

        if (nextJumpscare >= 7)
        {
            nextJumpscare = 0;
        }

        GlobalSave.Current.SetInt("FakeJumpscareID", nextJumpscare);

        GameObject jumpscare = await SingletonSO<PrefabCollectionScript>.Instance.TryGetPrefabAsync(fakeObjectName);
        await Task.Delay(100);

        // Spawned half a unit in front of the current room camera and 0.19 lower, parented to the
        // camera so it moves with it.
        Transform camRoot = SingletonMB<LocationManager>.Instance.CurrentRoom.RoomCamera.transform;      

        Vector3 spawnPos = camRoot.position + (camRoot.forward * 0.5f);
        spawnPos.y -= 0.19f;
        Instantiate(jumpscare, spawnPos, Quaternion.identity, camRoot);
        SaveSpentEffects();
    }

    void FakeObjectiveUI()
    {
        SingletonMB<BaseInsanitySystem>.Instance.FakeObjectiveGlitch();
    }

    /// <summary>
    /// Only trips a lit room with an existing, active generator; the generator and room lights come
    /// back after 2 seconds.
    /// </summary>
    void FakeGenerator()
    {
        if (!SingletonMB<LocationManager>.Instance.CurrentRoom.IsRoomLit())
            return;

        if (SingletonMB<GeneratorSystem>.Instance == null)
            return;

        if (!GeneratorSystem.IsActive)
            return;

        StartCoroutine(FakeGeneratorTripping());
    }

    IEnumerator FakeGeneratorTripping()
    {
        SingletonMB<GeneratorSystem>.Instance.FakeGeneratorShutDown();
        SingletonMB<LocationManager>.Instance.CurrentRoom.ToggleFakeLights(false);

        yield return new WaitForSeconds(2f);

        SingletonMB<GeneratorSystem>.Instance.FakeGeneratorPowered();
        SingletonMB<LocationManager>.Instance.CurrentRoom.ToggleFakeLights(true);
    }

    public void FakeLightsFlicker()
    {
        StartCoroutine(FakeLightsFlickering());
    }

    /// <summary>
    /// Starts from the room's current light state and toggles it on each step, then restores the
    /// original state after the last step. Example: lights on and 3 flickers give off, on, off,
    /// then on again.
    /// </summary>
    IEnumerator FakeLightsFlickering()
    {
        bool isLightOn = SingletonMB<LocationManager>.Instance.CurrentRoom.IsRoomLit();
        bool flickerToggle = isLightOn;

        int flickerCount = UnityEngine.Random.Range(_fLightsMinCount, _fLightsMaxCount);

        // An index in 0..flickerCount-1, so OnDeSpawnFakeNPC fires on exactly one step.
        int fakeNPCdespawn = UnityEngine.Random.Range(0, flickerCount);

        for (int i = 0; i < flickerCount; i++)
        {
            SingletonMB<LocationManager>.Instance.CurrentRoom.ToggleFakeLights(!flickerToggle);
            flickerToggle = !flickerToggle;

            if (i == fakeNPCdespawn)
            {
                OnDeSpawnFakeNPC?.Invoke();
            }

            WaitForSeconds wait = new WaitForSeconds(UnityEngine.Random.Range(_fLightsMinDelay, _fLightsMaxDelay));

            onLightsFlicker?.Invoke();

            yield return wait;
        }

        SingletonMB<LocationManager>.Instance.CurrentRoom.ToggleFakeLights(isLightOn);
    }
}
