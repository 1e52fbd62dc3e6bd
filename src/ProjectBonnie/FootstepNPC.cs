/*
 * Plays footstep sounds for a non-player character whenever one of its four public step methods is
 * called with a foot id. Each method applies the same gates first: the canPlay switch, the
 * scene-name exclusions and an optional check that Oswald shares the character's room. It then
 * fires every play-along zone the character stands in. Next it lets the nearest override zone,
 * then the FootstepNPCLocation on the current room's transform, claim the step. Only if neither
 * claims it does the method play its own clip for the id, or for the "default" id. The trigger
 * callbacks keep the zone list and nearest zone current, and the two V2 methods can fall back to
 * replaying the chosen clip at a door through volCurveForFailedSfx.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

[RequireComponent(typeof(MixedAudioPlayer))]
public class FootstepNPC : MonoBehaviour
{
	/// <summary>
	/// Footstep zones whose triggers this object is inside, kept in entry order; that order decides
	/// ties when the nearest zone is picked.
	/// </summary>
	List<FootstepZone> FootstepZonesInRange = new List<FootstepZone>();
	/// <summary>
	/// Closest zone in range by squared distance between transforms, recomputed on every trigger
	/// enter and exit; null once no zone is left in range.
	/// </summary>
	private FootstepZone NearestOverrideZone;

	[SerializeField] private FootstepData[] Data;
	/// <summary>
	/// Maps each Data entry's string key to its index in Data; built once in Start, so entries
	/// added to Data later are never looked up.
	/// </summary>
	private Dictionary<string, int> DataLUT;

	/// <summary>
	/// Id tried when a step's own foot id has no entry in the lookup.
	/// </summary>
	private const string DEFAULT_FOOT_ID = "default";

	[SerializeField] private MixedAudioPlayer AudioPlayer;
	/// <summary>
	/// Set through FootstepsCanPlay; while false every step method returns before any zone or clip
	/// is played.
	/// </summary>
	private bool canPlay = true;

	/// <summary>
	/// When true, the own-data paths skip DirectionalAudioSystem and play through the local
	/// MixedAudioPlayer even when that system exists.
	/// </summary>
	public bool Forced;

	public bool playOnlyIfOswaldInTheSameRoom;
	public bool disableInFutureScenes;
	public bool disableInOutsideScenes;
	/// <summary>
	/// Selects the curve-driven spawn with dynVolCurve over the plain spawn when the character's
	/// own clip is played.
	/// </summary>
	public bool dynamicVolumeInSameRoom;
	public AnimationCurve dynVolCurve;
	public NPC _npc;
	

	/// <summary>
	/// Zones flagged IsPlayAlong; they fire on every step, and their results never stop the rest of
	/// the step from playing.
	/// </summary>
	IEnumerable<FootstepZone> PlayAlongFootstepZonesInRange => FootstepZonesInRange.Where(zone => zone.IsPlayAlong);

	public void FootstepsCanPlay(bool val) => canPlay = val;
	
	/// <summary>
	/// Mix handed to every sound this component spawns, read from the attached player's mixed
	/// audio.
	/// </summary>
	public AudioMix Mix => AudioPlayer?.mixedAudio?.Mix;

	void Start()
	{
		// FootstepData entries act as keys through their conversion to string, and Dictionary.Add
		// throws on a repeated key, so every entry in Data needs a distinct id.
		DataLUT = new Dictionary<string, int>();

		for (int i = 0; i < Data.Length; i++)
		{
			DataLUT.Add(Data[i], i);
		}

		// Replaces the serialized reference with the sibling component that RequireComponent
		// guarantees exists.
		AudioPlayer = GetComponent<MixedAudioPlayer>();
	}
	
	void OnTriggerEnter(Collider col)
	{
		FootstepZone zone = col.GetComponent<FootstepZone>();
		if (zone != null)
		{
			FootstepZonesInRange.Add(zone);

			// Starts from the first zone and keeps only a strictly closer one, so zones at squared
			// distances 4, 1 and 1 make the second zone the nearest.
			NearestOverrideZone = FootstepZonesInRange[0];

			for (int i = 1; i < FootstepZonesInRange.Count; i++)
			{
				if ((FootstepZonesInRange[i].transform.position - transform.position).sqrMagnitude < ((NearestOverrideZone.transform.position - transform.position).sqrMagnitude))
				{
					NearestOverrideZone = FootstepZonesInRange[i];
				}
			}
		}
	}
	void OnTriggerExit(Collider col)
	{
		FootstepZone zone = col.GetComponent<FootstepZone>();
		if (zone != null)
		{
			FootstepZonesInRange.Remove(zone);
			// Cleared before the early return so that leaving the last zone also drops the
			// override.
			NearestOverrideZone = null;
			if (FootstepZonesInRange.Count < 1)
			{
				return;
			}
			
			NearestOverrideZone = FootstepZonesInRange[0];

			for (int i = 1; i < FootstepZonesInRange.Count; i++)
			{
				if ((FootstepZonesInRange[i].transform.position - transform.position).sqrMagnitude < ((NearestOverrideZone.transform.position - transform.position).sqrMagnitude))
				{
					NearestOverrideZone = FootstepZonesInRange[i];
				}
			}
		}
	}

	/// <summary>
	/// Plain NPC step: after the gates and zones it plays the clip for footID, or for "default",
	/// directly at this position with no door fallback, then pings the visual indicator.
	/// </summary>
	public void DoFootstepSFX(string footID)
	{
		if (!canPlay)
			return;

		// Scene names are matched by substring, so with the flag set any scene whose name contains
		// "Future" or "Outside" is silenced.
		if ((disableInFutureScenes && SceneManager.GetActiveScene().name.Contains("Future"))
			|| (disableInOutsideScenes && SceneManager.GetActiveScene().name.Contains("Outside")))
			return;

		if (playOnlyIfOswaldInTheSameRoom)
		{
			// A missing Oswald or an unset _npc silences the step instead of skipping the room
			// check.
			if (SingletonMB<GameManager>.Instance.Oswald == null || _npc == null || SingletonMB<GameManager>.Instance.Oswald.currentRoom != _npc.CurrentRoom)
				return;
		}


		foreach (var zone in PlayAlongFootstepZonesInRange)
		{
			zone.TryDoPlayerFootstepSFX(footID, ref AudioPlayer, transform.position, Mix);
		}

		// Unity's bool conversion makes this false for a destroyed zone as well as for null, and a
		// zone that returns true ends the step.
		if (NearestOverrideZone && NearestOverrideZone.TryDoNPCFootstepSFX(footID, ref AudioPlayer, transform.position, Mix))
		{
			return;
		}

		// The room used here is the one BonnieController reports, not this character's own room.
		if (SingletonMB<BonnieController>.Instance && NavMeshLocations.TryGetTransformOfRoom(SingletonMB<BonnieController>.Instance.CurrentRoom, out var roomTransform) && roomTransform.HasComponent<FootstepNPCLocation>() && roomTransform.GetComponent<FootstepNPCLocation>().TryDoFootstepSFX(footID, ref AudioPlayer, transform.position, Mix))
		{
			return;
		}

			// Exact id first, then the "default" entry; the clip stays assigned to AudioPlayer
			// after the step.
			if (DataLUT.ContainsKey(footID))
			{
				AudioPlayer.mixedAudio.Clip = Data[DataLUT[footID]];
				if (AudioPlayer.mixedAudio.Clip != null)
				{
					// Spatial playback needs the DirectionalAudioSystem singleton and Forced off;
					// otherwise the local player plays the clip.
					if (SingletonMB<DirectionalAudioSystem>.Instance != null && !Forced)
					{
						if (dynamicVolumeInSameRoom)
						{
							DirectionalAudioSystem.SpawnAudioDynamic(dynVolCurve, transform.position, AudioPlayer.mixedAudio.Clip, false, Mix);
						}
						else
						{
							DirectionalAudioSystem.SpawnAudio(transform.position, AudioPlayer.mixedAudio.Clip, false, Mix);
						}
					}
					else
					{
						AudioPlayer.PlayAudio();
					}

					// The indicator is pinged only when a non-null clip was chosen.
					SingletonMB<VisualIndicator>.Instance.Ping(transform.position);
				}
			}
			else if (DataLUT.ContainsKey(DEFAULT_FOOT_ID))
			{
				AudioPlayer.mixedAudio.Clip = Data[DataLUT[DEFAULT_FOOT_ID]];
				if (AudioPlayer.mixedAudio.Clip != null)
				{
					if (SingletonMB<DirectionalAudioSystem>.Instance != null && !Forced)
					{
						if (dynamicVolumeInSameRoom)
						{
							DirectionalAudioSystem.SpawnAudioDynamic(dynVolCurve, transform.position, AudioPlayer.mixedAudio.Clip, false, Mix);
						}
						else
						{
							DirectionalAudioSystem.SpawnAudio(transform.position, AudioPlayer.mixedAudio.Clip, false, Mix);
						}
					}
					else
					{
						AudioPlayer.PlayAudio();
					}

					SingletonMB<VisualIndicator>.Instance.Ping(transform.position);
				}
			}
			else
			{
				// Neither the id nor "default" has an entry, so the clip is cleared and nothing
				// plays.
				AudioPlayer.mixedAudio.Clip = null;
			}
	}
	
	
	/// <summary>
	/// Door whose ConnectedRoom is the player's current room, set by the failure checks while the
	/// NPC is near; it is reset to null when a non-matching door is seen and the NPC is not near.
	/// </summary>
	[Space(4f)]
	[Header("Below are Properties for failed footstep sfx spawn.", order = 0)]
	[Space(1f, order = 1)]
	[Header("LIMITED ONLY TO BONNIE AND CHICA.", order = 2)]
	[Header("No need to modify volCurveForFailedSfx, this if or debugging only ", order = 8)]
	private DoorData closestDoorToOswald;
	
	/// <summary>
	/// Interactable door in the visible room that connects to Spring Bonnie's room, set just before
	/// the fallback sound spawns at it.
	/// </summary>
	private InteractableDoor closestDoorToBonnie;

	/// <summary>
	/// Scratch list that each failure check rebuilds from a door anchor's DoorData children.
	/// </summary>
	private List<DoorData> data;
	
	/// <summary>
	/// Fallback for a Bonnie step whose spatial sound could not be created; it reads the clip the
	/// caller has just assigned to AudioPlayer. First it updates the last key of
	/// volCurveForFailedSfx from Bonnie's distance to the door leading to the player's room. Then
	/// it spawns the clip once at the first visible-room door that connects to Bonnie's room.
	/// </summary>
	private void CheckSFXFailureBonnie()
	{
		foreach (var doorAnchor in SingletonMB<NavMeshLocations>.Instance.doorLoc)
		{
			// An anchor belongs to Bonnie's room when the room name contains the anchor object's
			// name.
			if (SingletonMB<BonnieController>.Instance.GetSpringBonnie.currentRoom.Contains(doorAnchor.gameObject.name))
			{
				data = new List<DoorData>(doorAnchor.GetComponentsInChildren<DoorData>());

				foreach (var d in data)
				{
					if (d.ConnectedRoom == SingletonMB<LocationManager>.Instance.CurrentRoomName && NoiseSystem.BonnieIsNearOswald())
					{
						closestDoorToOswald = d;
						dist = Vector3.Distance(SingletonMB<BonnieController>.Instance.GetSpringBonnie.Position, closestDoorToOswald.transform.position);
						// Volume falls linearly with distance and is capped by dynamicVolumeLimit;
						// with maxDist 3.2 and a limit of 0.3, a distance of 1.6 gives 0.5, which
						// is capped to 0.3, 2.88 gives 0.1 and 4 gives 0.
						dynamicVolume = 1 - Mathf.Clamp01(dist / maxDist);
						dynamicVolume = Mathf.Clamp(dynamicVolume, 0f, dynamicVolumeLimit);
						// Replaces the key at index 1 with a key at time 1 carrying the new
						// volume, which relies on the curve holding exactly two keys.
						volCurveForFailedSfx.RemoveKey(1);
						volCurveForFailedSfx.AddKey(1f, dynamicVolume);
					}
					else if (d.ConnectedRoom != SingletonMB<LocationManager>.Instance.CurrentRoomName && NoiseSystem.BonnieIsNearOswald() == false)
					{
						closestDoorToOswald = null;
					}
				}
			}
		}
		
		// Only the first matching door plays, and no sound spawns when no visible door connects to
		// Bonnie's room.
		for (int i = 0; i < SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors.Length; i++)
		{
			if (SingletonMB<BonnieController>.Instance.GetSpringBonnie.currentRoom ==
			    SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors[i].ConnectedRoom)
			{
				closestDoorToBonnie = SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors[i];
				DirectionalAudioSystem.SpawnAudioDynamic(volCurveForFailedSfx, SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors[i].Position, AudioPlayer.mixedAudio.Clip, false, Mix);
				return;
			}
		}
	}

	/// <summary>
	/// Bonnie step that first tests whether a spatial sound can be created and, when it can't,
	/// replays the clip at a door through CheckSFXFailureBonnie.
	/// </summary>
	public void BonnieDoFootStepV2(string footID)
	{
		if (!canPlay)
			return;

		if(disableInFutureScenes && SceneManager.GetActiveScene().name.Contains("Future") || disableInOutsideScenes && SceneManager.GetActiveScene().name.Contains("Outside"))
			return;

		if (playOnlyIfOswaldInTheSameRoom)
		{
			if (SingletonMB<GameManager>.Instance.Oswald == null || _npc == null || SingletonMB<GameManager>.Instance.Oswald.currentRoom != _npc.CurrentRoom)
				return;
		}
		

		foreach (var zone in PlayAlongFootstepZonesInRange)
		{
			zone.TryDoPlayerFootstepSFX(footID, ref AudioPlayer, transform.position, Mix);
		}
		
		if(NearestOverrideZone && NearestOverrideZone.TryDoNPCFootstepSFX(footID, ref AudioPlayer, transform.position, Mix))
		{
			return;
		}

		if (SingletonMB<BonnieController>.Instance && NavMeshLocations.TryGetTransformOfRoom(SingletonMB<BonnieController>.Instance.CurrentRoom, out var roomTransform) && roomTransform.HasComponent<FootstepNPCLocation>() && roomTransform.GetComponent<FootstepNPCLocation>().TryDoFootstepSFX(footID, ref AudioPlayer, transform.position, Mix))
		{
			return;
		}
		
		if (DataLUT.ContainsKey(footID))
		{
			AudioPlayer.mixedAudio.Clip = Data[DataLUT[footID]];
			if (AudioPlayer.mixedAudio.Clip != null)
			{
				// Unlike DoFootstepSFX, the indicator is pinged before any audio is attempted, so
				// it fires even when the door fallback finds no door.
				SingletonMB<VisualIndicator>.Instance.Ping(transform.position);
				
				if (SingletonMB<DirectionalAudioSystem>.Instance != null && !Forced)
				{
					if (dynamicVolumeInSameRoom)
					{
						// A successful attempt yields an object that is destroyed at once, and the
						// step is then played with the plain spawn, so dynVolCurve only decides
						// whether the door fallback is used.
						if (DirectionalAudioSystem.TryCreateSoundDynamic(dynVolCurve, transform.position, AudioPlayer.mixedAudio.Clip, out var attr))
						{
							Destroy(attr.gameObject);
							DirectionalAudioSystem.SpawnAudio(transform.position, AudioPlayer.mixedAudio.Clip, false, Mix);
						}
						else
						{
							CheckSFXFailureBonnie();
						}
					}
					else
					{
						if (DirectionalAudioSystem.TryCreateSound(transform.position, AudioPlayer.mixedAudio.Clip, out var attr))
						{
							Destroy(attr.gameObject);
							DirectionalAudioSystem.SpawnAudio(transform.position, AudioPlayer.mixedAudio.Clip, false, Mix);
						}
						else
						{
							CheckSFXFailureBonnie();
						}
					}
						
				}
				else
				{
					AudioPlayer.PlayAudio();
				}
			}
		}
		else if (DataLUT.ContainsKey(DEFAULT_FOOT_ID))
		{
			AudioPlayer.mixedAudio.Clip = Data[DataLUT[DEFAULT_FOOT_ID]];
			if (AudioPlayer.mixedAudio.Clip != null)
			{
				SingletonMB<VisualIndicator>.Instance.Ping(transform.position);
				
				if (SingletonMB<DirectionalAudioSystem>.Instance != null && !Forced)
				{
					if (dynamicVolumeInSameRoom)
					{
						if (DirectionalAudioSystem.TryCreateSoundDynamic(dynVolCurve, transform.position, AudioPlayer.mixedAudio.Clip, out var attr))
						{
							Destroy(attr.gameObject);
							DirectionalAudioSystem.SpawnAudio(transform.position, AudioPlayer.mixedAudio.Clip, false, Mix);
						}
						else
						{
							CheckSFXFailureBonnie();
						}
					}
					else
					{
						if (DirectionalAudioSystem.TryCreateSound(transform.position, AudioPlayer.mixedAudio.Clip, out var attr))
						{
							Destroy(attr.gameObject);
							DirectionalAudioSystem.SpawnAudio(transform.position, AudioPlayer.mixedAudio.Clip, false, Mix);
						}
						else
						{
							CheckSFXFailureBonnie();
						}
					}
						
				}
				else
				{
					AudioPlayer.PlayAudio();
				}
			}
		}
		else
		{
			AudioPlayer.mixedAudio.Clip = null;
		}
		
		return;
	}
	
	
	
	/// <summary>
	/// Chica counterpart of CheckSFXFailureBonnie: it uses Chica's static CurrentRoom and the
	/// position of the Chica component above this object, and it matches the visible-room doors by
	/// substring. It does not record closestDoorToBonnie.
	/// </summary>
	private void CheckSFXFailureChica()
	{
		foreach (var doorAnchor in SingletonMB<NavMeshLocations>.Instance.doorLoc)
		{
			if (Chica.CurrentRoom.Contains(doorAnchor.gameObject.name))
			{
				data = new List<DoorData>(doorAnchor.GetComponentsInChildren<DoorData>());

				foreach (var d in data)
				{
					if (d.ConnectedRoom == SingletonMB<LocationManager>.Instance.CurrentRoomName && NoiseSystem.ChicaIsNear())
					{
						closestDoorToOswald = d;
						dist = Vector3.Distance(GetComponentInParent<Chica>().transform.position, closestDoorToOswald.transform.position);
						dynamicVolume = 1 - Mathf.Clamp01(dist / maxDist);
						dynamicVolume = Mathf.Clamp(dynamicVolume, 0f, dynamicVolumeLimit);
						volCurveForFailedSfx.RemoveKey(1);
						volCurveForFailedSfx.AddKey(1f, dynamicVolume);
					}
					else if (d.ConnectedRoom != SingletonMB<LocationManager>.Instance.CurrentRoomName && NoiseSystem.ChicaIsNear() == false)
					{
						closestDoorToOswald = null;
					}
				}
			}
		}
		
		for (int i = 0; i < SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors.Length; i++)
		{
			if (Chica.CurrentRoom.Contains(
			    SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors[i].ConnectedRoom))
			{
				DirectionalAudioSystem.SpawnAudioDynamic(volCurveForFailedSfx, SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors[i].Position, AudioPlayer.mixedAudio.Clip, false, Mix);
				return;
			}
		}
	}
	
	/// <summary>
	/// Distance at which the fallback volume reaches zero; the volume is 1 minus distance over
	/// maxDist, clamped before the limit applies.
	/// </summary>
	[Tooltip("The distance between bonnie and the door that connects to oswald's currrent room. The lower the value, the shorter the time it will take for the volume to fade away. The higher the value, the more distance it needs to fades away")]
	public float maxDist = 3.2f;
	
	[Tooltip("Limits the dynamic volume (the last key of the volCurveForFailedSfx")]
	[Range(0f, 1f)]
	public float dynamicVolumeLimit = 0.3f;

	/// <summary>
	/// The failure checks overwrite the key at index 1 on every update, so its value reflects the
	/// most recent update.
	/// </summary>
	[Tooltip("Leave this untouched. If you have to change this, make sure there are 2 KEYS only. first key with a time of 0 and a value of 0. the second key must have the time of 1 and a value of  your choice")]
	public AnimationCurve volCurveForFailedSfx;

	private float dist;


	/// <summary>
	/// Scratch value holding the fallback volume between its two clamps.
	/// </summary>
	[Range(0f, 1f)] private float dynamicVolume;
	
	

	/// <summary>
	/// Chica step: when Chica shares Oswald's room the clip plays straight away; otherwise a failed
	/// spatial attempt replays it at a door through CheckSFXFailureChica.
	/// </summary>
	public void ChicaDoFootStepV2(string footID)
	{
		if (!canPlay)
			return;

		if(disableInFutureScenes && SceneManager.GetActiveScene().name.Contains("Future") || disableInOutsideScenes && SceneManager.GetActiveScene().name.Contains("Outside"))
			return;

		if (playOnlyIfOswaldInTheSameRoom)
		{
			if (SingletonMB<GameManager>.Instance.Oswald == null || _npc == null || SingletonMB<GameManager>.Instance.Oswald.currentRoom != _npc.CurrentRoom)
				return;
		}
		

		foreach (var zone in PlayAlongFootstepZonesInRange)
		{
			zone.TryDoPlayerFootstepSFX(footID, ref AudioPlayer, transform.position, Mix);
		}
		
		if(NearestOverrideZone && NearestOverrideZone.TryDoNPCFootstepSFX(footID, ref AudioPlayer, transform.position, Mix))
		{
			return;
		}

		// The room location is only consulted when a Chica component exists on this object or a
		// parent, and the room comes from the static Chica.CurrentRoom.
		if (GetComponentInParent<Chica>() && NavMeshLocations.TryGetTransformOfRoom(Chica.CurrentRoom, out var roomTransform) && roomTransform.HasComponent<FootstepNPCLocation>() && roomTransform.GetComponent<FootstepNPCLocation>().TryDoFootstepSFX(footID, ref AudioPlayer, transform.position, Mix))
		{
			return;
		}
		
		if (DataLUT.ContainsKey(footID))
		{
			AudioPlayer.mixedAudio.Clip = Data[DataLUT[footID]];
			if (AudioPlayer.mixedAudio.Clip != null)
			{
				SingletonMB<VisualIndicator>.Instance.Ping(transform.position,1);
				
				if (SingletonMB<DirectionalAudioSystem>.Instance != null && !Forced)
				{
					if (dynamicVolumeInSameRoom)
					{
						if(Chica.CurrentRoom == Oswald.CurrentRoom)
						{
							// The result of this attempt is ignored, so the same-room case never
							// reaches the door fallback.
							DirectionalAudioSystem.TryCreateSound(transform.position, AudioPlayer.mixedAudio.Clip, attr:SND_ATTR.ATTR_NONE, doRespawn:false);
						}
						else
						{
							// Only failure is acted on; the success branch is empty.
							if (DirectionalAudioSystem.TryCreateSoundDynamic(dynVolCurve, transform.position, AudioPlayer.mixedAudio.Clip, attr:SND_ATTR.ATTR_NONE, doRespawn:false))
							{
							
							}
							else
							{
								CheckSFXFailureChica();
							}
						}
					}
					else
					{
						if(Chica.CurrentRoom == Oswald.CurrentRoom)
						{
							DirectionalAudioSystem.SpawnAudio(transform.position, AudioPlayer.mixedAudio.Clip, false, Mix);
						}
						else
						{
							if (DirectionalAudioSystem.TryCreateSound(transform.position, AudioPlayer.mixedAudio.Clip, attr:SND_ATTR.ATTR_NONE, doRespawn:false))
							{
								
							}
							else
							{
								CheckSFXFailureChica();
							}
						}
					}
						
				}
				else
				{
					AudioPlayer.PlayAudio();
				}
			}
		}
		else if (DataLUT.ContainsKey(DEFAULT_FOOT_ID))
		{
			AudioPlayer.mixedAudio.Clip = Data[DataLUT[DEFAULT_FOOT_ID]];
			if (AudioPlayer.mixedAudio.Clip != null)
			{
				SingletonMB<VisualIndicator>.Instance.Ping(transform.position, 1);
				
				if (SingletonMB<DirectionalAudioSystem>.Instance != null && !Forced)
				{
					if (dynamicVolumeInSameRoom)
					{
						if(Chica.CurrentRoom == Oswald.CurrentRoom)
						{
							DirectionalAudioSystem.TryCreateSound(transform.position, AudioPlayer.mixedAudio.Clip, attr:SND_ATTR.ATTR_NONE, doRespawn:false);
						}
						else
						{
							if (DirectionalAudioSystem.TryCreateSoundDynamic(dynVolCurve, transform.position, AudioPlayer.mixedAudio.Clip, attr:SND_ATTR.ATTR_NONE, doRespawn:false))
							{
							
							}
							else
							{
								CheckSFXFailureChica();
							}
						}
					}
					else
					{
						if(Chica.CurrentRoom == Oswald.CurrentRoom)
						{
							DirectionalAudioSystem.SpawnAudio(transform.position, AudioPlayer.mixedAudio.Clip, false, Mix);
						}
						else
						{
							if (DirectionalAudioSystem.TryCreateSound(transform.position, AudioPlayer.mixedAudio.Clip, attr:SND_ATTR.ATTR_NONE, doRespawn:false))
							{
								
							}
							else
							{
								CheckSFXFailureChica();
							}
						}
					}
						
				}
				else
				{
					AudioPlayer.PlayAudio();
				}
			}
		}
		else
		{
			AudioPlayer.mixedAudio.Clip = null;
		}
		
		return;
	}
	

	/// <summary>
	/// Bonnie step for night scenes: when a DynamicDoorSoundPos singleton's door connects to
	/// Bonnie's room, the step is moved to that object and played with its Mix instead of at this
	/// position.
	/// </summary>
	public void BonnieOSHFootstep(string footID)
	{
		if (!canPlay)
			return;
		if (disableInFutureScenes && SceneManager.GetActiveScene().name.Contains("Future") || disableInOutsideScenes && SceneManager.GetActiveScene().name.Contains("Outside"))
			return;

		if (playOnlyIfOswaldInTheSameRoom)
		{
			if (SingletonMB<GameManager>.Instance.Oswald == null || _npc == null || SingletonMB<GameManager>.Instance.Oswald.currentRoom != _npc.CurrentRoom)
				return;
		}

		foreach (var zone in PlayAlongFootstepZonesInRange)
		{
			zone.TryDoPlayerFootstepSFX(footID, ref AudioPlayer, transform.position, Mix);
		}
		
		if(NearestOverrideZone && NearestOverrideZone.TryDoNPCFootstepSFX(footID, ref AudioPlayer, transform.position, Mix))
		{
			return;
		}

		if (SingletonMB<BonnieController>.Instance && NavMeshLocations.TryGetTransformOfRoom(SingletonMB<BonnieController>.Instance.CurrentRoom, out var roomTransform) && roomTransform.HasComponent<FootstepNPCLocation>() && roomTransform.GetComponent<FootstepNPCLocation>().TryDoFootstepSFX(footID, ref AudioPlayer, transform.position, Mix))
		{

			return;
		}

		

		if (DataLUT.ContainsKey(footID))
		{
			AudioPlayer.mixedAudio.Clip = Data[DataLUT[footID]];
			if (AudioPlayer.mixedAudio.Clip != null)
			{
				SingletonMB<VisualIndicator>.Instance.Ping(transform.position);

				if(SingletonMB<DirectionalAudioSystem>.Instance != null && !Forced)
				{
					if (SingletonMB<DynamicDoorSoundPos>.Instance)
					{
						// Both the scene-name substring and Bonnie's room must match; otherwise
						// the step falls through to the normal spawn below.
						if (SceneManager.GetActiveScene().name.Contains("OSH_Night") && SingletonMB<DynamicDoorSoundPos>.Instance.thisDoor.ConnectedRoom == SingletonMB<BonnieController>.Instance.CurrentRoom)
						{
							// Repositions the door sound object before its position is read for
							// the spawn.
							SingletonMB<DynamicDoorSoundPos>.Instance?.FollowBonniePosition();
							if(dynamicVolumeInSameRoom)
							{
								DirectionalAudioSystem.SpawnAudioDynamic(dynVolCurve, SingletonMB<DynamicDoorSoundPos>.Instance._transform.position, AudioPlayer.mixedAudio.Clip, false, SingletonMB<DynamicDoorSoundPos>.Instance.Mix);
							}
							else
							{
								DirectionalAudioSystem.SpawnAudio(SingletonMB<DynamicDoorSoundPos>.Instance._transform.position, AudioPlayer.mixedAudio.Clip, false, SingletonMB<DynamicDoorSoundPos>.Instance.Mix);
							}
							// Returning here keeps the normal spawn below from playing the same
							// step a second time.
							return;
						}
					}

					if(dynamicVolumeInSameRoom)
					{
						DirectionalAudioSystem.SpawnAudioDynamic(dynVolCurve, transform.position, AudioPlayer.mixedAudio.Clip, false, Mix);
					}
					else
					{
						DirectionalAudioSystem.SpawnAudio(transform.position, AudioPlayer.mixedAudio.Clip, false, Mix);
					}
				}
				else
				{
					AudioPlayer.PlayAudio();
				}
			}
		}
		else if (DataLUT.ContainsKey(DEFAULT_FOOT_ID))
		{
			AudioPlayer.mixedAudio.Clip = Data[DataLUT[DEFAULT_FOOT_ID]];
			if (AudioPlayer.mixedAudio.Clip != null)
			{
				SingletonMB<VisualIndicator>.Instance.Ping(transform.position);
				
				if (SingletonMB<DirectionalAudioSystem>.Instance != null && !Forced)
				{
					if (SingletonMB<DynamicDoorSoundPos>.Instance)
					{
						if (SceneManager.GetActiveScene().name.Contains("OSH_Night") && SingletonMB<DynamicDoorSoundPos>.Instance.thisDoor.ConnectedRoom == SingletonMB<BonnieController>.Instance.CurrentRoom)
						{
							SingletonMB<DynamicDoorSoundPos>.Instance?.FollowBonniePosition();
							if(dynamicVolumeInSameRoom)
							{
								DirectionalAudioSystem.SpawnAudioDynamic(dynVolCurve, SingletonMB<DynamicDoorSoundPos>.Instance._transform.position, AudioPlayer.mixedAudio.Clip, false, SingletonMB<DynamicDoorSoundPos>.Instance.Mix);
							}
							else
							{
								DirectionalAudioSystem.SpawnAudio(SingletonMB<DynamicDoorSoundPos>.Instance._transform.position, AudioPlayer.mixedAudio.Clip, false, SingletonMB<DynamicDoorSoundPos>.Instance.Mix);
							}
							return;
						}
					}

					if(dynamicVolumeInSameRoom)
					{
						DirectionalAudioSystem.SpawnAudioDynamic(dynVolCurve, transform.position, AudioPlayer.mixedAudio.Clip, false, Mix);
					}
					else
					{
						DirectionalAudioSystem.SpawnAudio(transform.position, AudioPlayer.mixedAudio.Clip, false, Mix);
					}
				}
				else
				{
					AudioPlayer.PlayAudio();
				}
			}
		}
		else
		{
			AudioPlayer.mixedAudio.Clip = null;
		}
		
		return;
	}
}
