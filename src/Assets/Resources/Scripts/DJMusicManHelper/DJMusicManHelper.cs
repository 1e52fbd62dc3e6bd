/*
 * Forwards BeatCheck and IntroStart calls to the assigned ExtrasTracklist, IntroStart starting
 * track playback.
 */
using UnityEngine;

public class DJMusicManHelper : MonoBehaviour
{
    [SerializeField]private ExtrasTracklist extrasTracklist;

    public void BeatCheck()
    {
        extrasTracklist.BeatCheck();
    }

    public void IntroStart()
    {
        extrasTracklist.playTrack();
    }
}
