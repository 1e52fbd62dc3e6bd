/*
 * Plays the door and curtain sounds heard when Bonnie and Chica pass through doors, and flags the
 * doors Bonnie is heading for. BonnieDoorInteract sets isOpeningDoor and, except at the attic,
 * calls UnlockDoor, which clears earlier flags and then records the door Bonnie is using, hands
 * off to DynamicDoorSoundPos, or schedules FindClosestDoorToBonnie to play distance-scaled sounds
 * at matching doors in the visible room. RegisterDoors and RegisterDoorsChica set that level by
 * rewriting volCurveForFailedSfx, a curve both animatronics share. BonnieOpenDoor and
 * BonnieCloseDoor play at closestDoorToBonnie, and UnlockDoorChica mirrors the fallback path for
 * Chica.
 */
using ZALRIVAN.AI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using static ZALRIVAN.AI.AIActions;

public class AnimatronicDoorInteraction : MonoBehaviour
{
    [SerializeField]
    private CustomAnimator animator;
    [SerializeField]
    private MixedAudioPlayer doorUnlock;
    [SerializeField]
    private MixedAudioPlayer curtainUnlock;
    [SerializeField]
    private MixedAudioPlayer doorShut;
    [SerializeField]
    private MixedAudioPlayer curtainShut;
    [SerializeField]
    private MixedAudioPlayer atticUnlock;
    [SerializeField]
    private MixedAudioPlayer atticShut;

    /// <summary>
    /// Set by RegisterDoors to the door in SpringBonnie's room that leads to the LocationManager's
    /// current room, or to the last door checked when none does.
    /// </summary>
    private DoorData closestDoorToOswald;
    /// <summary>
    /// Position source for BonnieOpenDoor, BonnieCloseDoor and PlaySFXNormal;
    /// UnlockDoorImmediately, UnlockDoor and FindClosestDoorToBonnie overwrite it.
    /// </summary>
    private InteractableDoor closestDoorToBonnie;
    /// <summary>
    /// Doors flagged with isBonnieComing; UnlockDoorImmediately starts a new list,
    /// FindClosestDoorToBonnie appends, and UnlockDoor and BonnieOpenDoor clear the flag on every
    /// entry.
    /// </summary>
    public List<InteractableDoor> closestDoorsToBonnie;
    public List<DoorData> BonnieCurrentRoomVisibleDoors;

    private DoorData closestDoorToOswaldByChica;
    private InteractableDoor closestDoorToChica;
    public List<InteractableDoor> closestDoorsToChica;
    public List<DoorData> ChicaCurrentRoomVisibleDoors;

    [SerializeField]
    private AudioClipRandomizer chicaDoorUnlock;
    [SerializeField]
    private AudioClipRandomizer chicaDoorShut;

    [SerializeField]
    private AudioClipRandomizer chicaCurtainUnlock;
    [SerializeField]
    private AudioClipRandomizer chicaCurtainShut;

    /// <summary>
    /// Distance at which the distance-based volume falls to zero before the lower clamp is applied.
    /// </summary>
    public float maxDist = 3.2f;
    /// <summary>
    /// Upper bound for the distance-based volume in RegisterDoors and RegisterDoorsChica.
    /// </summary>
    [Range(0f, 1f)]
    public float dynamicVolumeLimit = 0.1f;
    /// <summary>
    /// Volume curve for the dynamic spawns; its second key is replaced whenever a registration
    /// finds a matching door, so Bonnie's and Chica's paths overwrite each other's level.
    /// </summary>
    public AnimationCurve volCurveForFailedSfx;
    private float dist = 0f;
    [Range(0f, 1f)]
    private float dynamicVolume = 0f;
    /// <summary>
    /// Used by PlaySFXNormal; FindClosestDoorToBonnie and UnlockDoorChica use a local 1 s delay
    /// instead.
    /// </summary>
    private float shutDelay = 0.83f;

    /// <summary>
    /// Set by BonnieDoorInteract and cleared by UnlockDoor or UnlockDoorImmediately.
    /// </summary>
    public bool isOpeningDoor = false;

    private void FixedUpdate()
    {
        // After BonnieDoorInteract, isOpeningDoor is still set here only when UnlockDoor was
        // skipped for an attic door or returned early in a Future or Outside scene, so those cases
        // flag doors on a later physics step while Bonnie is trying to use a door.
        if (SingletonMB<BonnieController>.Instance.GetCurrentAction == TryingToUseDoor &&isOpeningDoor==true)
        {
            UnlockDoorImmediately();
        }
    }

    public void UnlockDoorImmediately()
    {
                // Each call starts a fresh list. A door counts when it connects to Bonnie's next,
                // target or current room; if several do, all are flagged and the last one becomes
                // closestDoorToBonnie.
                closestDoorsToBonnie = new List<InteractableDoor>();
                for (int i = 0; i < SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors.Length; i++)
                {
                    if (SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors[i].ConnectedRoom == SingletonMB<BonnieController>.Instance.m_nextRoom ||
             SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors[i].ConnectedRoom == SingletonMB<BonnieController>.Instance.GetTargetRoom ||
             SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors[i].ConnectedRoom == SingletonMB<BonnieController>.Instance.CurrentRoom)
                    {
                        closestDoorToBonnie = SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors[i];

                        closestDoorsToBonnie.Add(SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors[i]);
                        SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors[i].isBonnieComing = true;
                        
                  }
                }
        isOpeningDoor = false;
    }

    /// <summary>
    /// This and the next three selectors pick the curtain variant for moves between Dining Area and
    /// Backstage, and the normal door variant otherwise.
    /// </summary>
    private AudioClip DoorUnlockClip()
    {
        if (IsCurtainDoor())
        {
            return curtainUnlock.mixedAudio.Clip;
        }
        else
        {
            return doorUnlock.mixedAudio.Clip;
        }
    }
    private AudioMix DoorUnlockMix()
    {
        if (IsCurtainDoor())
        {
            return curtainUnlock.mixedAudio.Mix;
        }
        else
        {
            return doorUnlock.mixedAudio.Mix;
        }
    }
    private AudioClip DoorShutClip()
    {
        if (IsCurtainDoor())
        {
            return curtainShut.mixedAudio.Clip;
        }
        else
        {
            return doorShut.mixedAudio.Clip;
        }
    }
    private AudioMix DoorShutMix()
    {
        if (IsCurtainDoor())
        {
            return curtainShut.mixedAudio.Mix;
        }
        else
        {
            return doorShut.mixedAudio.Mix;
        }
    }

    /// <summary>
    /// True when Bonnie moves between a room whose name contains Dining Area and one containing
    /// Backstage, in either direction.
    /// </summary>
    private bool IsCurtainDoor()
    {
        if (((SingletonMB<BonnieController>.Instance.CurrentRoom.Contains("Dining Area") && SingletonMB<BonnieController>.Instance.m_nextRoom.Contains("Backstage"))) ||
            ((SingletonMB<BonnieController>.Instance.m_nextRoom.Contains("Dining Area") && SingletonMB<BonnieController>.Instance.CurrentRoom.Contains("Backstage"))))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only in OSH_Night scenes; the hallway side must match Hallway 1 Night exactly, while the
    /// other side need only contain Attic.
    /// </summary>
    private bool IsAtticDoor()
    {
        if (SceneManager.GetActiveScene().name.Contains("OSH_Night"))
        {
            if ((SingletonMB<BonnieController>.Instance.CurrentRoom == "Hallway 1 Night" && SingletonMB<BonnieController>.Instance.m_nextRoom.Contains("Attic")) ||
           ((SingletonMB<BonnieController>.Instance.m_nextRoom == "Hallway 1 Night" && SingletonMB<BonnieController>.Instance.CurrentRoom.Contains("Attic"))))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Suppresses the sound for two specific doors in certain scenes: EntranceToArcadePast in
    /// PIZ_Night3, 4 or 5 scenes and PartyRoomToPartyHallwayPast in Episode2 scenes; every other
    /// door returns true.
    /// </summary>
    private bool CanPlayOnSpecificEvent()
    {
        if (SingletonMB<BonnieController>.Instance.CurrentDoor.doorUsed.MinimapExploredID == "EntranceToArcadePast")
        {
            if (SceneManager.GetActiveScene().name.Contains("PIZ_Night3") || SceneManager.GetActiveScene().name.Contains("PIZ_Night4") || SceneManager.GetActiveScene().name.Contains("PIZ_Night5"))
            {
                return false;
            }
            else
            {
                return true;
            }
                }
                else if (SingletonMB<BonnieController>.Instance.CurrentDoor.doorUsed.MinimapExploredID == "PartyRoomToPartyHallwayPast")
        {
            if (SceneManager.GetActiveScene().name.Contains("Episode2"))
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        return true;
    }

    /// <summary>
    /// False when Bonnie has no door in use; pull-cord and curtain enter types also return false,
    /// and every other door defers to CanPlayOnSpecificEvent.
    /// </summary>
    private bool TryPlayDoorSFX()
    {
        var useddoor = SingletonMB<BonnieController>.Instance.CurrentDoor.doorUsed;
        if (useddoor)
        {
            if (useddoor.enterAnimType == InteractableDoor.EnterAnimType.PullCord || useddoor.enterAnimType == InteractableDoor.EnterAnimType.Curtain)
            {
                return false;
            }
            bool statement = CanPlayOnSpecificEvent();
            return statement;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Chooses the wait before the fallback sounds: 1.5 s while one of the two door-knob opening
    /// actions is playing, otherwise 2 s.
    /// </summary>
    private float OpenDelay()
    {
        if (animator.PlayingAction == "default_openingdoorknobvertical")
        {  
            return 1.5f;
        }
        if (animator.PlayingAction == "default_openingdoorknobcropped")
        {
            return 1.5f;
        }

        return 2f;
    }

    public void BonnieDoorInteract()
    {
        // Set before UnlockDoor, which clears it again; see FixedUpdate for the cases where it
        // stays set.
        isOpeningDoor = true;
        if (SingletonMB<DynamicDoorSoundPos>.Instance != null)
        {
            // Runs before UnlockDoor, which may call IsAdjacent and PlaySFX on the same instance.
            SingletonMB<DynamicDoorSoundPos>.Instance.StartingPosition();
        }
        
        if (!IsAtticDoor())
        {
        UnlockDoor();
        }
    }

    /// <summary>
    /// Plays the unlock sound now and the shut sound after shutDelay (0.83 s) at
    /// closestDoorToBonnie, without the distance curve.
    /// </summary>
    private void PlaySFXNormal()
    {
        if (TryPlayDoorSFX())
        {
            DirectionalAudioSystem.SpawnAudio(closestDoorToBonnie.transform.position, DoorUnlockClip(), spatialBlend3D: false, DoorUnlockMix());
            DoorShut(closestDoorToBonnie.transform.position, DoorShutClip(), DoorShutMix(), shutDelay, false);
        }
    }

    public void UnlockDoor()
    {
        
        // These scenes return before anything changes, leaving isOpeningDoor and the door flags as
        // they were.
        if (SceneManager.GetActiveScene().name.Contains("Future") || SceneManager.GetActiveScene().name.Contains("Outside"))
        {
            return;
        }
        isOpeningDoor =false;
        foreach (var door in closestDoorsToBonnie)
        {
            door.isBonnieComing = false;
        }
        // When Bonnie has a door in use, no sound is played here; the door is only recorded so
        // BonnieOpenDoor and BonnieCloseDoor use its position.
        if (SingletonMB<BonnieController>.Instance.CurrentDoor.doorUsed != null)
        {
            closestDoorToBonnie = SingletonMB<BonnieController>.Instance.CurrentDoor.doorUsed;

        }
        else if (SingletonMB<DynamicDoorSoundPos>.Instance != null && Oswald.CurrentRoom != SingletonMB<BonnieController>.Instance.CurrentRoom && SceneManager.GetActiveScene().name.Contains("OSH_Night"))
        {
            // Reached only in OSH_Night with no door in use and Oswald outside Bonnie's room: an
            // adjacent position uses DynamicDoorSoundPos's own sound, otherwise the delayed
            // fallback runs.
            if (SingletonMB<DynamicDoorSoundPos>.Instance.IsAdjacent())
            {
                SingletonMB<DynamicDoorSoundPos>.Instance.PlaySFX();
            }
            else
            {
                DelayOpenDoor();
            }
        }
        else
        {
            DelayOpenDoor();
        }

    }

    private void DelayOpenDoor()
    {
        // Curtain moves get no fallback sound. OpenDelay is evaluated now, so the animation
        // playing at call time sets the wait.
        if (!IsCurtainDoor())
        this.InvokeDelayed(OpenDelay(), FindClosestDoorToBonnie);
    }

        private void FindClosestDoorToBonnie()
        {
            // Registers first so volCurveForFailedSfx holds the distance level before any sound is
            // spawned.
            RegisterDoors();
            float shutDelay = 1f;
        for (int i = 0; i < SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors.Length; i++)
        {
            
            // Every visible door leading to Bonnie's current or next room plays an unlock now and
            // a shut 1 s later; the list is appended to, not reset.
            if (SingletonMB<BonnieController>.Instance.CurrentRoom == SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors[i].ConnectedRoom || SingletonMB<BonnieController>.Instance.m_nextRoom == SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors[i].ConnectedRoom)
            {
                closestDoorToBonnie = SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors[i];
                closestDoorsToBonnie.Add(SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors[i]);
                DirectionalAudioSystem.SpawnAudioDynamic(volCurveForFailedSfx, SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors[i].Position, DoorUnlockClip(), spatialBlend3D: false, DoorUnlockMix());
                    DoorShut(SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors[i].Position, DoorShutClip(), DoorShutMix(), shutDelay , true);
            }
        }

    }

        private void RegisterDoors()
        {
            // A room matches when SpringBonnie's current room name contains the room object's
            // name, so more than one entry can match and each rebuilds the door list.
            foreach (var room in SingletonMB<NavMeshLocations>.Instance.doorLoc)
            {
                if (SingletonMB<BonnieController>.Instance.GetSpringBonnie.currentRoom.Contains(room.gameObject.name))
                {
                    BonnieCurrentRoomVisibleDoors = new List<DoorData>(room.GetComponentsInChildren<DoorData>());
                    foreach (var door in BonnieCurrentRoomVisibleDoors)
                    {
                        if (door.ConnectedRoom == SingletonMB<LocationManager>.Instance.CurrentRoomName)
                        {
                            closestDoorToOswald = door;
                            dist = Vector3.Distance(SingletonMB<BonnieController>.Instance.GetSpringBonnie.Position, closestDoorToOswald.transform.position);

                            // Example with maxDist 3.2 and a limit of 0.1: dist 3.0 gives 1 -
                            // 0.9375 = 0.0625 and stays; dist 1.6 gives 0.5, clamped to 0.1; dist
                            // 4 gives 0, raised to 0.02.
                            dynamicVolume = (1f - Mathf.Clamp01(dist / maxDist));
                            dynamicVolume = Mathf.Clamp(dynamicVolume, 0.02f, dynamicVolumeLimit);

                            // Swaps the curve's second key for one at time 1 carrying the new
                            // level; the other keys stay as they are.
                            volCurveForFailedSfx.RemoveKey(1);
                            volCurveForFailedSfx.AddKey(1f, dynamicVolume);
                            // Stops at the first door leading to the current room; without a match
                            // the loop leaves closestDoorToOswald on the last door and the curve
                            // unchanged.
                            break;
                        }
                        else
                        {
                            closestDoorToOswald = door;

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the fallback path, plays only at closestDoorToBonnie, and only when a door is in
        /// use, its sound is allowed and it is not the attic door.
        /// </summary>
        public void BonnieOpenDoor()
        {
            foreach (var door in closestDoorsToBonnie)
            {
                door.isBonnieComing = false;
            }
            if (SingletonMB<BonnieController>.Instance.CurrentDoor.doorUsed != null && TryPlayDoorSFX())
            {
                if (!IsAtticDoor())
                {
                DirectionalAudioSystem.SpawnAudio(closestDoorToBonnie.transform.position, DoorUnlockClip(), spatialBlend3D: false, DoorUnlockMix());
                }

        }
        }

        /// <summary>
        /// Plays the shut sound 0.2 s later at closestDoorToBonnie with the same door-type, scene
        /// and attic filters; TryPlayDoorSFX also covers the case of no door in use.
        /// </summary>
        public void BonnieCloseDoor()
        {
            if (TryPlayDoorSFX())
            {
                if (!IsAtticDoor())
                {
                    DoorShut(closestDoorToBonnie.transform.position, DoorShutClip(), DoorShutMix(), 0.2f, false);
                }
            }
        }

        /// <summary>
        /// The Chica selectors mirror Bonnie's but test Chica's rooms, and two of them choose the
        /// randomizers used by ChicaPlayDoorSFX.
        /// </summary>
        private AudioClip DoorUnlockClipChica()
        {
            if (IsCurtainChica())
            {
                return curtainUnlock.mixedAudio.Clip;
            }
            else
            {
                return doorUnlock.mixedAudio.Clip;
            }
        }
        private AudioMix DoorUnlockMixChica()
        {
            if (IsCurtainChica())
            {
                return curtainUnlock.mixedAudio.Mix;
            }
            else
            {
                return doorUnlock.mixedAudio.Mix;
            }
        }
        private AudioClip DoorShutClipChica()
        {
            if (IsCurtainChica())
            {
                return curtainShut.mixedAudio.Clip;
            }
            else
            {
                return doorShut.mixedAudio.Clip;
            }
        }
        private AudioMix DoorShutMixChica()
        {
            if (IsCurtainChica())
            {
                return curtainShut.mixedAudio.Mix;
            }
            else
            {
                return doorShut.mixedAudio.Mix;
            }
        }

        private AudioClipRandomizer DoorUnlockChica()
        {
            if (IsCurtainChica())
            {
                return chicaCurtainUnlock;
            }
            else
            {
                return chicaDoorUnlock;
            }
        }

        private AudioClipRandomizer DoorShutChica()
        {
            if (IsCurtainChica())
            {
                return chicaCurtainShut;
            }
            else
            {
                return chicaDoorShut;
            }
        }

        private bool IsCurtainChica()
        {
            if (((SingletonMB<ChicaController>.Instance.CurrentRoom.Contains("Dining Area") && SingletonMB<ChicaController>.Instance.m_nextRoom.Contains("Backstage"))) ||
                ((SingletonMB<ChicaController>.Instance.m_nextRoom.Contains("Dining Area") && SingletonMB<ChicaController>.Instance.CurrentRoom.Contains("Backstage"))))
            {
                return true;
            }
            return false;
        }

        public void RegisterDoorsChica()
        {
            foreach (var room in SingletonMB<NavMeshLocations>.Instance.doorLoc)
            {
                if (SingletonMB<ChicaController>.Instance.CurrentRoom.Contains(room.gameObject.name))
                {
                    ChicaCurrentRoomVisibleDoors = new List<DoorData>(room.GetComponentsInChildren<DoorData>());
                    foreach (var door in ChicaCurrentRoomVisibleDoors)
                    {
                        // Unlike RegisterDoors there is no break, Chica must also be near
                        // according to NoiseSystem, and the lower clamp is 0.06; each matching
                        // door recomputes the level, so the last one wins.
                        if (door.ConnectedRoom == SingletonMB<LocationManager>.Instance.CurrentRoomName && NoiseSystem.ChicaIsNear())
                        {
                            closestDoorToOswaldByChica = door;
                            dist = Vector3.Distance(SingletonMB<ChicaController>.Instance.transform.position, closestDoorToOswaldByChica.transform.position);

                            dynamicVolume = (1f - Mathf.Clamp01(dist / maxDist));
                            dynamicVolume = Mathf.Clamp(dynamicVolume, 0.06f, dynamicVolumeLimit);

                            volCurveForFailedSfx.RemoveKey(1);
                            volCurveForFailedSfx.AddKey(1f, dynamicVolume);
                        }
                        else
                        {
                            closestDoorToOswaldByChica = door;

                        }
                    }
                }
            }
        }

        public void UnlockDoorChica()
        {
        if (SceneManager.GetActiveScene().name.Contains("Future") || SceneManager.GetActiveScene().name.Contains("Outside"))
        {
            return;
        }
        RegisterDoorsChica();
            float shutDelay = 1f;
        // Only plays when Chica has no door in use; otherwise this method only refreshes the
        // curve.
        if (SingletonMB<ChicaController>.Instance.CurrentDoor.doorUsed == null)
        {
            for (int i = 0; i < SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors.Length; i++)
            {

                // Matches doors to Chica's current, next or target room; each match is appended to
                // closestDoorsToChica and plays an unlock now and a shut after 1 s.
                if (Chica.CurrentRoom == SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors[i].ConnectedRoom ||
                    SingletonMB<ChicaController>.Instance.m_nextRoom == SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors[i].ConnectedRoom ||
                    SingletonMB<ChicaController>.Instance.GetTargetRoom == SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors[i].ConnectedRoom)
                {
                    closestDoorToChica = SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors[i];
                    closestDoorsToChica.Add(SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors[i]);

                    DirectionalAudioSystem.SpawnAudioDynamic(volCurveForFailedSfx, SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors[i].Position, DoorUnlockClipChica(), spatialBlend3D: false, DoorUnlockMixChica());
                        DoorShut(SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors[i].Position, DoorShutClipChica(), DoorShutMixChica(), shutDelay , true);
                    }
            }
        }

        }

        /// <summary>
        /// Both sounds play at the same captured location, the shut one after delay seconds.
        /// </summary>
        private void ChicaPlayDoorSFX(Vector3 location, float delay)
        {
            DoorUnlockChica().PlayAtLocation(location);
            this.InvokeDelayed(delay, () =>
            {
                DoorShutChica().PlayAtLocation(location);
            });
        }

        /// <summary>
        /// The arguments are captured now, but volCurveForFailedSfx is read when the delay ends, so
        /// a registration in between changes the shut sound's level.
        /// </summary>
        private void DoorShut(Vector3 position, AudioClip clipToPlay, AudioMix mixToUse, float delay, bool isDynamic)
        {
            this.InvokeDelayed(delay, () =>
            {
                if (isDynamic)
                {
                    DirectionalAudioSystem.SpawnAudioDynamic(volCurveForFailedSfx, position, clipToPlay, spatialBlend3D: false, mixToUse);
                }
                else
                {
                    DirectionalAudioSystem.SpawnAudio(position, clipToPlay, spatialBlend3D: false, mixToUse);
                }
            });
        }
}
