/*
 * Plays tracklist songs and drives the DJ animators to the beat. setTrack arms a clip and its
 * mixer volume, and playTrack starts it once or looping; for a one-shot track, a coroutine disarms
 * everything once the clip's length has passed. canPlay is the armed flag shared by these steps
 * and by the animators' Play state, and currentTrack holds the last clip name passed to playTrack.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class ExtrasTracklist : MonoBehaviour
{
    //track info
    [HideInInspector] public AudioClip music;
    [HideInInspector] public double beatLength;
    double playLoopLength = 35.0 / 60.0; //0.5833333333333334
    double startLength = 23.0 / 60.0; //0.38333333333333336
    [HideInInspector] public double beatDiv;
    [HideInInspector] public float offsetVol;
    [HideInInspector] public bool isLoop;
    [HideInInspector] public bool hasBeatOffset;

    //general variables
    float defaultVol;
    float trackVol;
    string currentTrack;
    AudioMixer mixer;
    bool isPlaying = false;
    Coroutine trackEndRoutine;
    [SerializeField] public bool canPlay = false;

    //dependent scripts and objects
    [SerializeField] public MixedAudioPlayer musicPlayer;
    [SerializeField] List<TrackPanel> trackPanels;
    [SerializeField] Animator djDiskAnimator;
    [SerializeField] public Animator djManAnimator;

    private void OnEnable()
    {
        canPlay = false;
        UpdateDjMan();
        mixer = musicPlayer.mixerTarget.audioMixer;
        // The volume read here becomes the baseline that setTrack adds each track's offset to; for
        // example, -5 plus an offsetVol of 3 gives -2.
        mixer.GetFloat("TracklistMixerVolume", out defaultVol);
        if (trackPanels[0])
            trackPanels[0].GetComponent<Button>().Select();
    }

    private void OnDisable()
    {
        if (isPlaying == true && trackEndRoutine != null)
        {
            StopCoroutine(trackEndRoutine);
        }
    }

    public void setTrack()
    {
        musicPlayer.DestroyActiveSound();
        canPlay = true;
        musicPlayer.mixedAudio.Clip = music;
        trackVol = defaultVol + offsetVol;
        mixer.SetFloat("TracklistMixerVolume", trackVol);
    }

    public void playTrack()
    {
        if (canPlay == true)
        {
            AudioManagerCommands.PausePlayingMusic();
       
            if(isLoop)
            {
                musicPlayer.PlayLoop();
            }
            if (!isLoop)
            {
                musicPlayer.PlayAudiov2();
            }
        }

        // Recorded even when nothing is armed; BeatCheck compares it with the current clip to spot
        // a newly set track.
        currentTrack = music.name;

        // When the new track is one-shot, a still-running end timer is stopped so it cannot disarm
        // the new track early.
        if (isPlaying == true && isLoop == false && trackEndRoutine != null)
        {
            //end coroutine if music stopped before end of clip.
            StopCoroutine(trackEndRoutine);
        }
        if (canPlay && isLoop == false)
        {
            trackEndRoutine = StartCoroutine(WaitForTrackEnd(music));
        }
    }

    public void UpdateDjMan()
    {
        // Example: with beatLength 0.5, loopSpeed is 0.3833 / 0.5, about 0.767.
        djManAnimator.SetFloat("loopSpeed", (float)(startLength / beatLength));
        if (canPlay)
        {
            djDiskAnimator.SetBool("Play", true);
            djManAnimator.SetBool("Play", true);
        }
        else
        {
            djDiskAnimator.SetBool("Play", false);
            djManAnimator.SetBool("Play", false);
        }
    }

    public void BeatCheck()
    {
        // A clip that is set but not yet played differs from currentTrack, so the first beat check
        // sets loopSpeed and starts playback; later checks only refresh loopSpeed from beatDiv.
        if (currentTrack != musicPlayer.mixedAudio.Clip.name && canPlay == true)
        {
            if(hasBeatOffset)
                djManAnimator.SetFloat("loopSpeed", (float)(playLoopLength / beatLength));
            if(!hasBeatOffset)
                djManAnimator.SetFloat("loopSpeed", (float)(playLoopLength / beatDiv));
            playTrack();
            return;
        }
        else
        {
            djManAnimator.SetFloat("loopSpeed", (float)(playLoopLength / beatDiv));
        }
    }

    IEnumerator<WaitForSeconds> WaitForTrackEnd(AudioClip music)
    {
        isPlaying = true;
        // WaitForSeconds uses scaled time, so a changed timeScale shifts when the track counts as
        // ended.
        WaitForSeconds waitTime = new(music.length);
        yield return waitTime;
        isPlaying = false;
        canPlay = false;
        UpdateDjMan();
    }
}
