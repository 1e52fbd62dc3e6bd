/*
 * Places door sounds along a door's local x axis according to where Bonnie is, and plays unlock
 * and shut sounds from the nearer side. Start caches the parent InteractableDoor and both side
 * positions. It then places the object by room pairing and refines the position from Bonnie's
 * actual x. FollowBonniePosition also stores leftScore and rightScore, which OpenShutDoor later
 * compares to pick the side the sound comes from.
 */
using System;
using System.Collections.Generic;
using ZALRIVAN.AI;
using UnityEngine;

public class DynamicDoorSoundPos : SingletonMB<DynamicDoorSoundPos>
{
    public InteractableDoor thisDoor
    {
        get
        {
            return this.door;
        }
    }

    private void Start()
    {
        // The door and side positions are read only here. If leftSide or rightSide move later, the
        // cached positions used for spawning do not follow them.
        this.door = base.GetComponentInParent<InteractableDoor>();
        this._transform = base.transform;
        this.leftSidePos = this.leftSide.position;
        this.rightSidePos = this.rightSide.position;
        this.StartingPosition();
        this.FollowBonniePosition();
    }

    /// <summary>
    /// Returns false whenever Oswald and Bonnie share a room. Otherwise it returns true when Bonnie
    /// is in the room this door leads to, or is heading there on its patrol path.
    /// </summary>
    public bool IsAdjacent()
    {
        if (Oswald.CurrentRoom == SingletonMB<BonnieController>.Instance.CurrentRoom)
        {
            return false;
        }
        if (this.thisDoor.ConnectedRoom == SingletonMB<BonnieController>.Instance.CurrentRoom || SingletonMB<BonnieController>.Instance.GeneratedPatrolPath.TargetRoomName == this.thisDoor.ConnectedRoom)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Snaps to xMinLimit or xMaxLimit from the player's current room and Bonnie's room. Example:
    /// the player is in "Hallway 1 Night" and Bonnie is in "Kitchen Night", so x is set to
    /// xMaxLimit. Rooms not listed leave the position unchanged.
    /// </summary>
    public void StartingPosition()
    {
        string text = SingletonMB<LocationManager>.Instance.CurrentRoomName;
        switch (text)
        {
            case "Hallway 1 Night":
                {
                    if (SingletonMB<BonnieController>.Instance.CurrentRoom == "Kitchen Night")
                    {
                        this.SetXPosition(this.xMaxLimit);
                    }
                    else
                    {
                        this.SetXPosition(this.xMinLimit);
                    }
                    break;
                }
            case "Hallway 2 Night":
                {
                    if (SingletonMB<BonnieController>.Instance.CurrentRoom == "Dining Room Night")
                    {
                        this.SetXPosition(this.xMinLimit);
                    }
                    else
                    {
                        this.SetXPosition(this.xMaxLimit);
                    }
                    break;
                }
            case "Dining Room Night":
                {
                    if (SingletonMB<BonnieController>.Instance.CurrentRoom == "Hallway 2 Night")
                    {
                        this.SetXPosition(this.xMaxLimit);
                    }
                    else
                    {
                        this.SetXPosition(this.xMinLimit);
                    }
                    break;
                }
            case "Kitchen Night":
                {
                    if (SingletonMB<BonnieController>.Instance.CurrentRoom == "Hallway 1 Night")
                    {
                        this.SetXPosition(this.xMinLimit);
                    }
                    else
                    {
                        this.SetXPosition(this.xMaxLimit);
                    }
                    break;
                }
        }
    }

    private void SetXPosition(float x)
    {
        // Only local x changes; y and z are kept.
        this._transform.localPosition = new Vector3(x, this._transform.localPosition.y, this._transform.localPosition.z);
    }

    /// <summary>
    /// Acts only when Bonnie is in the room this door connects to. It finds door locations whose
    /// object name appears in Bonnie's current room string, then, among their DoorData children,
    /// finds the door leading to the player's room.
    /// </summary>
    public void FollowBonniePosition()
    {
        if (this.door.ConnectedRoom == SingletonMB<BonnieController>.Instance.CurrentRoom)
        {
            foreach (BoxCollider boxCollider in SingletonMB<NavMeshLocations>.Instance.doorLoc)
            {
                if (SingletonMB<BonnieController>.Instance.GetSpringBonnie.currentRoom.Contains(boxCollider.gameObject.name))
                {
                    this.BonnieCurrentRoomVisibleDoors = new List<DoorData>(boxCollider.GetComponentsInChildren<DoorData>());
                    foreach (DoorData doorData in this.BonnieCurrentRoomVisibleDoors)
                    {
                        if (doorData.ConnectedRoom == SingletonMB<LocationManager>.Instance.CurrentRoomName)
                        {
                            this.closestDoorToOswald = doorData;
                            // Example: Bonnie at x 5 and the door at x 4 give a dist of 1. If the
                            // limits are -2 and 2, clamping leaves it at 1.
                            this.dist = SingletonMB<BonnieController>.Instance.GetSpringBonnie.Position.x - this.closestDoorToOswald.transform.position.x;
                            this.dist = Mathf.Clamp(this.dist, this.xMinLimit, this.xMaxLimit);
                            // While Bonnie is trying to use a door, the position is held, but the
                            // scores below are still updated.
                            if (SingletonMB<BonnieController>.Instance.GetCurrentAction != AIActions.TryingToUseDoor)
                            {
                                this.SetXPosition(this.dist);
                            }
                            // Normalises dist into the 0 to 1 range. Continuing the example, (1 -
                            // (-2)) / (2 - (-2)) = 0.75, so leftScore is 0.25 and rightScore is
                            // 0.75.
                            float num = (this.dist - this.xMinLimit) / (this.xMaxLimit - this.xMinLimit);
                            this.leftScore = 1f - num;
                            this.rightScore = num;
                            // Leaves only the inner door loop; the outer loop goes on to check the
                            // remaining door locations.
                            break;
                        }
                    }
                }
            }
        }
    }

    public void PlaySFX()
    {
        this.OpenShutDoor();
    }

    private void OpenShutDoor()
    {
        // Ties go to the right side.
        if (this.leftScore > this.rightScore)
        {
            this.doorSFXSpawnPos = this.leftSidePos;
        }
        else
        {
            this.doorSFXSpawnPos = this.rightSidePos;
        }
        DirectionalAudioSystem.SpawnAudio(this.doorSFXSpawnPos, this.unlockClip, false, this.DoorMix, false);
        // The shut sound reads doorSFXSpawnPos when it plays, one second later. A second call
        // within that second therefore moves both pending sounds to the newer side.
        this.InvokeDelayed(1f, delegate
        {
            DirectionalAudioSystem.SpawnAudio(this.doorSFXSpawnPos, this.shutClip, false, this.DoorMix, false);
        });
    }

    private InteractableDoor door;

    [HideInInspector]
    public Transform _transform;

    [HideInInspector]
    public Transform OpenDoorPos;

    public float xMinLimit;

    public float xMaxLimit;

    public float dist;

    /// <summary>
    /// One minus the normalised position; compared with rightScore to choose the spawn side.
    /// </summary>
    public float leftScore;

    public float rightScore;

    private DoorData closestDoorToOswald;

    public List<DoorData> BonnieCurrentRoomVisibleDoors;

    public AudioMix Mix;

    public AudioMix DoorMix;

    public AudioClip unlockClip;

    public AudioClip shutClip;

    public Transform leftSide;

    public Transform rightSide;

    private Vector3 leftSidePos;

    private Vector3 rightSidePos;

    private Vector3 doorSFXSpawnPos;
}
