/*
 * A track button for the extras music list. Start shows the track's name. SetValuesToPanel pushes
 * the track's timing, loop flag, volume offset and clip into the ExtrasTracklist in the scene,
 * then starts or resumes playback and updates its display.
 */
using UnityEngine;
using TMPro;
public class TrackPanel : MonoBehaviour
{

    [HideInInspector]
    private ExtrasTracklist extrasTracklist;
    [SerializeField]
    private TMP_Text trackTitleText;
    [SerializeField]
    private int trackNumber;

    [SerializeField]
    private UnityEngine.UI.Selectable selectedTrack;

    [SerializeField]
    private TracklistDataCollection tracklistData;
    [HideInInspector]
    public double beatLength = 0;
    [HideInInspector]
    public double beatDiv = 0;


    void Start()
    {
        // trackNumber indexes trackList directly, so it must be within the list's range.
        trackTitleText.text = tracklistData.trackList[trackNumber].Name;
    }

    public void SetValuesToPanel()
    {
        extrasTracklist = FindAnyObjectByType<ExtrasTracklist>();
        extrasTracklist.musicPlayer.DestroyActiveSound();
        // Seconds per beat. At 120 BPM this is 0.5, and with a beatOffset of 2 it becomes 1.0.
        beatLength = 60.0 / tracklistData.trackList[trackNumber].Bpm;
        if(tracklistData.trackList[trackNumber].beatOffset > 0)
        {
            beatLength *= tracklistData.trackList[trackNumber].beatOffset;
            extrasTracklist.hasBeatOffset = true;
        } 
        else
            extrasTracklist.hasBeatOffset = false;
        // Taken from the raw beat length, so beatOffset does not affect it. At 120 BPM with Div 4,
        // this is 2.0 seconds.
        beatDiv = 60.0 / tracklistData.trackList[trackNumber].Bpm;
        beatDiv *= tracklistData.trackList[trackNumber].Div;
        extrasTracklist.beatLength = beatLength;
        extrasTracklist.beatDiv = beatDiv;
        extrasTracklist.isLoop = tracklistData.trackList[trackNumber].isLoop;
        // When the same clip is chosen while canPlay is set, playback resumes instead of loading
        // the track again.
        if (extrasTracklist.canPlay&& extrasTracklist.music == tracklistData.trackList[trackNumber].Clip) {
            extrasTracklist.canPlay = false;
            AudioManagerCommands.ResumePlayingMusic();
            extrasTracklist.UpdateDjMan();
            return;
        }
        extrasTracklist.music = tracklistData.trackList[trackNumber].Clip;
        extrasTracklist.offsetVol = tracklistData.trackList[trackNumber].offsetVolume;
        extrasTracklist.setTrack();
        extrasTracklist.UpdateDjMan();
    }
}
