/*
 * Static entry points for scripted commands. SetKidSpawn stores a spawn point, InitializeKid maps
 * a night number to a KidType and spawns the kid there through EscortKidManager, and Reset clears
 * the manager. Calls that need the manager are skipped when none exists.
 */
using UnityEngine;

public class EscortKidManagerCommands : MonoBehaviour
{
    /// <summary>
    /// Shared by all calls. It stays at Vector3.zero until SetKidSpawn runs, so that call should
    /// come before InitializeKid.
    /// </summary>
    static Vector3 kidSpawn;

    public static void Reset()
    {
        if (SingletonMB<EscortKidManager>.Instance != null)
        {
            SingletonMB<EscortKidManager>.Instance.Reset();
        }
    }

    public static void SetKidSpawn(Transform t)
    {
        kidSpawn = t.position;
    }

    public static void InitializeKid(int night)
    {
        // Night numbers outside 1 to 5 fall back to Night1.
        EscortKid.KidType kidType = EscortKid.KidType.Night1;
        switch (night)
        {
            case 1:
                kidType = EscortKid.KidType.Night1;
                break;
            case 2:
                kidType = EscortKid.KidType.Night2;
                break;
            case 3:
                kidType = EscortKid.KidType.Night3;
                break;
            case 4:
                kidType = EscortKid.KidType.Night4;
                break;
            case 5:
                kidType = EscortKid.KidType.Night5;
                break;
        }
        if (SingletonMB<EscortKidManager>.Instance != null)
        {
            SingletonMB<EscortKidManager>.Instance.InitializeKid(kidType, kidSpawn);
        }
    }
}
