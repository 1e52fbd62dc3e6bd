/*
 * Decides on each room load whether the cat appears here, using its own static ActiveRoom,
 * separate from CatStateMachine's. SureCat forces the spawn roll to pass. Nothing in this class
 * calls SetReady, and Update waits for it. After that, each frame checks whether Bonnie is within
 * 2 path nodes and not spawning, turns the VFXPlayer toward Bonnie's door or Bonnie, and either
 * starts a hiss guarded by a cooldown coroutine or steps the grooming timer back to idle actions.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using LazyMagic.LazyClasses;

public class CatSystem : MonoBehaviour
{
    /// <summary>
    /// Respawning needs a path distance strictly above 4 from the previous cat room.
    /// </summary>
    public const int MIN_ROOM_NODE_DIST_FOR_RESPAWN = 4;
    /// <summary>
    /// Inclusive: 2 nodes counts as near, 3 does not.
    /// </summary>
    public const int BONNIE_DETECTION_DIST = 2;
    private string TrackedRoom = string.Empty;
    private enum CatSpriteState
    {
        Calm,
        Angry
    }

    [SerializeField] GameObject cat;
    [SerializeField] VFXPlayer catAnimator;
    [SerializeField] string catHissingState;
    [SerializeField] string catIdleState;
    [SerializeField] string catGroomingState;
    [SerializeField] FloatRange groomingInterval = new FloatRange(3, 5);
    [SerializeField] FloatRange hissingInterval = new FloatRange(7, 10);
    [SerializeField] UnityEvent OnHissEvent;
    [SerializeField] UnityEvent OnGroomEvent;
    /// <summary>
    /// Skips the random roll only; the room and distance checks still apply.
    /// </summary>
    [SerializeField] bool SureCat;
    /// <summary>
    /// IsNotAllowedToHiss is true while DelayBeforeAnotherHiss runs, blocking a new hiss.
    /// </summary>
    bool HasCat, IsActive, IsNotAllowedToHiss;
    
    public static string ActiveRoom = string.Empty;

    Timer GroomingTimer;
    Timer HissingTimer;

    public void SetReady()
    {
        IsActive = true;
    }

    void Awake()
    {
        if (SingletonMB<LocationManager>.Instance)
        {
            SingletonMB<LocationManager>.Instance.OnRoomLoaded += LoadCat;
        }
    }

    void OnDestroy()
    {
        if (SingletonMB<LocationManager>.Instance)
        {
            SingletonMB<LocationManager>.Instance.OnRoomLoaded -= LoadCat;
        }
    }

    /// <summary>
    /// Timers are created only when a cat is present. Update returns early without HasCat, so the
    /// timers are never run before being created.
    /// </summary>
    protected void LoadCat()
    {
        HasCat = false;
        if (ActiveRoom != null &&
            ActiveRoom != string.Empty &&
            ActiveRoom == SingletonMB<LocationManager>.Instance.VisibleRoomName)
        {
            HasCat = true;
        }
        //OPERATION_CLEAN_HOUSE chance
        else if (UnityEngine.Random.Range(0f, 100f) <= CatPropertiesDataScript.CatSpawnChance || SureCat)
        {
            if (ActiveRoom == string.Empty)
            {
                HasCat = true;
            }
            else if (ActiveRoom != transform.parent.name)
            {
                if (CatPropertiesDataScript.IgnoreDistance)
                {
                    HasCat = true;
                }
                //Check nodes away
                else if(LocationManager.TryGeneratePathfindingResult(
                    transform.parent.name, out Pathfinding.PathfindingResult result))
                {
                    //If distance is greater than 4
                    int distance = result.distance[LocationManager.PathfindingIndex(ActiveRoom)]; 
                    if (distance > MIN_ROOM_NODE_DIST_FOR_RESPAWN)
                    {
                        HasCat = true;
                    }
                }
            }
        }

        // Timers get fresh random lengths on each load that keeps or spawns the cat.
        if (HasCat)
        {
            //Update
            ActiveRoom = SingletonMB<LocationManager>.Instance.VisibleRoomName;
            cat.SetActive(true);
            AchievementHook.SetAchievementAcquired("Jinx's Favorite", 1);
            LocationManager.GeneratePathfindingResult(ActiveRoom);
              GroomingTimer = new Timer(groomingInterval.Random(), 1f);
              HissingTimer = new Timer(hissingInterval.Random(), 1f);

        }
    }

    protected void Update()
    {
        if (!HasCat || !IsActive) return;

        // Recomputed every frame here, so hissing reacts to distance changes even when Bonnie has
        // not changed room.
        bool shouldHiss = LocationManager.PathfindingDistance(SingletonMB<BonnieController>.Instance.CurrentRoom) <= BONNIE_DETECTION_DIST
            && !SingletonMB<BonnieController>.Instance.IsSpawningMode;

        if (TrackedRoom != SingletonMB<BonnieController>.Instance?.CurrentRoom)
        {
            TrackedRoom = SingletonMB<BonnieController>.Instance.CurrentRoom;
            if (shouldHiss)
            {
                bool found = false;
                UnityEngine.Vector3 interactableDoor = UnityEngine.Vector3.zero;
                foreach (InteractableDoor currentIntDoor in this.transform.parent.GetComponent<Room>().InteractableDoors)
                {
                    if (currentIntDoor.name.Replace("DoorTo: ", "").Equals(TrackedRoom, StringComparison.InvariantCultureIgnoreCase))
                    {
                        found = true;
                        interactableDoor = currentIntDoor.Position;
                        break;
                    }
                }
                if (found)
                {
                    // Mathf.Sign(0) is 1, so a door at the cat's exact x faces east.
                    string SpriteDirection = Mathf.Sign(interactableDoor.x - cat.transform.position.x) > 0 ? "E" : "W";
                    catAnimator.Direction = SpriteDirection;
                }
            }
        }
        else
        {
            if (SingletonMB<BonnieController>.Instance.IsSameRoom)
            {
                string SpriteDirection = Mathf.Sign(SingletonMB<GameManager>.Instance.SpringBonnie.Position.x - cat.transform.position.x) > 0 ? "E" : "W";
                catAnimator.Direction = SpriteDirection;
            }
        }

        // A hiss starts only when the animator is not already hissing and the cooldown is over.
        // Clearing the queue makes the hiss play at once, followed by idle.
        if (shouldHiss)
        {
            if (catAnimator.Action != catHissingState)
            {
                if (!IsNotAllowedToHiss)
                {
                    catAnimator.ActionQueue.Clear();
                    catAnimator.SetAction(catHissingState);
                    catAnimator.Enqueue(catIdleState);
                    OnHissEvent?.Invoke();
                    // The cooldown lasts its own random draw from hissingInterval, for example 8.2
                    // seconds, separate from HissingTimer.
                    StartCoroutine(DelayBeforeAnotherHiss());
                }
            }
        }
        else
        {
            // The grooming timer only advances while Bonnie is not near.
            GroomingTimer.Run();
            // The var pattern always matches, so this is a plain comparison with the hissing
            // state. A hiss still showing once Bonnie is gone is replaced by idle, and
            // OnGroomEvent is raised.
            if (catAnimator.Action is var isHissing && isHissing == catHissingState)
            {
                catAnimator.SetAction(catIdleState);
                OnGroomEvent?.Invoke();
            }
            else if (GroomingTimer.isExpired)
            {
                // Grooming then idle is queued, and the timer is redrawn, for example to 4.1
                // seconds with the default 3–5 range.
                GroomingTimer = new Timer(groomingInterval.Random(), 1f);
                catAnimator.SetAction(catGroomingState);
                catAnimator.Enqueue(catIdleState);
                OnGroomEvent?.Invoke();
            }
        }
    }

    IEnumerator DelayBeforeAnotherHiss()
    {
        IsNotAllowedToHiss = true;
        yield return new WaitForSeconds(hissingInterval.Random());
        IsNotAllowedToHiss = false;
    }
}
