/*
 * Decides on each room load whether the cat appears in this room, using the static ActiveRoom to
 * remember where it last spawned. Once the cat is present and the ready delay started in OnEnable
 * has passed, Update runs a two-state machine (Idle, Hissing) and turns the sprite toward Bonnie.
 * The states read IsBonnieNear, which only GetBonnieDistance writes. FaceBonnie calls that only
 * when Bonnie's room changes, so nearness is refreshed on room changes and not every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Events;
using LazyMagic.LazyClasses;

public class CatStateMachine : MonoBehaviour
{
    /// <summary>
    /// Respawning away from the last cat room needs a path distance strictly above this: 5 nodes
    /// passes, 4 does not.
    /// </summary>
    public const int MIN_ROOM_NODE_DIST_FOR_RESPAWN = 4;
    /// <summary>
    /// Inclusive: Bonnie 3 path nodes away counts as near, 4 does not.
    /// </summary>
    public const int BONNIE_DETECTION_DIST = 3;

    public FloatRange GroomingInterval = new FloatRange(3f, 5f);
    public FloatRange HissingInterval = new FloatRange(7f, 10f);

    [SerializeField] private GameObject _cat;
    [SerializeField] private Animator _animator;
    [SerializeField] private SpriteRenderer _spriteRenderer;
    [SerializeField] private float _readyDelay = 2f;
    [SerializeField] private CatSFX _catSFX;

    /// <summary>
    /// Bonnie's room as last seen by FaceBonnie. Starting empty makes the first FaceBonnie call
    /// recompute nearness.
    /// </summary>
    private string TrackedRoom = string.Empty;
    /// <summary>
    /// Static, so one value is shared by every instance and survives room loads. Empty means no cat
    /// has spawned yet.
    /// </summary>
    public static string ActiveRoom = string.Empty;

    bool _hasCat;
    bool _isActive;

    //dictionary
    //current state
    Dictionary<CatStateKeys, CatState_Base> _catStates;
    CatState_Base _currentState;
    bool _isBonnieNear;

    public enum CatStateKeys
    {
        Idle,
        Hissing,
        Grooming,
        Licking
    }

    public CatState_Base CurrentState { get { return _currentState; } }
    public bool IsBonnieNear { get { return _isBonnieNear; } }
    public CatSFX CatSFX { get { return _catSFX; } }

    /// <summary>
    /// Restarts the delay on each enable. _isActive is never cleared, so after the first delay it
    /// stays true.
    /// </summary>
    void OnEnable()
    {
        StartCoroutine(ReadyDelay());
    }

    /// <summary>
    /// InitializeStates runs here so _currentState exists before any Update calls RunStateMachine.
    /// </summary>
    void Awake()
    {
        if (SingletonMB<LocationManager>.Instance)
        {
            SingletonMB<LocationManager>.Instance.OnRoomLoaded += LoadCat;
        }
        InitializeStates();
    }

    void OnDestroy()
    {
        if (SingletonMB<LocationManager>.Instance)
        {
            SingletonMB<LocationManager>.Instance.OnRoomLoaded -= LoadCat;
        }
    }

    /// <summary>
    /// The cat stays if it was last in the visible room. Otherwise a 0–100 roll at or under
    /// CatSpawnChance lets it spawn when no room is recorded yet, or when the recorded room differs
    /// from this cat's parent room and either IgnoreDistance is set or the path distance is above
    /// 4. Example: chance 30, roll 25.4, previous room 6 nodes away gives a cat.
    /// </summary>
    private void LoadCat()
    {
        _hasCat = false;
        if (ActiveRoom != null &&
            ActiveRoom != string.Empty &&
            ActiveRoom == SingletonMB<LocationManager>.Instance.VisibleRoomName)
        {
            _hasCat = true;
        }
        //OPERATION_CLEAN_HOUSE chance
        else if (Random.Range(0f, 100f) <= CatPropertiesDataScript.CatSpawnChance)
        {
            if (ActiveRoom == string.Empty)
            {
                _hasCat = true;
            }
            else if (ActiveRoom != transform.parent.name)
            {
                if (CatPropertiesDataScript.IgnoreDistance)
                {
                    _hasCat = true;
                }
                //Check nodes away
                else if (LocationManager.TryGeneratePathfindingResult(
                    transform.parent.name, out Pathfinding.PathfindingResult result))
                {
                    //If distance is greater than 4
                    int distance = result.distance[LocationManager.PathfindingIndex(ActiveRoom)];
                    // Distance from this cat's parent room to the previous ActiveRoom, read from
                    // the result generated for the parent room.
                    _hasCat = distance > MIN_ROOM_NODE_DIST_FOR_RESPAWN;
                }
            }
        }

        // Only ever activates _cat; a false result leaves the object's active state as it was.
        if (_hasCat)
        {
            //Update
            ActiveRoom = SingletonMB<LocationManager>.Instance.VisibleRoomName;
            _cat.SetActive(true);
            AchievementHook.SetAchievementAcquired("Jinx's Favorite", 1);
            LocationManager.GeneratePathfindingResult(ActiveRoom);
        }
    }

    IEnumerator ReadyDelay()
    {
        yield return new WaitForSeconds(_readyDelay);
        _isActive = true;
    }

    /// <summary>
    /// Any room whose name contains "Day" runs the machine even without a cat or the ready delay.
    /// The state machine steps before FaceBonnie, so a nearness change is acted on the next frame.
    /// </summary>
    void Update()
    {
        if (SingletonMB<LocationManager>.Instance.CurrentRoomName.Contains("Day") ||
            ( _hasCat && _isActive))
        {
            RunStateMachine();
            FaceBonnie();
        }
    }

    //INITIALIZE STATES
    private void InitializeStates()
    {
        // SwitchState indexes the dictionary directly, so every key a state's GetNextState can
        // return (Idle, Hissing) must be added here.
        _catStates = new Dictionary<CatStateKeys, CatState_Base>();
        CatState_Idle idle = new CatState_Idle(CatStateKeys.Idle, this, _animator);
        CatState_Hissing hissing = new CatState_Hissing(CatStateKeys.Hissing, this, _animator);
        _catStates.Add(CatStateKeys.Idle, idle);
        _catStates.Add(CatStateKeys.Hissing, hissing);
        _currentState = _catStates[CatStateKeys.Idle];
        _currentState.EnterState();
    }

    /// <summary>
    /// A frame either updates the current state or switches; the state being switched to gets no
    /// UpdateState call that frame.
    /// </summary>
    private void RunStateMachine()
    {
        CatStateKeys nextStateKey = _currentState.GetNextState();
        if (nextStateKey.Equals(_currentState.GetStateKey))
        {
            _currentState?.UpdateState();
        }
        else
        {
            SwitchState(nextStateKey);
        }
    }

    //WHAT HAPPENS WHEN CHANGE STATE
    private void SwitchState(CatStateKeys nextStateKey)
    {
        //exit current state
        _currentState.ExitState();
        //switch current state to new state
        _currentState = _catStates[nextStateKey];
        //enter new current state
        _currentState.EnterState();
    }

    //METHODS TO BE USED BY STATES
    public bool GetBonnieDistance()
    {
        // Caches and returns nearness: Bonnie's path distance is 3 or less and Bonnie is not in
        // spawning mode.
        _isBonnieNear = LocationManager.PathfindingDistance(SingletonMB<BonnieController>.Instance.CurrentRoom) <= BONNIE_DETECTION_DIST
            && !SingletonMB<BonnieController>.Instance.IsSpawningMode;
        return _isBonnieNear;
    }

    /// <summary>
    /// Nearness is recomputed only when Bonnie changes room. If Bonnie is near, the cat faces the
    /// door of its room whose name, minus "DoorTo: ", matches Bonnie's room case-insensitively.
    /// While Bonnie stays put and is in the same room, it faces Bonnie instead.
    /// </summary>
    public void FaceBonnie()
    {
        if (TrackedRoom != SingletonMB<BonnieController>.Instance?.CurrentRoom)
        {
            TrackedRoom = SingletonMB<BonnieController>.Instance.CurrentRoom;
            if (GetBonnieDistance())
            {
                bool found = false;
                Vector3 interactableDoor = Vector3.zero;
                foreach (InteractableDoor currentIntDoor in this.transform.parent.GetComponent<Room>().InteractableDoors)
                {
                    if (currentIntDoor.name.Replace("DoorTo: ", "").Equals(TrackedRoom, System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        found = true;
                        interactableDoor = currentIntDoor.Position;
                        break;
                    }
                }
                if (found)
                {
                    // Mathf.Sign returns 1 for zero, so a door at the cat's exact x counts as
                    // east. Example: door x 4, cat x 1 gives E, so flipX is true.
                    string SpriteDirection = Mathf.Sign(interactableDoor.x - _cat.transform.position.x) > 0 ? "E" : "W";
                    _spriteRenderer.flipX = SpriteDirection.Equals("E");
                }
            }
        }
        else
        {
            if (SingletonMB<BonnieController>.Instance.IsSameRoom)
            {
                string SpriteDirection = Mathf.Sign(SingletonMB<GameManager>.Instance.SpringBonnie.Position.x - _cat.transform.position.x) > 0 ? "E" : "W";
                _spriteRenderer.flipX = SpriteDirection.Equals("E");
            }
        }
    }

    /// <summary>
    /// Same facing rule as FaceBonnie for any point; an equal x also counts as east.
    /// </summary>
    public void LookAt(Vector3 position)
    {
        string SpriteDirection = Mathf.Sign(position.x - _cat.transform.position.x) > 0 ? "E" : "W";
        _spriteRenderer.flipX = SpriteDirection.Equals("E");
    }
}
