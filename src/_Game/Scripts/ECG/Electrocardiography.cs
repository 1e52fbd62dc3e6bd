using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LazyMagic;
using LazyMagic.LazyExtensions;
using UnityEngine.Events;

/// <summary>
/// Manage ECG behaviors and animations
/// </summary>
public class Electrocardiography : MonoBehaviour {
    [SerializeField] LineRenderer LRBuffer;
    [SerializeField] LineRenderer LRStay;
    [SerializeField] Color GraphColor;
    [SerializeField] CanvasGroup CGroup;
    [SerializeField] SpriteRenderer Display;
    [SerializeField] SpriteRenderer Heart;
    [SerializeField] MixedAudioPlayer ecgSFX;
    /// <summary>
    /// Wave draw speed modifier for wave to be fully drawn
    /// </summary>
    [Range(0.1f, 100f)]
    [SerializeField] float m_baseWaveDrawSpeed = 1.0f;

    /// <summary>
    /// Base delay between drawn waves
    /// </summary>
    [Range(0.1f, 100f)]
    [SerializeField] float m_waveDrawDelay = 1.0f;

    public UnityEvent OnHeartDrawStart;
    public UnityEvent OnHeartDrawEnd;

    Coroutine FadeCoroutine;
    /// <summary>
    /// Get alpha scaling value from CanvasGroup component
    /// </summary>
    float AlphaScale {
        get {
            //system not ready or no canvas group
            if (!HeartRateSystem.IsReady || !CGroup) {
                return 0.0f;
            }

            //has canvas group
            return CGroup.alpha;
        }
    }

    /// <summary>
    /// Speed and delay both derive from this. At 70 BPM with base values of 1.0, the speed is 2.0,
    /// so a wave takes about 0.5 s to draw and is followed by a 0.5 s delay.
    /// </summary>
    float CurrentBPM => HeartRateSystem.CurrentHeartBPM;

    /// <summary>
    /// Wave draw speed scaled by the current heart rate, where 35 BPM = 1.0
    /// </summary>
    public float WaveDrawSpeed => m_baseWaveDrawSpeed * (CurrentBPM * 2 / 70);

    /// <summary>
    /// Aiming to have canvas delay dependent on heart bpm.
    /// Faster the bpm, less delay before the next wave is drawn
    /// </summary>
    public float WaveDrawDelay => m_waveDrawDelay / WaveDrawSpeed;

    protected void OnEnable() {
        // OnDisable stops every coroutine, so enabling again restarts from a cleared graph.
        StartCoroutine(Initialize());
    }

    void OnDisable() {
        StopAllCoroutines();
    }

    IEnumerator Initialize() {
        //initial setup
        //activate the line renderers and clear any points
        LRBuffer.positionCount = 0;
        LRStay.positionCount = 0;
        LRBuffer.enabled = true;
        LRStay.enabled = true;

        //wait for the initialization of the heartratesystem
        yield return new WaitUntil(() => HeartRateSystem.IsReady);
        yield return new WaitForSeconds(1);

        yield return DisplayWave();
    }

    protected void Update() {
        //scale sprite render alpha for display and heart image
        if (Display != null) {
            // AlphaScale is 0 until the heart rate system is ready, so the display and heart
            // sprites stay hidden until then.
            Display.color = Color.white.SetAlpha(AlphaScale);
        }
        if (Heart != null) {
            Heart.color = Color.white.SetAlpha(AlphaScale);
        }

        //If something is playing adjust the sfx
        if (ecgSFX.mixedAudio.PlayingSource != null) {
            // Paused rather than stopped, so the clip resumes where it was once the minigame ends.
            if (BaseMinigame.ActiveMinigame)
                ecgSFX.mixedAudio.PlayingSource.Pause();
            else
                ecgSFX.mixedAudio.PlayingSource.UnPause();
        }
    }

    IEnumerator DisplayWave() {

        bool initial = true;
        Vector3[] waveptcache = null;
        while (true) {
            if (initial) {
                initial = false;
                // Takes the first entry whose minBPM is at or above the current rate, so Database
                // needs ascending minBPM and an entry covering the highest rate. First throws when
                // nothing matches.
                waveptcache = SingletonSO<ECGData>.Instance.Database.Where(e => CurrentBPM <= e.minBPM).First().GetWavePoints();
                yield return DrawWaves(waveptcache);
            }
            else {
                var waveptCacheNext = SingletonSO<ECGData>.Instance.Database.Where(e => CurrentBPM <= e.minBPM).First().GetWavePoints();

                yield return DrawWaves(waveptCacheNext);
                waveptcache = waveptCacheNext;
            }

            //Wait for next wave
            yield return new WaitForSeconds(WaveDrawDelay);
        }
    }

    /// <summary>
    /// Draw a defined waveform for the ECG.
    /// </summary>
    /// <param name="lv">Wave points to draw</param>
    IEnumerator DrawWaves(Vector3[] lv) {
        //animation sequence
        Vector3 start = lv[0];
        // Points need strictly increasing x: progress is measured along x from the first point to
        // the last, and the ratio below divides by the x gap between neighbours.
        Vector3 end = lv[lv.Length - 1];
        float lerpVal = 0.0f;
        int curPointer = 0;
        // Starts with two copies of the first point: index curPointer is the last fixed vertex and
        // curPointer + 1 is the moving tip.
        List<Vector3> incomingPos = new List<Vector3>(lv.Length) { start, start };

        LRBuffer.positionCount = incomingPos.Count;
        // The buffer is drawn at 10% of the graph colour alpha, further scaled by the canvas
        // alpha.
        LRBuffer.startColor = LRBuffer.endColor = GraphColor.SetAlpha(0.1f * AlphaScale);
        LRBuffer.SetPositions(incomingPos.ToArray());
        OnHeartDrawStart?.Invoke();

        do {
            LRBuffer.startColor = LRBuffer.endColor = GraphColor.SetAlpha(0.1f * AlphaScale);

            //get current x pos
            var currentX = Mathf.Lerp(start.x, end.x, lerpVal);

            //switch up targets once overshooting to achieve desired
            if (currentX > lv[curPointer + 1].x) {
                //jump to next point if x value overshoots
                curPointer++;
                // The tip is snapped onto the point it reached, and a new tip is appended at the
                // same spot to animate toward the next point.
                incomingPos[curPointer] = lv[curPointer];
                incomingPos.Add(incomingPos[curPointer]);

                LRBuffer.positionCount = incomingPos.Count;
                LRBuffer.SetPositions(incomingPos.ToArray());
            }


            // Vector3.Lerp clamps t to 0..1. If x passed several points in one frame, the tip
            // waits at the next point while later frames advance curPointer one step at a time.
            var currentFrameTarget = Vector3.Lerp(lv[curPointer], lv[curPointer + 1], (currentX - lv[curPointer].x) / (lv[curPointer + 1].x - lv[curPointer].x));
            LRBuffer.SetPosition(curPointer + 1, currentFrameTarget);

            // lerpVal reaches 1 after 1 / WaveDrawSpeed seconds; for example, a speed of 2 draws
            // the whole wave in 0.5 s.
            lerpVal += Time.deltaTime * WaveDrawSpeed;
            yield return null;
        }
        while (lerpVal < 1);

        OnHeartDrawEnd?.Invoke();

        LRStay.positionCount = LRBuffer.positionCount;
        LRStay.SetPositions(lv);
        LRStay.startColor = LRStay.endColor = GraphColor.SetAlpha(0.1f * AlphaScale);

        // Only one fade runs at a time; each finished wave restarts the fade from its fresh
        // colour.
        if (FadeCoroutine != null) {
            StopCoroutine(FadeCoroutine);
        }

        FadeCoroutine = StartCoroutine(FadingWave());

        LRBuffer.positionCount = 0;

        yield return null;
    }
    IEnumerator FadingWave() {
        var c = LRStay.startColor.SetAlpha(LRStay.startColor.a * AlphaScale);
        while (c.a > 0) {
            // A hidden canvas clears the wave at once instead of fading it.
            if (AlphaScale == 0) {
                c.a = 0;
                LRStay.startColor = LRStay.endColor = c;
                break;
            }

            // Alpha drops by 0.1 per second, scaled by BPM / 60. At 120 BPM it drops by 0.2 per
            // second, so a starting alpha of 0.1 is gone in 0.5 s.
            c.a = Mathf.MoveTowards(c.a, 0, Time.deltaTime * 0.1f * (CurrentBPM/60));
            LRStay.startColor = LRStay.endColor = c;
            yield return null;
        }
    }

    public void PlayECGSfx() {
        if (CurrentBPM >= 100.0f) {
            if(!GameManager.Instance.BonnieController.IsChasingMode)
                ecgSFX.PlayAudio();
        }
    }
}
