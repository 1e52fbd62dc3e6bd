using LazyMagic.LazyHelpers;
using MoreMountains.Feedbacks;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using ZALRIVAN;

public class LocationManager : SingletonMB<LocationManager>
{
	#region Constants

	public const int JUMPSCARE_COUNTER_INCREMENT = 1;
	public const int JUMPSCARE_COUNTER_DECREMENT_MIN = 5;
	public const int JUMPSCARE_COUNTER_DECREMENT_MAX = 5;
	public const int JUMPSCARE_COUNTER_MAX = 2;
	public const float JUMPSCARE_COUNTER_INCREMENT_CHANCE = 0.75f;
	public const float JUMPSCARE_CHANCE = 0.5f;

	#endregion

	#region Static

	public static List<IAnimatronicController> ACTIVE_ANIMATRONIC_CONTROLLERS = new();

	public static bool SpawnPlayerToScenePosition = false;

	public static RoomLoadType RoomLoadType = RoomLoadType.Playable;

	/// <summary>Set this value before running the LocationManager.TryLoadLocation method to specifically log the scene &amp; spawnpoints to initiate before loading into a level.</summary>
	public static Room.RoomLoadInfo DEBUG_RoomLoadInfo = null;

	/// <summary>
	/// Toggles the fake lights of the current <see cref="Room"/>.
	/// </summary>
	/// <param name="lights">Indicates whether to enable or disable the fake lights.</param>
	public static void ToggleFakeLights(bool lights)
	{
		// CurrentRoom is only set by a Playable room load, so this needs one to have happened.
		if (!SingletonMB<LocationManager>.Instance) return;

		SingletonMB<LocationManager>.Instance.CurrentRoom.ToggleFakeLights(lights);
	}

	/// <summary>
	/// Toggles the lights of the visible room.
	/// </summary>
	public static void ToggleLights()
	{
		if (!SingletonMB<LocationManager>.Instance) return;

		ToggleLights(SingletonMB<LocationManager>.Instance.visibleRoomName);
	}

	/// <summary>
	/// Toggles the lights of the specified room.
	/// </summary>
	/// <param name="room">The name of the room to toggle the lights for.</param>
	public static void ToggleLights(string room)
	{
		if (!SingletonMB<LocationManager>.Instance) return;

		// The lit state is saved per location prefix, so a toggle persists in the save even for
		// rooms that are not loaded.
		SingletonMB<LocationManager>.Instance.SetRoomLit(room, !SingletonMB<LocationManager>.Instance.IsRoomLit(room));

		// Check if the room to toggle is the same as the visible room
		if (SingletonMB<LocationManager>.Instance.visibleRoomName.Equals(room, StringComparison.OrdinalIgnoreCase))
		{
			// Toggle the lights of the current room
			SingletonMB<LocationManager>.Instance.CurrentRoom.ToggleLights(SingletonMB<LocationManager>.Instance.IsRoomLit(room));
		}

		// Notify other objects that the lights have been toggled
		SingletonMB<LocationManager>.Instance.isLightsOn.Invoke(SingletonMB<LocationManager>.Instance.IsRoomLit(room));
	}

	/// <summary>
	/// Sets the state of lights in one room of the current location. 
	/// NOTE: If the room name is changed to the current VisibleRoom, the lights for the VisibleRoom will update to match
	/// </summary>
	/// <param name="room">Name of the room to be updated</param>
	/// <param name="flag">Whether the room's lights are on or off</param>
	public static void SetLight(string room, bool flag)
	{
		if (!SingletonMB<LocationManager>.Instance) return;

		SingletonMB<LocationManager>.Instance.SetRoomLit(room, flag);

		if (SingletonMB<LocationManager>.Instance.VisibleRoom)
		{
			// if the room param is the same as the visible room name,
			if (SingletonMB<LocationManager>.Instance.visibleRoomName == room)
				// toggle the lights
				SingletonMB<LocationManager>.Instance.VisibleRoom.ToggleLights(SingletonMB<LocationManager>.Instance.IsRoomLit(room));
		}
	}

	/// <summary>
	/// Sets the state of all lights in the current location. 
	/// NOTE: if the paramater changes the VisibleRoom, the lights will be updated accordingly.
	/// </summary>
	/// <param name="flag">Any room that controls lights will use this value to determine whether their respective rooms' lights will be on or off.</param>
	public static void SetAllLights(bool flag)
	{
		if (!SingletonMB<LocationManager>.Instance) return;

		// update all of the rooms
		foreach (string roomName in SingletonMB<LocationManager>.Instance.CurrentPathfindingData.GetRoomNames)
		{
			SingletonMB<LocationManager>.Instance.SetRoomLit(roomName, flag);
		}
		// refresh the visible room to have the lights updated
		SingletonMB<LocationManager>.Instance.VisibleRoom?.ToggleLights(SingletonMB<LocationManager>.Instance.IsRoomLit(SingletonMB<LocationManager>.Instance.visibleRoomName));
	}

	#endregion

	#region Instance

	[SerializeField] private AudioMix doorShutVolume;

	/// <summary>
	/// Prefab for the cctv filter.
	/// </summary>
	[SerializeField] private GameObject cctvFilterPrefab;

	/// <summary>
	/// A list of default location configurations, assigned through inspector.
	/// </summary>
	[SerializeField] private SerializableList<LocationConfigScript> locationConfigs;

	/// <summary>
	/// Configuration of configuration thingies for the current npc.
	/// </summary>
	[SerializeField] private NpcInfoDataScript currentNpcConfig;

	public static NPCController[] npcControllers;

	/// <summary>
	/// The current location configuration.
	/// </summary>
	private LocationConfigScript currentLocationConfig;

	/// <summary>
	/// The current night configuration.
	/// </summary>
	private NightInfoDataScript currentNightConfig;

	/// <summary>
	/// The room currently assigned to be visibile within the CCTVSystem.
	/// </summary>
	private Room visibleRoom;

	/// <summary>
	/// The room currently occupied by the player.
	/// </summary>
	private Room currentRoom;

	/// <summary>
	/// The name of the room currently occupied by the player.
	/// </summary>
	private string currentRoomName;

	/// <summary>
	/// The name of the room currently assigned to be visible within the CCTVSystem.
	/// </summary>
	private string visibleRoomName;

	private string previousRoomName;

	/// <summary>
	/// The door connection id.
	/// </summary>
	private int connectionIndex;

	/// <summary>
	/// Has the level been loaded.
	/// </summary>
	private bool locationLoaded;
	private Pathfinding pathfinder;
	private bool jumpscareReady = false;

	/// <summary>
	/// Notifies listeners whether the lights are on after toggling them.
	/// </summary>
	public Action<bool> isLightsOn;

	/// <summary>
	/// Invoked once a room has finished loading.
	/// </summary>
	public Action OnRoomLoaded;

	public LayerMask WallLayerMask;

	public TraverseType traverseType;
	#endregion

	#region API

	/// <summary>
	/// Sets whether a room's light should be on or off within the current night configuration.
	/// </summary>
	/// <param name="roomName">Room being toggled.</param>
	/// <param name="flag">True if the room is on or false if it's off.</param>
	public void SetRoomLit(string roomName, bool flag)
	{
		if (flag)
			GameSave.Current.SetRoomLit(LocationPrefix, roomName);
		else
			GameSave.Current.SetRoomUnlit(LocationPrefix, roomName);
	}

	/// <summary>
	/// Sets the ConnectionID of the previous door we exited
	/// in order to spawn at the correct entrance.
	/// </summary>
	public void SetDoorConnectionID(int id)
	{
		connectionIndex = id;
	}

	public void SetVentConnectionID(int id)
	{
		connectionIndex = id;
	}

	private NightInfoDataScript nextLevel;
	/// <summary>
	/// Sets the next level to be played after the current one
	/// </summary>
	/// <param name="level"></param>
	public void SetNextLevel(NightInfoDataScript level)
	{
		nextLevel = level;
	}

	public bool HasNextLevel()
	{
		return nextLevel != null;
	}

	public void ClearNextLevel()
	{
		SetNextLevel(null);
	}

	/// <summary>
	/// Returns the next level
	/// </summary>
	/// <returns></returns>
	public NightInfoDataScript GetNextLevel()
	{
		return nextLevel;
	}

	public string roomName => visibleRoomName;

	/// <summary>
	/// Location Name used in TextUI
	/// </summary>
	public string CurrentLocationName => currentLocationConfig.locationName;

	/// <summary>
	/// Sets the location configurations if there is none already set in the inspector.
	/// </summary>
	public void SetLocationConfigs(LocationConfigScript[] vals)
	{
		// initialize if null
		if (locationConfigs == null)
			locationConfigs = new SerializableList<LocationConfigScript>();

		// The inspector list is replaced, not merged.
		locationConfigs.Clear();

		foreach (var item in vals)
			locationConfigs.Add(item);
	}

	/// <summary>
	/// Tries to add a location config to the list of configs if not already set.
	/// </summary>
	/// <param name="config">The configuration to add.</param>
	/// <returns>True if config was successfully added or false if the configuration already exists.</returns>
	public bool TryAddLocationConfig(LocationConfigScript config)
	{
		// initialize if null
		if (locationConfigs == null)
			locationConfigs = new SerializableList<LocationConfigScript>();

		// a location config of this type already exists
		if (locationConfigs.Contains(config))
			return false;

		locationConfigs.Add(config);
		return true;
	}

	#endregion

	#region Properties

	/// <summary>
	/// Gets the active NavMeshLocations.
	/// </summary>
	public NavMeshLocations ActiveNavMeshLocation { get => navMeshLocations; }

	/// <summary>
	/// Shortcut for accessing the VisibleRoom.
	/// </summary>
	public Room VisibleRoom => visibleRoom;

	/// <summary>
	/// Shortcut for accessing the CurrentRoom.
	/// </summary>
	public Room CurrentRoom => currentRoom;

	/// <summary>
	/// Gets the active visible Room.
	/// </summary>
	public string VisibleRoomName => visibleRoomName;

	/// <summary>
	/// Gets the active CurrentRoom.
	/// </summary>
	public string CurrentRoomName => currentRoomName;

	/// <summary>
	/// Gets the PreviousRoomName.
	/// </summary>
	public string PreviousRoomName => previousRoomName;

	/// <summary>
	/// Gets the prefix of map names.
	/// </summary>
	public string LocationPrefix => LoadedNightConfig.prefixData;

	/// <summary>
	/// Gets a short name of the current location. Ex: "Mysterious Mr. Arcade" -> "MMA".
	/// </summary>
	public string LocationShort => LoadedNightConfig.GetLocationShort();

	/// <summary>
	/// Gets the pathfinding data.
	/// </summary>
	public Pathfinding Pathfinder => pathfinder;

	/// <summary>
	/// Can Jumpscare
	/// </summary>
	public bool JumpscareReady => jumpscareReady;

	public void SetJumpscareReady(bool flag)
	{
		jumpscareReady = flag;
	}

	/// <summary>
	/// Gets the current pathfinding data.
	/// </summary>
	public MapPathfinderDataScript CurrentPathfindingData
	{
		get
		{
			// A night that overrides pathfinding uses its own graph instead of the location's.
			// Both configs must be loaded before this is read.
			if (SingletonMB<LocationManager>.Instance.currentNightConfig.overridePathfinding)
				return SingletonMB<LocationManager>.Instance.currentNightConfig.pathfinderDataOverride;

			return SingletonMB<LocationManager>.Instance.currentLocationConfig.pathfindingData;
		}
	}

	#endregion

	#region Methods

	#region API

	/// <summary>
	/// Returns light status for the VisibleRoom
	/// </summary>
	public bool VisibleRoomIsLit => IsRoomLit(visibleRoomName);

	/// <summary>
	/// Returns the light state of the specified room in the current location
	/// </summary>
	public bool IsRoomLit(string roomName) => GameSave.Current.GetIsRoomLit(LocationPrefix, roomName);

	#endregion

	#endregion

	#region Editor

	private float targetAngle = Mathf.PI / 2;

	#endregion

	public GameObject ModuleContainer;

	protected override void Awake()
	{
		base.Awake();

		pathfinder = null;
		currentLocationConfig = null;
		currentNightConfig = null;

		// -1 marks that no door or vent has been traversed yet; SetCurrentRoom later resets it to
		// 0.
		connectionIndex = -1;
		// The controllers are collected once. NPCControllers created after Awake are not in this
		// array, so they are not enabled by location loads.
		npcControllers = FindObjectsOfType<NPCController>();
	}

	/// <summary>
	/// Starts shaking the camera of the visible room with the given intensity.
	/// </summary>
	/// <param name="itensity"></param>
	public void BonnieFootsteps(float itensity)
	{
		// The phase only restarts when no shake is running. Footsteps that arrive mid-shake raise
		// or lower the intensity but keep the current swing.
		if (cameraShakeIntensity == 0)
		{
			shakeDuration = 0;
			targetAngle = Mathf.PI / 2;
		}
		cameraShakeIntensity = itensity;
	}

	float cameraShakeIntensity = 0;
	float targetIntensity = 0;
	float shakeDuration;
	public const float SHAKE_INTENSITY_DECAY = 0.4f;
	protected void Update()
	{
		//shocking
		if (cameraShakeIntensity > 0f)
		{
			// A larger intensity makes the phase advance more slowly, so strong shakes swing more
			// slowly. At intensity 2 the phase gains 5 per second, which is 2.5 full sine cycles
			// per second.
			shakeDuration += Time.deltaTime * 10f / cameraShakeIntensity;
			float angle = shakeDuration * Mathf.PI;
			// The amplitude is only re-sampled when the phase passes a sine peak (π/2, 3π/2, …).
			// This keeps the swing from jumping mid-stroke while the intensity decays.
			if (angle > targetAngle)
			{
				targetAngle += Mathf.PI;
				targetIntensity = cameraShakeIntensity;
			}
			// At intensity 4 the peak vertical offset is 4 × 0.0025 = 0.01 units above or below
			// the room's offsetY.
			float offset = Mathf.Sin(angle) * targetIntensity * 0.0025f;
			// The decay is linear at 0.4 per second, so a shake started at 2 ends after 5 seconds.
			cameraShakeIntensity = Mathf.MoveTowards(cameraShakeIntensity, 0f, Time.deltaTime * SHAKE_INTENSITY_DECAY);

			if (VisibleRoom)
				VisibleRoom.RoomCamera.transform.localPosition = new(VisibleRoom.RoomCamera.transform.localPosition.x, VisibleRoom.offsetY + offset, VisibleRoom.RoomCamera.transform.localPosition.z);
		}
	}

	/// <summary>
	/// Is the room with npc current located in illuminated
	/// </summary>
	/// <returns></returns>
	public bool IsCurrentRoomLit()
	{
		// Rooms count as lit unless the prefix names a PIZ or OSH night. In PIZ nights the
		// generator decides, and in OSH nights the visible room's saved light state decides.
		bool isLit = true;
		if (SingletonMB<LocationManager>.Instance != null)
		{
			if (SingletonMB<LocationManager>.Instance.LocationPrefix.Contains("PIZ_Night") && SingletonMB<GeneratorSystem>.Instance != null)
			{
				isLit = SingletonMB<GeneratorSystem>.Instance.m_IsActive;
			}
			else if (SingletonMB<LocationManager>.Instance.LocationPrefix.Contains("OSH_Night"))
			{
				isLit = SingletonMB<LocationManager>.Instance.VisibleRoomIsLit;
			}
		}
		return isLit;
	}

	/// <summary>
	/// Set the current navmesh reference being used
	/// </summary>
	/// <param name="locations"></param>
	public void SetNavMeshReference(NavMeshLocations locations)
	{
		this.navMeshLocations = locations;
	}

	public void EnableNavMesh() => navMeshLocations?.gameObject?.SetActive(true);
	public void DisableNavMesh() => navMeshLocations?.gameObject?.SetActive(false);

	NavMeshLocations navMeshLocations;

	#region Room Loading

	/// <summary>
	/// Gets the relative folder path from the root scene directory of the provided room.
	/// </summary>
	/// <param name="room">Room to evaluate a folder path.</param>
	/// <returns>The relative folder path from the root scene directory of the provided room.</returns>
	public string GetRoomPath(string room)
	{
		if (!HasNightConfig())
			return room;

		return StringHelperMethods.Combine(
			LoadedLocationConfig.roomSceneDirectoryPath,
			GetRoomScene(room),
			'/');
	}

	/// <summary>
	/// Gets the scene that represents the room.
	/// </summary>
	/// <param name="room">Name of the room to get the scene for.</param>
	/// <returns>The scene path of the provided room.</returns>
	public string GetRoomScene(string room)
	{
		if (string.IsNullOrEmpty(room))
			return string.Empty;

		// get the time value of the room, if provided, otherwise use an empty string
		switch (room.Split(' ').Last())
		{
			// clears the string
			case "Night":
			case "Day":
				// This strips the trailing " Night" or " Day" together with its space, so "Kitchen
				// Night" becomes "Kitchen". A name that is only the suffix has no room part before
				// it, and Remove then gets a negative start.
				room = room.Remove(room.Length - (room.Split(' ').Last().Length + 1), room.Split(' ').Last().Length + 1);
				break;

			case "Past":
			case "Future":
				// "Ballpit Past" becomes "Ballpit (Past)", keeping the space, to match scene names
				// that end in "(Past)" or "(Future)". The PIZ animatronic check in SetCurrentRoom
				// relies on that ending.
				room = room.Remove(room.Length - room.Split(' ').Last().Length, room.Split(' ').Last().Length) + $"({room.Split(' ').Last()})";
				break;
		}

		// The scene name is the location prefix joined to the adjusted room name with '_'.
		// GetRoomPath then places it under the location's room scene directory.
		return StringHelperMethods.Combine('_', LocationPrefix, room);
	}

	/// <summary>
	/// Gets the current room scene.
	/// </summary>
	/// <returns>Current room scene.</returns>
	public string GetCurrentRoomScene() => GetRoomScene(CurrentRoomName);

	/// <summary>
	/// Gets the active visible room scene.
	/// </summary>
	/// <returns></returns>
	public string GetVisibleRoomScene() => GetRoomScene(VisibleRoomName);

	// Accessor to the currently loaded night configuration
	public static NightInfoDataScript LoadedNightConfig => Instance?.currentNightConfig ?? null;

	// Accessor to the currently loaded npc information
	public static NpcInfoDataScript LoadedNpcConfig => Instance?.currentNpcConfig ?? null;

	// Accessor to the currently loaded location configuration
	public static LocationConfigScript LoadedLocationConfig => Instance?.currentLocationConfig ?? null;

	// acessor toe see whether we have a night config
	public static bool HasNightConfig() => LoadedNightConfig != null;

	// acessor toe see whether we have a location config
	public static bool HasLocationConfig() => LoadedLocationConfig != null;

	/// <summary>
	/// Generate Pathfinding result
	/// </summary>
	public static void GeneratePathfindingResult(string strSrc) => TryGeneratePathfindingResult(strSrc, out _);

	/// <summary>
	/// Generate Pathfinding result
	/// </summary>
	public static bool TryGeneratePathfindingResult(string strSrc, out Pathfinding.PathfindingResult result)
	{
		// initialize result
		result = default;

		// cache instance
		var instance = SingletonMB<LocationManager>.Instance;

		// null test
		if (!instance || instance.pathfinder == null)
			return false;

		var nodeIndex = instance.CurrentPathfindingData.GrabIndex(strSrc);

		result = instance.pathfinder.DoPathfinding(instance.CurrentPathfindingData.GrabGraph, nodeIndex);

		return true;
	}

	/// <summary>
	/// These read the last pathfinding result, which SetCurrentRoom regenerates from the visible
	/// room on every load.
	/// </summary>
	public static int[] PathToNodeIndex(int index) => SingletonMB<LocationManager>.Instance.pathfinder.result.path[index];
	public static int[] PathToNodeIndex(string nodeName) => PathToNodeIndex(PathfindingIndex(nodeName));
	public static string GetNodeNameByIndex(int index) => SingletonMB<LocationManager>.Instance.CurrentPathfindingData.GetNodeNames[index];
	public static int PathfindingIndex(string nodeName) => SingletonMB<LocationManager>.Instance.CurrentPathfindingData.GrabIndex(nodeName);
	public static int PathfindingDistance(string nodeName) => SingletonMB<LocationManager>.Instance.Pathfinder.result.distance[PathfindingIndex(nodeName)];
	public static int PathfindingDistance(int index) => SingletonMB<LocationManager>.Instance.Pathfinder.result.distance[index];

	/// <summary>
	/// Loads the location of the given level and the scenes it starts in.
	/// </summary>
	public static bool TryLoadLocation(int levelIndex)
	{
		// TryGetLevel writes straight into the instance field, so a failed lookup leaves the
		// previous night config cleared to null.
		SingletonSO<LevelInfoCollectionScript>.Instance.TryGetLevel(levelIndex, out SingletonMB<LocationManager>.Instance.currentNightConfig);

		// entered a night not in the level info collection
		if (SingletonMB<LocationManager>.Instance.currentNightConfig == null)
		{
			Log.Error("Failed to load night, there are no night");
			return false;
		}

		// the save holds the loaded night's level, which the story, the music and the interactions check
		var prefixInfo = new NightInfoDataScript.PrefixDataInfo(LoadedNightConfig.prefixData);
		// The time text is split at spaces. With a time of "Night 3", TimePrefix is "Night" and
		// DayNumber is "3". Any further pieces are joined without spaces, and a time with no space
		// leaves DayNumber empty.
		string[] time = prefixInfo.Time.Split(' ');
		GameSave.Current.LocationShort = prefixInfo.LocationShort;
		GameSave.Current.Location = prefixInfo.Location;
		GameSave.Current.TimePrefix = time[0];
		GameSave.Current.DayNumber = string.Concat(time[1..]);

		// determine rich presence
		if (SingletonMB<LocationManager>.Instance.LocationPrefix.Contains("Episode"))
		{
			RichPresenceManager.Set_Prologue(GameSave.Current.Difficulty_Level);
		}
		else
		{
			var prefix = SingletonMB<LocationManager>.Instance.LocationPrefix;
			// The last character of the prefix is read as the day or night number. A prefix that
			// does not end in a digit yields -1.
			var val = (int)char.GetNumericValue(prefix.ToCharArray()[prefix.Length - 1]);

			if (SingletonMB<LocationManager>.Instance.LocationPrefix.Contains("Day"))
			{
				RichPresenceManager.Set_Day(val, GameSave.Current.Difficulty_Level);
			}
			else if (SingletonMB<LocationManager>.Instance.LocationPrefix.Contains("Night"))
			{
				RichPresenceManager.Set_Night(val, GameSave.Current.Difficulty_Level);
			}
		}

		// map configs to their location short values so that we can compare
		SingletonMB<LocationManager>.Instance.currentLocationConfig = SingletonMB<LocationManager>.Instance.locationConfigs.Find(location => string.Equals(location.locationMapShort, SingletonMB<LocationManager>.Instance.currentNightConfig.name.Split('_')[0], StringComparison.OrdinalIgnoreCase));

		if (SingletonMB<LocationManager>.Instance.currentLocationConfig == null)
		{
			Log.Error($"Failed to load location, can't find location config with location name \"{SingletonMB<LocationManager>.Instance.currentNightConfig.name.Split('_')[0]}\"");
			return false;
		}

		if (SingletonSO<AISettingScript>.Instance.TryAcquireDefaultSettings(out var settings))
			SingletonMB<BonnieController>.Instance.UpdateSettings(settings);
		else
		{
			Log.Error("Failed to load settings for the AIController. Unable to find settings for location: " + SingletonMB<LocationManager>.Instance.currentLocationConfig.name.Split('_')[0]);
			return false;
		}

		// New Pathfinding
		SingletonMB<LocationManager>.Instance.pathfinder = new Pathfinding(SingletonMB<LocationManager>.Instance.CurrentPathfindingData.NodeCount);

		// Modules are parented under ModuleContainer when one is assigned, otherwise under this
		// manager's own object.
		LoadLocationModules(LoadedNightConfig.modulesToBeLoaded, SingletonMB<LocationManager>.Instance.ModuleContainer == null ? SingletonMB<LocationManager>.Instance.gameObject : SingletonMB<LocationManager>.Instance.ModuleContainer);

		SingletonMB<BaseInsanitySystem>.Instance.Initialize();
		SingletonMB<BreathingSystem>.Instance.Initialize();
		SingletonMB<BaseInsanitySystem>.Instance.SetCurrentRoom(SingletonMB<LocationManager>.Instance.CurrentRoomName);

		// load the navmesh
		SceneFader.LoadSceneMode = LoadSceneMode.Additive;
		RoomLoadType = RoomLoadType.Playable;
		// The navmesh scene is queued additively before the transition scene, so both stay loaded
		// beside the current scenes.
		SceneFader.LoadSceneAsync(LoadedNightConfig.navMeshScene, LoadSceneMode.Additive);

		// enable bonnie's ai if he shouldn't be disabled, or if his state has been saved
		if (!LoadedNightConfig.HasDisabledBonnie || GameSave.Current.Bonnie_HasAIState(LoadedNightConfig.prefixData))
			SingletonMB<BonnieController>.Instance.EnableAI();

		// see bonnie above
		if (!LoadedNightConfig.HasDisabledChica || GameSave.Current.Chica_HasAIState(LoadedNightConfig.prefixData))
			SingletonMB<ChicaController>.Instance.EnableAI();

		// see bonnie above
		if (!LoadedNightConfig.HasDisabledPurple || GameSave.Current.PurpleBonnie_HasAIState(LoadedNightConfig.prefixData))
			SingletonMB<PurpleBonnieController>.Instance.EnableAI();

		if (LocationManager.LoadedNpcConfig != null)
		{
			if (!LoadedNpcConfig.HasDisabledNpc || GameSave.Current.NPC_HasAIState(LoadedNpcConfig.prefixData))
			{
				foreach (var item in npcControllers)
					item.EnableAI();
			}
		}

		// A night whose intro has not played yet drops any pending world-map entry, so the scene
		// choice below skips the map branch.
		if (LoadedNightConfig.hasIntroCinematics && !GameSave.Current.EventsCompleted.Contains(LoadedNightConfig.introCinematics))
		{
			MapPanel.IsLoadFromMap = false; // Played cinematics has bug when map will be closed basicaly not in lobby/park menu
			MapPanel.IsMapLoading = false; // This should fix it
		}

		NoiseEffectors.ActiveEffectors.Clear();

		// load the scene where we'll immediately transition from
		SceneFader.LoadSceneMode = LoadSceneMode.Additive;

		// The first matching source wins the start scene: debug override, then world map, then a
		// save whose scene starts with this night's prefix, then the quest-based default. The
		// debug override is cleared after one use.
		if (LocationManager.DEBUG_RoomLoadInfo != null)
		{
			TransitionScreen.SceneToTransition = LocationManager.DEBUG_RoomLoadInfo.sceneRoom;
			Debug.Log("[LocationManager] Scene to transition through Debug: " + TransitionScreen.SceneToTransition);
			LocationManager.DEBUG_RoomLoadInfo = null;
		}
		else if (MapPanel.IsLoadFromMap)
		{
			MapPanel.IsLoadFromMap = false;
			MapPanel.IsMapLoading = false;

			RoomLoadType = RoomLoadType.Playable_FromWorldMap;
			TransitionScreen.SceneToTransition = LoadedNightConfig.worldMapExitScene;
			Debug.Log("[LocationManager] Scene to transition through Map Panel: " + TransitionScreen.SceneToTransition);
		}
		// if we're loading in from a save with existing data
		else if (GameSave.Current.SceneName?.StartsWith(LoadedNightConfig.prefixData) ?? false)
		{
			TransitionScreen.SceneToTransition = GameSave.Current.SceneName;
			Debug.Log("[LocationManager] Scene to transition through Loaded Night: " + TransitionScreen.SceneToTransition);
		}
		else
		{
			int latestQuestNumber = 0;

			// get the number from the night name
			var phaseNumber = 0;

			// get the number from the most recent quest name
			if (GameSave.Current.TrackingQuest != null)
			{
				string[] questClips = GameSave.Current.TrackingQuest.Split('/');
				int questCount = questClips.Length;

				// The quest number is the last character of the last '/' segment of the tracked
				// quest. The saved scene is reused only when that number equals the digit ending
				// the location prefix; both default to 0 with no tracked quest.
				char[] questNums = questClips[questCount - 1].ToArray();
				latestQuestNumber = (int)char.GetNumericValue(questNums[questNums.Length - 1]);

				// get the value from the current prefix
				var prefix = SingletonMB<LocationManager>.Instance.LocationPrefix;
				phaseNumber = (int)char.GetNumericValue(prefix.ToCharArray()[prefix.Length - 1]);
			}

			// next, determine if we have any saved data
			bool loadSavedScene = GameSave.Current.CurrentSubObjective != null &&
				(GameSave.Current.SceneName?.Contains(GameSave.Current.CurrentSubObjective.Split('/')[1], StringComparison.OrdinalIgnoreCase) ?? false) &&
				latestQuestNumber == phaseNumber &&
				(!LoadedNightConfig.hasIntroCinematics || GameSave.Current.EventsCompleted.Contains(LoadedNightConfig.introCinematics))
				&& !LoadedNightConfig.playerStartRoomName.Contains("Cine", StringComparison.OrdinalIgnoreCase);

			TransitionScreen.SceneToTransition = loadSavedScene ? GameSave.Current.SceneName :
				LoadedNightConfig.hasIntroCinematics && !GameSave.Current.EventsCompleted.Contains(LoadedNightConfig.introCinematics) ?
				LoadedNightConfig.introCinematics : LoadedNightConfig.playerStartRoomName;
			Debug.Log("[LocationManager] Scene to transition through Default: " + TransitionScreen.SceneToTransition);
			if (LoadedNightConfig.hasIntroCinematics && !loadSavedScene)
			{
				GameManager.Instance.DisableHUD();
			}
		}

		// The intro is recorded as completed only after the start scene was chosen, since the
		// choice above checks EventsCompleted. Later loads of this night then skip the cinematic.
		if (LoadedNightConfig.hasIntroCinematics && !GameSave.Current.EventsCompleted.Contains(LoadedNightConfig.introCinematics))
		{
			GameSave.Current.EventsCompleted.Add(LoadedNightConfig.introCinematics);
			QuestObjectiveExporter.TryAddToList(JumpStateDebug.PopulateType.EventsCompleted, LoadedNightConfig.introCinematics);
		}

		// load in the room that we're going to transition to
		SceneFader.LoadSceneAsync(LoadedNightConfig.transitionScene, LoadSceneMode.Additive);
		return true;
	}

	private static void LoadLocationModules(GameObject[] modules, GameObject container)
	{
		if (modules == null || modules.Length <= 0)
			return;

		foreach (var module in modules)
			UnityEngine.Object.Instantiate(module, container.transform);
	}

	// deletes any number of keys that are whole or part keys for the key corresponding to the provided room name
	private static void ClearRelatedKeys<T>(Dictionary<string, T> itemList, string relatedKey)
	{
		if (itemList != null && itemList.Count < 1 || itemList == null)
			return;

		foreach (var key in itemList.Where(k => k.Key.Contains(relatedKey)).Select(k => k.Key).ToArray())
			itemList.Remove(key);
	}

	/// <summary>
	/// Loads in items from the save file that are within the current room.
	/// </summary>
	/// <param name="room">Room to load items to.</param>
	protected virtual async void LoadSpawnedItems(GameObject room)
	{
		if (GameSave.Current.TryGetSpawnedItems(room.scene.name, out var items))
		{
			foreach (var (itemName, position) in items)
			{
				if (itemName.Contains('/'))
				{
					var itemPrefab = await SingletonSO<PrefabCollectionScript>.Instance.TryGetPrefabAsync(itemName.Split('/')[1]);

					if (itemPrefab)
						UnityEngine.Object.Instantiate(itemPrefab, (Vector3)position, Quaternion.identity, room.transform);
				}
			}
		}
	}

	public void SetCurrentRoom(Room room)
	{
		if (GameManager.IsOswaldCaptured)
			//just don't change it doe.
			return;

		// hack. fixes the issue for recheck sfx file its created after game because NoiseSystem is BaseInsanitySystem block
		if (!SingletonMB<BaseInsanitySystem>.Instance.InsanitySystemReady)
			SingletonMB<BaseInsanitySystem>.Instance.SetInsanitySystem(!LocationManager.LoadedNightConfig.playerSettings.InsanityDisabled);

		var s = new StringBuilder();

		s.Append($"[LocationManager] Initializing room \"{room.name}\"");

		// determines what room we're moving to 
		visibleRoom = room;
		visibleRoomName = room.name;

		s.Append($"\nVisible room: {VisibleRoomName}");

		// Update Navmesh contained in the room
		SingletonMB<LocationManager>.Instance?.EnableNavMesh();

		// find out which zone will be cached
		var doorInfo = false;
		var ventInfo = false;
		switch (RoomLoadType)
		{
			// Vent and world-map arrivals are switched back to Playable here. The switch below
			// therefore runs the playable branch, and only the ventInfo or doorInfo flag remembers
			// how the room was entered.
			case RoomLoadType.Playable_Vent:
				s.Append($"Loading room via vent transition");
				ventInfo = true;
				RoomLoadType = RoomLoadType.Playable;
				break;

			case RoomLoadType.Playable_FromWorldMap:
				s.Append($"Loading room via world map transition");
				doorInfo = true;
				RoomLoadType = RoomLoadType.Playable;
				break;
		}

		// generates a new set of pathfinding results with the visible room as our starting point
		if (!TryGeneratePathfindingResult(room.name, out var result))
		{
			Log.Error("Failed to generate path finding results");
		}

		AbsoluteDirectionEnum dir = AbsoluteDirectionEnum.None;
		string cachedDir = SingletonMB<GameManager>.Instance.ConsumeCachedDirection();
		if (cachedDir != null && cachedDir != String.Empty)
		{
			dir = (AbsoluteDirectionEnum)new AbsoluteDirection(cachedDir);
		}

		//Room creation sets the time so this MUST be set after room is activated
		this.InvokeDelayed(new WaitForEndOfFrame(), () =>
		{
			Oswald.SetOswaldScaredState(LocationManager.LoadedNightConfig.GetLocationShort(), LocationManager.LoadedNightConfig.GetTime(), room.gameObject.scene.name.Split('_').Last());
		});

		switch (RoomLoadType)
		{
			// Only the Playable branch updates currentRoom and previousRoomName. A CCTV view
			// changes the visible room alone.
			case RoomLoadType.Playable:
				// shows the player the HUD
				SingletonMB<GameManager>.Instance.EnableHUD();

				// updates the current room
				previousRoomName = currentRoomName;
				currentRoom = room;
				currentRoomName = room.name;

				SingletonMB<BonnieController>.Instance.PauseDetectionTimer = 2;

				AIControllerUtility.TeleportAnimatronicsOutIfNextCinematicRoom(room.name);
				s.Append($"\nSet as current room ({room.name})");

				if (!SingletonMB<GameManager>.Instance.PauseMenu.gameObject.activeSelf)
					SingletonMB<GameManager>.Instance.PauseMenu.gameObject.SetActive(true);

				// determine whether we're spawning the player at a door or not
				if (!locationLoaded)
				{
					if (doorInfo && SingletonMB<MapSpawnPointTag>.Instance)
					{
						GameManager.SpawnPlayerAt(SingletonMB<MapSpawnPointTag>.Instance.transform.position, moveDirection: AbsoluteDirectionEnum.None, true);
						locationLoaded = true;
					}

					if (!locationLoaded)
					{
						// A saved position at y -100 or lower is ignored, so a save taken while
						// falling out of the level does not respawn the player there.
						if (GameSave.Current.TryGetPositionInScene(room.gameObject.scene.name, out var savedPosition) && savedPosition.y > -100)
						{
							GameManager.SpawnPlayerAt(savedPosition, moveDirection: AbsoluteDirectionEnum.None, true);
						}
						else
						{
							GameManager.SpawnPlayerAt(currentRoom.OswaldSpawnLocation, moveDirection: AbsoluteDirectionEnum.None, true);
						}
					}
					locationLoaded = true;
				}
				else if (CCTVSystem.IsExiting)
				{
					CCTVSystem.IsExiting = false;
					SingletonMB<GameManager>.Instance.Oswald.GetRigidbody.isKinematic = false;
					((OswaldController)SingletonMB<PlayerController>.Instance).ToggleCharacterInputBlockerEnabled(false);
				}
				else if (ventInfo && InteractableVent.ActiveVents != null)
				{
					// exit the vent, if any are found that apply
					foreach (var v in InteractableVent.ActiveVents)
					{
						if ((v.Identifier ?? "") == (InteractableVent.VentUsed ?? ""))
						{
							v.Exit();
							break;
						}
					}
				}
				else
				{
					// detection that indicates whether we should go for the vent transition instead
					bool doorDetected = false, ventDetected = false;

					if (traverseType == TraverseType.Door)
					{
						foreach (var door in currentRoom.InteractableDoors)
						{
							// detect whether we're meant to go through this specific door
							if (door.ConnectedRoom.Equals(previousRoomName, StringComparison.OrdinalIgnoreCase) && door.ConnectionIndex.Equals(connectionIndex))
							{
								bool spawnedAtSavedPosition = false;

								// check if a position has been saved for this specific scene
								if (SpawnPlayerToScenePosition)
								{
									if (GameSave.Current.TryGetPositionInScene(room.gameObject.scene.name, out var savedPosition))
									{
										SpawnPlayerToScenePosition = false;

										// teleport the player to the last saved position
										GameManager.SpawnPlayerAt(savedPosition, moveDirection: dir, true);
										spawnedAtSavedPosition = true;
									}
								}

								// no scene was saved? no worries, teleport the player to the corresponding door
								if (!spawnedAtSavedPosition && !door.DontTeleportPlayer)
								{
									GameManager.SpawnPlayerAt(door.ExitPointTransform.position, door.ExitDirection, true);
									// Scenes whose active scene name contains "OSH" use their own
									// door clip. All other scenes, PIZ included, play "Door Shut".
									if (SceneManager.GetActiveScene().name.Contains("PIZ"))
									{
										if (door.CanPlayDoorSounds && SoundDatabaseDataScript.TryGetAudioByType(AudioDatabaseType.Environment, "Door Shut", out AudioClip doorShut, PlayMode.SingleFirst))
										{
											DirectionalAudioSystem.TryCreateSound(door.ExitPointTransform.position, doorShut, SND_ATTR.ATTR_GLOBAL, doorShutVolume);
										}
									}
									else if (SceneManager.GetActiveScene().name.Contains("OSH"))
									{
										if (door.CanPlayDoorSounds && SoundDatabaseDataScript.TryGetAudioByType(AudioDatabaseType.Environment, "OSH Door Shut", out AudioClip doorShut, PlayMode.SingleFirst))
										{
											DirectionalAudioSystem.TryCreateSound(door.ExitPointTransform.position, doorShut, SND_ATTR.ATTR_GLOBAL, doorShutVolume);
										}
									}
									else
									{
										if (door.CanPlayDoorSounds && SoundDatabaseDataScript.TryGetAudioByType(AudioDatabaseType.Environment, "Door Shut", out AudioClip doorShut, PlayMode.SingleFirst))
										{
											DirectionalAudioSystem.TryCreateSound(door.ExitPointTransform.position, doorShut, SND_ATTR.ATTR_GLOBAL, doorShutVolume);
										}
									}
								}

								doorDetected = true;
								door.OnDoorExitEvent?.Invoke();
								break;
							}
						}
					}
					else if (traverseType == TraverseType.Vent)
					{
						foreach (var vent in currentRoom.InteractableVents)
						{
							// detect whether we're meant to go through this specific vent
							if (vent.ConnectedRoom.Equals(previousRoomName, StringComparison.OrdinalIgnoreCase) && vent.ConnectionIndex.Equals(connectionIndex))
							{
								bool usedSavedPosition = false;

								// check if a position has been saved for this specific scene
								if (SpawnPlayerToScenePosition)
								{
									if (GameSave.Current.TryGetPositionInScene(room.gameObject.scene.name, out var savedPosition))
									{
										SpawnPlayerToScenePosition = false;

										// teleport the player to the last saved position
										GameManager.SpawnPlayerAt(savedPosition, moveDirection: dir, true);
										usedSavedPosition = true;
									}
								}

								// no scene was saved? keep the player inside the vent
								if (!usedSavedPosition && vent.DontTeleportPlayer)
								{
									vent.InsideVent();
									OswaldController._Traversing = false;
								}

								ventDetected = true;
								vent.OnExitVent?.Invoke();
								break;
							}
						}
						//note: the activate vent in PIZparts must be done after room is made active
					}
					else
					{
						Debug.LogError("Traverse Type not Initialized");
					}

					// no door or vent detected. teleport the player to a default position
					if (!doorDetected && !ventDetected)
					{
						Debug.LogError("Door or Vent not found");

						if (currentRoomName == "Ballpit Future" || currentRoomName == "Ballpit Past")
						{
							//these two levels have a different door traversal button set
							//and dont have a jump to position that is neccessary for the other rooms
							//so we do this
							GameManager.SpawnPlayerAt(CurrentRoom.OswaldSpawnLocation, moveDirection: AbsoluteDirectionEnum.None, true);
						}
						else
						{
							if (GameSave.Current.TryGetPositionInScene(room.gameObject.scene.name, out var savedPosition))
							{
								GameManager.SpawnPlayerAt(savedPosition, dir, true);
							}
							else
							{
								GameManager.SpawnPlayerAt(room.OswaldSpawnLocation, dir, true);
							}
						}
					}

				}

				ACTIVE_ANIMATRONIC_CONTROLLERS.ForEach((c) => c.TryRun());

				// display animatronics in the room
				if (locationLoaded)
				{
					if (traverseType != TraverseType.Vent)
						GameManager.Instance.Oswald.gameObject.SetActive(true);

					// Outside PIZ, or in PIZ scenes ending in "(Past)", the animatronics are
					// shown. Other PIZ scenes show the NPCs instead.
					if (!LoadedLocationConfig.locationMapShort.Equals("PIZ", StringComparison.OrdinalIgnoreCase)
						|| room.gameObject.scene.name.EndsWith($"(Past)", StringComparison.OrdinalIgnoreCase))
					{
						// activate the animatronics whose AI is running
						if (SingletonMB<GameManager>.Instance.BonnieController?.AIEnabled ?? false)
						{
							if (SingletonMB<BonnieController>.Instance?.Uninitialized == false)
								SingletonMB<GameManager>.Instance.SpringBonnie.gameObject.SetActive(true);
						}
						if (SingletonMB<GameManager>.Instance.ChicaController?.AIEnabled ?? false)
						{
							if (SingletonMB<ChicaController>.Instance?.Uninitialized == false)
								SingletonMB<GameManager>.Instance.ChicaController.GetChica?.gameObject?.SetActive(true);
						}
						if (SingletonMB<GameManager>.Instance.BonnieController) SingletonMB<GameManager>.Instance.BonnieController.enabled = true;
						if (SingletonMB<GameManager>.Instance.ChicaController) SingletonMB<GameManager>.Instance.ChicaController.enabled = true;
						if (SingletonMB<GameManager>.Instance.PurpleBonnieController) SingletonMB<GameManager>.Instance.PurpleBonnieController.enabled = true;
					}
					else
					{
						if (npcControllers != null && npcControllers.Length > 0)
						{
							foreach (var item in npcControllers)
							{
								if (item.AIEnabled && !item.Uninitialized)
									item.NPC?.gameObject?.SetActive(true);
							}
						}
						if (npcControllers != null && npcControllers.Length > 0)
						{
							foreach (var item in npcControllers)
								item.enabled = true;
						}
					}
				}
				// Players control system should related to Animatronic, because their can be conflict.
				var playerController = SingletonMB<PlayerController>.Instance as OswaldController;
				if (playerController != null && playerController != null)
				{
					playerController.MoveInput = new AbsoluteDirection(SingletonMB<OswaldControllerFallback>.Instance.MoveInput, AbsoluteDirectionType.Any);
					SingletonMB<GameManager>.Instance.Oswald.IsRunning = SingletonMB<OswaldControllerFallback>.Instance.PlayerRun;
				}
				SingletonMB<GameManager>.Instance.Oswald.Flashlight.SetActive(SingletonMB<GameManager>.Instance.Oswald.FlashtlightEquipped);
				break;
			case RoomLoadType.CCTV:
				// disable the adventure pc if viewing a different room
				if (CurrentRoomName != VisibleRoomName)
					AdventurePC.Instance?.gameObject?.SetActive(false);

				SingletonMB<GameManager>.Instance.DisableHUD();

				UnityEngine.Object.Instantiate(cctvFilterPrefab, visibleRoom.transform, false);
				s.Append("\nCCTV filter spawned!");
				break;
		}

		// Lights follow the visible room's saved state, so a CCTV view shows the watched room as
		// lit or dark.
		room.ToggleLights(IsRoomLit(visibleRoomName));

		// the next room spawns the player in relation to the door or vent traversed, not a saved scene position
		SpawnPlayerToScenePosition = false;

		// Jumpscare bookkeeping runs only when the player is really in the room being shown, not
		// when viewing it over CCTV. Bonnie must also be chasing from another room.
		if (currentRoomName == visibleRoomName && SingletonMB<GameManager>.Instance.BonnieController.IsChasingMode && !SingletonMB<GameManager>.Instance.BonnieController.IsSameRoom)
		{
			//has reached jumpscare count
			if (GameSave.Current.GetJumpscareStatusCount(currentRoomName) >= JUMPSCARE_COUNTER_MAX)
			{
				bool jumpscareAllowed = false;

				// The odds rise by 0.2 for each point above the cap. At the cap of 2 the chance is
				// 0.5, at 3 it is 0.7, and from 5 upward it passes 1.0, so the jumpscare is
				// certain once the room has the handler.
				if (UnityEngine.Random.Range(0.0f, 1.0f) <= (JUMPSCARE_CHANCE + ((GameSave.Current.GetJumpscareStatusCount(currentRoomName) - JUMPSCARE_COUNTER_MAX) * 0.2f)))
				{
					// if the desired room has the jumpcsare handling, allow for jumpscare
					if (CurrentRoom?.HasComponent<JumpscareHandling>() ?? false)
					{
						jumpscareReady = true;
						// Both decrement bounds are 5, so a granted jumpscare always takes 5 off
						// the room's count, clamped at 0. A count of 3 drops to 0, which sends the
						// room back to the build-up branch below.
						GameSave.Current.SetJumpscareStatusCount(currentRoomName, Mathf.Max(0, (GameSave.Current.GetJumpscareStatusCount(currentRoomName) - UnityEngine.Random.Range(JUMPSCARE_COUNTER_DECREMENT_MIN, JUMPSCARE_COUNTER_DECREMENT_MAX))));
						jumpscareAllowed = true;
					}
				}

				// low chance to increment further
				if (!jumpscareAllowed && UnityEngine.Random.Range(0.0f, 1.0f) <= (JUMPSCARE_COUNTER_INCREMENT_CHANCE * 0.1f))
					GameSave.Current.AddJumpscareStatusCount(currentRoomName, JUMPSCARE_COUNTER_INCREMENT);
			}
			//has not reached jumpscare count so increase jumpscare count
			else if (UnityEngine.Random.Range(0.0f, 1.0f) <= JUMPSCARE_COUNTER_INCREMENT_CHANCE)
				GameSave.Current.AddJumpscareStatusCount(currentRoomName, JUMPSCARE_COUNTER_INCREMENT);
		}

		// update player's explored rooms
		GameSave.Current.AddExploredRoom(roomName.Replace(" Future", string.Empty).Replace(" Past", string.Empty));

		// update the scene we're currently journeying through, as well as any objects within in the scene
		SceneManager.SetActiveScene(room.gameObject.scene);
		LoadSpawnedItems(room.gameObject);

		if (VisibleRoom.RoomPersistentNoiseHandler && NoiseSystem.PersistentNoiseAudioInfo.DefaultMode != PersistentNoiseAudio.Mode.StopAll)
		{
			VisibleRoom.RoomPersistentNoiseHandler?.TryCreatePersistentNoise(NoiseSystem.PersistentNoiseAudioInfo, NoiseSystem.PersistentNoiseAudioInfo.DefaultMode);
		}

		// determine if we're going to toggle inside animatronic enabled lighting
		s.Append($"\nToggling lights ({IsRoomLit(visibleRoomName)}) and set as an active scene!");

		Log.Message(s.ToString());
		OnRoomLoaded?.Invoke();
		room?.OnRoomLoaded?.Invoke();

		// Trigger enter when we go exit from prefix, always below logic, should be the last
		if (SingletonMB<DoorPersistenceManager>.Instance.HasEnteredDoor)
		{
			GameObject.FindGameObjectsWithTag("OswaldEnterPrefab").ToList().ForEach(i => i.GetComponent<OswaldEnter>().PlayEnterAnim());
			SingletonMB<DoorPersistenceManager>.Instance.HasEnteredDoor = false;
		}

		// The index is reset after each load. A door whose connection index is 0 therefore matches
		// if no new ID is set before the next transition.
		connectionIndex = 0;
		SingletonMB<AudioManager>.Instance?.UpdatePositionToMainCamera();
		GameSaveHandler.ConsumeGameSaveHandler = false;

		AutoMusicHelper.ExecuteFirstFulfilled(room.MusicToLoad);
	}

	#endregion

	#region Jumpscares & Surprises
	public void DisablePersistantAudioAfter10Seconds(NoiseModule Module)
	{
		StartCoroutine(DisablePersistentAudioAfter10SecondsCo(Module));
	}
	private NoiseModule _Module;
	/// <summary>
	/// UpdateNoiseModule can replace _Module during the 10-second wait, so the module stopped is
	/// the latest one assigned.
	/// </summary>
	private IEnumerator DisablePersistentAudioAfter10SecondsCo(NoiseModule Module)
	{
		_Module = Module;
		yield return new WaitForSeconds(10.0f);
		if (_Module)
		{
			_Module.StopPersistentNoise();
		}
		NoiseSystem.PersistentNoise = null;
		if (CurrentRoom.gameObject.TryGetComponent<RoomPersistentNoiseHandler>(out RoomPersistentNoiseHandler RoomHandler))
		{
			RoomHandler.ClearActiveAudio(true);
			// The identifier and audio info are cleared only when the current room has a
			// persistent noise handler.
			NoiseSystem.PersistentNoiseIdentifier = "";
			NoiseSystem.PersistentNoiseAudioInfo = PersistentNoiseAudio.Empty;
		}
	}

	public void UpdateNoiseModule(NoiseModule Module) => _Module = Module;
	#endregion

	private void AllowJumpscare()
	{
		jumpscareReady = true;
	}
	#region Enums

	public enum TraverseType
	{
		Door = 0,
		Vent = 1,
		None = 2
	}
	#endregion
}
