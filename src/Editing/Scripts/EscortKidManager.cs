/*
 * Singleton that owns the single escort kid. InitializeKid spawns it once from one of two prefabs,
 * TeleportKid moves an existing kid onto the floor (respawning it if the instance is gone), and
 * Reset forgets the instance without destroying it. isEscorting gates TeleportKid, so it does
 * nothing until escorting has been turned on.
 */
using UnityEngine;

public class EscortKidManager : SingletonMB<EscortKidManager>
{
    [SerializeField] private GameObject escortKidPrefab;
    [SerializeField] private GameObject escortKidPrefab5;
    private GameObject escortKidInst;

    private bool isEscorting = false;

    private EscortKid.KidType kidType = EscortKid.KidType.Night1;

    public void Reset()
    {
        isEscorting = false;
        escortKidInst = null;
        Debug.LogError("Kid Instance Reset");
    }

    public void InitializeKid(EscortKid.KidType kidType, Vector3 pos)
    {
        // A call while a kid exists is ignored, so the type cannot change until Reset clears the
        // instance.
        if (escortKidInst == null)
        {
            // Only Night1 uses escortKidPrefab; every other type spawns escortKidPrefab5.
            if (kidType == EscortKid.KidType.Night1)
            {
                escortKidInst = Instantiate(escortKidPrefab, pos, Quaternion.identity);
            } else
            {
                escortKidInst = Instantiate(escortKidPrefab5, pos, Quaternion.identity);
            }
            TeleportKid(pos, AbsoluteDirectionEnum.West);
            isEscorting = true;
            this.kidType = kidType;
        }
    }

    public void TeleportKid(Vector3 pos, AbsoluteDirectionEnum dir)
    {
        if (!isEscorting)
        {
            return;
        }

        // Unity's overloaded null check treats a destroyed kid as null, which sends a destroyed
        // kid to the respawn branch.
        if (escortKidInst != null)
        {
            var escortKidComponent = escortKidInst.GetComponent<EscortKid>();
            var rb = escortKidInst.GetComponent<Rigidbody>();
            escortKidComponent.Stop();
            escortKidComponent.StopNavMesh();
            // The 0.05 nudge is applied before the floor raycast: South and North lower x, East
            // and West raise y. For example, (1, 2, 0) facing East becomes (1, 2.05, 0).
            float offset = 0.05f;
            switch (dir)
            {
                case AbsoluteDirectionEnum.South:
                    pos.x -= offset;
                    break;
                case AbsoluteDirectionEnum.East:
                    pos.y += offset;
                    break;
                case AbsoluteDirectionEnum.West:
                    pos.y += offset;
                    break;
                case AbsoluteDirectionEnum.North:
                    pos.x -= offset;
                    break;
            }
            rb.transform.position = GetFloorPos(pos, dir);
        }
        else
        {
            // The instance is gone while escorting is still on, so a new kid of the last type is
            // spawned at the given position.
            InitializeKid(kidType, pos);
        }
    }

    private Vector3 GetFloorPos(Vector3 location, AbsoluteDirectionEnum direction = AbsoluteDirectionEnum.None)
    {
        // Casts 5 units straight down against the Floor layer only. On a hit, the position becomes
        // the contact point; otherwise it is returned unchanged.
        if (Physics.Raycast(location, Vector3.down, out var hitInfo, 5f, 1 << LayerMask.NameToLayer("Floor")))
        {
            location = hitInfo.point;
        }
        return location;
    }

}
