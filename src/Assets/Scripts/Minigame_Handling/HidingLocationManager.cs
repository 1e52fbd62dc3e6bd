/*
 * Works out how exposed a hiding player is to a pursuing character and tracks how often each
 * hiding spot is reused. Update runs every frame and rewrites the static isAbleToHide flag from
 * room and straight-line distance checks. UpdateFindChance records the chosen spot and stores a
 * 0-or-1 find chance in the static currentFindChance, which IsBonnieNearby and RollInstantlyFound
 * read later. UpdateHidingSpotReusePenalty depends on currentHidingSpot, so UpdateFindChance must
 * run before it. The distance helpers read the SpringBonnie and Oswald transforms from
 * GameManager, plus the ends of the navigation agent's next off-mesh link. Reset clears the
 * penalties and the static state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

public class HidingLocationManager : SingletonMB<HidingLocationManager>
{
    /// <summary>
    /// Straight-line radius inside which, when both characters share a room, the find chance
    /// becomes 1.
    /// </summary>
    public float findDistance = 4f;

    /// <summary>
    /// When true, GetDistanceFindChance also refreshes the path buffer; the returned chance does
    /// not change.
    /// </summary>
    public static bool isDebugMode = false;

    /// <summary>
    /// Shared static value that is only ever 0 or 1 (set by UpdateFindChance, cleared by Reset).
    /// </summary>
    public static float currentFindChance = 0;

    /// <summary>
    /// Reused buffer that CalculatePath overwrites on every call; it is created in Start.
    /// </summary>
    public NavMeshPath path;

    public static bool isAbleToHide = true;

    /// <summary>
    /// Maps a spot name to its reuse penalty, clamped to the range 0 to 1; a spot is first added at
    /// 0.25.
    /// </summary>
    private Dictionary<string, float> hidingSpots = new Dictionary<string, float>();

    /// <summary>
    /// Stays null until the first UpdateFindChance call.
    /// </summary>
    private string currentHidingSpot;

    void Start()
    {
        path = new NavMeshPath();
        
    }

    void Update()
    {
        if (SingletonMB<BonnieController>.Instance)
        {
            // Example: same room at 0.5 units gives false, and same room at 1.0 units gives true.
            isAbleToHide = !(SingletonMB<BonnieController>.Instance.IsSameRoom && GetStraightDistance() < 0.8f);
        }
        else
        {
            isAbleToHide = true;
        }
    }

    public float GetDistanceFindChance()
    {
        if(isDebugMode)
        {
            CalculatePath();
        }

        // Binary result, with the boundary counted as found: with findDistance 4, a distance of
        // 4.0 returns 1 and 4.1 returns 0.
        if(SingletonMB<BonnieController>.Instance.IsSameRoom && GetStraightDistance() <= findDistance)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }

    private void CalculatePath()
    {
        // The ?. only covers a missing GameManager; in that case the transforms are null and
        // reading their positions throws.
        Transform bonnieTransform = SingletonMB<GameManager>.Instance?.SpringBonnie.GetComponent<Transform>();
        Transform oswaldTransform = SingletonMB<GameManager>.Instance?.Oswald.GetComponent<Transform>();
        NavMesh.CalculatePath(bonnieTransform.position, oswaldTransform.position, NavMesh.AllAreas, path);
    }

    public float GetRoomsAway()
    {
        int roomsAway = 0;
        try
        {
            // Integer division, so 7 gives 2 and 2 gives 0; the result is returned as a float.
            roomsAway = LocationManager.PathfindingDistance(SingletonMB<BonnieController>.Instance.CurrentRoom) / 3;
        }
        catch
        {
            // Any exception, such as a missing BonnieController instance, turns into the 999
            // sentinel, which never equals 1 in the callers.
            roomsAway = 999;
        }
        return roomsAway;
    }
    /// <summary>
    /// These fields persist between calls and are shared by both next-room distance methods.
    /// </summary>
    Vector3 linkStart;
    Vector3 linkEnd;
    public float GetBonnieDistanceToNextRoomDoor()
    {
        if(SingletonMB<BonnieController>.Instance.IsChasingMode && GetRoomsAway() == 1)
        {
            try
            {
                // If this lookup throws, linkStart and linkEnd keep their previous values (zero
                // vectors before the first success).
                linkStart = SingletonMB<GameManager>.Instance.SpringBonnie.NavigationAgent.nextOffMeshLinkData.offMeshLink.startTransform.position;
                linkEnd = SingletonMB<GameManager>.Instance.SpringBonnie.NavigationAgent.nextOffMeshLinkData.offMeshLink.endTransform.position;
            }
            catch
            {
                Log.Warning("Can't compute door distance");
            }
            
            Transform bonnieTransform = SingletonMB<GameManager>.Instance?.SpringBonnie.GetComponent<Transform>();
            float dist1 = Vector3.Distance(bonnieTransform.position, linkStart);
            float dist2 = Vector3.Distance(bonnieTransform.position, linkEnd);
            // The nearer end of the link is used because the direction of travel is not known;
            // distances 3 and 5 give 3.
            return Mathf.Min(dist1, dist2);
        }
        else
        {
            return 999;
        }
    }
    public float GetBonnieDistanceNextRoom()
    {
        if (SingletonMB<BonnieController>.Instance.IsChasingMode && GetRoomsAway() == 1)
        {
            try
            {
                linkStart = SingletonMB<GameManager>.Instance.SpringBonnie.NavigationAgent.nextOffMeshLinkData.offMeshLink.startTransform.position;
                linkEnd = SingletonMB<GameManager>.Instance.SpringBonnie.NavigationAgent.nextOffMeshLinkData.offMeshLink.endTransform.position;
            }
            catch
            {
            }

            Transform bonnieTransform = SingletonMB<GameManager>.Instance?.SpringBonnie.GetComponent<Transform>();
            Transform oswaldTransform = SingletonMB<GameManager>.Instance?.Oswald.GetComponent<Transform>();

            float dist1 = Vector3.Distance(oswaldTransform.position, linkStart);
            float dist2 = Vector3.Distance(oswaldTransform.position, linkEnd);

            float dist3 = Vector3.Distance(bonnieTransform.position, linkStart);
            float dist4 = Vector3.Distance(bonnieTransform.position, linkEnd);
            // Example: Oswald is 2 from the start and 6 from the end, and Bonnie is 4 from the
            // start and 1 from the end, giving 2 + 1 = 3.
            return Mathf.Min(dist1, dist2) + Mathf.Min(dist3, dist4);
        }
        else
        {
            return 999;
        }
    }


    public float DistanceFromDoor()
    {
        // Uses the first corner of the agent's current path; an empty corners array throws
        // IndexOutOfRangeException.
        Vector3 doorPosition = SingletonMB<GameManager>.Instance.SpringBonnie.NavigationAgent.path.corners[0];
        Transform oswaldTransform = SingletonMB<GameManager>.Instance?.Oswald.GetComponent<Transform>();
        float distance = Vector3.Distance(doorPosition, oswaldTransform.position);
        return distance;
    }

    public float GetPathLength()
    {
        // Recomputes the path from SpringBonnie to Oswald before measuring it.
        CalculatePath();
        return GetPathLength(path);
    }

    public float GetStraightDistance()
    {
        Transform bonnieTransform = SingletonMB<GameManager>.Instance?.SpringBonnie.GetComponent<Transform>();
        Transform oswaldTransform = SingletonMB<GameManager>.Instance?.Oswald.GetComponent<Transform>();
        // This is the 3D distance, ignoring walls and navmesh.
        return Vector3.Distance(bonnieTransform.position, oswaldTransform.position);
    }

    public float GetPathLength(NavMeshPath path)
    {
        float pathLength = 0;
        // An invalid path or one with fewer than two corners yields 0; partial paths are still
        // summed.
        if (path.status != NavMeshPathStatus.PathInvalid && path.corners.Length > 1)
        {
            for (int i = 1; i < path.corners.Length; i++)
            {
                // Example: corners (0,0,0), (3,0,0), (3,4,0) give 3 + 4 = 7.
                pathLength += Vector3.Distance(path.corners[i - 1], path.corners[i]);
            }
        }
        return pathLength;
    }

    public void UpdateFindChance (string hidingSpot)
    {
        currentHidingSpot = hidingSpot;
        currentFindChance = GetDistanceFindChance();
    }

    public void UpdateHidingSpotReusePenalty()
    {
        // ToList copies the keys, because assigning through the indexer while enumerating Keys
        // makes the enumerator throw.
        foreach(string spot in hidingSpots.Keys.ToList())
        {
            if(spot != currentHidingSpot)
            {
                // Unused spots decay: 0.1 drops to 0, and 0.5 drops to 0.25.
                hidingSpots[spot] = hidingSpots[spot] - 0.25f;
                hidingSpots[spot] = Mathf.Clamp(hidingSpots[spot], 0, 1);
            }
        }

        // ContainsKey throws on a null key, so a spot must have been set through UpdateFindChance
        // first.
        if(hidingSpots.ContainsKey(currentHidingSpot))
        {
            // Example: 0.5 becomes 0.75, and 1 stays at 1 after the clamp.
            hidingSpots[currentHidingSpot] = hidingSpots[currentHidingSpot] + 0.25f;
            hidingSpots[currentHidingSpot] = Mathf.Clamp(hidingSpots[currentHidingSpot], 0, 1);
        }
        else
        {
            hidingSpots.Add(currentHidingSpot, 0.25f);
        }
    }
    public float GetCurrentHidingSpotReusePenalty()
    {
        // Returns 0 when no spot has been chosen yet or the spot has never been penalised.
        if(currentHidingSpot == null)
        {
            return 0;
        }
        if(hidingSpots.ContainsKey(currentHidingSpot))
        {
            return hidingSpots[currentHidingSpot];
        }
        else
        {
            return 0;
        }
    }


    public bool IsBonnieNearby()
    {
        // Because currentFindChance is 0 or 1, this is true exactly when the last distance check
        // found the player.
        if(currentFindChance > 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool RollInstantlyFound()
    {
        // The draw is never below 0, so a chance of 0 never hits; a chance of 1 hits unless
        // exactly 1.0 is drawn.
        return UnityEngine.Random.Range(0f, 1f) < currentFindChance;
    }

    public void Reset()
    {
        // currentHidingSpot is kept, but with an empty map its penalty reads as 0.
        hidingSpots = new Dictionary<string, float>();
        currentFindChance = 0;
        isAbleToHide = true;
    }
}
