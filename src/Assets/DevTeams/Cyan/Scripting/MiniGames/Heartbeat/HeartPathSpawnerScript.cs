/*
 * Spawns heart-path segments along an ECG-style graph at an interval picked by bpmIndex, links
 * each new segment to the one before, and answers misses by shaking the camera, raising the
 * looping heartbeat volume and darkening the background. Start reads HeartbeatMinigameSettings for
 * mode, speed, peak spacing and whether to use the big-peaks-only prefab. Nothing spawns until
 * SetReady receives a measured minimum interval and rebuilds spawnDelays. FixedUpdate then spawns
 * whenever the timer has elapsed, the sensor is clear and more than five seconds of
 * HidingV2Script.Duration remain. DecreaseDelay handles a miss: SlowToFast mode counts misses
 * toward MAX_MISS, other modes lower bpmIndex, and both paths can call MinigameFailure.
 */
using MoreMountains.Feedbacks;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;

public class HeartPathSpawnerScript : MonoBehaviour
{
    public GameObject HeartPath;
    public GameObject HeartPathBigPeaksOnly;
    public TMP_Text debugTMP;
    /// <summary>
    /// Interval between spawns. Start and every FixedUpdate overwrite it from
    /// spawnDelays[bpmIndex].
    /// </summary>
    float spawnDelay = 2.1f;
    
    float minDelay = 1.8f;
    float maxDelay = 2.3f;
    [SerializeField]
    HidingV2GraphSensor sensor;
    public float currentGraphSpeed = .25f;

    /// <summary>
    /// Seconds since the last spawn. It is reset to 0 on each spawn.
    /// </summary>
    float spawnTimer = 0.0f;
    /// <summary>
    /// Prefix for spawned instance names, followed by counter: "PEAK_ID_0", "PEAK_ID_1", and so on.
    /// </summary>
    string peak_name = "PEAK_ID_";

    /// <summary>
    /// Index into both spawnDelays and bpmText, which have nine entries each. It starts at 3.
    /// DecreaseDelay only ever lowers it, and never below 0.
    /// </summary>
    int bpmIndex = 3;

    int heartBeatIndexMax = 8;
    
    /// <summary>
    /// A non-SlowToFast miss while bpmIndex is above this value drops bpmIndex straight to it.
    /// </summary>
    int missBeatSkipIndexFast = 2;
    int missBeatSkipIndexMed = 5;
    /// <summary>
    /// Default intervals, one per bpmText label. SetReady replaces them with values built from the
    /// measured minimum.
    /// </summary>
    float[] spawnDelays = new[] {1f, 1.075f, 1.15f, 1.225f, 1.3f, 1.375f, 1.45f, 1.525f, 1.6f};

    [SerializeField]
    float maxShakeMagnitude = .01f;
    [SerializeField]
    [Range(0,1)]
    float minHeartbeatVolume = .5f;
    [SerializeField]
    [Range(0,1)]
    float maxHeartbeatVolume = 1f;
    [SerializeField]
    [Range(0,1)]
    float maxBackgroundFadeAlpha = 1f;

    float[] graphSpeeds = new[] {.5f, .475f, .45f, .425f, .4f, .375f};
    /// <summary>
    /// Debug labels, kept aligned index for index with spawnDelays.
    /// </summary>
    string[] bpmText = new[] {"190 MAX", "180", "170", "160", "150", "140", "130", "120", "110 MIN"};
    HeartBeatMinigameMode gameMode = HeartBeatMinigameMode.SlowToFast;

    public HidingV2Script hidingV2Script;

    int counter = 0;

    public AudioClip heartBeatFast;
    public AudioClip heartBeatMed;
    public AudioClip heartBeatSlow;
    AudioSource heartBeatSlowAS;
    AudioSource heartBeatMedAS;
    AudioSource heartBeatFastAS;
    public AudioMixerGroup mixer;

    float minGraphSpeed;
    float graphSpeedIncrease;
    float speedMultiplier;
    /// <summary>
    /// Step between neighbouring spawn delays in SetReady, taken from the settings value divided by
    /// 100.
    /// </summary>
    float peakDistance;
    
    
    public AudioClip singleHeartBeatFast;
    public AudioClip singleHeartBeatMed;
    public AudioClip singleHeartBeatSlow;

    /// <summary>
    /// Misses in SlowToFast mode. A black hit adds 2 instead of 1.
    /// </summary>
    int misses = 0;
    const int MAX_MISS = 5;

    /// <summary>
    /// Stays false until SetReady runs, so FixedUpdate does nothing before the minimum interval has
    /// been measured.
    /// </summary>
    bool isReady = false;

    /// <summary>
    /// Connector of the most recently spawned segment, so the next segment can be linked to it.
    /// </summary>
    ECGGraphConnector lastConnector = null;

    /// <summary>
    /// Creates three looping 2D AudioSources on this object, routed to mixer, not playing on awake
    /// and starting at minimum volume. DecreaseDelay raises all three together.
    /// </summary>
    void Awake()
    {
        heartBeatSlowAS = gameObject.AddComponent<AudioSource>();
        heartBeatSlowAS.clip = heartBeatSlow;
        heartBeatSlowAS.loop = true;
        heartBeatSlowAS.spatialBlend = 0f;
        heartBeatSlowAS.playOnAwake = false;
        heartBeatSlowAS.outputAudioMixerGroup = mixer;
        heartBeatSlowAS.volume = minHeartbeatVolume;

        heartBeatMedAS = gameObject.AddComponent<AudioSource>();
        heartBeatMedAS.clip = heartBeatMed;
        heartBeatMedAS.loop = true;
        heartBeatMedAS.spatialBlend = 0f;
        heartBeatMedAS.playOnAwake = false;
        heartBeatMedAS.outputAudioMixerGroup = mixer;
        heartBeatMedAS.volume = minHeartbeatVolume;

        heartBeatFastAS = gameObject.AddComponent<AudioSource>();
        heartBeatFastAS.clip = heartBeatFast;
        heartBeatFastAS.loop = true;
        heartBeatFastAS.spatialBlend = 0f;
        heartBeatFastAS.playOnAwake = false;
        heartBeatFastAS.outputAudioMixerGroup = mixer;
        heartBeatFastAS.volume = minHeartbeatVolume;

        cameraShake.Setup(currentCamera);
    }

    void Start()
    {
        gameMode = SingletonMB<HeartbeatMinigameSettings>.Instance.gameMode;

        currentGraphSpeed = SingletonMB<HeartbeatMinigameSettings>.Instance.minGraphSpeed;
        minGraphSpeed = SingletonMB<HeartbeatMinigameSettings>.Instance.minGraphSpeed;
        graphSpeedIncrease = SingletonMB<HeartbeatMinigameSettings>.Instance.graphSpeedIncrease;
        // With a GameManager present, the settings multiplier is scaled by Oswald.Heartbeat, for
        // example 1.2 × 1.5 = 1.8. Otherwise the settings value is used alone.
        speedMultiplier = SingletonMB<GameManager>.Instance ? SingletonMB<HeartbeatMinigameSettings>.Instance.speedMultiplier * SingletonMB<GameManager>.Instance.Oswald.Heartbeat : SingletonMB<HeartbeatMinigameSettings>.Instance.speedMultiplier;
        
        peakDistance = SingletonMB<HeartbeatMinigameSettings>.Instance.peakDistance/100f;
        if (SingletonMB<HeartbeatMinigameSettings>.Instance.isIgnoreSmallPeaks)
        {
            HeartPath = HeartPathBigPeaksOnly;
        }
        // Final speed is minGraphSpeed × speedMultiplier. HidingV2MinSpawnTimeTester reads it to
        // move at the same rate as the graph.
        currentGraphSpeed *= speedMultiplier;
        
        spawnTimer = spawnDelay;

        // With the starting bpmIndex of 3 this gives 1.225 until SetReady rebuilds the table.
        spawnDelay = spawnDelays[bpmIndex];
        spawnTimer = 0;
    }

    /// <summary>
    /// Builds evenly rising delays from the measured minimum. For example, 0.8 with peakDistance
    /// 0.05 gives 0.8, 0.85 … 1.2. In SlowToFast mode the order is reversed, so index 0 holds the
    /// longest delay.
    /// </summary>
    public void SetReady(float minSpawnTime)
    {
        for (int i = 0; i < spawnDelays.Length; i++)
        {
            spawnDelays[i] = minSpawnTime + (peakDistance * i);
        }

        if(gameMode == HeartBeatMinigameMode.SlowToFast)
        {
            System.Array.Reverse(spawnDelays);
        }

        isReady = true;
    }

    private void FixedUpdate()
    {
        if(!isReady){ return; }

        float percentTime = 1f;

        // Read again every step, so a bpmIndex change from DecreaseDelay applies to the next
        // spawn.
        spawnDelay = spawnDelays[bpmIndex];

        spawnTimer += Time.deltaTime * percentTime;
        // A spawn needs all three conditions: the interval has elapsed, the sensor reports no
        // object present, and more than 5 seconds of minigame time remain.
        if (spawnTimer >= spawnDelay && !sensor.IsObjectPresent && hidingV2Script.Duration.timeRemaining > 5f)
        {
          var node = Instantiate(HeartPath, gameObject.transform);
          // Gives the spawned peak a back-reference to this spawner.
          node.GetComponent<HeartPathPeakScript>().heartPathSpawnerScript = this;
            node.name = peak_name + counter.ToString();
            spawnTimer = 0;
            
            counter++;
            // The first spawn has no previous connector and is only stored. Each later connector
            // gets a link drawn from the previous one and then becomes lastConnector.
            ECGGraphConnector connector = node.GetComponent<ECGGraphConnector>();
            if(!(lastConnector == null)){
                lastConnector.DrawLink(connector);
            }else{
                lastConnector = connector;
            }

            lastConnector = connector;
        }
        if(debugTMP != null)
        {
        debugTMP.text = "BPM: " + bpmText[bpmIndex];
        }
    }
    
    void PlayFastBGM()
    {
    }
    void PlayMedBGM()
    {
    }
    void PlaySlowBGM()
    {
    }

    void PlayFastHeartbeat()
    {
    }
    void PlayMedHeartbeat()
    {
    }
    void PlaySlowHeartbeat()
    {
    }

    void CutSlowHeartbeat()
    {
        heartBeatSlowAS.Stop();
    }
    void CutFastHeartbeat()
    {
        heartBeatFastAS.Stop();
    }
    void CutMedHeartbeat()
    {
        heartBeatMedAS.Stop();
    }

    public void IncreaseDelay()
    {
    }

    /// <summary>
    /// isBlackHit is true when the miss involved a black heart. TriggerHeart passes it, while
    /// MissHitboxScript uses the default false.
    /// </summary>
    public void DecreaseDelay(bool isBlackHit = false)
    {
        if(gameMode == HeartBeatMinigameMode.SlowToFast)
        {
            misses++;
            if(isBlackHit)
            {
                misses++;
            }

            // Fraction of the way to failure. With misses = 2 it is 0.4, giving a shake of 0.004
            // and a volume of 0.5 + 0.4 × 0.5 = 0.7 at the defaults. Once misses reach MAX_MISS it
            // stays clamped at 1.
            float percentage = Mathf.Clamp((float)misses / MAX_MISS, 0, 1);
            cameraShake.Shake(Mathf.Clamp(percentage * maxShakeMagnitude, 0f, maxShakeMagnitude), 100f);
            heartBeatFastAS.volume = minHeartbeatVolume + percentage * (maxHeartbeatVolume - minHeartbeatVolume);
            heartBeatMedAS.volume = minHeartbeatVolume + percentage * (maxHeartbeatVolume - minHeartbeatVolume);
            heartBeatSlowAS.volume = minHeartbeatVolume + percentage * (maxHeartbeatVolume - minHeartbeatVolume);
            backgroundFade.SetAlpha(Mathf.Clamp(percentage * maxBackgroundFadeAlpha, 0f, maxBackgroundFadeAlpha), 1);

            if(misses >= MAX_MISS && !SingletonMB<HeartbeatMinigameSettings>.Instance.isGodMode)
            {
                hidingV2Script.MinigameFailure();
            }
            // SlowToFast mode returns here, so bpmIndex is left alone and the ECG failure VFX does
            // not play.
            return;
        }

        // Examples: bpmIndex 3 drops to 2 on a plain miss, or to 1 on a black hit.
        if(bpmIndex > missBeatSkipIndexFast)
        {
            bpmIndex = missBeatSkipIndexFast;
            if(isBlackHit)
            {
                bpmIndex--;
            }
        }
        else
        {
            // At index 0 or 1 a black hit fails the game. Otherwise a miss lowers the index by
            // one, and a miss at 0 fails. In god mode a black hit at 1 falls through to the
            // decrement.
            if(isBlackHit && bpmIndex <= 1 && !SingletonMB<HeartbeatMinigameSettings>.Instance.isGodMode)
            {
                hidingV2Script.MinigameFailure();
            }
            else
            if(bpmIndex > 0)
            {
                bpmIndex--;
            }
            else
            if(!SingletonMB<HeartbeatMinigameSettings>.Instance.isGodMode)
            {
                hidingV2Script.MinigameFailure();
            }
        }
    
        // Index 3 maps to 0, 2 to 1/3, 1 to 2/3 and 0 to 1. At the defaults, index 2 gives a
        // volume of about 0.667.
        float percentageM = Mathf.Clamp((float)(3 - bpmIndex) / 3, 0, 1);
        cameraShake.Shake(Mathf.Clamp(percentageM * maxShakeMagnitude, 0f, maxShakeMagnitude), 100f);
        heartBeatFastAS.volume = minHeartbeatVolume + percentageM * (maxHeartbeatVolume - minHeartbeatVolume);
        heartBeatMedAS.volume = minHeartbeatVolume + percentageM * (maxHeartbeatVolume - minHeartbeatVolume);
        heartBeatSlowAS.volume = minHeartbeatVolume + percentageM * (maxHeartbeatVolume - minHeartbeatVolume);
        backgroundFade.SetAlpha(Mathf.Clamp(percentageM * maxBackgroundFadeAlpha, 0f, maxBackgroundFadeAlpha), 1);


        // Unity's bool conversion also treats a destroyed object as absent, so the failure VFX is
        // optional.
        if (ECGFeedback)
        {
            ECGFeedback.PlayFailedVFX();
        }
    }

    [SerializeField]
    UnityEngine.Camera currentCamera;
    /// <summary>
    /// Receives currentCamera in Awake before any Shake call.
    /// </summary>
    [SerializeField]
    CameraShake cameraShake;
    [SerializeField]
    BackgroundFade backgroundFade;


    [SerializeField]
    ECGMinigameVFX ECGFeedback;
}
