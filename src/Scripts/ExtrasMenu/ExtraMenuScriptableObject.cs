/*
 * Asset listing the event identifiers that ExtraMenuManager checks when it copies minigame,
 * jumpscare and tracklist unlocks into the global save.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "ExtraMenuScriptableObject", menuName = "Scriptable Object/ExtraMenuSO")]
public class ExtraMenuScriptableObject : ScriptableObject
{
    public List<string> minigamesEvents = new();
    public List<string> jumpscaresEvents = new();
    public List<string> TracklistEvents = new();
}
