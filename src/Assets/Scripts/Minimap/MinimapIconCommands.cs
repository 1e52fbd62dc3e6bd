/*
 * Static helpers that forward a vent's lock state to MinimapIconManager, passing true to lock it
 * and false to unlock it.
 */
using UnityEngine;

public class MinimapIconCommands : MonoBehaviour
{

    public static void SetIconLocked(string iconID)
    {
    }

    public static void SetIconUnlocked(string iconID)
    {
    }

    public static void SetVentLocked(VentInteractable interactable)
    {
        MinimapIconManager.UpdateVentLockState(interactable, true);
    }

    public static void SetVentUnlocked(VentInteractable interactable)
    {
        MinimapIconManager.UpdateVentLockState(interactable, false);
    }
}
