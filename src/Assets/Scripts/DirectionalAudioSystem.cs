/*
 * Plays pooled sound sources for points in the world, setting volume and position by which room
 * each point lies in. A downward raycast on the "Room" layer finds that room. A sound in the
 * visible or cinematic room plays where it was placed, at volume 1 or a volume read from a curve.
 * A sound in another room is routed by pathfinding to a door of the visible room, plays from that
 * door, and is quieted by CalculateVolume. CreateSound takes a source from the pool or
 * instantiates the prefab, parents it to the shown room, and sets its pan, pitch, mixer group,
 * lifetime and loop from the SND_ATTR flags.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Audio;

public class DirectionalAudioSystem : SingletonMB<DirectionalAudioSystem>
{
    /// <summary>
    /// Instantiated by GetNewManagedAudio when the pool is empty; the prefab must carry a
    /// ManagedAudioSource, because the GetComponent result is used without a null check.
    /// </summary>
    [SerializeField] private GameObject m_managedAudioPrefab = null;
    /// <summary>
    /// Fallback mix for CreateSound when the caller passes none; its Volume scales the computed
    /// volume and its Pitch replaces the source's pitch.
    /// </summary>
    [SerializeField] private AudioMix m_sfxMix = null;

    /// <summary>
    /// Idle sources, created on the first request in GetNewManagedAudio and taken from the end of
    /// the list; entries handed out are removed.
    /// </summary>
    private List<ManagedAudioSource> m_managedPool = null;
    public List<ManagedAudioSource> ManagedPool => m_managedPool;
    /// <summary>
    /// Returns the same list as ManagedPool; this code keeps no separate music pool.
    /// </summary>
    public List<ManagedAudioSource> ManagedMusicPool => m_managedPool;

    /// <summary>
    /// CalculateVolume compares the room-node distance with half of this value, 4, to choose its
    /// near or far formula.
    /// </summary>
    private const float distancePerRoom = 8.0f;

    /// <summary>
    /// Lifetime given by CreateSound to a source that has no clip.
    /// </summary>
    [SerializeField] private float m_audioLifetime = 2.0f;

    /// <summary>
    /// Needs a LocationManager and, in addition, either a visible room or a CinematicRoom; Unity's
    /// object-to-bool conversion also counts destroyed objects as missing.
    /// </summary>
    public static bool IsValid() => SingletonMB<LocationManager>.Instance && (SingletonMB<LocationManager>.Instance.VisibleRoom || SingletonMB<CinematicRoom>.Instance);

    /// <summary>
    /// Passes a null audio offset to the out overload; the &amp;&amp; means KeepOrDropOnHide runs
    /// only when a source was created, so it is never handed null.
    /// </summary>
    public static bool TryCreateSound(Vector3 position, AudioClip clip, SND_ATTR attr = SND_ATTR.ATTR_NONE, AudioMix mix = null, bool isMusic = false, bool doRespawn = true) =>
        TryCreateSound(position, clip, out var src, attr, mix, null, isMusic) && KeepOrDropOnHide(src, doRespawn);

    /// <summary>
    /// Same as the overload above, for the curve-based volume path, with the caller's audioOffset
    /// forwarded.
    /// </summary>
    public static bool TryCreateSoundDynamic(AnimationCurve dynVolCurve, Vector3 position, AudioClip clip, SND_ATTR attr = SND_ATTR.ATTR_NONE, AudioMix mix = null, int? audioOffset = null, bool isMusic = false, bool doRespawn = true) =>
        TryCreateSoundDynamic(dynVolCurve, position, clip, out var src, attr, mix, audioOffset, isMusic) && KeepOrDropOnHide(src, doRespawn);

    // A sound lives in the visible room and resumes when that room is shown again; one that must not respawn is ended when its room is hidden.
    private static bool KeepOrDropOnHide(ManagedAudioSource source, bool doRespawn)
    {
        if (doRespawn) return true;
        // Declared as null first so that the lambda can refer to itself when it unsubscribes.
        System.Action<ManagedAudioSource.AudioDestroyInfo> end = null;
        end = _ =>
        {
            // Unsubscribing first means a pooled source that is reused later is not stopped again
            // on its next disable.
            source.OnDisableEvent -= end;
            source.AudioSrc.Stop();
            source.Lifetime?.Expire();
        };
        source.OnDisableEvent += end;
        // Always true, so the composed call's result equals the result of creating the sound.
        return true;
    }

    /// <summary> Spawn directional audio based on the position and LocationManager's current VisibleRoom using a raycast. \nMUST BE CALLED WITHIN COROUTINE IF LIFETIME OR TIMESAMPLES ARE EXPLICITLY SET!</summary>
    /// <returns> True if the clip should exist in the room the player is currently in and plays the clip.<br/> False if the game object fails to spawn, raycast fails or it spawns an audio source in another room.</returns>
    public static bool TryCreateSound(Vector3 position, AudioClip clip, out ManagedAudioSource managed_audio, SND_ATTR attributes = SND_ATTR.ATTR_NONE, AudioMix mix = null, int? audioOffset = null, bool isMusic = false)
    {
        // Null stays the signal for "nothing played" on every early return below.
        managed_audio = null;

        if (IsValid() == false)
        {
            Log.Error($"[DirectionalAudioSystem] Cannot create sound: LocationManager is {SingletonMB<LocationManager>.Instance}\n" +
                $"VisibleRoom is {SingletonMB<LocationManager>.Instance?.VisibleRoom}\n" +
                $"CinematicRoom is {SingletonMB<CinematicRoom>.Instance}");

            return false;
        }

        // Casts straight down for at most 4 units, hitting only Room colliders; a point higher
        // than that above a room, or over no room, creates nothing and reaches the final false.
        if (Physics.Raycast(position, Vector3.down, out RaycastHit raycast, 4.0f, 1 << LayerMask.NameToLayer("Room")))
        {
            if (raycast.collider == false)
            {
                return false;
            }

            // Rooms are told apart by their collider's GameObject name, which must equal
            // VisibleRoomName or the CinematicRoom's name.
            string raycastHitName = raycast.collider.name;

            // Play the sound regularly if we are in the visible room
            if (SingletonMB<LocationManager>.Instance.VisibleRoomName == raycastHitName
                || (SingletonMB<CinematicRoom>.Instance?.name ?? string.Empty) == raycastHitName)
            {
                // Echo is reserved for sounds heard from another room, so a sound in the shown
                // room always plays dry.
                if (attributes.HasFlag(SND_ATTR.ATTR_ECHO))
                {
                    attributes &= ~SND_ATTR.ATTR_ECHO;
                }

                // Plays at the exact point at base volume 1 with the default stereo value instead
                // of a pan from the curve data; if no DirectionalAudioSystem instance exists, the
                // result is null.
                managed_audio = SingletonMB<DirectionalAudioSystem>.Instance?.CreateSound(position, 1.0f, clip, attributes, mix, default, audioOffset, isMusic);

                // Converted to bool by Unity's object check: true only when a live source came
                // back.
                return managed_audio;
            }
            else // Do proper pathfinding to calculate volume from visible room player can hear
            {
                // Each child of the room's "Doors" object is one door carrying DoorData; without
                // that object, or without a visible room, nothing plays and the method returns
                // false.
                Transform doorParent = raycast.collider.transform.Find("Doors");

                if (doorParent != null && SingletonMB<LocationManager>.Instance.VisibleRoom)
                {
                    // Smallest pathfinding distance among doors that produced an entry; starting
                    // at int.MaxValue lets the first such door win. It changes only when an entry
                    // is actually added.
                    int leastFromPlace = int.MaxValue;
                    // Maps the second node on each door's path to the straight-line distance from
                    // the sound to that door.
                    Dictionary<string, float> pathDict = new Dictionary<string, float>();
                    LocationManager.PathfindingIndex(raycastHitName);
                    Vector3 audioSourcePos = position;

                    List<float> distanceToDoors = new List<float>();

                    for (int i = 0; i < doorParent.childCount; i++)
                    {
                        // Key format "room/doorName/connectionIndex"; every door child needs a
                        // DoorData component, or reading ConnectionIndex fails.
                        string target = $"{raycastHitName}/{doorParent.GetChild(i).name}/{doorParent.GetChild(i).GetComponent<DoorData>().ConnectionIndex}";

                        int dist = LocationManager.PathfindingDistance(target);

                        // A strictly shorter route drops every entry gathered so far, while ties
                        // keep adding. Example: door distances 3, 2, 2 leave the two distance-2
                        // doors in the dictionary, with leastFromPlace at 2.
                        if (dist < leastFromPlace)
                        {
                            pathDict.Clear();
                            distanceToDoors.Clear();
                        }

                        if (dist <= leastFromPlace)
                        {
                            int[] path = LocationManager.PathToNodeIndex(target);

                            // A path needs at least two nodes, because indexes[1], the node after
                            // the start, becomes the key.
                            if (path != null && path is int[] indexes && indexes.Length > 1)
                            {
                                // TryAdd keeps the first door when two doors share the same next
                                // node. audioSourcePos still equals the original position at this
                                // point, so the value is the sound's distance to this door.
                                if (pathDict.TryAdd(LocationManager.GetNodeNameByIndex(indexes[1]), Vector3.Magnitude(audioSourcePos - doorParent.GetChild(i).position)))
                                {
                                    leastFromPlace = dist;
                                }
                            }
                        }
                    }

                    // The main camera's position stands in for the listener when choosing among
                    // doors; the scene needs a camera tagged MainCamera.
                    Vector3 characterPosition = Camera.main.transform.position;
                    // audioSourcePos is reused from here on to hold the chosen door's position;
                    // doorIndex < 0 marks that no door has been chosen yet.
                    audioSourcePos = Vector3.zero;
                    string pathVal = string.Empty;
                    int doorIndex = -1;

                    for (int i = 0; i < SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors.Length; i++)
                    {
                        // The key must be built exactly as the node names from GetNodeNameByIndex
                        // are, or no visible-room door will match pathDict.
                        string key = $"{SingletonMB<LocationManager>.Instance.VisibleRoom.name}/DoorTo: {SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors[i].ConnectedRoom}/{SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors[i].ConnectionIndex}";

                        if (pathDict.ContainsKey(key))
                        {
                            // Of the matching doors, the one nearest the camera is kept; squared
                            // distances give the same order without square roots.
                            if (doorIndex < 0 || 
                                Vector3.SqrMagnitude(SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors[i].Position - characterPosition) < 
                                Vector3.SqrMagnitude(audioSourcePos - characterPosition))
                            {
                                doorIndex = i;
                                pathVal = key;
                                audioSourcePos = SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors[i].Position;
                            }
                        }
                    }

                    // No door of the visible room lies on a shortest route, so nothing plays.
                    if (pathVal == string.Empty)
                    {
                        return false;
                    }

                    // The int path distance becomes distToRoomNode, and the chosen key's door
                    // distance becomes distToNearestDoor; CalculateVolume may clear ATTR_ECHO
                    // through ref, which changes the mixer group CreateSound picks.
                    float trueVolume = CalculateVolume(leastFromPlace, pathDict[pathVal], ref attributes);

                    // The sound plays from the chosen door, but its pan is computed from the
                    // original position relative to the visible room's camera.
                    managed_audio = SingletonMB<DirectionalAudioSystem>.Instance?.CreateSound(audioSourcePos, trueVolume, clip, attributes, mix, 
                        SingletonSO<DirectionalAudio2DCurveData>.Instance.GetAdjustedStereoPan(position, SingletonMB<LocationManager>.Instance.VisibleRoom.RoomCamera.transform.position), 
                        audioOffset, isMusic);
                }
            }
        }

        // Reached after the door route or when the raycast misses; true only if a source was
        // created.
        return managed_audio != null;
    }

    /// <summary> Spawn directional audio based on the position and LocationManager's current VisibleRoom using a raycast. \nMUST BE CALLED WITHIN COROUTINE IF LIFETIME OR TIMESAMPLES ARE EXPLICITLY SET!</summary>
    /// <returns> True if the clip should exist in the room the player is currently in and plays the clip.<br/> False if the game object fails to spawn, raycast fails or it spawns an audio source in another room.</returns>
    public static bool TryCreateSoundDynamic(AnimationCurve dynVolCurve, Vector3 position, AudioClip clip, out ManagedAudioSource managed_audio, SND_ATTR attributes = SND_ATTR.ATTR_NONE, AudioMix mix = null, int? audioOffset = null, bool isMusic = false)
    {
        managed_audio = null;

        if (IsValid() == false)
        {
            Log.Error($"Cannot create sound: <br/>" +
                $"Location Manager is {SingletonMB<LocationManager>.Instance}<br/>" +
                $"Visible Room is {SingletonMB<LocationManager>.Instance?.VisibleRoom}<br/>or</br/>" +
                $"Cinematic Room is {SingletonMB<CinematicRoom>.Instance}");

            return false;
        }

        if (Physics.Raycast(position, Vector3.down, out RaycastHit raycast, 4.0f, 1 << LayerMask.NameToLayer("Room")))
        {
            if (raycast.collider == false)
            {
                return false;
            }

            string raycastHitName = raycast.collider.name;

            // Play the sound regularly if we are in the visible room
            if (SingletonMB<LocationManager>.Instance.VisibleRoomName == raycastHitName
                || (SingletonMB<CinematicRoom>.Instance?.name ?? string.Empty) == raycastHitName)
            {
                if (attributes.HasFlag(SND_ATTR.ATTR_ECHO))
                {
                    attributes &= ~SND_ATTR.ATTR_ECHO;
                }

                // Volume here depends on distance to the GameManager's Oswald, clamped to 0–5, and
                // the curve is sampled at 1 − d/5. Example: d = 2 samples the curve at 0.6, and d
                // = 5 or more samples it at 0.
                float distanceFromPlayer = Vector3.Distance(position, SingletonMB<GameManager>.Instance.Oswald.transform.position);
                distanceFromPlayer = Mathf.Clamp(distanceFromPlayer, 0.0f, 5.0f);
                float volumeVal = (dynVolCurve).Evaluate(1.0f - (distanceFromPlayer / 5.0f));

                managed_audio = SingletonMB<DirectionalAudioSystem>.Instance?.CreateSound(position, volumeVal, clip, attributes, mix, default, audioOffset, isMusic);

                return managed_audio;
            }
            else  // Do proper pathfinding to calculate volume from visible room player can hear
            {
                // From here on the curve is not used: a sound from another room gets its volume
                // from CalculateVolume, exactly as in TryCreateSound.
                Transform doorParent = raycast.collider.transform.Find("Doors");

                if (doorParent != null && SingletonMB<LocationManager>.Instance.VisibleRoom)
                {
                    int leastFromPlace = int.MaxValue;
                    Dictionary<string, float> pathDict = new Dictionary<string, float>();
                    LocationManager.PathfindingIndex(raycastHitName);
                    Vector3 audioSourcePos = position;

                    List<float> distanceToDoors = new List<float>();

                    for (int i = 0; i < doorParent.childCount; i++)
                    {
                        string target = $"{raycastHitName}/{doorParent.GetChild(i).name}/{doorParent.GetChild(i).GetComponent<DoorData>().ConnectionIndex}";

                        int dist = LocationManager.PathfindingDistance(target);

                        if (dist < leastFromPlace)
                        {
                            pathDict.Clear();
                            distanceToDoors.Clear();
                        }

                        if (dist <= leastFromPlace)
                        {
                            int[] path = LocationManager.PathToNodeIndex(target);

                            if (path != null && path is int[] indexes && indexes.Length > 1)
                            {
                                // As in TryCreateSound, a duplicate next node keeps the first
                                // door, and leastFromPlace moves only on a successful add.
                                if (pathDict.TryAdd(LocationManager.GetNodeNameByIndex(indexes[1]), Vector3.Magnitude(audioSourcePos - doorParent.GetChild(i).position)))
                                {
                                    leastFromPlace = dist;
                                }
                            }
                        }
                    }

                    Vector3 characterPosition = Camera.main.transform.position;
                    audioSourcePos = Vector3.zero;
                    string pathVal = string.Empty;
                    int doorIndex = -1;

                    for (int i = 0; i < SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors.Length; i++)
                    {
                        string key = $"{SingletonMB<LocationManager>.Instance.VisibleRoom.name}/DoorTo: {SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors[i].ConnectedRoom}/{SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors[i].ConnectionIndex}";

                        if (pathDict.ContainsKey(key))
                        {
                            if (doorIndex < 0 ||                                                // If doorIndex is less than 0 then it is null.
                                                                                                // Adding the door position to audio source is to make the audio come from
                                                                                                // pathfinding's destination door.
                                Vector3.SqrMagnitude(SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors[i].Position - characterPosition) < 
                                Vector3.SqrMagnitude(audioSourcePos - characterPosition))
                            {
                                doorIndex = i;
                                pathVal = key;
                                audioSourcePos = SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors[i].Position;
                            }
                        }
                    }

                    if (pathVal == string.Empty)
                    {
                        return false;
                    }

                    // Echo may be cleared here through ref before CreateSound chooses the mixer
                    // group.
                    float trueVolume = CalculateVolume(leastFromPlace, pathDict[pathVal], ref attributes);

                    managed_audio = SingletonMB<DirectionalAudioSystem>.Instance?.CreateSound(audioSourcePos, trueVolume, clip, attributes, mix, 
                        SingletonSO<DirectionalAudio2DCurveData>.Instance.GetAdjustedStereoPan(position, SingletonMB<LocationManager>.Instance.VisibleRoom.RoomCamera.transform.position), 
                        audioOffset, isMusic);
                }
            }
        }

        return managed_audio != null;
    }

    /// <summary>
    /// Turns route lengths into a volume of 1/trueDistance. With both settings multipliers at 1
    /// (also the values used when no settings asset exists), near (node 2, door 4): (2+4)·0.5 = 3,
    /// giving 0.33. Far without echo (node 4, door 2): (20+2.4)·0.5 = 11.2, giving about 0.089. Far
    /// with echo: (3.4+0.9)·0.5 = 2.15, giving about 0.47, so echoed sounds stay louder at range.
    /// </summary>
    public static float CalculateVolume(float distToRoomNode, float distToNearestDoor, ref SND_ATTR attributes)
    {
        float trueDistance = 1.0f;

        if (distToRoomNode >= distancePerRoom * 0.5f)
        {
            if (attributes.HasFlag(SND_ATTR.ATTR_ECHO))
            {
                trueDistance = distToRoomNode * (SingletonSO<DirectionalAudioSettings>.Instance?.distanceMultiplier ?? 1);
                trueDistance *= 0.85f;

                trueDistance += distToNearestDoor * (SingletonSO<DirectionalAudioSettings>.Instance?.adjacentMultiplier ?? 1)  * 0.45f;
                trueDistance *= 0.5f;
            }
            else
            {
                trueDistance = distToRoomNode * (SingletonSO<DirectionalAudioSettings>.Instance?.distanceMultiplier ?? 1);
                trueDistance *= 5.0f;

                trueDistance += distToNearestDoor * (SingletonSO<DirectionalAudioSettings>.Instance?.adjacentMultiplier ?? 1)  * 1.2f;
                trueDistance *= 0.5f;
            }
        }
        else
        {
            // The near branch also drops echo; if both distances are 0, the division below yields
            // positive infinity.
            trueDistance = distToRoomNode * (SingletonSO<DirectionalAudioSettings>.Instance?.distanceMultiplier ?? 1);
            trueDistance += distToNearestDoor * (SingletonSO<DirectionalAudioSettings>.Instance?.adjacentMultiplier ?? 1);
            trueDistance *= 0.5f;

            if (attributes.HasFlag(SND_ATTR.ATTR_ECHO))
            {
                attributes &= ~SND_ATTR.ATTR_ECHO;
            }
        }

        return 1.0f / trueDistance;
    }
    /// <summary>
    /// Creates the list on first use, instantiates the prefab under this object when the list is
    /// empty, and otherwise pops the last entry; CreateSound reparents whatever comes back.
    /// </summary>
    protected static ManagedAudioSource GetNewManagedAudio()
    {
        if (SingletonMB<DirectionalAudioSystem>.Instance.ManagedPool == null)
        {
            SingletonMB<DirectionalAudioSystem>.Instance.m_managedPool = new List<ManagedAudioSource>();
        }

        if (SingletonMB<DirectionalAudioSystem>.Instance.ManagedPool.Count < 1)
        {
            return Instantiate(SingletonMB<DirectionalAudioSystem>.Instance.m_managedAudioPrefab, SingletonMB<DirectionalAudioSystem>.Instance.transform).GetComponent<ManagedAudioSource>();
        }

        ManagedAudioSource ret = SingletonMB<DirectionalAudioSystem>.Instance.ManagedPool.Last();
        SingletonMB<DirectionalAudioSystem>.Instance.ManagedPool.RemoveAt(SingletonMB<DirectionalAudioSystem>.Instance.ManagedPool.Count - 1);

        return ret;
    }

    /// <returns> ManagedAudioSource if and only if it is currently in the same room as a player. Otherwise, returns null. </returns>
    public static ManagedAudioSource SpawnAudio(Vector3 location, AudioClip clip, bool doLoop = false, AudioMix mix = null, bool flingPitch = false)
    {
        SND_ATTR flags = SND_ATTR.ATTR_NONE;

        if (flingPitch)
        {
            flags |= SND_ATTR.ATTR_FLGPTCH;
        }

        if (doLoop)
        {
            flags |= SND_ATTR.ATTR_LOOP;
        }

        if (TryCreateSound(location, clip, out ManagedAudioSource managedSource, flags, mix))
        {
            return managedSource;
        }

        return null;
    }

    /// <returns> ManagedAudioSource if and only if it is currently in the same room as a player. Otherwise, returns null. </returns>
    public static ManagedAudioSource SpawnAudioDynamic(AnimationCurve dynVolCurve, Vector3 location, AudioClip clip, bool doLoop = false, AudioMix mix = null, bool flingPitch = false)
    {
        SND_ATTR flags = SND_ATTR.ATTR_NONE;

        if (flingPitch)
        {
            flags |= SND_ATTR.ATTR_FLGPTCH;
        }

        if (doLoop)
        {
            flags |= SND_ATTR.ATTR_LOOP;
        }

        if (TryCreateSoundDynamic(dynVolCurve, location, clip, out ManagedAudioSource managedSource, flags, mix))
        {
            return managedSource;
        }

        return null;
    }

    // A sound heard in 3D space (full spatial blend) when spatialBlend3D is true, else flat as the spawns above. The flag is
    // nullable so that a plain bool in that place still means doLoop.
    public static ManagedAudioSource SpawnAudio(Vector3 location, AudioClip clip, bool? spatialBlend3D, AudioMix mix) =>
        SetSpatialBlend(SpawnAudio(location, clip, false, mix), spatialBlend3D == true);

    public static ManagedAudioSource SpawnAudioDynamic(AnimationCurve dynVolCurve, Vector3 location, AudioClip clip, bool? spatialBlend3D, AudioMix mix) =>
        SetSpatialBlend(SpawnAudioDynamic(dynVolCurve, location, clip, false, mix), spatialBlend3D == true);

    /// <summary>
    /// A null or destroyed source passes through unchanged, so chained calls stay null-safe;
    /// CreateSound always sets a blend of 0, so this is the place a 3D blend gets set.
    /// </summary>
    private static ManagedAudioSource SetSpatialBlend(ManagedAudioSource source, bool blend3D)
    {
        if (source) source.AudioSrc.spatialBlend = blend3D ? 1f : 0f;
        return source;
    }

    /// <summary>
    /// Unlike CreateSound, which tolerates a missing Audio2DSpatialSimulation, this method needs
    /// the pooled prefab to carry one, because the GetComponent result is used directly.
    /// </summary>
    public static ManagedAudioSource SpawnAudioDynamic2DSP(AnimationCurve dynVolCurve, Vector3 location, AudioClip clip, 
        bool doLoop = false, AudioMix mix = null, bool flingPitch = false, bool is2DSP = true)
    {
        SND_ATTR flags = SND_ATTR.ATTR_NONE;

        if (flingPitch)
        {
            flags |= SND_ATTR.ATTR_FLGPTCH;
        }

        if (doLoop)
        {
            flags |= SND_ATTR.ATTR_LOOP;
        }

        if (TryCreateSoundDynamic(dynVolCurve, location, clip, out ManagedAudioSource managedSource, flags, mix))
        {
            managedSource.GetComponent<Audio2DSpatialSimulation>().stereoPan2D = is2DSP;

            return managedSource;
        }

        return null;
    }

    private ManagedAudioSource CreateSound(Vector3 position, float volume, AudioClip clip, SND_ATTR attributes = SND_ATTR.ATTR_NONE, AudioMix mix = null, 
        DirectionalAudio2DCurveData.AdjustedValue stereoValue = default, int? audioOffset = null, bool isMusic = false)
    {
        ManagedAudioSource managedSource = GetNewManagedAudio();

        // Placeholder name until a clip is known; a clipless source keeps it.
        managedSource.Identifier = "Null";
        managedSource.name = $"Now playing: {managedSource.Identifier}";
        Transform managedSourceParent = null;
        // Parenting to the shown room makes the source follow that room's active state, which
        // KeepOrDropOnHide relies on; with neither room present, the source goes to the scene
        // root.
        if (SingletonMB<LocationManager>.Instance && SingletonMB<LocationManager>.Instance.VisibleRoom)
        {
            managedSourceParent = SingletonMB<LocationManager>.Instance.VisibleRoom.transform;
        }
        else if (SingletonMB<CinematicRoom>.Instance)
        {
            managedSourceParent = SingletonMB<CinematicRoom>.Instance.transform;
        }
        managedSource.transform.SetParent(managedSourceParent);
        managedSource.transform.position = position;
        managedSource.gameObject.SetActive(true);
        managedSource.Icon.position = position;

        // Global sounds turn off the 2D spatial simulation and stay centred; other sounds turn it
        // on and take the pan passed in.
        if (attributes.HasFlag(SND_ATTR.ATTR_GLOBAL))
        {
            if (managedSource.TryGetComponent<Audio2DSpatialSimulation>(out var simComponent))
            {
                simComponent.enabled = false;
            }
            managedSource.AudioSrc.panStereo = 0f;
        }
        else
        {
            if (managedSource.TryGetComponent<Audio2DSpatialSimulation>(out var simComponent))
            {
                simComponent.enabled = true;
            }
            managedSource.AudioSrc.panStereo = stereoValue.adjustedPan;
        }

        // Always fully 2D here; only the spatialBlend3D overloads change this afterwards.
        managedSource.AudioSrc.spatialBlend = 0f;

        // Without a clip, nothing plays and the source only gets the fallback lifetime.
        if (clip)
        {
            // If audio mix not exist, then use SFX mix.
            if (mix == null)
            {
                mix = m_sfxMix;
            }

            if (mix)
            {
                managedSource.AudioSrc.pitch = mix.Pitch;
                // Example: mix volume 0.5 with a computed 0.4 plays at 0.2.
                volume = mix.Volume * volume;
            }

            if (attributes.HasFlag(SND_ATTR.ATTR_FLGPTCH))
            {
                // Randomises pitch by ±0.2, clamped to Unity's −3…3 range; a pitch of 1 becomes a
                // value in 0.8–1.2.
                managedSource.AudioSrc.pitch = Mathf.Clamp(Random.Range(managedSource.AudioSrc.pitch - 0.2f, managedSource.AudioSrc.pitch + 0.2f), -3.0f, 3.0f);
            }

            if (attributes.HasFlag(SND_ATTR.ATTR_UNSCALED))
            {
                // Lifetime matches real play time: a 2 s clip at pitch 0.5 lasts 4 s; a pitch of 0
                // would make it infinite.
                managedSource.SetNewLifetime(clip.length / Mathf.Abs(managedSource.AudioSrc.pitch), true);
            }
            else
            {
                managedSource.SetNewLifetime(clip.length / Mathf.Abs(managedSource.AudioSrc.pitch), false);
            }

            managedSource.Identifier = clip.name;
            managedSource.name = $"Now playing: {managedSource.Identifier} and do loop {attributes.HasFlag(SND_ATTR.ATTR_LOOP)}";

            if (attributes.HasFlag(SND_ATTR.ATTR_LOOP))
            {
                managedSource.Lifetime.SetSpeed(0);
            }
            else
            {
                managedSource.Lifetime.SetSpeed(1);
            }

            if (attributes.HasFlag(SND_ATTR.ATTR_ECHO))
            {
                // Echo takes priority over isMusic; other sounds go to the music or SFX group.
                managedSource.AudioSrc.outputAudioMixerGroup = SingletonSO<AudioMixerReferenceScript>.Instance.GetEchoGroup;
            }
            else
            {
                managedSource.AudioSrc.outputAudioMixerGroup = isMusic ? SingletonSO<AudioMixerReferenceScript>.Instance.GetMusicGroup : SingletonSO<AudioMixerReferenceScript>.Instance.GetSFXGroup;
            }

            managedSource.AudioSrc.volume = volume;
            // The simulation's volume copies the final, mix-scaled source volume, so it must come
            // after that volume is set.
            var simSpatial = managedSource.GetComponent<Audio2DSpatialSimulation>();
            if (simSpatial != null)
                simSpatial.volume = managedSource.AudioSrc.volume;

            managedSource.AudioSrc.loop = attributes.HasFlag(SND_ATTR.ATTR_LOOP);
            managedSource.AudioSrc.clip = clip;
            // Priority 0 is the highest in Unity, so these sources are the last to be culled.
            managedSource.AudioSrc.priority = 0;
            managedSource.AudioSrc.Play();

            // Set after Play so that playback starts at that sample offset.
            if (audioOffset.HasValue)
            {
                managedSource.AudioSrc.timeSamples = audioOffset.Value;
            }
        }
        else
        {
            managedSource.SetNewLifetime(m_audioLifetime);
        }

        return managedSource;
    }

    public float maxLimit = 1.35f;

    #region TEST
    #region Spawning Noises
    /// <summary>
    /// Tries up to 30 random points within range of center, snapping each to the NavMesh within 1
    /// unit for area mask 1; returns Vector3.zero and false when all attempts miss.
    /// </summary>
    public bool TEST_TryGetRandomPosition(Vector3 center, float range, out Vector3 result)
    {
        for (int i = 0; i < 30; i++)
        {
            if (NavMesh.SamplePosition(center + (Random.insideUnitSphere * range), out NavMeshHit hit, 1.0f, 1))
            {
                result = hit.position;
                return true;
            }
        }

        result = Vector3.zero;
        return false;
    }

    /// <summary>
    /// Plays once with default flags; a null clip, when the point is in the shown room, gives a
    /// silent source with the fallback lifetime.
    /// </summary>
    public void TEST_SpawnAudioOneshot(Vector3 location, AudioClip clip = null, float volume = 1.0f)
    {
        SpawnAudio(location, clip);
    }
    #endregion
    #endregion
}
