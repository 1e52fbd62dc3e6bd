/*
 * Editor-created asset that holds a list of icon IDs, each paired with a locked flag.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class IconLockedStates
{
    public string iconID;
    public bool lockedState;
}

[CreateAssetMenu(fileName = "Minimap Icons", menuName = "Minimap/IconStates")]
public class MinimapIconData : ScriptableObject
{
    public List<IconLockedStates> IconLockedStates;
}
