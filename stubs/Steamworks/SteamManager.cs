// Stand-in for Steamworks.NET's SteamManager script: Steam never starts here, so it is never initialized.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    public static bool Initialized => false;
}
