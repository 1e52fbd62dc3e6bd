/*
 * Shows or hides minimap lock icons according to lock states kept in GameSave. Door and vent
 * changes are written to the save, keyed by MinimapExploredID, and the icons update only when the
 * component is next enabled, where each saved id is matched to an icon by its GameObject name.
 * When the location prefix contains "PIZ", the room name first decides whether the future or the
 * past icon group is shown.
 */
using System.Linq;
using UnityEngine;

public class MinimapIconManager : SingletonMB<MinimapIconManager>
{
    [SerializeField] private GameObject[] lockedIcons;
    [SerializeField] private GameObject futureLockedIconsParent;
    [SerializeField] private GameObject pastLockedIconsParent;


    protected override void Awake()
    {
        base.Awake();
    }

    private void OnEnable()
    {
        if (LocationManager.Instance.LocationPrefix.Contains("PIZ"))
        {
            if (LocationManager.Instance.VisibleRoom.name.Contains("Future"))
            {
                futureLockedIconsParent.SetActive(true);
                pastLockedIconsParent.SetActive(false);
            }
            else
            {
                futureLockedIconsParent.SetActive(false);
                pastLockedIconsParent.SetActive(true);
            }
        }

        LoadDoorLockStateSave();
    }

    private void LoadDoorLockStateSave()
    {
        foreach (var iconState in GameSave.Current.GetIconLockedStates())
        {
            if (FindIconById(iconState.Key, out GameObject gameObject))
            {
                gameObject.SetActive(iconState.Value);
            }
        }
    }

    public static void UpdateDoorLockState(InteractableDoor door, bool isLocked)
    {
        GameSave.Current.AddIconLockedState(door.MinimapExploredID, isLocked);
    }

    public static void UpdateVentLockState(VentInteractable vent, bool isLocked)
    {
        GameSave.Current.AddIconLockedState(vent.MinimapExploredID, isLocked);
    }

    /// <summary>
    /// Returns the first icon whose name equals the id. The out value is null when nothing matches.
    /// </summary>
    private bool FindIconById(string id, out GameObject gameObject)
    {
        return (gameObject = lockedIcons.Where(icon => icon.name == id).FirstOrDefault()) != null;
    }
}
