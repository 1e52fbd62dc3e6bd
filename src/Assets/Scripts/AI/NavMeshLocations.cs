using System;
using System.Collections.Generic;
using System.Linq;
using NoxLibrary;
using UnityEngine;
using UnityEngine.AI;

using Random = UnityEngine.Random;

/// <summary>
/// Scene singleton describing the rooms: each room's adjacent rooms, hiding spots and Chica search
/// tags. Rooms are matched by Transform name, ignoring case. The static Try and Has queries return
/// false when no instance exists.
/// </summary>
public class NavMeshLocations : SingletonMB<NavMeshLocations>
{
	[System.Serializable]
	public struct AdjacentRoomsInfo
	{
		public Transform Current;
		public Transform[] Adjacent;
		public readonly override string ToString()
		{
			// Example: room "A" next to "B" and "C" prints as "A - [B,C]".
			return $"{Current.name} - [{string.Join(',', Adjacent.Select(t => t.name))}]";
		}
	}
	[System.Serializable]
	public struct HidingSpotLocations
	{
		public Transform Current;
		public Transform[] Spots;
	}

	[SerializeField] GameObject RoomsContainer;
	[SerializeField] GameObject OffMeshLinkContainer;
	/// <summary>
	/// Added unchanged to every room center that the position queries return, so it is the same
	/// offset on every call.
	/// </summary>
	[SerializeField] Vector3 scatter_offset;
	[SerializeField] AdjacentRoomsInfo[] adjacentRoomInfoList;
	[SerializeField] HidingSpotLocations[] hidingSpotInfoList;

	[SerializeField] private Vector3 floorCenter;
	[SerializeField] private Vector3 floorSize;
	[SerializeField] SaveChicaSearchTag[] savedChicaSearchTags;
	//Nav Mesh Areas
	public static int walkable_area_mask
    {
        get
        {
			// This is the area index as GetAreaFromName gives it, not a bit mask.
			return NavMesh.GetAreaFromName("Walkable");
		}
    }
	public int test_mask
    {
        get
        {
			return NavMesh.GetAreaFromName("Walkable");
		}
    }
    #region Mono Methods
    protected void OnEnable()
    {
        // Applies the current night's locked doors each time the object is enabled.
        UpdateLockedDoors();
        // LocationManager may not exist yet, so registration waits until its instance does.
        this.InvokeDelayed(new WaitUntil(() => SingletonMB<LocationManager>.Instance), ()=>
        {
            SingletonMB<LocationManager>.Instance.SetNavMeshReference(this);
        });

		// Rebuilt on every enable. GetComponentsInChildren skips colliders on inactive children.
		doorLoc = new List<BoxCollider>(GetComponentsInChildren<BoxCollider>());

	}


    #endregion

    #region Properties

    #endregion

    #region Static Methods
    /// <summary>
    /// Updates the locked status of navmesh off mesh links
    /// </summary>
    public void UpdateLockedDoors()
    {
		var locked = LockedDoorsSO.GetInstance(GameManager.GetCurrentNight());
		foreach (Transform t in OffMeshLinkContainer.transform)
		{
			// Each link object must be named "Link: A <=> B". The first six characters are skipped
			// without being checked, and "Link: A <=> B" gives ["A", "B"]. A shorter name, or one
			// without " <=> ", throws.
			var room_names = t.name.Substring("Link: ".Length).Split(" <=> ").ToArray();
			// The link stays active unless that night's data locks the door between the two rooms.
			t.gameObject.SetActive(!locked.IsDoorLocked(room_names[0], room_names[1]));
		}
    }

    /// <summary>
    /// True when exactly one entry's Current is named target_room and that entry has at least one
    /// spot. SingleOrDefault throws if two entries share the name, and every entry needs Current
    /// assigned.
    /// </summary>
    public static bool HasRandomHidingSpotLocations(string target_room)
	{
		//Check if instance exists
		if (!SingletonMB<NavMeshLocations>.Instance)
		{
			return false;
		}


        //Get refference to all (at current time only 1 room should can match) rooms that are at least equal and have a hiding spot container
        HidingSpotLocations track_room = SingletonMB<NavMeshLocations>.Instance.hidingSpotInfoList.Where(location => location.Current.name.Equals(target_room, StringComparison.OrdinalIgnoreCase)).SingleOrDefault();
        //if SOMEHOW something is wrong cache out
        if(track_room.Current == null || !track_room.Current.name.Equals(target_room, StringComparison.OrdinalIgnoreCase) || track_room.Spots == null || track_room.Spots.Length <= 0)
        {
            return false;
        }

		return true;
	}

	/// <summary>
	/// Unlike hiding spots, any number of tags may match. The result is true when at least one
	/// does.
	/// </summary>
	public static bool HasRandomChicaHidingSpotLocations(string target_room)
    {
		//Check if instance exists
		if (!SingletonMB<NavMeshLocations>.Instance || SingletonMB<NavMeshLocations>.Instance.savedChicaSearchTags == null)
		{
			return false;
		}

		SaveChicaSearchTag[] search_tags = SingletonMB<NavMeshLocations>.Instance.savedChicaSearchTags.Where(t => t.Room.Equals(target_room, StringComparison.OrdinalIgnoreCase)).ToArray(); 

        return search_tags != null && search_tags.Length > 0;
	}

	/// <summary>
	/// Picks uniformly among the room's tags other than exclusion. If the room's only tag is
	/// exclusion, this gives false and chicaSpot stays null.
	/// </summary>
	public static bool TryChicaGetRandomHidingSpotLocations(string target_room, out SaveChicaSearchTag chicaSpot, SaveChicaSearchTag exclusion)
	{
        //Init out param
        chicaSpot = null;

        //Check if instance exists
        if (!SingletonMB<NavMeshLocations>.Instance || SingletonMB<NavMeshLocations>.Instance.savedChicaSearchTags == null)
		{
			return false;
		}

		//Get refference to all (at current time only 1 room should can match) rooms that are at least equal and have a hiding spot container
		SaveChicaSearchTag[] search_tags = SingletonMB<NavMeshLocations>.Instance.savedChicaSearchTags.Where(t => t.Room.Equals(target_room, StringComparison.OrdinalIgnoreCase)).ToArray();
		//if SOMEHOW something is wrong cache out
		if (search_tags != null && search_tags.Length > 0)
		{
			//if exclusions are set - remove them from the array of positions
			if (exclusion != null)
			{
				search_tags = search_tags.Where(spot => spot != exclusion).ToArray();
			}


            if (search_tags.Length > 0)
			{
				//Pick a random location
				chicaSpot = search_tags[Random.Range(0, search_tags.Length)];

				return true;
			}
		}

		return false;
	}

	public static bool TryChicaGetNearestHidingSpotLocationsByOrigin(string target_room, out SaveChicaSearchTag chicaSpot, SaveChicaSearchTag exclusion, Vector3 origin)
	{
        //Init ou tparam
        chicaSpot = null;

        //Check if instance exists
        if (!SingletonMB<NavMeshLocations>.Instance || SingletonMB<NavMeshLocations>.Instance.savedChicaSearchTags == null)
		{
			return false;
		}

		//Get refference to all (at current time only 1 room should can match) rooms that are at least equal and have a hiding spot container
		SaveChicaSearchTag[] search_tags = SingletonMB<NavMeshLocations>.Instance.savedChicaSearchTags.Where(t => t.Room.Equals(target_room, StringComparison.OrdinalIgnoreCase)).ToArray();
		//if SOMEHOW something is wrong cache out
		if (search_tags != null && search_tags.Length > 0)
		{
			//if exclusions are set - remove them from the array of positions
			if (exclusion != null)
			{
				search_tags = search_tags.Where(spot => spot != exclusion).ToArray();
			}


			if (search_tags.Length > 0)
			{
				//Pick the nearest location
				chicaSpot = search_tags.OrderBy(item => Vector3.Distance(origin, item.Position)).First();

				return true;
			}
		}
				Log.Error("Not FOund?");
		return false;
	}

	/// <summary>
	/// Attempts to get a random hiding spot location within a room using <see cref="NavMeshLocations"/>
	/// </summary>
	/// <param name="target_room">Room to query</param>
	/// <param name="location">Output location</param>
	/// <param name="exclusions">Exlcuded spot names</param>
	/// <returns></returns>
	public static bool TryGetRandomHidingSpotLocations(string target_room, out Vector3 location, string[] exclusions = null)
    {
		//Init ou tparam
		location = Vector3.zero;

		//Check if instance exists
		if (!SingletonMB<NavMeshLocations>.Instance)
        {
			return false;
        }

		//Get refference to all (at current time only 1 room should can match) rooms that are at least equal and have a hiding spot container
		HidingSpotLocations track_room = SingletonMB<NavMeshLocations>.Instance.hidingSpotInfoList.Where(a => a.Current.name.Equals(target_room, StringComparison.OrdinalIgnoreCase)).SingleOrDefault();
		//if SOMEHOW something is wrong cache out
		if (track_room.Current != null && track_room.Current.name.Equals(target_room, StringComparison.OrdinalIgnoreCase) && track_room.Spots != null && track_room.Spots.Length > 0)
        {
            //Pick a random location
            if (exclusions != null && exclusions.Length > 0)
            {
                //Cache all spots that match v-
                Transform[] spots_final = null;

                bool BlackListContains(Transform spot, string blacklist) => spot.name.Contains(blacklist);

                //Exclude - v
				int BlackListsCoincidesWithSpotName(Transform spot) => exclusions.Where(e => BlackListContains(spot, e)).Count();
                // A spot is dropped when its name contains any exclusion, case-sensitively: "Bed"
                // drops both "Bed_01" and "UnderBed". If every spot is dropped the result is
                // false, with no fallback to the excluded spots.
                spots_final = track_room.Spots.Where(spot => BlackListsCoincidesWithSpotName(spot) <= 0).ToArray();

                if (spots_final.Length > 0)
                {
					location = spots_final[Random.Range(0, spots_final.Length)].position;
					return true;
				}
				//DEBUG: No valid spot
				return false;
            }

			// Without exclusions, any spot of the room may be picked.
			location = track_room.Spots[Random.Range(0, track_room.Spots.Length)].position;
			return true;
        }
		return false;
	}

	/// <summary>
	/// Attempts to get a random hiding spot location within a room using <see cref="NavMeshLocations"/>, this will also attempt to limit the range of spots
	/// </summary>
	/// <param name="target_room">Room to query</param>
	/// <param name="position">Center of the sphere</param>
	/// <param name="radius">Radius of sphere</param>
	/// <param name="location">Output location</param>
	/// <returns></returns>
	public static bool TryGetRandomHidingSpotLocations(string target_room, Vector3 position, float radius, out Vector3 location)
	{
		//Init ou tparam
		location = Vector3.zero;

		//Check if instance exists
		if (!SingletonMB<NavMeshLocations>.Instance)
		{
			return false;
		}

		//Get refference to all (at current time only 1 room should can match) rooms that are at least equal and have a hiding spot container
		HidingSpotLocations track_room = SingletonMB<NavMeshLocations>.Instance.hidingSpotInfoList.Where(a => a.Current.name.Equals(target_room, StringComparison.OrdinalIgnoreCase)).SingleOrDefault();
		//if SOMEHOW something is wrong cache out
		if (track_room.Current != null && track_room.Current.name.Equals(target_room, StringComparison.OrdinalIgnoreCase) && track_room.Spots != null && track_room.Spots.Length > 0)
		{
			//Cache a new array including only spots that are within radius
			Transform[] spots = track_room.Spots.Where(s => Vector3.Magnitude(position - s.position) <= radius).ToArray();

            //Success - random location included center the radius locations
            if (spots != null && spots != null && spots.Length > 0)
			{
				// A spot exactly at radius counts as inside. Distance is 3D, so height differences
				// count.
				location = spots[Random.Range(0, spots.Length)].position;
			}
			//Failsafe - Get's all locations
			else
			{
				// With no spot inside the radius, any spot of the room is used, so the radius
				// alone never makes this fail.
				location = track_room.Spots[Random.Range(0, track_room.Spots.Length)].position;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Attempts to get the center position of the room, if not successful outputs a zero'd vector3
	/// </summary>
	/// <param name="target_room"></param>
	/// <param name="location"></param>
	/// <returns></returns>
	public static bool TryGetPositionOfRoom(string target_room, out Vector3 location)
    {
		//Init ou tparam
		location = Vector3.zero;

		//Check if instance exists
		if (!SingletonMB<NavMeshLocations>.Instance)
		{
			return false;
		}
		//Get refference to all (at current time only 1 room should can match) rooms that are at least equal
		Transform track_room = SingletonMB<NavMeshLocations>.Instance.adjacentRoomInfoList.Where(a => a.Current.name.Equals(target_room, StringComparison.OrdinalIgnoreCase)).SingleOrDefault().Current;
		//if SOMEHOW something is wrong cache out
		if (track_room is not null)
        {
			//Get the level deisgn center of the track room and add scattering
			location = GetRoomCenter(track_room) + SingletonMB<NavMeshLocations>.Instance.scatter_offset;
			// The room is looked up in adjacentRoomInfoList, so it needs an entry there even if it
			// has hiding spots.
			return true;
		}
		return false;
	}
	/// <summary>
	/// Attempts to get the transform of the room, if not successful outputs null
	/// </summary>
	/// <param name="target_room"></param>
	/// <param name="trans"></param>
	/// <returns></returns>
	public static bool TryGetTransformOfRoom(string target_room, out Transform trans)
	{
        //Init ou tparam
        trans = null;

		//Check if instance exists
		if (!SingletonMB<NavMeshLocations>.Instance)
		{
			return false;
		}
		//Get refference to all (at current time only 1 room should can match) rooms that are at least equal
		Transform track_room = SingletonMB<NavMeshLocations>.Instance.adjacentRoomInfoList.Where(location => location.Current.name.Equals(target_room, StringComparison.OrdinalIgnoreCase)).SingleOrDefault().Current;
		//if SOMEHOW something is wrong cache out
		if (track_room is not null)
		{
			trans = track_room;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Attempts to grab a random location of an adjacent room to the current room
	/// </summary>
	/// <param name="current_room"></param>
	/// <param name="location"></param>
	/// <returns></returns>
	public static bool TryGetRandomAdjacentPostion(string current_room, out Vector3 location)
    {
		//Init ou tparam
		location = Vector3.zero;

		//Check if instance exists
		if (!SingletonMB<NavMeshLocations>.Instance)
		{
			return false;
		}


		//Get refference to all (at current time only 1 room should can match) rooms that are at least equal
		Transform[] adjacentRooms = SingletonMB<NavMeshLocations>.Instance.adjacentRoomInfoList.Where(a => a.Current.name.Equals(current_room, StringComparison.OrdinalIgnoreCase)).SingleOrDefault().Adjacent;
		//if SOMEHOW something is wrong cache out
		if (adjacentRooms != null)
		{
			//Get the level deisgn center of the track room and add scattering
			location = GetRoomCenter(adjacentRooms.Random(Random.value)) + SingletonMB<NavMeshLocations>.Instance.scatter_offset;
			// A missing room yields the default entry, whose null Adjacent makes this return
			// false.
			return true;
		}
		return false;
	}

	/// <summary>
	/// Attempts to grab the name of a random adjacent room to the current room
	/// </summary>
	/// <param name="current_room"></param>
	/// <param name="adjacent_room"></param>
	/// <returns></returns>
	public static bool TryGetRandomAdjacent(string current_room, out string adjacent_room)
	{
		//Init ou tparam
		adjacent_room = String.Empty;

		//Check if instance exists
		if (!SingletonMB<NavMeshLocations>.Instance)
		{
			return false;
		}


		//Get refference to all (at current time only 1 room should can match) rooms that are at least equal
		Transform[] adjacentRooms = SingletonMB<NavMeshLocations>.Instance.adjacentRoomInfoList.Where(location => location.Current.name.Equals(current_room, StringComparison.OrdinalIgnoreCase)).SingleOrDefault().Adjacent;
		//if SOMEHOW something is wrong cache out
		if (adjacentRooms != null)
		{
			adjacent_room = adjacentRooms.Random(Random.value).name;

			return true;
		}
		return false;
	}

	/// <summary>
	/// Attempts to grab a random location that is closest to the current position or in some cases target room
	/// </summary>
	/// <param name="current_room"></param>
	/// <param name="location"></param>
	/// <returns></returns>
	public static bool TryGetClosestAdjacentRoom(string current_room, Vector3 current_location, out Vector3 location)
    {
		//Init ou tparam
		location = Vector3.zero;

		//Check if instance exists
		if (!SingletonMB<NavMeshLocations>.Instance)
		{
			return false;
		}
		//Get refference to all (at current time only 1 room should can match) rooms that are at least equal
		Transform[] adjacentRooms = SingletonMB<NavMeshLocations>.Instance.adjacentRoomInfoList.Where(a => a.Current.name.Equals(current_room, StringComparison.OrdinalIgnoreCase)).SingleOrDefault().Adjacent;
		//if SOMEHOW something is wrong cache out
		if (adjacentRooms != null)
		{
			//Create some easy-to-access variables
			Vector3 position = GetRoomCenter(adjacentRooms[0]);
			// Adjacent must not be empty, because index 0 is read before the loop.
			Transform tracking = adjacentRooms[0];
			float distance = Vector3.Distance(current_location, adjacentRooms[0].position);
			
			//Loop through - note index starts at 1 because 0 was already done - and if the distance is far than the current set new indexes
			for (int i = 1; i < adjacentRooms.Length; i++)
			{
				float new_distance = Vector3.Distance(current_location, adjacentRooms[i].position);
				// The strict comparison keeps the earlier room when distances are equal. Distances
				// use each room's transform position.
				if(distance > new_distance)
                {
					tracking = adjacentRooms[i];
					position = adjacentRooms[i].position;
					distance = new_distance;
                }
            }

			//set output and carry on
			location = position + SingletonMB<NavMeshLocations>.Instance.scatter_offset;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Attempts to get the names of all the rooms adjacent to the current room, otherwise it has a validity check if the level index can support it<para/>
	/// Is useful for possibly selecting rooms that Bonnie can possibly watch
	/// </summary>
	/// <param name="current_room"></param>
	/// <param name="adjacentRooms"></param>
	/// <returns></returns>
	public static bool TryGetAdjacentRooms(string current_room, out IEnumerable<string> adjacentRooms)
	{
		//Check if instance exists
		if (SingletonMB<NavMeshLocations>.Instance)
		{
			//Get refference to all (at current time only 1 room should can match) rooms that are at least equal
			Transform[] roomItems = SingletonMB<NavMeshLocations>.Instance.adjacentRoomInfoList.Where(location => location.Current.name.Equals(current_room, StringComparison.OrdinalIgnoreCase)).SingleOrDefault().Adjacent;
			//if SOMEHOW something is wrong cache out
			if (roomItems != null)
			{
				// Select is deferred, so the names are read from the Transforms only when the
				// caller enumerates them.
				adjacentRooms = roomItems.Select(t => t.name);
				return true;
			}
		}

		adjacentRooms = null;
		return false;
	}
#endregion

	#region Methods
	/// <summary>
	/// Attempts to find the level design center - returns room position if failed
	/// </summary>
	/// <param name="roomTransform"></param>
	/// <returns></returns>
	public static Vector3 GetRoomCenter(Transform roomTransform)
	{
		//Get center - fall back to the room position if unable to locate one
		if (!roomTransform.TryFind("Center", out Transform center))
		{
			return roomTransform.position;
		}
        return center.position;
	}
    #endregion

	/// <summary>
	/// Serialized links that are read only by QueryBonnieDistanceFromDoor.
	/// </summary>
	[SerializeField] private List<OffMeshLink> offMeshLinksPast = new List<OffMeshLink>();
	/// <summary>
	/// Replaced in OnEnable by the child BoxColliders.
	/// </summary>
	public List<BoxCollider> doorLoc = new List<BoxCollider>();
	/// <summary>
	/// Querys if bonnie is a certain distance from the door
	/// </summary>
	/// <param name="TargetRoomName">Returns false it means there isnt a door </param>
	/// <returns></returns>
	public bool QueryBonnieDistanceFromDoor(string TargetRoomName)
	{
		// False while Spring Bonnie's agent is disabled or its object is inactive.
		if (!SingletonMB<BonnieController>.Instance.GetSpringBonnie.NavigationAgent.enabled || !SingletonMB<GameManager>.Instance.SpringBonnie.gameObject.activeSelf) return false;
		// With no LocationManager both names are null, and the Contains calls below throw.
		var currentRoom = SingletonMB<LocationManager>.Instance?.CurrentRoomName; //Our Current Room
		var currentLocation = SingletonMB<LocationManager>.Instance?.CurrentLocationName; //Our Current Room
		// Pizzeria Past Doors Handling
		var isPizzeriaPast = currentRoom.Contains("Past"); //Check if we are in pizzeria past
		var isOswaldsHouseAtNight = currentLocation == "Oswald's House" && currentRoom.Contains("Night"); // Did we go to oshos at night? Lets know
		Debug.LogError($"Room to check against: {TargetRoomName} - Current Room: {currentRoom} - Is osh night?: {isOswaldsHouseAtNight} - is piz past?: {isPizzeriaPast}");
		// Only rooms whose name contains "Past", or night rooms in Oswald's House, are checked.
		// Anywhere else the result is false.
		if (isPizzeriaPast || isOswaldsHouseAtNight)
		{
			for (var i = 0; i < offMeshLinksPast.Count; i++) //Iterate through the Pizzeria Past Off Mesh Links 
			{
				if (!offMeshLinksPast[i].gameObject.name.Contains(currentRoom)) continue; //Check if the the off mesh link container contains the current room we are at, if it isnt continue
				// Splitting on "<=>" keeps the surrounding spaces: "Link: A <=> B" gives ["A ", "
				// B"], hence the Contains tests.
				var link = offMeshLinksPast[i].gameObject.name.Replace("Link: ", "").Split("<=>");//Remove the word "Link: " and seperate by the doors by all instances of "<=>"
				var roomToCheck = link[1]; //The Door we want to check if bot is nearby
				// The first link whose first side contains the current room and whose second side
				// contains the target decides the result. Later links are not tried.
				if (!link[0].Contains(currentRoom) || !roomToCheck.Contains(TargetRoomName)) continue; //Check if the off mesh link is valid, if it isnt continue
				// Measured in 3D from Spring Bonnie to the link's end point. A distance of exactly
				// 2.1 still counts as near.
				return Vector3.Distance(SingletonMB<BonnieController>.Instance.GetSpringBonnie.transform.position,
						offMeshLinksPast[i].endTransform.position) <= 2.1f; //It is valid, so check if bonnie is near the door
			}
		}
        return false;//No Valid Link found
    }

}
