/*
 * Data asset holding the tracklist, one TrackInfo per song with its clip, tempo, DJ down-beat
 * spacing, loop flag, volume offset and lead-in beats.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class TrackInfo
{
    public string Name;
    public AudioClip Clip;
    /// <summary>
    /// The Min attribute makes the inspector clamp Bpm to at least 60.
    /// </summary>
    [Min(60)]
    public float Bpm = 100;
    [Tooltip("Every how many beats for DJ Music Man down beat")]
    public float Div = 1;
    public bool isLoop;
    [Tooltip("Offset Volume is in decibels")]
    public float offsetVolume;
    [Tooltip("How many beats before the first beat 1")]
    public int beatOffset;
}

[CreateAssetMenu(fileName = "TracklistDataCollection", menuName = "Scriptable Object/TracklistDataCollection")]
public class TracklistDataCollection : ScriptableObject
{
    [SerializeField] public List<TrackInfo> trackList;
}
