/*
 * Plays game music and looping audio, manages mixer snapshots, and stores audio settings and
 * alternative-music flags in the save data. Callers fill the chase, ambient and current music
 * slots or the Loop field. Each Update picks one slot: chase wins over ambient, and ambient wins
 * over current. It pauses the previous track and plays the chosen one. Tracks come from a
 * name-keyed cache, or a new MusicPlaying instance is built from the sound database. Each
 * MusicPlaying object fades its own AudioSource volume through a small state machine. Cleanup
 * marks every cached track for deletion, and later Updates destroy them.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;

public class AudioManager : SingletonMB<AudioManager>
{
    /// <summary>
    /// Fade-in time in seconds, shared by every MusicPlaying instance. It is reset to 1 when any
    /// fade-in completes, so a value set with SetInDuration lasts for one transition only.
    /// </summary>
    [SerializeField]
    private float m_inTransitionDuration = 1f;
    /// <summary>
    /// Fade-out time in seconds, shared the same way. It is reset to 1 when a pause fade completes,
    /// or by FadeOutPlayingMusic when there is nothing to fade.
    /// </summary>
    [SerializeField]
    private float m_outTransitionDuration = 1f;

    public AudioMixerSnapshot defaultSS, holdingBreathSS, breathMinigameSS;
    /// <summary>
    /// Last snapshot chosen through the snapshot methods. Update compares it with defaultSS so the
    /// default transition is not started again every frame.
    /// </summary>
    private AudioMixerSnapshot currentSS;

    public const float VOLUME_MAX = 1f;

    [SerializeField]
    private AudioMixerGroup m_musicMix;
    [SerializeField]
    private AudioMixerGroup m_sfxMix;
    public AudioMixerGroup sfxMix => m_sfxMix;

    [SerializeField]
    private AudioListener m_activeListener;

    [SerializeField]
    private GameObject m_audioSrcPrefab;

    /// <summary>
    /// Falls back to a one-element array holding an empty string when the database or its music
    /// collection is missing, so callers never get null.
    /// </summary>
    public static string[] MusicNames {
        get { return SoundDatabaseDataScript.GetMusicCollection?.GetNames ?? new string[] { string.Empty }; }
    }

    public float InDuration => m_inTransitionDuration;
    public float OutDuration => m_outTransitionDuration;

    [SerializeField]
    [Range(0f, 1f)]
    private float m_maxChaseMusicVolume = AudioManager.VOLUME_MAX;
    [SerializeField]
    [Range(0f, 1f)]
    private float m_maxAmbientVolume = AudioManager.VOLUME_MAX;
    [SerializeField]
    [Range(0f, 1f)]
    private float m_maxCurrentMusicVolume = AudioManager.VOLUME_MAX;

    /// <summary>
    /// Wraps one instantiated audio object with a target volume and a fade state machine. state
    /// holds the settled state, or Transitioning while a change is under way. nextState holds the
    /// target of that change.
    /// </summary>
    [System.Serializable]
    public class MusicPlaying
    {
        private enum MusicState
        {
            None,
            Transitioning,
            Playing,
            PlayingLowFocus,
            Paused,
            InProcessOfDeletion,
            SafeToBeDeleted,
        }

        private MusicState state = MusicState.None;

        private MusicState nextState = MusicState.None;

        public GameObject audioSourceObj;

        public AudioSource audioSource;

        public float maxVolume;

        /// <summary>
        /// Called each frame by Update for tracks that are not transitioning. It pins the volume to
        /// the level of the settled state. Deletion states are left alone.
        /// </summary>
        public void Process()
        {
            switch (state)
            {
                case MusicState.Playing:
                    audioSource.volume = maxVolume;
                    break;
                case MusicState.PlayingLowFocus:
                    // Low focus plays at a third of the maximum. For example, maxVolume 0.6 gives
                    // 0.198.
                    float low_focus_vol_scale = 0.33f;
                    audioSource.volume = maxVolume * low_focus_vol_scale;
                    break;
                case MusicState.Paused:
                    audioSource.volume = 0f;
                    break;
            }
        }

        /// <summary>
        /// Moves the volume toward the target of nextState by deltaTime divided by the duration, so
        /// a full 0-to-1 fade takes that many seconds. Unscaled time keeps fades running while the
        /// game is paused. For example, with a duration of 2 s at 60 fps each step is about 0.0083.
        /// When the target is reached, state settles, nextState clears and the shared duration goes
        /// back to 1.
        /// </summary>
        public void ProcessTransition()
        {
            if (audioSource == null)
            {
                return;
            }

            float cart_delta_time = Time.unscaledDeltaTime;

            switch (nextState)
            {
                case MusicState.Playing:
                    // The object name tracks the state. SaveAudioSettings searches these names to
                    // find the sources to restart.
                    audioSourceObj.name = "Music #" + audioSource.clip.name + " is playing";
                    audioSource.volume = Mathf.MoveTowards(audioSource.volume, maxVolume,
                        cart_delta_time / AudioManager.Instance.m_inTransitionDuration);
                    if (audioSource.volume.Approximately(maxVolume))
                    {
                        state = MusicState.Playing;
                        nextState = MusicState.None;
                        AudioManager.Instance.m_inTransitionDuration = 1f;
                    }
                    break;
                case MusicState.PlayingLowFocus:
                    audioSourceObj.name = "Music #" + audioSource.clip.name + " in playing in low focus mode";
                    float low_focus_vol_scale = 0.33f;
                    audioSource.volume = Mathf.MoveTowards(audioSource.volume, maxVolume * low_focus_vol_scale,
                        cart_delta_time / AudioManager.Instance.m_inTransitionDuration);

                    if (audioSource.volume.Approximately(maxVolume * low_focus_vol_scale))
                    {
                        state = MusicState.PlayingLowFocus;
                        nextState = MusicState.None;
                        AudioManager.Instance.m_inTransitionDuration = 1f;
                    }
                    break;
                case MusicState.Paused:
                    audioSourceObj.name = "Music #" + audioSource.clip.name + " is paused";
                    audioSource.volume = Mathf.MoveTowards(audioSource.volume, 0f,
                        cart_delta_time / AudioManager.Instance.m_outTransitionDuration);

                    // MoveTowards lands exactly on 0, so this test ends the fade. Only then is the
                    // source paused, so the fade-out stays audible.
                    if (audioSource.volume <= 0f)
                    {
                        state = MusicState.Paused;
                        nextState = MusicState.None;
                        audioSource.Pause();
                        AudioManager.Instance.m_outTransitionDuration = 1f;
                    }
                    break;
                case MusicState.InProcessOfDeletion:
                    break;
                // Reached after Delete on a playing track. After the fade to silence, state
                // becomes SafeToBeDeleted, which Update's deletion pass waits for.
                case MusicState.SafeToBeDeleted:
                    audioSourceObj.name = "Music #" + audioSource.clip.name + " is being deleted";
                    audioSource.volume = Mathf.MoveTowards(audioSource.volume, 0f,
                        cart_delta_time / AudioManager.Instance.m_outTransitionDuration);

                    if (audioSource.volume <= 0f)
                    {
                        state = MusicState.SafeToBeDeleted;
                        nextState = MusicState.None;
                    }
                    break;
            }
        }

        /// <summary>
        /// Same settling as ProcessTransition, but it jumps straight to the target volume in one
        /// call. Update uses it on the frame after Cleanup.
        /// </summary>
        public void ProcessTransitionInstant()
        {
            switch (nextState)
            {
                case MusicState.Playing:
                    audioSourceObj.name = "Music #" + audioSource.clip.name + " is playing";
                    audioSource.volume = maxVolume;

                    if (audioSource.volume.Approximately(maxVolume))
                    {
                        state = MusicState.Playing;
                        nextState = MusicState.None;
                        AudioManager.Instance.m_inTransitionDuration = 1f;
                    }
                    break;
                case MusicState.PlayingLowFocus:
                    audioSourceObj.name = "Music #" + audioSource.clip.name + " in playing in low focus mode";
                    float low_focus_vol_scale = 0.33f;
                    audioSource.volume = maxVolume * low_focus_vol_scale;

                    if (audioSource.volume.Approximately(maxVolume * low_focus_vol_scale))
                    {
                        state = MusicState.PlayingLowFocus;
                        nextState = MusicState.None;
                        AudioManager.Instance.m_inTransitionDuration = 1f;
                    }
                    break;
                case MusicState.Paused:
                    audioSourceObj.name = "Music #" + audioSource.clip.name + " is paused";
                    audioSource.volume = 0f;

                    if (audioSource.volume <= 0f)
                    {
                        state = MusicState.Paused;
                        nextState = MusicState.None;
                        audioSource.Pause();
                        AudioManager.Instance.m_outTransitionDuration = 1f;
                    }
                    break;
                case MusicState.InProcessOfDeletion:
                    break;
                case MusicState.SafeToBeDeleted:
                    audioSourceObj.name = "Music #" + audioSource.clip.name + " is being deleted";
                    audioSource.volume = 0f;

                    if (audioSource.volume <= 0f)
                    {
                        state = MusicState.SafeToBeDeleted;
                        nextState = MusicState.None;
                    }
                    break;
            }
        }

        public bool IsTransitioning => state.Equals(MusicState.Transitioning);
        public bool IsPlaying => state.Equals(MusicState.Playing) || state.Equals(MusicState.PlayingLowFocus);
        public bool IsOnLowFocus => state.Equals(MusicState.PlayingLowFocus);
        public bool IsPaused => state.Equals(MusicState.Paused);
        public bool IsBeingDeleted => state.Equals(MusicState.InProcessOfDeletion) ||
                                      state.Equals(MusicState.SafeToBeDeleted);
        public bool IsSafeForDeletion => state.Equals(MusicState.SafeToBeDeleted);
        public bool IsActive => audioSourceObj != null;

        /// <summary>
        /// Starts a stopped source or unpauses a paused one. In any other state, such as midway
        /// through a fade-out, it only changes the fade target, so the volume turns back up from
        /// where it is.
        /// </summary>
        public void Play()
        {
            switch (state)
            {
                case MusicState.None:
                    audioSource.Play();
                    break;
                case MusicState.Paused:
                    audioSource.UnPause();
                    break;
            }

            state = MusicState.Transitioning;
            nextState = MusicState.Playing;
        }

        public void PlayLowFocus()
        {
            switch (state)
            {
                case MusicState.None:
                    audioSource.Play();
                    break;
                case MusicState.Paused:
                    audioSource.UnPause();
                    break;
            }

            state = MusicState.Transitioning;
            nextState = MusicState.PlayingLowFocus;
        }

        /// <summary>
        /// The source keeps playing until the fade-out reaches zero in ProcessTransition.
        /// </summary>
        public void Pause()
        {
            state = MusicState.Transitioning;
            nextState = MusicState.Paused;
        }

        /// <summary>
        /// A playing source fades out first. A source that is not playing, including a paused one,
        /// is ready for destruction at once.
        /// </summary>
        public void Delete()
        {
            if (audioSource.isPlaying)
            {
                state = MusicState.InProcessOfDeletion;
                nextState = MusicState.SafeToBeDeleted;
            }
            else
                state = MusicState.SafeToBeDeleted;
        }

        /// <summary>
        /// The volume starts at 0 so that the Play call, made by default, fades the track in over
        /// the shared in-duration. The track loops and goes to the given mixer group.
        /// </summary>
        public MusicPlaying(GameObject audio_src_obj, AudioClip clip, float volume, AudioMixerGroup mixer,
            bool play = true)
        {
            state = MusicState.None;
            nextState = MusicState.None;
            audioSourceObj = audio_src_obj;
            audioSourceObj.name = "Loading Music #" + clip.name;
            maxVolume = volume;

            AudioSource audio_src_component = audio_src_obj.GetComponent<AudioSource>();
            if (!ReferenceEquals(audio_src_component, null))
            {
                audioSource = audio_src_component;
                audioSource.loop = true;
                audioSource.outputAudioMixerGroup = mixer;
                audioSource.clip = clip;
                audioSource.volume = 0f;
            }
            if (play)
            {
                Play();
            }
        }
    }

    /// <summary>
    /// Name-to-track lookup for both music and loops, kept next to the list that Update walks each
    /// frame. Entries are never removed one at a time; only Cleanup empties both.
    /// </summary>
    private Dictionary<string, MusicPlaying> CachedMusicLUT = new Dictionary<string, MusicPlaying>();
    private List<MusicPlaying> CachedMusic = new List<MusicPlaying>();
    private List<MusicPlaying> ToBeDeletedList = new List<MusicPlaying>();

    /// <summary>
    /// Loop name requested by AddLoopAudio. Update starts it once and records it in PlayingLoops.
    /// </summary>
    public string Loop = string.Empty;

    public List<string> PlayingLoops = new List<string>();

    /// <summary>
    /// A track name plus the volume used when its instance is first created. The implicit
    /// conversions let a plain string be assigned at full volume. They also let a MusicData be
    /// compared as its name, so equality checks ignore the volume.
    /// </summary>
    public struct MusicData
    {
        public string name;
        public float volume;

        public static implicit operator MusicData(string str)
        {
            return new MusicData
            {
                name = str,
                volume = AudioManager.VOLUME_MAX
            };
        }

        public static implicit operator string(MusicData dat)
        {
            return dat.name;
        }
    }

    public MusicData ChaseMusic = string.Empty;

    public MusicData AmbientMusic = string.Empty;

    public MusicData CurrentMusic = string.Empty;

    /// <summary>
    /// Name of the track Update last switched to, or empty when nothing plays. It is the key used
    /// by the pause, resume, fade, volume and pitch methods.
    /// </summary>
    public MusicData PlayingMusic = string.Empty;

    /// <summary>
    /// Linear search of the cached tracks for one fixed clip name. Returns null if that clip was
    /// never loaded.
    /// </summary>
    public AudioSource CachedChasedMusic()
    {
        AudioSource found_src = null;
        if (found_src == null)
        {
            foreach (MusicPlaying music in CachedMusic)
            {
                if (music.audioSource.clip.name == "FNAF OST - Endless Terror (bonnie chase)")
                {
                    found_src = music.audioSource;
                    break;
                }
            }
        }

        return found_src;
    }

    /// <summary>
    /// Returns false when nothing is playing or the playing name has no cached instance.
    /// </summary>
    public bool TryGetAudioSourceFromPlaying(out AudioSource src)
    {
        src = null;
        MusicPlaying played;
        if (CachedMusicLUT.TryGetValue(PlayingMusic, out played))
        {
            src = played.audioSource;
        }

        return src != null;
    }

    protected override void Awake()
    {
        // The duplicate rule and the list must be set before base.Awake. The list is also used by
        // SpeakerConfig just below.
        OnDuplicate = OnDuplicateBehavior.Reject;
        loopingSFXs = new List<AudioSource>();
        base.Awake();

        // A missing setting defaults to 1, so new saves start in stereo.
        if (SettingsSave.Current.GetInt("AudioSpeakerMode", 1) == 0)
        {
            SpeakerConfig("Mono");
        }
        else
        {
            SpeakerConfig("Stereo");
        }
    }

    protected void Start()
    {
        // Update does nothing until a prefab is present, so this fallback must run before any
        // music can start.
        if (m_audioSrcPrefab == null)
            m_audioSrcPrefab = SingletonSO<AudioMixerReferenceScript>.Instance.GetMusicPrefab;

        if (m_musicMix == null)
            m_musicMix = SingletonSO<AudioMixerReferenceScript>.Instance.GetMusicGroup;

        // Reading the instance makes the sound database exist before the first lookup.
        _ = SoundDatabaseDataScript.Instance;
        isAltMusicSettingsOn = GlobalSave.Current.GetInt("AltMusic", 0) == 1;
        isGameFinished = isAltMusicSettingsOn ? true : false;
    }

    public void UpdatePositionToMainCamera()
    {
        var cam = Camera.main;
        if (cam != null && cam)
        {
            transform.position = cam.transform.position;
        }
    }

    [SerializeField] private bool isAltMusicSettingsOn;
    [SerializeField] private bool isGameFinished;

    protected virtual void Update()
    {
        if (m_audioSrcPrefab == null)
            return;

        if (m_activeListener)
        {
            // The listener is enabled only while no SceneFader instance exists.
            m_activeListener.enabled = !SingletonMB<SceneFader>.Instance ? true : false;
        }

        // Only one Loop name is handled per frame, and only the first time it is seen. A loop that
        // is already cached is resumed; otherwise it is built at full volume on the SFX group.
        if (Loop != string.Empty &&
            !PlayingLoops.Contains(Loop))
        {
            PlayingLoops.Add(Loop);

            if (CachedMusicLUT.TryGetValue(Loop, out MusicPlaying music))
            {
                music.Play();
            }
            else
            {
                if (SoundDatabaseDataScript.TryGetAudioByType(AudioDatabaseType.Loop, Loop, out var all_clips))
                {
                    var inst_obj = Instantiate(m_audioSrcPrefab, Vector3.zero, Quaternion.identity, transform);
                    if (inst_obj != null)
                    {
                        Debug.Log($"[AudioManager] Instantiated music prefab Time {Time.realtimeSinceStartup}");
                        var music_inst = new MusicPlaying(inst_obj, all_clips, AudioManager.VOLUME_MAX,
                            SingletonSO<AudioMixerReferenceScript>.Instance.GetSFXGroup);
                        CachedMusicLUT.Add(Loop, music_inst);
                        CachedMusic.Add(music_inst);
                    }
                    else
                    {
                        Log.Error($"[AudioManager] Failed to instantiate loop {Loop} for the AudioManager");
                    }
                }
                else
                {
                    Log.Error($"[AudioManager] Failed to find loop {Loop} for the AudioManager");
                }
            }
        }

        // Chase music has priority, then ambient, then current. A lower slot is chosen only when
        // every higher slot is empty, and a slot already equal to PlayingMusic is skipped. For
        // example, with chase "C" and ambient "A" set and "C" playing, nothing changes. Clearing
        // chase then selects "A", fades "C" out and resumes "A".
        MusicData next_music_name = string.Empty;

        if (!string.IsNullOrEmpty(ChaseMusic) &&
            !string.Equals(ChaseMusic, PlayingMusic) && string.IsNullOrEmpty(next_music_name))
        {
            next_music_name = ChaseMusic;
        }
        else if (string.IsNullOrEmpty(ChaseMusic) && !string.IsNullOrEmpty(AmbientMusic) &&
                 !string.Equals(AmbientMusic, PlayingMusic) && string.IsNullOrEmpty(next_music_name))
        {
            next_music_name = AmbientMusic;
        }
        else if (string.IsNullOrEmpty(ChaseMusic) && string.IsNullOrEmpty(AmbientMusic) &&
                 !string.IsNullOrEmpty(CurrentMusic) &&
                 !string.Equals(CurrentMusic, PlayingMusic) && string.IsNullOrEmpty(next_music_name))
        {
            next_music_name = CurrentMusic;
        }

        if (!string.IsNullOrEmpty(next_music_name))
        {
            // The old track gets its fade-out started before PlayingMusic moves on. Both fades
            // then run together in the loop below.
            if (CachedMusicLUT.TryGetValue(PlayingMusic, out MusicPlaying music))
            {
                music.Pause();
            }

            PlayingMusic = next_music_name;

            if (CachedMusicLUT.TryGetValue(PlayingMusic, out MusicPlaying music_new))
            {
                music_new.Play();
            }
            else
            {
                if (SoundDatabaseDataScript.TryGetAudioByType(AudioDatabaseType.Music, PlayingMusic, out var all_clips))
                {
                    var inst_obj = Instantiate(m_audioSrcPrefab, Vector3.zero, Quaternion.identity, transform);
                    if (inst_obj != null)
                    {
                        // The slot volume applies only when the instance is created. A cached
                        // track keeps its earlier maxVolume unless SetVolume changes it.
                        var music_inst = new MusicPlaying(inst_obj, all_clips, next_music_name.volume,
                            SingletonSO<AudioMixerReferenceScript>.Instance.GetMusicGroup);
                        CachedMusicLUT.Add(PlayingMusic, music_inst);
                        CachedMusic.Add(music_inst);
                    }
                    else
                    {
                        Log.Error($"Failed to instantiate music {PlayingMusic} for the AudioManager");
                    }
                }
                else
                {
                    Log.Error($"Failed to find music {PlayingMusic} for the AudioManager");
                }
            }
        }

        // With every slot empty, the playing track is faded out and PlayingMusic is cleared. A
        // slot set later is then treated as a new choice.
        if (string.IsNullOrEmpty(CurrentMusic) && string.IsNullOrEmpty(ChaseMusic) &&
            string.IsNullOrEmpty(AmbientMusic) &&
            !string.IsNullOrEmpty(PlayingMusic) && CachedMusicLUT.TryGetValue(PlayingMusic, out MusicPlaying music_last))
        {
            PlayingMusic = string.Empty;
            music_last.Pause();
        }


        // Tracks in mid-fade advance their fade, and settled tracks have their volume pinned.
        foreach (var music in CachedMusic)
        {
            if (music.IsTransitioning)
            {
                music.ProcessTransition();
            }
            else
            {
                music.Process();
            }
        }

        // Tracks found safe in this pass are collected and destroyed after the loop, so the list
        // is not changed while being walked. Tracks still fading are advanced, and they are
        // destroyed on a later frame once they reach SafeToBeDeleted.
        if (ToBeDeletedList.Count > 0)
        {
            var tempStorage = new List<MusicPlaying>(ToBeDeletedList.Count);

            foreach (MusicPlaying m in ToBeDeletedList)
            {
                if (m.IsBeingDeleted)
                {
                    if (m.IsSafeForDeletion)
                    {
                        tempStorage.Add(m);
                    }
                    else
                    {
                        if (cleanupInProgress)
                        {
                            m.ProcessTransitionInstant();
                        }
                        else
                        {
                            m.ProcessTransition();
                        }
                    }
                }
            }

            for (int i = 0; i < tempStorage.Count; i++)
            {
                ToBeDeletedList.Remove(tempStorage[i]);
                Destroy(tempStorage[i].audioSourceObj);
            }

            tempStorage.Clear();
        }

        // The instant mode after Cleanup lasts for one Update only.
        cleanupInProgress = false;

        // Outside the hiding minigame, the mixer is returned to the default snapshot.
        if (SingletonMB<MechanicHidingMinigame>.Instance == null)
        {
            if (currentSS == defaultSS)
                return;

            DefaultSnapshot();
        }
    }

    /// <summary>
    /// Kept for old callers. It does nothing.
    /// </summary>
    [System.Obsolete("This method is deprecated and it will be in a process of deletion")]
    public void SetMusicVolume(float volume, bool instant = false, int channel = 0)
    {
    }

    /// <summary>
    /// The exceptions and channels of these old signatures are ignored. Every overload acts on
    /// PlayingMusic alone.
    /// </summary>
    [System.Obsolete("This method is deprecated, use PauseCurrentMusic instead")]
    public void StopMusicAll(params int[] exceptions)
    {
        PausePlayingMusic();
    }

    [System.Obsolete("This method is deprecated, use PauseCurrentMusic instead")]
    public void StopMusicAllInstantly(params int[] exceptions)
    {
        PausePlayingMusic();
    }

    [System.Obsolete("This method is deprecated, use PauseCurrentMusic instead")]
    public void UnpauseMusic(int channel)
    {
        ResumePlayingMusic();
    }

    [System.Obsolete("This method is deprecated, use PauseCurrentMusic instead")]
    public void StopMusic(int channel = 0, bool instant = false)
    {
        PausePlayingMusic();
    }

    [System.Obsolete("This method is deprecated, use SetCurrentMusic(str) instead")]
    public void PlayMusic(AudioClip next_clip)
    {
        PlayMusic(next_clip, 0, true, -1f);
    }

    [System.Obsolete("This method is deprecated, use SetCurrentMusic(str) instead")]
    public void PlayMusic(AudioClip next_clip, int channel, bool loop, float duration = -1f)
    {
        PlayMusic(next_clip, channel, loop, MusicTransitionType.LINEAR, duration);
    }

    /// <summary>
    /// Only the clip name is used. It must match a music entry in the sound database, or Update
    /// logs a lookup error.
    /// </summary>
    [System.Obsolete("This method is deprecated, use SetCurrentMusic(str) instead")]
    public void PlayMusic(AudioClip next_clip, int channel, bool loop, MusicTransitionType type,
        float duration = -1, float inTransitionSpeed = 1f, float outTransitionSpeed = 1f,
        AudioMixerGroup mix = null, bool is3D = false, Vector3 spawnPosition = default(Vector3))
    {
        SetCurrentMusic(next_clip.name);
    }

    public void PausePlayingMusic()
    {
        if (CachedMusicLUT.TryGetValue(PlayingMusic, out MusicPlaying music))
        {
            music.Pause();
        }
    }

    /// <summary>
    /// Turning looping off lets the clip end by itself if the fade outlasts it. The custom fade
    /// time is reset to 1 when the fade ends.
    /// </summary>
    public void FadeOutPlayingMusic(float fadeTime)
    {
        SetOutDuration(fadeTime);
        if (CachedMusicLUT.TryGetValue(PlayingMusic, out MusicPlaying music))
        {
            music.audioSource.loop = false;
            music.Pause();
        }
        else
        {
            m_outTransitionDuration = 1f;
        }
    }

    public void ResumePlayingMusic()
    {
        if (CachedMusicLUT.TryGetValue(PlayingMusic, out MusicPlaying music))
        {
            music.Play();
        }
    }

    /// <summary>
    /// Changes only the target. The volume moves to it on the next Update, through Process or the
    /// running fade.
    /// </summary>
    public void SetVolume(float vol)
    {
        if (CachedMusicLUT.TryGetValue(PlayingMusic, out MusicPlaying music))
        {
            music.maxVolume = vol;
        }
    }

    public void AddLoopAudio(string music_name)
    {
        Loop = music_name;
    }

    public bool IsLoopAudio(string music_name)
    {
        return PlayingLoops.Contains(music_name);
    }

    /// <summary>
    /// The name is also removed from PlayingLoops, so a later AddLoopAudio with it starts the loop
    /// again.
    /// </summary>
    public void StopLoopAudio(string music_name)
    {
        Loop = string.Empty;

        if (CachedMusicLUT.TryGetValue(music_name, out MusicPlaying music))
        {
            music.Pause();
        }

        PlayingLoops.Remove(music_name);
    }

    public void SetChaseMusic(string music_name)
    {
        SetChaseMusic(music_name, m_maxChaseMusicVolume);
    }

    /// <summary>
    /// The volume argument is not stored. The slot always takes m_maxChaseMusicVolume.
    /// </summary>
    public void SetChaseMusic(string music_name, float music_volume)
    {
        Log.Error($"[AudioManager] Demo mode is activated, ambient {music_name} music max volume is overriden to 100% ({music_volume} -> 100%)");
        music_volume = 1f;
        music_volume = m_maxChaseMusicVolume;

        ChaseMusic = new MusicData
        {
            name = music_name,
            volume = music_volume
        };
    }

    public bool IsChaseMusic(string music_name)
    {
        return ChaseMusic == music_name;
    }

    public void ClearChaseMusic()
    {
        ChaseMusic = string.Empty;
    }

    public void ClearAllChaseMusic()
    {
        SingletonMB<BonnieController>.Instance.StopAllChaseMusic();
    }

    public void SetCurrentMusic(string music_name)
    {
        SetCurrentMusic(music_name, m_maxCurrentMusicVolume);
    }

    /// <summary>
    /// The stored volume is always m_maxCurrentMusicVolume, whatever is passed.
    /// </summary>
    public void SetCurrentMusic(string music_name, float music_volume)
    {
        Log.Message($"[AudioManager] Demo mode is activated, ambient {music_name} music max volume is overriden to 100% ({music_volume} -> 50%)");
        music_volume = 0.5f;
        music_volume = m_maxCurrentMusicVolume;

        CurrentMusic = new MusicData
        {
            name = music_name,
            volume = music_volume
        };
    }

    public bool IsCurrentMusic(string music_name)
    {
        return CurrentMusic == music_name;
    }

    public void ClearCurrentMusic()
    {
        CurrentMusic = string.Empty;
    }

    public void SetAmbientMusic(string music_name)
    {
        SetAmbientMusic(music_name, m_maxAmbientVolume);
    }

    /// <summary>
    /// The ambient slot always stores volume 1, whatever is passed.
    /// </summary>
    public void SetAmbientMusic(string music_name, float music_volume)
    {
        Log.Error($"[AudioManager] Demo mode is activated, ambient {music_name} music max volume is overriden to 100% ({music_volume} -> 50%)");
        music_volume = 1f;

        AmbientMusic = new MusicData {name = music_name, volume = music_volume};
    }

    public bool IsAmbientMusic(string music_name)
    {
        return AmbientMusic == music_name;
    }

    public void ClearAmbientMusic()
    {
        AmbientMusic = string.Empty;
    }

    public bool IsPlayingMusic(string music_name)
    {
        return PlayingMusic == music_name;
    }

    private bool cleanupInProgress;

    /// <summary>
    /// Clears every slot, loop and cache at once. Each old track is moved to ToBeDeletedList and
    /// marked by Delete. The flag makes the next Update silence the fading ones at once; they are
    /// destroyed when they reach SafeToBeDeleted, on the same Update or a later one.
    /// </summary>
    public static void Cleanup()
    {
        if (!Instance)
            return;

        Instance.cleanupInProgress = true;

        Instance.ToBeDeletedList = new List<MusicPlaying>(Instance.CachedMusic.ToArray());

        Instance.Loop = string.Empty;
        Instance.PlayingLoops.Clear();
        Instance.ChaseMusic = string.Empty;
        Instance.AmbientMusic = string.Empty;
        Instance.CurrentMusic = string.Empty;
        Instance.PlayingMusic = string.Empty;
        Instance.CachedMusicLUT.Clear();
        Instance.CachedMusic.Clear();
        // Null entries are dropped so that SaveAudioSettings never calls Play on a destroyed
        // source.
        Instance.loopingSFXs.RemoveAll(sfx => sfx == null);

        foreach (var m in Instance.ToBeDeletedList)
        {
            m.Delete();
        }
    }

    /// <summary>
    /// True only when the player has a MaxStarsObtained record or the finished flag is set, and
    /// either the saved AltMusic value is 1 or the settings flag is on.
    /// </summary>
    public bool IsAltMusicEnabled()
    {
        if (GlobalSave.Current.HasInt("MaxStarsObtained") || isGameFinished == true)
        {
            if (GlobalSave.Current.GetInt("AltMusic", 0) == 1 || isAltMusicSettingsOn == true)
            {
                return true;
            }
            return false;
        }
        return false;
    }

    //credits music//

    public void PlayEndCreditsMusic()
    {
        if (IsHoboEndingMusicEnabled())
        {
            SetCurrentMusic("HoboCredits");
        }
        else
        {
            SetCurrentMusic("Credits");
        }
    }

    /// <summary>
    /// This flag is kept in the global save, unlike the settings-based toggles below.
    /// PlayEndCreditsMusic reads it to choose the credits track.
    /// </summary>
    public void HoboEndingMusic(bool isAltMusic)
    {
        GlobalSave.Current.SetInt("HoboEndingAltMusic", isAltMusic ? 1 : 0);
    }

    public bool IsHoboEndingMusicEnabled()
    {
        return GlobalSave.Current.GetInt("HoboEndingAltMusic", 0) == 1;
    }

    //end of credits//
    public void EnableAltMusic()
    {
        isGameFinished = true;
        if (GlobalSave.Current.GetInt("AltMusic", 0) == 0)
        {
            GlobalSave.Current.SetInt("AltMusic", 1);
        }

        DinAreaPastAltMusic(true);
        DinAreaFutureAltMusic(true);

        isAltMusicSettingsOn = GlobalSave.Current.GetInt("AltMusic", 0) == 1;
    }

    public void TitleAltMusic(bool isAltMusic)
    {
        SettingsSave.Current.SetInt("TitleAltMusic", isAltMusic ? 1 : 0);
    }

    public bool IsTitleAltMusicEnabled()
    {
        return SettingsSave.Current.GetInt("TitleAltMusic", 0) == 1;
    }
    
    public void SCHAltMusic(bool isAltMusic)
    {
        SettingsSave.Current.SetInt("SCHAltMusic", isAltMusic ? 1 : 0);
    }

    public bool IsSCHAltMusicEnabled()
    {
        return SettingsSave.Current.GetInt("SCHAltMusic", 0) == 1;
    }
    
    /// <summary>
    /// The popup is shown only when the track turns from locked to unlocked. Passing false locks it
    /// again.
    /// </summary>
    public void UnlockSCHAltMusic(bool unlock)
    {
        if (!IsSCHAltMusicUnlocked() && unlock)
        {
            AlternativeMusicManager.UnlockAlternativeMusicPopupOnly("School");
        }
        
        GlobalSave.Current.SetInt("SCHAltMusicUnlock", unlock ? 1 : 0);
    }

    public bool IsSCHAltMusicUnlocked()
    {
        return GlobalSave.Current.GetInt("SCHAltMusicUnlock", 0) == 1;
    }
    
    public void DinAreaPastAltMusic(bool isAltMusic)
    {
        SettingsSave.Current.SetInt("DiningAreaPastAltMusic", isAltMusic ? 1 : 0);
    }

    public bool IsDinAreaPastAltMusicEnabled()
    {
        return SettingsSave.Current.GetInt("DiningAreaPastAltMusic", 0) == 1;
    }

    public void DinAreaFutureAltMusic(bool isAltMusic)
    {
        SettingsSave.Current.SetInt("DiningAreaFutureAltMusic", isAltMusic ? 1 : 0);
    }

    public bool IsDinAreaFutureAltMusicEnabled()
    {
        return SettingsSave.Current.GetInt("DiningAreaFutureAltMusic", 0) == 1;
    }

    /// <summary>
    /// The toggle is written only after every arcade minigame is beaten. Before then, calls are
    /// ignored.
    /// </summary>
    public void ARCAltMusic(bool isAltMusic)
    {
        if (IsArcMinigamesComplete())
        {
            SettingsSave.Current.SetInt("ARCAltMusic", isAltMusic ? 1 : 0);
        }
    }

    public bool IsARCAltMusicEnabled()
    {
        return SettingsSave.Current.GetInt("ARCAltMusic", 0) == 1;
    }

    /// <summary>
    /// Has side effects on the first success. It sets ARCMinigamesComplete, shows the unlock popup
    /// and turns the arcade toggle on. The ARCAltMusic call runs this check again, but the flag is
    /// already 1 by then, so the block does not repeat.
    /// </summary>
    public bool IsArcMinigamesComplete()
    {
        if (GlobalSave.Current.GetInt("isHatGameBeaten", 0) == 1 && GlobalSave.Current.GetInt("isHelpulesBeaten", 0) == 1 && GlobalSave.Current.GetInt("isSaveThemBeaten", 0) == 1
            && GlobalSave.Current.GetInt("isSlideyPuzzleBeaten", 0) == 1 && GlobalSave.Current.GetInt("isCometShooterBeaten", 0) == 1 && GlobalSave.Current.GetInt("isSpaceShooterBeaten", 0) == 1
            && GlobalSave.Current.GetInt("isRoadCrossingBeaten", 0) == 1 && GlobalSave.Current.GetInt("isSkeeBallBeaten", 0) == 1)
        {
            if (GlobalSave.Current.GetInt("ARCMinigamesComplete", 0) == 0)
            {
                Debug.Log("COMPLETED ALL ARCADE MINIGAMES, NEW ALTERNATIVE MUSIC IS UNLOCKED FOR THE ARCADE");
                GlobalSave.Current.SetInt("ARCMinigamesComplete", 1);
                AlternativeMusicManager.UnlockAlternativeMusicPopupOnly("Freddy's Arcade");
                ARCAltMusic(true); //set to true on first attempt to let the player know that a new alt music is added
            }
            return true;
        }
        else
        {
            return false;
        }
    }

    public void HatGameAltMusic(bool isAltMusic)
    {
        SettingsSave.Current.SetInt("hatGameAltMusic", isAltMusic ? 1 : 0);
    }

    public bool IsHatGameAltMusicEnabled()
    {
        return SettingsSave.Current.GetInt("hatGameAltMusic", 0) == 1;
    }

    public void HelpulesAltMusic(bool isAltMusic)
    {
        SettingsSave.Current.SetInt("helpulesGameAltMusic", isAltMusic ? 1 : 0);
    }

    public bool IsHelpulesAltMusicEnabled()
    {
        return SettingsSave.Current.GetInt("helpulesGameAltMusic", 0) == 1;
    }

    public void SaveThemAltMusic(bool isAltMusic)
    {
        SettingsSave.Current.SetInt("saveThemAltMusic", isAltMusic ? 1 : 0);
    }

    public bool IsSaveThemAltMusicEnabled()
    {
        return SettingsSave.Current.GetInt("saveThemAltMusic", 0) == 1;
    }

    public void SlideyPiecesAltMusic(bool isAltMusic = true)
    {
        SettingsSave.Current.SetInt("slideyPiecesAltMusic", isAltMusic ? 1 : 0);
    }

    public bool IsSlideyPiecesAltMusicEnabled()
    {
        return SettingsSave.Current.GetInt("slideyPiecesAltMusic", 0) == 1;
    }

    public void CometShooterAltMusic(bool isAltMusic)
    {
        SettingsSave.Current.SetInt("cometShooterAltMusic", isAltMusic ? 1 : 0);
    }

    public bool IsCometShooterAltMusicEnabled()
    {
        return SettingsSave.Current.GetInt("cometShooterAltMusic", 0) == 1;
    }

    public void SpaceShooterAltMusic(bool isAltMusic)
    {
        SettingsSave.Current.SetInt("spaceShooterAltMusic", isAltMusic ? 1 : 0);
    }

    public bool IsSpaceShooterAltMusicEnabled()
    {
        return SettingsSave.Current.GetInt("spaceShooterAltMusic", 0) == 1;
    }

    public void RoadCrossingAltMusic(bool isAltMusic)
    {
        SettingsSave.Current.SetInt("roadCrossingAltMusic", isAltMusic ? 1 : 0);
    }

    public bool IsRoadCrossingAltMusicEnabled()
    {
        return SettingsSave.Current.GetInt("roadCrossingAltMusic", 0) == 1;
    }

    public void SkeeBallAltMusic(bool isAltMusic)
    {
        SettingsSave.Current.SetInt("skeeballAltMusic", isAltMusic ? 1 : 0);
    }

    public bool IsSkeeBallAltMusicEnabled()
    {
        return SettingsSave.Current.GetInt("skeeballAltMusic", 0) == 1;
    }

    /// <summary>
    /// The value is read by every MusicPlaying fade until the next fade in that direction
    /// completes, which resets it to 1.
    /// </summary>
    public void SetInDuration(float duration)
    {
        m_inTransitionDuration = duration;
    }

    public void SetOutDuration(float duration)
    {
        m_outTransitionDuration = duration;
    }

    public bool IsAltMusicOn
    {
        get { return isAltMusicSettingsOn; }
        set { isAltMusicSettingsOn = value; }
    }

    public void PitchTransition(float target)
    {
        StartCoroutine(PitchTransitionCoroutine(target, 2.5f));
    }

    /// <summary>
    /// Works on the track playing when the coroutine starts, even if PlayingMusic changes later. It
    /// ends at once if nothing plays. The last step may push progress past 1, but Lerp clamps it,
    /// so the pitch ends exactly at the target.
    /// </summary>
    private IEnumerator PitchTransitionCoroutine(float target, float duration)
    {
        if (CachedMusicLUT.TryGetValue(PlayingMusic, out var music))
        {
            var from = music.audioSource.pitch;
            float progress = 0;

            while (progress < 1)
            {
                progress += Time.unscaledDeltaTime / duration;
                music.audioSource.pitch = Mathf.Lerp(from, target, progress);
                yield return null;
            }
        }
    }

    /// <summary>
    /// All three snapshot methods blend over 0.1 s and record the snapshot for Update. Unassigned
    /// snapshots are skipped.
    /// </summary>
    public void DefaultSnapshot()
    {
        if (defaultSS != null)
        {
            currentSS = defaultSS;
            currentSS.TransitionTo(0.1f);
        }
    }

    public void BreathHeldSnapshot()
    {
        if (holdingBreathSS != null)
        {
            currentSS = holdingBreathSS;
            currentSS.TransitionTo(0.1f);
        }
    }

    public void BreathingMinigameSnapshot()
    {
        if (breathMinigameSS != null)
        {
            currentSS = breathMinigameSS;
            currentSS.TransitionTo(0.1f);
        }
    }

    [SerializeField]
    public bool speakerIsMono;
    private AudioConfiguration config;

    /// <summary>
    /// Saves the mode chosen by "Mono" or "Stereo" and stages it in config, but applies nothing.
    /// The new speaker mode takes effect only when SaveAudioSettings resets the audio system.
    /// </summary>
    public void SpeakerConfig(string ch)
    {
        SingletonMB<AudioManager>.Instance?.loopingSFXs.RemoveAll(sfx => sfx == null);
        config = AudioSettings.GetConfiguration();
        switch (ch)
        {
            case "Mono":
                SettingsSave.Current.SetInt("AudioSpeakerMode", 0);
                break;
            case "Stereo":
                SettingsSave.Current.SetInt("AudioSpeakerMode", 1);
                break;
        }

        config.speakerMode = SettingsSave.Current.GetInt("AudioSpeakerMode", 0) == 0
            ? AudioSpeakerMode.Mono
            : AudioSpeakerMode.Stereo;
        speakerIsMono = SettingsSave.Current.GetInt("AudioSpeakerMode", 1) == 0 ? true : false;
    }

    public List<AudioSource> loopingSFXs;

    /// <summary>
    /// Applies the staged configuration and refreshes the volumes. Reset reinitialises the audio
    /// output, so looping music, looping effects and a music-mix stationary player are started
    /// again. Play restarts them from the start of their clips.
    /// </summary>
    public void SaveAudioSettings()
    {
        AudioSettings.Reset(config);
        FNAFSettings.UpdateVolume();

        for (int i = 0; i < transform.childCount; i++)
        {
            // Children are matched by the names MusicPlaying gives them. Paused or deleting tracks
            // are left stopped.
            if (transform.GetChild(i).name.Contains("is playing") ||
                transform.GetChild(i).name.Contains("low focus mode") ||
                transform.GetChild(i).name.Contains("Audio_"))
            {
                if (transform.GetChild(i).gameObject
                    .TryGetComponent(out AudioSource audioSource) && audioSource.loop)
                {
                    audioSource.Play();
                }
            }
        }

        foreach (var loopingSfx in SingletonMB<AudioManager>.Instance.loopingSFXs)
        {
            loopingSfx.Play();
        }

        // Only the first StationaryAudioPlayer found is checked.
        var PlusScr = GameObject.FindObjectOfType<StationaryAudioPlayer>();
        if (PlusScr && PlusScr.Mix.name.Contains("Music"))
        {
            PlusScr.ReStart();
        }
    }
}
