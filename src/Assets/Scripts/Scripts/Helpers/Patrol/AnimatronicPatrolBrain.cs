/*
 * Picks the next room an animatronic patrols by weighting adjacent rooms by how long ago each was
 * visited. OnRoomEnter stamps each newly entered room with an increasing counter, and staleness is
 * the counter minus that stamp. GetNextPatrolRoom tries stricter-to-looser filters (preferable,
 * acceptable, unlocked) and draws from the first filter that leaves any room, weighted by squared
 * staleness. If no filter leaves a room, it draws from all adjacent rooms. Certain named rooms get
 * a near-zero weight on a night whose prefix ends in "5", or while a specific objective is active.
 */
using System;
using ZALRIVAN;
using System.Collections.Generic;
using System.Linq;
using NoxLibrary;
using Random = UnityEngine.Random;

public abstract class AnimatronicPatrolBrain {
    protected string lastRoom, currentRoom;
    
    protected abstract IEnumerable<string> GetExcludedRooms();

    /// <summary>
    /// Starting at 10 means an unvisited room (stamp 0) has staleness equal to the counter. Every
    /// visited room is stamped at least 10, so it is always less stale than an unvisited one.
    /// </summary>
    protected int currentIteration = 10;
    protected readonly Dictionary<string, int> visitedRooms = new();
    protected readonly HashSet<string> excludedRooms;

    public AnimatronicPatrolBrain() {
        // GetExcludedRooms is called from the base constructor, before any subclass constructor
        // body has run.
        excludedRooms = new HashSet<string>(GetExcludedRooms());
    }

    public int GetRoomStaleness(string roomName) 
        => currentIteration - visitedRooms.GetValueOrDefault(roomName);

    public float GetRoomStalnessWeight(string roomName) {
        // Banned rooms return float.Epsilon, a weight just above zero, instead of their staleness.
        if (IsNight5Ban(roomName) || IsNight4Ban(roomName))
            return float.Epsilon;
        float staleness = GetRoomStaleness(roomName);
        // Squaring sharpens the bias toward stale rooms: staleness 2 and 4 give weights 4 and 16.
        return staleness * staleness;
    }

    private bool IsNight5Ban(string roomName) {
        if(LocationManager.LoadedNightConfig != null
           && LocationManager.LoadedNightConfig.prefixData.EndsWith("5")
           && (roomName == "Backstage Past" || roomName == "Basement Past"))
            return true;
        return false;
    }

    
    private bool IsNight4Ban(string roomName) {
        if (SingletonMB<ObjectiveSystem>.Instance.currentObjective == "Find a way to lure the bear"
            && (roomName == "Storage Past" || roomName == "Security Room Past"))
            return true;
        return false;
    }

    public float GetRoomWeight(string roomName, LockedDoorsSO lockedDoorsSO) {
        if (
            roomName == lastRoom 
            || roomName == currentRoom 
            || excludedRooms.Contains(roomName)
            || lockedDoorsSO.IsDoorLocked(currentRoom, roomName)
            || IsNight4Ban(roomName)
            || IsNight5Ban(roomName)
        ) return float.Epsilon;
        return GetRoomStalnessWeight(roomName);
    }
    
    public void OnRoomEnter(string roomName) {
        if(roomName == currentRoom || string.IsNullOrEmpty(roomName))
            return;
        
        // The room is stamped first and the counter is then incremented. Entering A at 10 stores
        // A=10 and moves the counter to 11, so A's staleness is 1.
        visitedRooms[roomName] = currentIteration++;
        lastRoom = currentRoom;
        currentRoom = roomName;
    }

    public IEnumerable<string> GetPreferrableRooms(IEnumerable<string> rooms, LockedDoorsSO lockedDoorsSO) {
        // The strictest filter: it also rules out the room just left and the current room.
        return rooms.Where(r => 
                r != lastRoom
                && r != currentRoom
                && !excludedRooms.Contains(r)
                && !lockedDoorsSO.IsDoorLocked(currentRoom, r)
                && !IsNight4Ban(r)
                && !IsNight5Ban(r)
        );
    }
    
    public IEnumerable<string> GetAcceptableRooms(IEnumerable<string> rooms, LockedDoorsSO lockedDoorsSO) {
        // Allows going back to the last room or the current room.
        return rooms.Where(r =>
                !excludedRooms.Contains(r)
                && !lockedDoorsSO.IsDoorLocked(currentRoom, r)
                && !IsNight4Ban(r)
                && !IsNight5Ban(r)
        );
    }
    
    public IEnumerable<string> GetUnlockedRooms(IEnumerable<string> rooms, LockedDoorsSO lockedDoorsSO) {
        // Also allows excluded rooms; only locked doors and the night or objective bans still
        // apply.
        return rooms.Where(r => 
            !lockedDoorsSO.IsDoorLocked(currentRoom, r)
            && !IsNight4Ban(r)
            && !IsNight5Ban(r)
        );
    }

    public string GetNextPatrolRoom(IEnumerable<string> adjacentRooms) {
        var lockedDoorsSO = LockedDoorsSO.GetInstance(GameManager.GetCurrentNight());
        var targets = GetPreferrableRooms(adjacentRooms, lockedDoorsSO);
        if (targets.Any())
            return targets.WeightedRandom(r => GetRoomStalnessWeight(r), Random.value);
        
        targets = GetAcceptableRooms(adjacentRooms, lockedDoorsSO);
        if (targets.Any())
            return targets.WeightedRandom(r => GetRoomStalnessWeight(r), Random.value);

        targets = GetUnlockedRooms(adjacentRooms, lockedDoorsSO);
        if (targets.Any())
            return targets.WeightedRandom(r => GetRoomStalnessWeight(r), Random.value);
        
        //They need to go somewhere to avoid crashes
        var result = adjacentRooms.WeightedRandom(r => GetRoomWeight(r, lockedDoorsSO), Random.value);
        
        return result;
    }
}
